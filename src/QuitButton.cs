using UnityEngine;
using UnityEngine.UI;

public class QuitButton : MonoBehaviour
{

    // Start is called before the first frame update
    void Start()
    {
        // Needs a Button on this GameObject. Application.Quit is ignored inside the editor.
        GetComponent<Button>().onClick.AddListener(() => { Application.Quit(); });
    }
}
