/*
 * Runs an electronic door. A private locked flag decides whether a click on the linked
 * interactable plays the locked animation or opens the door, and LockableDoorPanelLogic shows that
 * state. Start subscribes the click handler and applies the inspector's doorStatus, and fires the
 * click itself when the door should start open. Other objects call DoorLocked, DoorUnlocked or
 * OpenDoorByCheckpoint, and they can listen to onDoorUnlocked and onDoorOpen.
 */
using System.Collections.Generic;
using CyvoDex.Interactables;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Localization;
using UnityEngine.Localization.SmartFormat.PersistentVariables;
using UnityEngine.Localization.Tables;

public class ElectronicLockacleDoorLogic : MonoBehaviour
{
    public enum DoorStatus
    {
        LOCKED,
        UNLOCKED,
        OPEN
    }


    public DoorStatus doorStatus;
    [SerializeField] private LockableDoorPanelLogic doorPanelLogic;
    [SerializeField] private InteractableObject interactabledoor;
    [SerializeField] private List<Animator> doorAnimators;
    [SerializeField] private Collider interactableCollider;
    [SerializeField] private AudioClip doorLockedClip;
    [SerializeField] private AudioClip openDoorClip;
    /// <summary>
    /// False by default, so a click opens the door until DoorLocked is called, even when doorStatus
    /// is LOCKED.
    /// </summary>
    private bool doorLocked;

    private readonly string OPEN_DOOR = "Open";
    private readonly string BLOKED_DOOR = "OpenLocked";

    [SerializeField] public UnityEvent onDoorUnlocked;
    [SerializeField] public UnityEvent onDoorOpen;

    private void Start()
    {
        switch (doorStatus)
        {
            case DoorStatus.LOCKED:
                interactabledoor.onClick.AddListener(InteractionDoor);
                break;
            case DoorStatus.UNLOCKED:
                interactabledoor.onClick.AddListener(InteractionDoor);
                DoorUnlocked();
                break;
            case DoorStatus.OPEN:
                interactabledoor.onClick.AddListener(InteractionDoor);
                // Firing the click runs InteractionDoor now, and because doorStatus is OPEN it
                // clears each audio clip, so the door starts open without sound.
                interactabledoor.onClick.Invoke();
                interactabledoor.useOutline = false;
                break;
        }
    }

    private void OnDestroy()
    {
        interactabledoor.onClick.RemoveListener(InteractionDoor);
    }

    private void InteractionDoor()
    {
        if (doorLocked)
        {
            foreach (var anim in doorAnimators)
            {
                anim.gameObject.GetComponent<AudioSource>().clip = doorLockedClip;
                // Each animator's AudioSource gets the locked clip before the trigger, so every
                // door animator must carry an AudioSource.
                anim.SetTrigger(BLOKED_DOOR);
            }
        }
        else
        {
            foreach (var anim in doorAnimators)
            {
                if (doorStatus == DoorStatus.OPEN)
                    anim.gameObject.GetComponent<AudioSource>().clip = null;
                else
                    anim.gameObject.GetComponent<AudioSource>().clip = openDoorClip;

                anim.SetTrigger(OPEN_DOOR);
            }

            onDoorOpen?.Invoke();
            interactableCollider.enabled = false;
        }
    }

    public void DoorLocked()
    {
        doorLocked = true;
        doorPanelLogic.DoorLocked();
        interactabledoor.disableOutlineOnClick = false;
    }

    [ContextMenu("Unlocked Door")]
    public void DoorUnlocked()
    {
        doorLocked = false;
        doorPanelLogic.DoorUnlocked();
        interactabledoor.disableOutlineOnClick = true;
        onDoorUnlocked?.Invoke();
    }

    [ContextMenu("Open Door By Checkpoint")]
    public void OpenDoorByCheckpoint()
    {
        // Setting OPEN before the click makes InteractionDoor clear the audio clips, so a
        // checkpoint restore opens the door silently.
        doorStatus = DoorStatus.OPEN;
        DoorUnlocked();
        interactabledoor.onClick.Invoke();
        interactabledoor.useOutline = false;
    }
}
