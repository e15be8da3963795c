using UnityEngine;
using UnityEngine.SceneManagement;
/// <summary>
/// Restarts the run by loading scene nextScene on any short press; retryButton is never read.
/// </summary>
public class retry : MonoBehaviour
{
    public string retryButton;

    public int nextScene;

    // Start is called before the first frame update
    void Start()
    {  

        SwipeManager swipeManager = GetComponent<SwipeManager>();
        // Any short press reported by this object's SwipeManager reloads; the action details are
        // ignored.
        swipeManager.onShortPress += HandleClick;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void HandleClick(SwipeAction action)
    {
        SceneManager.LoadScene(nextScene);
    }
}
