/*
 * Shows a RawImage tint that fades to endColor over one second after an exotic drink, but only
 * while the post-processing setting is off.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class EffectsOnScreen : MonoBehaviour
{
    private RawImage image;

    public Color endColor;

    public bool activated;

    private void Awake()
    {
        image = GetComponent<RawImage>();
    }

    public void OnExoticDrink()
    {
        // activated is never reset here, so a later CheckToActivateExotic call still shows the
        // tint once post-processing is off.
        activated = true;
        CheckToActivateExotic();
    }

    public void CheckToActivateExotic()
    {
        if (activated && !SettingsManager.Instance.configSettings.postProcessingSettings)
        {
            image.enabled = true;
            image.DOColor(endColor, 1f);
        }
    }
}
