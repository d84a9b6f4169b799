/*
 * Copies the fields of a Unity Touch into a mutable struct with the same fields, so a touch's
 * values can be held or changed independently.
 */
using UnityEngine;

public struct CustomTouch
{
    public Vector2 deltaPosition;

    public float deltaTime;

    public int fingerId;

    public TouchPhase phase;

    public Vector2 position;

    public int tapCount;

    public CustomTouch(Touch t)
    {
        deltaPosition = t.deltaPosition;
        deltaTime = t.deltaTime;
        fingerId = t.fingerId;
        phase = t.phase;
        position = t.position;
        tapCount = t.tapCount;
    }
}
