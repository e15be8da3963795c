/*
 * Turns movement of the first touch into discrete up, right and left moves while the finger is
 * still down. On each Moved frame it measures the straight line from a start point to the touch.
 * Once that passes the length for its direction, one callback fires per whole length covered and
 * the start point jumps to the touch, so a long drag yields a series of moves. Downward motion
 * never produces a move and only restarts the measuring.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public enum SwipishDirection
{
    None,
    Up,
    Right,
    Down,
    Left
}
/// <summary>
/// Holds the gesture being measured; one instance is reused, and its start point is reset again and
/// again during a single touch.
/// </summary>
public struct SwipishAction
{

    public SwipishDirection direction;
    public Vector2 rawDirection;
    public Vector2 startPosition;
    public Vector2 endPosition;
    public float startTime;
    public float endTime;
    public bool longPress;
    public float distance;
    public float longestDistance;
    public override string ToString() {
        return string.Format("[SwipishAction: {0}, From {1}, To {2}, Delta {3}]", direction, startPosition, endPosition, rawDirection);
    }
}
public class SwipishManager : MonoBehaviour
{
    // Called when a swipe is detected

    public System.Action onLeftMove;
    public System.Action onRightMove;
    public System.Action onUpMove;

    

    /// <summary>
    /// In screen pixels, the unit of Touch.position: the distance a left or right drag must exceed
    /// to count as one move.
    /// </summary>
    [Range(0f, 200f)]
    public float horizontalSwipeLength = 100;

    /// <summary>
    /// The same threshold for upward drags.
    /// </summary>
    [Range(0f, 200f)]
    public float verticalSwipeLength = 100;





    private SwipishAction currentSwipeAction = new SwipishAction();

    // Update is called once per frame
    void Update()
    {
        DetectSwipe();
    }

    // Detect when the player starts and stops a swipe action.
    public void DetectSwipe()
    {
        List<Touch> touches = InputHelper.GetTouches();
        if (touches.Count > 0)
        {

            var touch = touches[0];
            

            // A new touch discards whatever the previous one measured.
            if (touch.phase == TouchPhase.Began)
            {
                // start a new swipe
                ResetCurrentSwipeAction(touch);
                
            }

            if (touch.phase == TouchPhase.Moved)
            {
                // register new swipe position
                UpdateCurrentSwipeAction(touch);
                
                        // Worked example for Right with a length of 100: a distance of 250 fires
                        // onRightMove at 250 and at 150, then stops at 50, giving two moves. The
                        // 50 left over is dropped, because the reset measures again from the
                        // touch's current point.
                        switch(currentSwipeAction.direction)
                        {
                            case SwipishDirection.Up:
                            if(currentSwipeAction.distance > verticalSwipeLength)
                            {
                                while(currentSwipeAction.distance > verticalSwipeLength)
                                {
                                    onUpMove();
                                    currentSwipeAction.distance -= verticalSwipeLength;
                                }
                                ResetCurrentSwipeAction(touch);
                            } 
                            break;

                            case SwipishDirection.Right:
                            if(currentSwipeAction.distance > horizontalSwipeLength)
                            {
                                while(currentSwipeAction.distance > horizontalSwipeLength)
                                {
                                    onRightMove();
                                    currentSwipeAction.distance -= horizontalSwipeLength;
                                }
                                ResetCurrentSwipeAction(touch);
                            }
                            break;

                            case SwipishDirection.Down:
                            // Moves the start point to the touch without firing anything, so
                            // downward travel never adds to a later upward move.
                            ResetCurrentSwipeAction(touch);
                            break;

                            case SwipishDirection.Left:
                            if(currentSwipeAction.distance > horizontalSwipeLength)
                            {
                                while(currentSwipeAction.distance > horizontalSwipeLength)
                                {
                                    onLeftMove();
                                    currentSwipeAction.distance -= horizontalSwipeLength;
                                }
                                ResetCurrentSwipeAction(touch);
                            }
                            break;

                            // A drag whose angle from up is exactly 180 (straight down) falls here
                            // as None and keeps its start point.
                            default:
                            break;
                        }
            }

            
        }

    }

    /// <summary>
    /// Direction and rawDirection keep their old values; only the start point, times and distances
    /// are reset.
    /// </summary>
    private void ResetCurrentSwipeAction(Touch t)
    {
        currentSwipeAction.distance = 0;
        currentSwipeAction.longestDistance = 0;
        currentSwipeAction.longPress = false;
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
        currentSwipeAction.direction =  GetSwipeDirection(currentSwipeAction.rawDirection);
        // This is the net offset from the start point, not the path length, so a wiggling drag
        // counts only where it ends up.
        currentSwipeAction.distance = Vector2.Distance(currentSwipeAction.startPosition, currentSwipeAction.endPosition);
        if(currentSwipeAction.distance > currentSwipeAction.longestDistance)
        {
             currentSwipeAction.longestDistance = currentSwipeAction.distance;
        }
    }

    /// <summary>
    /// Splits the circle into four 90° sectors centred on up, right, down and left. The angle from
    /// straight up runs from 0 to 180 and has no side, so the sign of x tells right from left.
    /// </summary>
    private SwipishDirection GetSwipeDirection(Vector2 direction)
    {
        float angle = Vector2.Angle(Vector2.up, direction.normalized);

        SwipishDirection swipeDirection = SwipishDirection.None;
        // An x of exactly 0 takes the left branch, where straight up still gives Up.
        if (direction.x > 0) // right
        {
                if (angle < 45)
                    swipeDirection = SwipishDirection.Up;

                else if (angle < 135)
                    swipeDirection = SwipishDirection.Right;

                else if (angle < 180)
                    swipeDirection = SwipishDirection.Down;

        }
        else // left
        {
                if (angle < 45)
                    swipeDirection = SwipishDirection.Up;

                else if (angle < 135)
                    swipeDirection = SwipishDirection.Left;

                else if (angle < 180)
                    swipeDirection = SwipishDirection.Down;

        }
        return swipeDirection;
    }
}
