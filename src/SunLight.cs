/*
 * Animates a directional light over one day. A progress value from 0 to 1 drives the light and
 * ambient colours from gradients, the sky dome emission, rotation, position and a DayStatus. An
 * optional night phase then tilts the light down. Progress is kept between calls, so each
 * transition continues from where the last one stopped. Other methods swap the skybox and toggle
 * the dome.
 */
using System.Collections;
using UnityEngine;

public class SunLight : MonoBehaviour
{
    private Quaternion originalRotation;
    public DayStatus dayStatus;
    public Vector3 finalRotation;
    public Vector3 finalPosition;
    protected Vector3 originalPosition;
    public float finalIntensity;

    public Gradient gradient;
    [GradientUsage(true)] public Gradient ambientGradient;

    private Light sunlight;
    public MeshRenderer skyDome;

    public float alphaDome;
    private Color tempColor = Color.black;

    public GameObject stars;

    private Material originalSkybox;

    private void Awake()
    {
        // Awake fetches the Light before Start calls EvaluateGradients, which writes to it.
        sunlight = GetComponent<Light>();
        sunlight.enabled = true;

        originalSkybox = RenderSettings.skybox;
    }

    private void Start()
    {
        originalRotation = transform.rotation;
        originalPosition = transform.position;

        // Applies the start-of-day colours before any transition runs.
        EvaluateGradients(0);
    }

    public float originalIntensity = 1;
    /// <summary>
    /// This is the day progress from 0 to 1. It is shared by every DayNightCicle run and is not
    /// reset here.
    /// </summary>
    private float dayTransitionDelta = 0;
    private float nightTransitionDelta = 0;
    public float transitionTime = 10;

    public void SetMatchTime(float seconds)
    {
        transitionTime = seconds;
    }
    public void StartDayNightCicle()
    {
        sunlight.intensity = originalIntensity;
        StartCoroutine(DayNightCicle(1, transitionTime, true));
    }
    public void ChangeSkybox(Material newSkybox)
    {
        RenderSettings.skybox = newSkybox;
    }

    public void ResetSkybox()
    {
        RenderSettings.skybox = originalSkybox;
    }

    public void DeactivateSkydome()
    {
        skyDome.enabled = false;
    }

    public void ActivateSkydome()
    {
        skyDome.enabled = true;
    }
    protected void EvaluateGradients(float t)
    {
        sunlight.color = gradient.Evaluate(t);
        RenderSettings.ambientLight = ambientGradient.Evaluate(t);

        // The dome uses the ambient colour, with its alpha replaced by alphaDome.
        tempColor = ambientGradient.Evaluate(t);
        tempColor.a = alphaDome;

        skyDome.material.SetColor("_EmissionColor", tempColor);
    }

    public void SkipToDawn()
    {
        // Example: from progress 0, reaching 0.9 in 0.05 s means a rate of 18 per second, so the
        // scene jumps to dusk almost at once.
        TransitionDayUntil(0.9f, 0.05f);
    }

    public void TransitionDayUntil(float percentageOfTheDay, float timeInSeconds)
    {
        // A running transition started here is stopped first, so two runs do not advance the
        // shared progress at the same time.
        if(dayLightcoroutine != null)
        {
            StopCoroutine(dayLightcoroutine);
        }

        dayLightcoroutine = DayNightCicle(percentageOfTheDay, timeInSeconds, false);
        StartCoroutine(dayLightcoroutine);
    }
    private IEnumerator dayLightcoroutine;

    private IEnumerator DayNightCicle(float transitionEndValue, float transitionEndTime, bool includeNightCycle)
    {
        // The rate is the remaining distance divided by the time. Example: from 0.3 to 1 over 10 s
        // gives 0.07 per second. If progress is already at or past the target, the loop below is
        // skipped.
        float transitionFactor = (transitionEndValue - dayTransitionDelta) / transitionEndTime;

        while (dayTransitionDelta < transitionEndValue)
        {
            dayTransitionDelta += Time.deltaTime * transitionFactor;
            // The clamp stops progress from overshooting the target on a long frame.
            dayTransitionDelta = Mathf.Clamp(dayTransitionDelta, 0, transitionEndValue);

            EvaluateGradients(dayTransitionDelta);

            transform.rotation = Quaternion.Lerp(originalRotation, Quaternion.Euler(0, 0, 0), dayTransitionDelta);
            transform.position = Vector3.Lerp(originalPosition, finalPosition, dayTransitionDelta);

            // Progress below 0.1 leaves dayStatus as it was. Example: 0.5 gives DAY, 0.8 gives
            // DUSK and 0.97 gives NIGHT.
            if (dayTransitionDelta >= 0.1f && dayTransitionDelta < 0.6f)
            {
                dayStatus = DayStatus.DAY;
            }            
            else if(dayTransitionDelta >= 0.6f && dayTransitionDelta < 0.96f)
            {
                dayStatus = DayStatus.DUSK;           
            }
            else if (dayTransitionDelta >= 0.96)
            {
                dayStatus = DayStatus.NIGHT;
            }


            yield return new WaitForEndOfFrame();
        }

        if (includeNightCycle)
        {
            // The current rotation becomes the new starting point, so the night tilt begins where
            // the day ended.
            originalRotation = transform.rotation;
            while (nightTransitionDelta < 1)
            {
                transform.rotation = Quaternion.Lerp(originalRotation, Quaternion.Euler(-20, 0, 0), nightTransitionDelta);
                // Dividing by 5 makes the tilt take about five seconds. The value is never reset,
                // so a later night phase skips this loop.
                nightTransitionDelta += Time.deltaTime / 5;

                yield return new WaitForEndOfFrame();
            }
        }
    }
}
