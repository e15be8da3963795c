using UnityEngine;

public class ReportDeath : MonoBehaviour {

    public GameObject stateManager;

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    void OnCollisionEnter(Collision collision)
    {
        // Every collider not tagged notDeadly ends the run, running surfaces included.
        if (collision.collider.tag != "notDeadly")
        {
            stateManager.GetComponent<Statemanagement>().ReportDeath();
        }
    }
}
