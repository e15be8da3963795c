/*
 * Loads the scene with build index nextScene when the assigned button is clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class OnClickGoToScene : MonoBehaviour {

    public Button button;
    public int nextScene;

    private void Start()
    {
        button.onClick.AddListener(LoadScene);
    }

    private void LoadScene()
    {
        SceneManager.LoadScene(nextScene);
    }

}
