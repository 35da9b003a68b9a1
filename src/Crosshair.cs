/*
 * Drives an Image crosshair: focus scales it up to 1.4 with the full color, unfocus scales it back
 * to 1.0 with the low color, and Show or Hide toggle it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Crosshair : MonoBehaviour
{
    protected Image crosshair;
    public Color crosshairFull = Color.white;
    public Color crosshairLow = Color.white;


    private void Awake()
    {
        crosshair = GetComponent<Image>();
        crosshair.color = crosshairLow;
    }

    public void FadeInCrosshair()
    {
        // DOScale tweens over 0.4 seconds while the color switches at once.
        crosshair.transform.DOScale(1.4f, 0.4f);
        crosshair.color = crosshairFull;
    }

    public void FadeOutCrosshair()
    {
        crosshair.transform.DOScale(1.0f, 0.4f);
        crosshair.color = crosshairLow;
    }

    public void Show()
    {
        crosshair.enabled = true;
    }

    public void Hide()
    {
        crosshair.enabled = false;
    }
}
