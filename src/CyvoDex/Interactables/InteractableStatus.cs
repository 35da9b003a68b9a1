/*
 * Two states an interactable can be in: idle or hovered.
 */
namespace CyvoDex.Interactables
{
    public enum InteractableStatus
    {
        IDLE,
        HOVER
    }
}
