/*
 * Which menu or canvas requests a pause; PauseMenu uses the PauseMenu mode.
 */
namespace CyvoDex.Systems
{
    public enum PauseMode
    {
        PauseMenu,
        InventoryMenu,
        ReadingMenu,
        InGameCanvas,
    }
}
