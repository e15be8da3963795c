using UnityEngine;

public class HeroSoundManager : MonoBehaviour {


    public move movementManager;
    public AudioSource runningSoundSource;

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        // The running sound is silent whenever the hero is airborne, checked each frame.
        runningSoundSource.mute = movementManager.IsJumping();
	}
}
