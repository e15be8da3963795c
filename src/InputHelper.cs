/*
 * Returns this frame's real touches and, while the left mouse button is held, one simulated touch
 * built from the mouse. That touch persists in lastFakeTouch between calls, so its delta is
 * measured from its position at the previous call.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Allows to use Unity's Touch in the Editor by simulating a Touch from Input.GetMouse*
/// </summary>
public static class InputHelper
{
    private static TouchCreator lastFakeTouch;

    /// <summary>
    /// as substitution for <see cref="Input.touches"/>, includes simulated touch from Input.getMouse*
    /// </summary>
    /// <returns></returns>
    public static List<Touch> GetTouches()
    {
        var result = new List<Touch>();
        result.AddRange(Input.touches);

        if (lastFakeTouch == null)
        {
            lastFakeTouch = new TouchCreator();
        }
        // A press restarts the touch with zero delta. Release and hold report the movement since
        // the last call: a mouse going from (100, 50) to (130, 50) gives a delta of (30, 0).
        if (Input.GetMouseButtonDown(0))
        {
            lastFakeTouch.phase = TouchPhase.Began;
            lastFakeTouch.deltaPosition = new Vector2(0, 0);
            lastFakeTouch.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            lastFakeTouch.fingerId = 0;
        }
        else if (Input.GetMouseButtonUp(0))
        {
            lastFakeTouch.phase = TouchPhase.Ended;

            var v = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            lastFakeTouch.deltaPosition = v - lastFakeTouch.position;
            lastFakeTouch.position = v;
            lastFakeTouch.fingerId = 0;
        }
        else if (Input.GetMouseButton(0))
        {
            lastFakeTouch.phase = TouchPhase.Moved;

            var v = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            lastFakeTouch.deltaPosition = v - lastFakeTouch.position;
            lastFakeTouch.position = v;
            lastFakeTouch.fingerId = 0;
        }
        else
        {
            lastFakeTouch = null;
        }
        // The simulated touch always has finger id 0 and comes after the real touches.
        if (lastFakeTouch != null)
            result.Add(lastFakeTouch.Create());

        return result;
    }
}
