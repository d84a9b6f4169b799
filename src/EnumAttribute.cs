/*
 * Property attribute that holds a Type given where the attribute is applied.
 */
using UnityEngine;
using System;

public class EnumAttribute : PropertyAttribute {
	public Type t;
    public EnumAttribute(Type t) {
        this.t = t;
    }
}
