/*
 * Keeps one persistent object that drives the current gamepad's rumble motors through coroutines,
 * gated by the vibration setting in SettingsManager. Short and long pulses run fixed motor speeds
 * for a fixed realtime span, then zero the motors. KeepVibrating replaces any continuous rumble
 * stored in vibrateCoroutine, so only one of those runs at a time. StopVibrating ends that rumble
 * and zeroes the motors.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;

public class GamepadManager : MonoBehaviour
{
    public static GamepadManager Instance;
    private IEnumerator vibrateCoroutine;
    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }
    }

    public void ShortVibration()
    {
        StartCoroutine(ShortVibrationCoroutine());
    }
    protected IEnumerator ShortVibrationCoroutine()
    {
        if(SettingsManager.Instance.configSettings.vibration && Gamepad.current != null)
        {
            Gamepad.current.SetMotorSpeeds(0.1f, 0.5f);
            // Realtime waits keep the pulse length the same even when Time.timeScale is zero, as
            // in a pause.
            yield return new WaitForSecondsRealtime(0.2f);
            Gamepad.current.SetMotorSpeeds(0, 0);
        }
    }

    public void LongVibration()
    {
        StartCoroutine(LongVibrationCoroutine());
    }
    protected IEnumerator LongVibrationCoroutine()
    {
        if (SettingsManager.Instance.configSettings.vibration && Gamepad.current != null)
        {
            Gamepad.current.SetMotorSpeeds(1f, 2f);
            yield return new WaitForSecondsRealtime(0.5f);
            Gamepad.current.SetMotorSpeeds(0, 0);
        }
    }

    public void StopVibrating()
    {
        if (vibrateCoroutine != null) StopCoroutine(vibrateCoroutine);
        if(Gamepad.current != null) Gamepad.current.SetMotorSpeeds(0, 0);
    }
    public void KeepVibrating(float left, float right)
    {
        if (vibrateCoroutine != null) StopCoroutine(vibrateCoroutine);
        vibrateCoroutine = VibrateCoroutine(left, right);
        StartCoroutine(vibrateCoroutine);
    }

    private IEnumerator VibrateCoroutine(float left, float right)
    {
        float t = 0;
        float alternator = -0.01f;
        // t adds scaled frame time, so the loop lasts about ten seconds of game time and does not
        // advance while timeScale is zero.
        while(t < 10) {
            if (SettingsManager.Instance.configSettings.vibration && Gamepad.current != null)
            {
                Gamepad.current.SetMotorSpeeds(left + alternator, right + alternator);
            }
            t += Time.deltaTime;
            // Flipping the sign each frame nudges both motors by 0.01 down then up; for example,
            // left 0.5 gives 0.49, 0.51, 0.49.
            alternator *= -1;
            yield return new WaitForEndOfFrame();
        }

        // The motors stop once the time is up, and the field is cleared so StopVibrating does not
        // try to stop a finished coroutine.
        if (Gamepad.current != null) Gamepad.current.SetMotorSpeeds(0, 0);
        vibrateCoroutine = null;
    }
}
