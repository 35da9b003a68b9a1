/*
 * Applies one configured inventory change each time PerformAction is called. The serialized action
 * type picks the branch: it shows an add or remove notification with the item's localized title,
 * then updates the saved inventory through the SavegameManager singleton. The notification manager
 * is found once in Awake, so a NotificationManager must already be in the scene when this object
 * wakes.
 */
using CyvoDex.UI;
using UnityEngine;

namespace CyvoDex.Systems.Inventory
{
    public class InventoryItemAction : MonoBehaviour
    {
        [SerializeField] InventoryItemActionType actionType;
        [SerializeField] InventoryItemScriptableObject inventoryItem;

        protected NotificationManager notificationManager;

        private void Awake()
        {
            notificationManager = FindObjectOfType<NotificationManager>();
        }

        /// <summary>
        /// The notification is sent before the save call, so the message uses the title even if the
        /// item's save state changes.
        /// </summary>
        public void PerformAction()
        {
            if (actionType == InventoryItemActionType.ADD)
            {
                notificationManager.AddItemInInventory(inventoryItem.title.GetLocalizedString());
                SavegameManager.Instance.SaveItemInInventory(inventoryItem);
            }
            else if (actionType == InventoryItemActionType.REMOVE)
            {
                notificationManager.RemoveItemInInventory(inventoryItem.title.GetLocalizedString());
                SavegameManager.Instance.RemoveItemFromInventory(inventoryItem);
            }
        }
    }
}
