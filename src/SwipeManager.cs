using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// None means no direction was recognised.
/// </summary>
public enum SwipeDirection
{
    None,
    Up,
    UpRight,
    Right,
    DownRight,
    Down,
    DownLeft,
    Left,
    UpLeft
}

/// <summary>
/// A gesture record handed to touch handlers, as in retry's short-press handler.
/// </summary>
public struct SwipeAction
{

    public SwipeDirection direction;
    public Vector2 rawDirection;
    public Vector2 startPosition;
    public Vector2 endPosition;
    public float startTime;
    public float endTime;
    public float duration;
    public bool longPress;
    public float distance;
    public float longestDistance;
    public bool used;
    public override string ToString() {
        return string.Format("[SwipeAction: {0}, From {1}, To {2}, Delta {3}, Time {4:0.00}s]", direction, startPosition, endPosition, rawDirection, duration);
    }
}

/// <summary>
/// Turns the first touch into gestures: when the finger lifts, a press that moved more than a
/// swipe length away from where it began is a swipe, any other a short press.
/// </summary>
public class SwipeManager : MonoBehaviour
{
    // Each is invoked only where a handler is subscribed.
    public System.Action<SwipeAction> onSwipe;
    public System.Action<SwipeAction> onShortPress;

    /// <summary>
    /// In screen pixels, the unit of Touch.position.
    /// </summary>
    [Range(0f, 200f)]
    public float swipeLength = 100;

    /// <summary>
    /// In seconds; a press held at least this long is a long press.
    /// </summary>
    public float longPressDuration = 0.5f;

    private SwipeAction currentSwipeAction = new SwipeAction();

    // Update is called once per frame
    void Update()
    {
        DetectSwipe();
    }

    public void DetectSwipe()
    {
        var touches = InputHelper.GetTouches();
        // Only the first touch counts; other fingers are ignored.
        if (touches.Count > 0)
        {
            var touch = touches[0];
            if (touch.phase == TouchPhase.Began)
            {
                ResetCurrentSwipeAction(touch);
            }

            if (touch.phase == TouchPhase.Moved)
            {
                UpdateCurrentSwipeAction(touch);
            }

            if (touch.phase == TouchPhase.Ended)
            {
                UpdateCurrentSwipeAction(touch);
                currentSwipeAction.duration = currentSwipeAction.endTime - currentSwipeAction.startTime;
                currentSwipeAction.longPress = currentSwipeAction.duration >= longPressDuration;
                if (currentSwipeAction.longestDistance > swipeLength)
                {
                    if (onSwipe != null)
                    {
                        onSwipe(currentSwipeAction);
                    }
                }
                else if (onShortPress != null)
                {
                    onShortPress(currentSwipeAction);
                }
            }
        }
    }

    private void ResetCurrentSwipeAction(Touch t)
    {
        currentSwipeAction = new SwipeAction();
        currentSwipeAction.startPosition = new Vector2(t.position.x, t.position.y);
        currentSwipeAction.startTime = Time.time;
        currentSwipeAction.endPosition = currentSwipeAction.startPosition;
        currentSwipeAction.endTime = currentSwipeAction.startTime;
    }

    private void UpdateCurrentSwipeAction(Touch t)
    {
        currentSwipeAction.endPosition = new Vector2(t.position.x, t.position.y);
        currentSwipeAction.endTime = Time.time;
        currentSwipeAction.rawDirection = currentSwipeAction.endPosition - currentSwipeAction.startPosition;
        currentSwipeAction.direction = GetSwipeDirection(currentSwipeAction.rawDirection);
        currentSwipeAction.distance = Vector2.Distance(currentSwipeAction.startPosition, currentSwipeAction.endPosition);
        if (currentSwipeAction.distance > currentSwipeAction.longestDistance)
        {
            currentSwipeAction.longestDistance = currentSwipeAction.distance;
        }
    }

    private SwipeDirection GetSwipeDirection(Vector2 direction)
    {
        if (direction.x == 0 && direction.y == 0)
        {
            return SwipeDirection.None;
        }
        // The angle from straight up runs from 0 to 180 and ignores the side, so the sign of x
        // picks left or right; each of the eight directions takes 45°.
        float angle = Vector2.Angle(Vector2.up, direction.normalized);
        if (angle < 22.5f)
            return SwipeDirection.Up;
        if (angle > 157.5f)
            return SwipeDirection.Down;
        if (direction.x > 0)
            return angle < 67.5f ? SwipeDirection.UpRight : angle < 112.5f ? SwipeDirection.Right : SwipeDirection.DownRight;
        return angle < 67.5f ? SwipeDirection.UpLeft : angle < 112.5f ? SwipeDirection.Left : SwipeDirection.DownLeft;
    }
}
