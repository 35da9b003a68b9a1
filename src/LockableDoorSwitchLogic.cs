/*
 * Links a switch to an electronic door. Clicking it plays a sound, tweens the switch to -90
 * degrees on x over one second, unlocks the door and disables its collider. A door that does not
 * start LOCKED, or one unlocked or opened elsewhere, triggers the same press silently because clip
 * is cleared first.
 */
using DG.Tweening;
using CyvoDex.Interactables;
using UnityEngine;

public class LockableDoorSwitchLogic : InteractableObject
{
    [SerializeField] private ElectronicLockacleDoorLogic lockacleDoorLogic;
    [SerializeField] private Transform switchObj;
    [SerializeField] private AudioSource audioSource;
    [SerializeField] private AudioClip clip;

    private bool switchPressed;

    protected override void Start()
    {
        base.Start();

        lockacleDoorLogic.onDoorOpen.AddListener(OpenDoorByEvent);
        lockacleDoorLogic.onDoorUnlocked.AddListener(OpenDoorByEvent);
        
        if (lockacleDoorLogic.doorStatus == ElectronicLockacleDoorLogic.DoorStatus.LOCKED)
        {
            lockacleDoorLogic.DoorLocked();
            onClick.AddListener(InteractionSwitch);
        }
        else
        {
            clip = null;
            InteractionSwitch();
        }
    }

    private void OnDestroy()
    {
        onClick.RemoveListener(InteractionSwitch);
        lockacleDoorLogic.onDoorOpen.RemoveListener(OpenDoorByEvent);
        lockacleDoorLogic.onDoorUnlocked.RemoveListener(OpenDoorByEvent);
    }
    
    private void InteractionSwitch()
    {
        // Set first because DoorUnlocked below fires onDoorUnlocked, which calls OpenDoorByEvent,
        // and this flag stops that call from pressing the switch again.
        switchPressed = true;
        
        if (clip != null)
        {
            audioSource.PlayOneShot(clip);
        }
            
        Vector3 rotation = switchObj.eulerAngles;
        rotation.x = -90;
        switchObj.DORotate(rotation, 1);
        lockacleDoorLogic.DoorUnlocked();

        GetComponent<Collider>().enabled = false;
    }

    private void OpenDoorByEvent()
    {
        if (!switchPressed)
        {
            clip = null;
            InteractionSwitch();
        }
    }

    
    
}
