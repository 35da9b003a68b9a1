/*
 * A stopwatch that counts elapsed milliseconds, scaled by a speed multiplier. A per-frame
 * coroutine advances it while running. It shows the time left in the match as minutes and seconds,
 * both on a text field and in the log. OnEnable resets it and starts the loop. Play and Stop only
 * switch whether it advances.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;

public class TimeSystem : MonoBehaviour
{
    /// <summary>
    /// A negative multiplier makes the clock run backward. Zero freezes it, and then the movement
    /// checks both return false.
    /// </summary>
    public double multiplier = 1;

    private double time_elapsed, time_begin;

    private bool running;

    private DateTime begin;

    int currentMatchTime; 

    public TextMeshProUGUI text;

    public bool debug;

    void OnEnable()
    {
        begin = new DateTime();

        Reset();

        StartCoroutine(checkTime());
    }

    public void Play()
    {
        running = true;
    }

    public void Stop()
    {
        running = false;
    }

    public void Reset()
    {
        // Only the elapsed time is cleared here. running is left unchanged, so a running clock
        // keeps counting from zero.
        time_elapsed = 0.0;
        time_begin = begin.ToUniversalTime().Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;

        PintTime();
    }

    [ContextMenu("Start")]
    void DebugPlay()
    {
        Play();
    }

    [ContextMenu("Stop")]
    void DebugStop()
    {
        Stop();
    }

    [ContextMenu("Reset")]
    void DebugReset()
    {
        Reset();
    }

    public double GetTime()
    {
        // Elapsed time is kept in milliseconds and returned in seconds.
        return time_elapsed / 1000;
    }

    public void SetMatchTime(int matchTime)
    {
        currentMatchTime = matchTime;
    }

    public string GetTimeString()
    {
        // Example: a match time of 90 with 30000 ms elapsed leaves 60000 ms.
        TimeSpan t = TimeSpan.FromMilliseconds(((currentMatchTime * 1000) - time_elapsed));
        // Only the minutes and seconds arguments are used, so 60000 ms shows as 01:00.
        return string.Format("{2:D2}:{3:D2}", t.Days, t.Hours, t.Minutes, t.Seconds);
    }

    public double getSpeed()
    {
        return multiplier;
    }

    public bool isMovingForward()
    {
        if (multiplier > 0)
        {
            return true;
        }
        return false;
    }

    public bool isMovingBackward()
    {
        if (multiplier < 0)
        {
            return true;
        }
        return false;
    }

    public void faster()
    {
        // Halving or doubling keeps the sign, so the direction does not change, and a multiplier
        // of 0 stays at 0.
        multiplier = multiplier * 2;
    }

    public bool isRunning()
    {
        return running;
    }

    public void slower()
    {
        multiplier = multiplier / 2;
    }

    public void PintTime()
    {
        string timeString = GetTimeString();

        if(text != null)
        {
            text.text = timeString;
        }

        if (debug)
        {
            Debug.Log(timeString);
        }
    }
    private IEnumerator checkTime()
    {
        while (true)
        {
            if (running)
            {
                // Example: a 0.016 s frame at multiplier 2 adds 32 ms.
                time_elapsed = time_elapsed + (Time.deltaTime * 1000) * multiplier;

                PintTime();
            }

            yield return new WaitForEndOfFrame();
        }
    }
}
