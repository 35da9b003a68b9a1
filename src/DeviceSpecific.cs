/*
 * Fires one of two UnityEvents, depending on whether the active input device equals the configured
 * one. It does this once at Start from the manager's current device and again on every
 * DeviceChanged notification.
 */
using UnityEngine;
using UnityEngine.Events;

public class DeviceSpecific : MonoBehaviour
{
    [Header("Device Settings")]
    public PlayerDevices deviceSpecific;
    protected PlayerDeviceManager playerDeviceManager;
    [Header("Events")]
    public UnityEvent onMatch;
    public UnityEvent onNotMatch;
    private void Awake()
    {
        playerDeviceManager = FindObjectOfType<PlayerDeviceManager>();
    }
    private void Start()
    {
        // Subscribing in Start, after the scene's Awakes, means the manager has already set
        // currentDevice from the player's control scheme.
        playerDeviceManager.DeviceChanged += OnDeviceChanged;
        TriggerEvents(playerDeviceManager.currentDevice);
    }
    protected void TriggerEvents(PlayerDevices device)
    {
        if(deviceSpecific == device)
        {
            onMatch.Invoke();
        }
        else
        {
            onNotMatch.Invoke();
        }
    }
    protected void OnDeviceChanged(object sender,PlayerDevices device)
    {
        TriggerEvents(device);
    }
}
