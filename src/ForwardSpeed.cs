/*
 * Moves this object along world +z each frame. Its speed depends on the time since Start and on
 * whether the move component on the same object reports a jump.
 */
using UnityEngine;

public class ForwardSpeed : MonoBehaviour {

    // Speed in units per second.
    public float slowSpeed;
    public float mediumSpeed;
    public float fastSpeed;
    public float endSlowSpeedTime;
    public float mediumSpeedTime;
    public float beginFastSpeedTime;


    private float currentStartTime;

    private float currentSpeed;

    void Start()
    {
        currentStartTime = Time.time;
    }

    void Update()
    {
        UpdateCurrentSpeed();
        transform.Translate(new Vector3(0, 0, 1) * Time.deltaTime * currentSpeed, Space.World);
    }

    private void UpdateCurrentSpeed()
    {
        float timeRunning = Time.time - currentStartTime;
        if (GetComponent<move>().IsJumping())
        {
            currentSpeed = slowSpeed;
            return;
        }
        if (timeRunning < endSlowSpeedTime)
        {
            currentSpeed = slowSpeed;
        } else if (timeRunning < mediumSpeedTime)
        {
            // Speed ramps linearly between the thresholds. With slowSpeed 5, mediumSpeed 10,
            // endSlowSpeedTime 10 and mediumSpeedTime 20, 15 seconds in gives 5 + 5 * 5 / 10 =
            // 7.5. If two thresholds are equal, their ramp branch is never entered, so no division
            // by zero occurs.
            currentSpeed = slowSpeed + (mediumSpeed - slowSpeed) * (timeRunning - endSlowSpeedTime) / (mediumSpeedTime - endSlowSpeedTime);
        } else if (timeRunning < beginFastSpeedTime)
        {
            currentSpeed = mediumSpeed + (fastSpeed - mediumSpeed) * (timeRunning - mediumSpeedTime) / (beginFastSpeedTime - mediumSpeedTime);
        } else
        {
            currentSpeed = fastSpeed;
        }
    }
}
