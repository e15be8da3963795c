/*
 * Moves the player along world +z on the same time-based speed curve as ForwardSpeed, once active.
 * It takes jumps and lane changes from whichever of SwipeManager or SwipishManager is on the
 * object. Jumping is allowed only while lastRunningSurface, set by a collision with an upward
 * contact normal, still lies under the player along z. Each jump clears it until the next landing,
 * and IsJumping is the negation of CanJump.
 */
using UnityEngine;

public class move : MonoBehaviour
{

    public bool activeAtStart;
    public int jumpSpeed;
    public float sideIncrement;
    public float leftBorder;
    public float rightBorder;

    // Speed in units per second.
    public float slowSpeed;
    public float mediumSpeed;
    public float fastSpeed;
    public float endSlowSpeedTime;
    public float mediumSpeedTime;
    public float beginFastSpeedTime;


    private float currentStartTime;

    private float currentSpeed;

    private bool active;

    private Collider lastRunningSurface;

    // Use this for initialization
    void Start()
    {
        active = activeAtStart;
        Reset();

        SwipeManager swipeManager = GetComponent<SwipeManager>();
        if (swipeManager != null)
        {
            swipeManager.onSwipe += HandleSwipe;
        }

        SwipishManager swipishManager = GetComponent<SwipishManager>();
        if (swipishManager != null)
        {
            swipishManager.onLeftMove += HandleMoveLeft;
            swipishManager.onRightMove += HandleMoveRight;
            swipishManager.onUpMove += HandleJump;
        }
    }

    /// <summary>
    /// Restarts the speed curve, because elapsed time is measured from this moment, so speed falls
    /// back to slowSpeed.
    /// </summary>
    internal void Reset()
    {
        currentStartTime = Time.time;
    }

    // Update is called once per frame
    void Update()
    {
        // While inactive the player does not move, and every input handler also returns early.
        if (!active)
        {
            return;
        }

        UpdateCurrentSpeed();
        transform.Translate(new Vector3(0, 0, 1) * Time.deltaTime * currentSpeed, Space.World);
    }

    private void UpdateCurrentSpeed()
    {
        float timeRunning = Time.time - currentStartTime;
        // In the air, or before the first landing, speed is slowSpeed; otherwise it follows the
        // ramps.
        if (IsJumping())
        {
            currentSpeed = slowSpeed;
            return;
        }
        if (timeRunning < endSlowSpeedTime)
        {
            currentSpeed = slowSpeed;
        }
        else if (timeRunning < mediumSpeedTime)
        {
            currentSpeed = slowSpeed + (mediumSpeed - slowSpeed) * (timeRunning - endSlowSpeedTime) / (mediumSpeedTime - endSlowSpeedTime);
        }
        else if (timeRunning < beginFastSpeedTime)
        {
            currentSpeed = mediumSpeed + (fastSpeed - mediumSpeed) * (timeRunning - mediumSpeedTime) / (beginFastSpeedTime - mediumSpeedTime);
        }
        else
        {
            currentSpeed = fastSpeed;
        }
    }

    private void HandleSwipe(SwipeAction swipeAction)
    {
        if (!CanJump() || !active)
        {
            return;
        }
        // Up jumps straight up. Right or up-right, and left or up-left, jump with a sideways
        // velocity of sideIncrement unless the player is already past that border.
        switch (swipeAction.direction)
        {
            case SwipeDirection.Up:
                GetComponent<Rigidbody>().velocity = new Vector3(0, jumpSpeed, 0);
                lastRunningSurface = null;
                break;
            case SwipeDirection.UpRight:
            case SwipeDirection.Right:
                if (IsTooFarRight())
                {
                    break;
                }
                GetComponent<Rigidbody>().velocity = new Vector3(sideIncrement, jumpSpeed, 0);
                lastRunningSurface = null;
                break;
            case SwipeDirection.UpLeft:
            case SwipeDirection.Left:
                if (IsTooFarLeft())
                {
                    break;
                }
                GetComponent<Rigidbody>().velocity = new Vector3(-sideIncrement, jumpSpeed, 0);
                lastRunningSurface = null;
                break;
        }
    }

    private void HandleMoveRight()
    {
        // A lane change moves the position instantly and needs no ground contact. The border is
        // checked before the move, so with rightBorder 2 and sideIncrement 2.7, a player at x 1
        // still moves to 3.7.
        if (!active || IsTooFarRight())
        {
            return;
        }

        transform.position = new Vector3(transform.position.x + sideIncrement, transform.position.y, transform.position.z);
    }

    private void HandleMoveLeft()
    {
        if (!active || IsTooFarLeft())
        {
            return;
        }

        transform.position = new Vector3(transform.position.x - sideIncrement, transform.position.y, transform.position.z);
    }

    private void HandleJump()
    {
        if (!CanJump() || !active)
        {
            return;
        }

        GetComponent<Rigidbody>().velocity = new Vector3(0, jumpSpeed, 0);
        lastRunningSurface = null;
    }

    private bool CanJump()
    {
        if (lastRunningSurface == null)
        {
            return false;
        }
        // A surface at z 30 with scale y 5 allows jumps while the player's z is between 25 and 35.
        return System.Math.Abs(transform.position.z - lastRunningSurface.transform.position.z) <= lastRunningSurface.transform.localScale.y;
    }

    internal void SetActive(bool v)
    {
        active = v;
    }

    void OnCollisionEnter(Collision collision)
    {
        // Only a first contact whose normal points straight up, within 0.01, counts as a landing;
        // side hits leave lastRunningSurface unchanged.
        if (System.Math.Abs(collision.contacts[0].normal.y - 1) < 0.01f)
        {
            lastRunningSurface = collision.collider;
        }
    }

    public bool IsJumping()
    {
        return !CanJump();
    }

    private bool IsTooFarLeft()
    {
        return transform.position.x < leftBorder;
    }

    private bool IsTooFarRight()
    {
        return transform.position.x > rightBorder;
    }
}
