/*
 * Shows or hides a controls help panel and switches between the gamepad view and the keyboard and
 * mouse views.
 */
using CyvoDex.Systems;
using UnityEngine;
using UnityEngine.UI;

public class ControlsSettings : MonoBehaviour
{
    [SerializeField] protected GameObject gamepadObject;
    [SerializeField] protected GameObject keyboardObject;
    [SerializeField] protected GameObject mouseObject;
    [SerializeField] protected Button nextControl;
    public bool isShown;
    protected PauseMenu pauseMenu;

    private void Awake()
    {
        pauseMenu = FindObjectOfType<PauseMenu>();
    }

    public void ShowPanel(bool show)
    {
        // Only the first child is switched, so this component keeps running while the panel is
        // hidden.
        transform.GetChild(0).gameObject.SetActive(show);
        isShown = show;
    }

    public void Toggle()
    {
        // Each view is flipped from its own current state, so the views stay opposite only if they
        // started opposite.
        gamepadObject.SetActive(!gamepadObject.activeInHierarchy);
        mouseObject.SetActive(!mouseObject.activeInHierarchy);
        keyboardObject.SetActive(!keyboardObject.activeInHierarchy);
    }
}
