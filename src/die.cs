using UnityEngine;
using UnityEngine.SceneManagement;

public class die : MonoBehaviour
{
    public int nextScene;
    public string heroName;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnCollisionEnter(Collision col)
    {
        // Matched by object name, so renaming the hero stops this.
        if (col.gameObject.name == heroName)
        {
            SceneManager.LoadScene(nextScene);
        }
    }
}
