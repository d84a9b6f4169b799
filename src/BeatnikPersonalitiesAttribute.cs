/*
 * Empty property attribute that serves only as a marker on fields.
 */
using UnityEngine;

public class BeatnikPersonalitiesAttribute : PropertyAttribute {

}
