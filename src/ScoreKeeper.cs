using UnityEngine;
using UnityEngine.UI;

public class ScoreKeeper : MonoBehaviour
{
    /// <summary>
    /// Static so the hero's writes reach the scoreboard instances; the board shows -1 until a hero
    /// updates it.
    /// </summary>
    private static int score =-1;

    public bool isHero;

    public bool isScoreBoard;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if(isHero)
        {
            score = ((int) this.transform.position.z);
        }
        if(isScoreBoard)
        {
            this.GetComponent<Text>().text = ""+score;
        }
    }
}
