/*
 * Sets the door panel's lights by swapping material slots 1 and 2 of its MeshRenderer, so the
 * renderer needs at least three materials. Locked gives plain green and emissive red, and unlocked
 * gives emissive green and plain red.
 */
using UnityEngine;

public class LockableDoorPanelLogic : MonoBehaviour
{
    [SerializeField] private Material green;
    [SerializeField] private Material greenEmisive;
    [SerializeField] private Material red;
    [SerializeField] private Material redEmisive;

    public void DoorLocked()
    {
        Material[] aux = GetComponent<MeshRenderer>().materials;
        aux[1] = green;
        aux[2] = redEmisive;
        GetComponent<MeshRenderer>().materials = aux;
    }

    public void DoorUnlocked()
    {
        Material[] aux = GetComponent<MeshRenderer>().materials;
        aux[1] = greenEmisive;
        aux[2] = red;
        GetComponent<MeshRenderer>().materials = aux;
    }
}
