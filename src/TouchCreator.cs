using UnityEngine;

/// <summary>
/// Builds the Touch that InputHelper simulates from the mouse, since a Touch is made whole.
/// </summary>
public class TouchCreator
{
    public TouchPhase phase;
    public Vector2 deltaPosition;
    public Vector2 position;
    public int fingerId;

    public Touch Create()
    {
        return new Touch
        {
            phase = phase,
            deltaPosition = deltaPosition,
            position = position,
            fingerId = fingerId
        };
    }
}
