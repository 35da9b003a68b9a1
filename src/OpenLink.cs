using UnityEngine;
using UnityEngine.UI;

public class OpenLink : MonoBehaviour
{
    public string url;
    // Start is called before the first frame update
    void Start()
    {
        // Needs a Button on this GameObject. url is read when clicked, so later changes to it
        // still apply.
        GetComponent<Button>().onClick.AddListener(() => { Application.OpenURL(url); });
    }
}
