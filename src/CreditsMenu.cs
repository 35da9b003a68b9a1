/*
 * Hides the resources panel at start; Hide closes it again and fires the back button's click
 * listeners.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreditsMenu : MonoBehaviour
{
    public GameObject resourcesPanel;

    public Button back;

    private void Start()
    {
        resourcesPanel.SetActive(false);
    }

    public void Hide ()
    {
        resourcesPanel.SetActive(false);
        back.onClick.Invoke();
    }
}
