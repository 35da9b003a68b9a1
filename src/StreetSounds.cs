/*
 * Loops ambient bird calls: each pass waits 5 to 19 seconds, plays a clip chosen by the sun's
 * current day status, waits for it to finish, then starts a fresh pass of itself.
 */
using System;
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

public class StreetSounds : MonoBehaviour
{
    public AudioSource birdSound;
    public AudioClip[] dayBird;
    public AudioClip[] nightBird;

    private SunLight dayTime;
    private void Start()
    {
        StartCoroutine(PlayBird());
        // Found after the coroutine starts, but SelectBird first runs only after the initial wait
        // of at least five seconds.
        dayTime = FindObjectOfType<SunLight>();
    }

    private IEnumerator PlayBird()
    {
        yield return new WaitForSeconds(Random.Range(5, 20));

        birdSound.clip = SelectBird();
        birdSound.Play();

        yield return new WaitWhile(() => birdSound.isPlaying);
        StartCoroutine(PlayBird());
    }

    private AudioClip SelectBird()
    {
        // DayStatus values below DUSK count as day.
        if (dayTime.dayStatus < DayStatus.DUSK) // Day
        {
            return dayBird[Random.Range(0, dayBird.Length)];
        }

        // Night
        return nightBird[Random.Range(0, nightBird.Length)];
    }
}
