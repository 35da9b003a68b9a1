/*
 * Sizes the subtitle panel from the big-subtitles setting. The setting is applied at Start if a
 * savegame is already loaded, or later through OnSavegameLoaded. The panel can be shown or hidden,
 * and a definition box is shown and hidden through its animator.
 */
using CyvoDex.Systems;
using UnityEngine;
using UnityEngine.UI;

public class SubtitlesManager : MonoBehaviour
{
    [SerializeField]
    private Animator definitionAnimator;

    [SerializeField]
    private Text definitionText;

    [SerializeField]
    private GameObject subtitlePanel;

    private bool bigSubtitles = false;

    public void OnSavegameLoaded()
    {
        SetSubtitlesSize(SettingsManager.Instance.configSettings.bigSubtitles);
    }

    private void Start()
    {
        if (SavegameManager.Instance.isSavegameLoaded) { OnSavegameLoaded(); }
    }

    public void Show()
    {
        subtitlePanel.SetActive(true);
    }

    public void Hide()
    {
        subtitlePanel.SetActive(false);
    }

    public void SetSubtitlesSize(bool subtitlesAreBig)
    {
        bigSubtitles = subtitlesAreBig;

        // Big subtitles keep the width at 1600 but use a height of 250 and a maximum text size of
        // 100; otherwise they use 150 and 70.
        if (bigSubtitles)
        {
            subtitlePanel.GetComponent<RectTransform>().sizeDelta = new Vector2(1600, 250);
            definitionText.resizeTextMaxSize = 100;
        }
        else
        {
            subtitlePanel.GetComponent<RectTransform>().sizeDelta = new Vector2(1600, 150);
            definitionText.resizeTextMaxSize = 70;
        }
    }

    public void ShowDefinition(string definition)
    {
        definitionText.text = definition;
        // The two bools are always set as opposites, so the animator never sees Show and Hide both
        // true.
        definitionAnimator.SetBool("Hide", false);
        definitionAnimator.SetBool("Show", true);
    }

    public void HideDefinition()
    {
        definitionAnimator.SetBool("Show", false);
        definitionAnimator.SetBool("Hide", true);
    }
}
