/*
 * Fast-forwards the Dialogue System's continue button whenever the UI Skip input action is
 * performed. The UI action map is enabled only while this component is enabled, and the input
 * asset is disposed on destroy.
 */
using PixelCrushers.DialogueSystem;
using UnityEngine;
using UnityEngine.InputSystem;
public class SpeedUpText : MonoBehaviour
{
    PlayerControls playerControls;
    [SerializeField]
    StandardUIContinueButtonSpeedUp dialogueSystemSkip;

    [SerializeField]
    DialogueSystemController controller;

    private void Awake()
    {
        playerControls = new PlayerControls();
        playerControls.UI.Skip.performed += ctx => {Skip(); };
    }

    private void OnEnable()
    {
        playerControls.UI.Enable();
    }
    private void OnDisable()
    {
        playerControls.UI.Disable();
    }
    private void OnDestroy()
    {
        playerControls.Dispose();
    }

    void Skip()
    {
        dialogueSystemSkip.OnFastForward();
    }
}
