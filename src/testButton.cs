using UnityEngine;
using UnityEngine.UI;

public class testButton : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Logs a line on every click of the Button on this object.
        this.GetComponent<Button>().onClick.AddListener(TestLog);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void TestLog()
    {
        Debug.Log("Test");
    }
}
