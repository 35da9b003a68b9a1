/*
 * Holds a localized title and body; the panel hides itself at Start, and SetTextContent swaps
 * which strings both fields display.
 */
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Components;

public class LongTextUI : MonoBehaviour
{
    [SerializeField] private LocalizeStringEvent titleStringEvent;
    [SerializeField] private LocalizeStringEvent bodyStringEvent;

    private void Start()
    {
        gameObject.SetActive(false);
    }

    public void SetTextContent(LocalizedString title, LocalizedString body)
    {
        titleStringEvent.StringReference = title;
        bodyStringEvent.StringReference = body;
    }
}
