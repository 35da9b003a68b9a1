/*
 * Tracks whether the player uses a controller or a keyboard and announces each switch through a C#
 * event and two GameEvents. Awake seeds the state from the PlayerInput's current control scheme,
 * and later InputUser scheme changes update it. Removing any device pauses the game when a
 * PauseMenu exists.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Users;
using CyvoDex.Systems;

public class PlayerDeviceManager : MonoBehaviour
{
    public GameEvent onControllerChanged;
    public GameEvent onKeyboardChanged;
    public PlayerDevices currentDevice;
    public event EventHandler<PlayerDevices> DeviceChanged;

    private void OnEnable()
    {
        InputUser.onChange += onInputDeviceChange;
        InputSystem.onDeviceChange += onInputSystemChange;
    }

    private void OnDisable()
    {
        InputUser.onChange -= onInputDeviceChange;
        InputSystem.onDeviceChange -= onInputSystemChange;
    }
    void Awake()
    {
        PlayerInput player = FindObjectOfType<PlayerInput>();
        TriggerEvent(player.currentControlScheme);
    }
    /// <summary>
    /// Only a scheme named exactly "Controllers" or one containing "Keyboard" is handled; any other
    /// name leaves currentDevice and all events untouched.
    /// </summary>
    protected void TriggerEvent(string newDevice)
    {
        if (newDevice.Equals("Controllers"))
        {
            // Listeners run before currentDevice is updated, so during the call it still holds the
            // previous device.
            DeviceChanged?.Invoke(this, PlayerDevices.CONTROLLER);
            onControllerChanged.Raise();
            Cursor.visible = false;
            currentDevice = PlayerDevices.CONTROLLER;
        }
        else if (newDevice.Contains("Keyboard"))
        {
            DeviceChanged?.Invoke(this, PlayerDevices.KEYBOARD);
            onKeyboardChanged.Raise();
            currentDevice = PlayerDevices.KEYBOARD;
        }
    }
    void onInputDeviceChange(InputUser user, InputUserChange change, InputDevice device)
    {
        if (change == InputUserChange.ControlSchemeChanged)
            TriggerEvent(user.controlScheme.Value.name);
    }
    void onInputSystemChange(InputDevice device, InputDeviceChange change)
    {
        if(change == InputDeviceChange.Removed)
        {
            Debug.Log("Device removed: " + device);
            if (FindObjectOfType<PauseMenu>() != null)
                FindObjectOfType<PauseMenu>().PauseGame();
        }
    }
}
