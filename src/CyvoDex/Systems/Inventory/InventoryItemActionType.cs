/*
 * The two inventory changes an InventoryItemAction can perform: add or remove.
 */
namespace CyvoDex.Systems.Inventory
{
    public enum InventoryItemActionType
    {
        ADD,
        REMOVE
    }
}
