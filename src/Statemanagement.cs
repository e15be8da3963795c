/*
 * Switches the game between start, play and retry screens by enabling one of three canvases and
 * turning the hero's move component on or off. Start records the hero's starting position and
 * shows the start screen. A replay puts the hero back there, rebuilds the world, logs the run's
 * score and then stores the high score.
 */
using UnityEngine;

public class Statemanagement : MonoBehaviour
{


    public GameObject hero;

    public WorldGen world;

    public move movementManager;

    public ScoreManager scoreManager;

    public Canvas startCanvas;

    public Canvas gameCanvas;

    public Canvas retryCanvas;

    private move movementHandler;

    private Vector3 beginPos;
    // Start is called before the first frame update
    void Start()
    {
        beginPos = hero.transform.position;
        movementHandler = hero.GetComponent<move>();
        this.HandleBegin();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void HandleBegin()
    {
        startCanvas.enabled = true;
        gameCanvas.enabled = false;
        retryCanvas.enabled = false;
        movementHandler.SetActive(false);
    }

    /// <summary>
    /// Starts the first run without touching the hero's position or the world.
    /// </summary>
    public void ReportBeginToPlay()
    {

        this.HandlePlay(false);
    }

        public void ReportReset()
    {
        this.HandlePlay(true);
    }

    private void HandlePlay(bool reset)
    {
        startCanvas.enabled = false;
        gameCanvas.enabled = true;
        retryCanvas.enabled = false;
        // The speed ramp starts again at every play, so time behind the start screen doesn't count.
        movementHandler.Reset();
        if(reset)
        {
            hero.transform.position = beginPos;
            world.ResetWorld();
            // Runs before the score manager's next Update, so getScore still returns the ended
            // run's score even though the hero has already been moved back.
            DataManager.LogRun(scoreManager.getScore());
            scoreManager.Reset();
        }
        
        movementHandler.SetActive(true);
    }

    public void ReportDeath()
    {
        startCanvas.enabled = false;
        gameCanvas.enabled = false;
        retryCanvas.enabled = true;
        movementHandler.SetActive(false);
    }

}
