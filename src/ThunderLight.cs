/*
 * Plays thunder once per object: a vibration, a sound, then a light that toggles on and off on a
 * timer before switching off.
 */
using System.Collections;
using UnityEngine;

public class ThunderLight : MonoBehaviour
{
    private Light light;
    private AudioSource audioSource;

    /// <summary>
    /// This count is static, so all ThunderLight instances share one flash sequence counter.
    /// </summary>
    public static int currentCount;
    private int lightCounter = 4;

    private bool picked;

    private void Awake()
    {
        audioSource = GetComponent<AudioSource>();
        light = GetComponent<Light>();
        light.intensity = 5;
        light.enabled = false;
    }

    public void Appear()
    {
        // picked makes Appear work only the first time it is called.
        if (!picked)
        {
            GamepadManager.Instance.LongVibration();
            picked = true;
            audioSource.Play();
            StartCoroutine(Thundering());
        }
    }
    IEnumerator Thundering()
    {
        float duration = 0.5f;

        // On even counts the wait is 0.5 s, and on odd counts it is 0.1 s.
        if(currentCount % 2 != 0)
        {
            duration = 0.1f;
        }

        yield return new WaitForSeconds(duration);
        // Starting from 0, the light toggles at counts 0 to 3: on, off, on, off. That gives two
        // flashes, then the count resets to 0.
        if (currentCount < lightCounter)
        {
            light.enabled = !light.enabled;
            currentCount++;

            StartCoroutine(Thundering());
        }
        else
        {
            light.enabled = false;
            currentCount = 0;
        }


    }
}
