/*
 * Drives the on-screen prompts, the completion panel and a full-screen fade. Each panel is shown
 * or hidden by setting its Animator's Show and Hide bools to opposite values. Pausing hides the
 * prompt panels by scaling them to zero, which works whatever state their animators are in. The
 * fade image is tweened with DOTween.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;

public class CanvasManager : MonoBehaviour
{
    public GameObject keepPressPanel;
    public GameObject pressPanel;
    public GameObject difficultyPanel;
    [SerializeField] Image fadeScreen;
    [SerializeField] GameObject pausePanel;
    public GameObject completePanel;
    /// <summary>
    /// Duration in seconds of each fade tween.
    /// </summary>
    public float timeToFade = 5;

    private void Start()
    {
        // Fades from the image's current color to clear, so a black image at scene start reveals
        // the scene over timeToFade seconds.
        HideFadeScreen();
    }

    public void OnGamePaused()
    {
        keepPressPanel.transform.localScale = Vector3.zero;
        pressPanel.transform.localScale = Vector3.zero;
    }

    public void OnGameResumed()
    {
        keepPressPanel.transform.localScale = Vector3.one;
        pressPanel.transform.localScale = Vector3.one;
    }

    public void ShowInteract(string text)
    {
        // Writes into the first 3D TextMeshPro found under the panel, not a UI text component.
        pressPanel.GetComponentInChildren<TextMeshPro>().text = text;
        pressPanel.GetComponent<Animator>().SetBool("Hide", false);
        pressPanel.GetComponent<Animator>().SetBool("Show", true);
    }

    public void HideInteract()
    {
        pressPanel.GetComponent<Animator>().SetBool("Show", false);
        pressPanel.GetComponent<Animator>().SetBool("Hide", true);
    }

    public void ShowKeepPress(string text)
    {
        keepPressPanel.GetComponentInChildren<TextMeshPro>().text = text;
        keepPressPanel.GetComponent<Animator>().SetBool("Hide", false);
        keepPressPanel.GetComponent<Animator>().SetBool("Show", true);
    }

    public void HideKeepPress()
    {
        keepPressPanel.GetComponent<Animator>().SetBool("Show", false);
        keepPressPanel.GetComponent<Animator>().SetBool("Hide", true);
    }

    public void HideFadeScreen()
    {
        fadeScreen.DOColor(Color.clear, timeToFade);
    }

    public void ShowFadeScreen()
    {
        fadeScreen.DOColor(Color.black, timeToFade);
    }

    public void ShowComplete()
    {
        completePanel.GetComponent<Animator>().SetBool("Show", true);
        completePanel.GetComponent<Animator>().SetBool("Hide", false);
        // Each call starts its own timer, so showing twice within 7 seconds leads to two hide
        // calls.
        StartCoroutine(AutoHideSubtitle());
    }

    public void HideComplete()
    {
        completePanel.GetComponent<Animator>().SetBool("Show", false);
        completePanel.GetComponent<Animator>().SetBool("Hide", true);
    }

    IEnumerator AutoHideSubtitle()
    {
        // The completion panel stays up for 7 seconds before hiding itself.
        yield return new WaitForSeconds(7);
        HideComplete();
    }
}
