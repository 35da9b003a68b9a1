/*
 * Static events let code turn lights on or off without a reference to the listeners; raising one
 * with no subscribers does nothing.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class EventManager
{

    public static event Action turnLightsOn;
    public static event Action turnLightsOff;
    public static void TriggerTurnLightsOnEvent()
    {
        turnLightsOn?.Invoke();
    }

    public static void TriggerTurnLightsOffEvent()
    {
        turnLightsOff?.Invoke();
    }
}
