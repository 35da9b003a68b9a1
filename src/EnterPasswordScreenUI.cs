/*
 * Appends keypad keys to a text field and checks it against correctPassword when the lengths
 * match. A match plays the Correct sound and raises onPasswordIsCorrect. A mismatch plays
 * IncorrectUI, clears the field and raises onPasswordIsIncorrect. Typing past the length restarts
 * the field with the last key and clears it after 12 seconds.
 */
using CyvoDex.Audio;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class EnterPasswordScreenUI : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI currentCode;

    [SerializeField]
    private string correctPassword = "0000";

    private IEnumerator waitCoroutine;

    public UnityEvent onStart;
    public UnityEvent onPasswordIsCorrect;
    public UnityEvent onPasswordIsIncorrect;
    private void Start()
    {
        onStart?.Invoke();
    }

    protected void OnMoreThanCorrectPassword(string lastKey)
    {
        currentCode.text = lastKey;
    }

    protected IEnumerator WaitCoroutine (float waitTime=12f)
    {
        yield return new WaitForSeconds(waitTime);
        OnMoreThanCorrectPassword("");
    }

    public void TypeValue(string val)
    {
        currentCode.text += val;

        // After a correct four-key code, a fifth key such as "7" replaces the whole text with "7".
        if (currentCode.text.Length > correctPassword.Length)
        {
            OnMoreThanCorrectPassword(val);
            if (waitCoroutine!=null)
            {
                StopCoroutine(waitCoroutine);
            }

            // Each overflow restarts the one 12-second timer, which then clears the field.
            waitCoroutine = WaitCoroutine(12f);
            StartCoroutine(waitCoroutine);
        }
        else if (currentCode.text.Length == correctPassword.Length)
        {
            if (currentCode.text.Equals(correctPassword))
            {
                AudioManager.Instance.UpdateSound(SoundEvent.Correct);
                if (waitCoroutine != null)
                {
                    StopCoroutine(waitCoroutine);
                }
                onPasswordIsCorrect?.Invoke();
            }
            else
            {
                AudioManager.Instance.UpdateSound(SoundEvent.IncorrectUI);
                OnMoreThanCorrectPassword("");
                onPasswordIsIncorrect?.Invoke();
            }
        }
    }
}
