/*
 * Slides a UI element's anchored position from startingPos to endingPos over animationTime real
 * seconds, then jumps back and repeats while enabled.
 */
using System.Collections;
using UnityEngine;

public class AdTextAnimation : MonoBehaviour
{
    public float animationTime = 20f;
    public Vector2 startingPos;
    public Vector2 endingPos;
    private RectTransform rectTransform;

    void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
    }

    private void OnEnable()
    {
        StartCoroutine(AnimationCoroutine());
    }

    private IEnumerator AnimationCoroutine()
    {
        float t = 0f;
        while (true)
        {
            if(t < 1f)
            {
                rectTransform.anchoredPosition = Vector2.Lerp(startingPos, endingPos, t);
            }
            else
            {
                // Past the end, the position holds for one frame before the loop restarts.
                t = 0f;
            }

            // Unscaled time keeps it moving even when timeScale is zero.
            t += Time.unscaledDeltaTime / animationTime;

            yield return new WaitForEndOfFrame();
        }
    }
}
