/*
 * Shows the hero's z position, cut to an int, as the score on two text fields, and keeps a high
 * score that is loaded through DataManager at start and written back on Reset. A plane is placed
 * at z equal to the high score.
 */
using UnityEngine;
using UnityEngine.UI;
public class ScoreManager : MonoBehaviour
{
    private int lastScore = 1;

    public Text scoreBoard1;


    public Text scoreBoard2;

    public Text highScoreBoard;

    public GameObject hero;

    public GameObject highScorePlane;

    private int currentHighScore;
    // Start is called before the first frame update
    void Start()
    {
        // If loading throws, the error is logged and the high score stays 0.
        try
        {
            currentHighScore = this.GetCurrentHighScore();
        }
        catch(System.Exception)
        {
            Debug.LogError("couldn't load current highScore");
        }
        this.SetHighScorePlane();
    }

    // Update is called once per frame
    void Update()
    {
        int currentScore = ((int) hero.transform.position.z);
        // The texts are rewritten only when the whole-number score changes.
        if(currentScore != lastScore)
        {
            scoreBoard1.text = ""+currentScore;
            scoreBoard2.text = ""+currentScore;
            if(currentScore > currentHighScore)
            {
                currentHighScore = currentScore;
            }
            highScoreBoard.text = ""+currentHighScore;
            lastScore = currentScore;
        }

    }

    public void Reset()
    {
        this.SetHighScorePlane();
        this.StoreHighScore();
    }

    private void SetHighScorePlane()
    {
        highScorePlane.transform.position = new Vector3(0f,0f,(float)currentHighScore);
    }

    private int GetCurrentHighScore()
    {
        return DataManager.GetCurrentHighScore();
    }
 
    /// <summary>
    /// Until the next Update, this still holds the score from before the hero was moved, so it can
    /// be read right after the hero is moved back.
    /// </summary>
    internal int getScore()
    {
        return this.lastScore;
    }

    private void StoreHighScore()
    {
         DataManager.StoreHighScore(currentHighScore);
    }
}
