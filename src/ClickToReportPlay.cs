/*
 * Starts play through the Statemanagement component on stateManager when this object's Button is
 * clicked or the Jump input is pressed.
 */
using UnityEngine;
using UnityEngine.UI;


public class ClickToReportPlay : MonoBehaviour {

    public GameObject stateManager;
    public Button button;
    private void Start()
    {
        GetComponent<Button>().onClick.AddListener(ReportPlay);
        GetComponent<Button>().onClick.AddListener(Log);
        // If button is this same Button, Log is registered twice and prints twice per click.
        button.onClick.AddListener(Log);
    }


    private void Update()
    {
        if (Input.GetButtonDown("Jump"))
        {
            ReportPlay();
        }
    }



    private void Log()
    {
        Debug.Log("clicked");
    }

    private void ReportPlay()
    {
        Debug.Log("reporting to play");
        stateManager.GetComponent<Statemanagement>().ReportBeginToPlay();
    }
}
