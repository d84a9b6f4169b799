/*
 * Property attribute carrying a button label and a method name, both fixed when the attribute is
 * applied.
 */
using UnityEngine;

public class ScriptButtonAttribute : PropertyAttribute {
    public readonly string MethodNameToCall;
    public readonly string ButtonLabel;

    public ScriptButtonAttribute(string buttonLabel, string methodName) {
        this.ButtonLabel = buttonLabel;
        this.MethodNameToCall = methodName;
    }
}
