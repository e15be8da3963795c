/*
 * On start, creates the save file if it is missing, counts one more game session, then loads
 * evenScene or oddScene by the parity of the stored player id.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneSelector : MonoBehaviour
{
    public int evenScene;
    public int oddScene;

    // Use this for initialization
    void Start()
    {
        if (!DataManager.Exists()) { 
        DataManager.Init();
        }

        DataManager.IncrementGameSession();

        if (DataManager.getPlayerId() % 2 == 0)
        {
            SceneManager.LoadScene(evenScene);
        } else
        {
            SceneManager.LoadScene(oddScene);
        }
    }
}
