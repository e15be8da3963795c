using UnityEngine;

/// <summary>
/// Holds only inspector values; Start and Update do nothing.
/// </summary>
public class sideMovement : MonoBehaviour
{
    public float sideIncrement;

    public string movementButton;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
