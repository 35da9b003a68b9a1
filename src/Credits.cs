/*
 * Auto-scrolling credits panel: enabling it starts a coroutine that scrolls from top to bottom,
 * waits, then closes the panel and selects the back button. A Back input closes it early the same
 * way. Closing through SetActive(false) runs OnDisable, which stops the coroutine and the UI input
 * map.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class Credits : MonoBehaviour
{
    public Scrollbar scrollbar;
    public float timeToScroll;
    protected PlayerControls playerControls;
    protected bool userBack;
    protected IEnumerator creditsCoroutine;

    [SerializeField]
    protected GameObject buttonOnBack;

    private void Awake()
    {
        playerControls = new PlayerControls();
        playerControls.UI.Back.performed += ctx => userBack = ctx.ReadValueAsButton();
        playerControls.UI.Back.canceled += ctx => userBack = false;
    }

    private void Update()
    {
        if(userBack)
        {
            // Resets to the top so the next opening starts from the beginning.
            scrollbar.value = 1;
            StopCoroutine(creditsCoroutine);
            gameObject.SetActive(false);
            EventSystem.current.SetSelectedGameObject(buttonOnBack);
        }
    }

    private void OnEnable()
    {
        playerControls.UI.Enable();
        creditsCoroutine = CreditsCoroutine();
        StartCoroutine(creditsCoroutine);
    }

    private void OnDisable()
    {
        StopCoroutine(creditsCoroutine);
        playerControls.UI.Disable();
    }

    private IEnumerator CreditsCoroutine()
    {
        scrollbar.value = 1;
        yield return new WaitForSeconds(.1f);
        while(scrollbar.value > 0f)
        {
            // Moves by 1/timeToScroll per second; with timeToScroll 40 the full scroll takes about
            // 40 seconds.
            scrollbar.value -= Time.deltaTime / timeToScroll;
            yield return new WaitForEndOfFrame();
        }
        // Holds the end of the credits on screen for 8 seconds before closing.
        yield return new WaitForSeconds(8);
        scrollbar.value = 1;
        gameObject.SetActive(false);
        EventSystem.current.SetSelectedGameObject(buttonOnBack);
    }
}
