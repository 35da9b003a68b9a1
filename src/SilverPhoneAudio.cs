/*
 * Plays a one-shot phone sound for call start, hang-up and new-task events on a shared
 * AudioSource, so consecutive clips can overlap.
 */
using UnityEngine;

public class SilverPhoneAudio : MonoBehaviour
{
    [SerializeField]
    private AudioSource audioSource;
    [SerializeField]
    private AudioClip onCallIncoming;
    [SerializeField]
    private AudioClip onHangout;
    [SerializeField]
    private AudioClip onNewTask;

    public void OnConversationStart()
    {
        audioSource.PlayOneShot(onCallIncoming);
    }

    public void OnConversationEnd()
    {
        audioSource.PlayOneShot(onHangout);
    }

    public void OnNewTask()
    {
        audioSource.PlayOneShot(onNewTask);
    }
}
