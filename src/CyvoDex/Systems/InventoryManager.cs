/*
 * Opens and closes the inventory screen from input. The inventory action toggles the screen, and
 * the back action can only close it. Opening pauses the game through PauseManager, rebuilds the
 * list of owned items by checking each loaded item asset against the savegame, and hands that list
 * to InventoryRenderer. Closing starts the unpause and hides the screen. inventoryOpen is the only
 * local record of whether the screen is showing, so opening and closing set it alongside their
 * events.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.Localization.SmartFormat.Utilities;

namespace CyvoDex.Systems
{

    public class InventoryManager : MonoBehaviour
    {
        private PlayerControls playerControls;
        private List<InventoryItemScriptableObject> currentInventory = new List<InventoryItemScriptableObject>();
        bool inventoryOpen;

        InventoryItemScriptableObject[] inventoryItemsList;

        InventoryRenderer inventoryRenderer;
        PauseManager pauseManager;

        [SerializeField] UnityEvent onInventoryOpen;
        [SerializeField] UnityEvent onInventoryClosed;

        private void Awake()
        {
            playerControls = new PlayerControls();
            // Each input callback is routed through a lambda to its handler.
            playerControls.UI.Back.performed += ctx => UserScapePerformed(ctx);
            playerControls.UI.Back.canceled += ctx => UserScapeCanceled(ctx);
            playerControls.Gameplay.Inventory.performed += ctx => UserIventoryPerformed(ctx);
            playerControls.Gameplay.Inventory.canceled += ctx => UserInventoryCanceled(ctx);

            inventoryRenderer = FindObjectOfType<InventoryRenderer>();
            pauseManager = FindObjectOfType<PauseManager>();
        }
        private void Start()
        {
            // Every item asset under the InventoryItems Resources folder is loaded here.
            // OpenInventory filters this full set on each opening instead of keeping an owned list
            // up to date.
            inventoryItemsList = Resources.LoadAll<InventoryItemScriptableObject>("InventoryItems/");
        }

        private void OnEnable()
        {
            // Both action maps are enabled together, so the inventory key and the back key both
            // reach this manager. OnDisable turns them off again.
            playerControls.Gameplay.Enable();
            playerControls.UI.Enable();
        }

        private void OnDisable()
        {
            playerControls.Gameplay.Disable();
            playerControls.UI.Disable();
        }

        private void UserScapePerformed(InputAction.CallbackContext context)
        {
            // Back only ever closes the inventory. While the inventory is closed it is ignored.
            if (!inventoryOpen)
            {
                return;
            }

            CloseInventory();
        }

        private void UserScapeCanceled(InputAction.CallbackContext context)
        {
        }


        private void UserIventoryPerformed(InputAction.CallbackContext context)
        {
            ToggleInventory();
        }

        private void UserInventoryCanceled(InputAction.CallbackContext context)
        {

        }

        private void ToggleInventory()
        {
            // The toggle is refused while the game is paused in any other mode. It goes through
            // when nothing is paused or when the current pause mode is InventoryMenu. That
            // includes the short delay after closing, during which PauseManager still reports the
            // game as paused.
            if (!pauseManager.CanManagePause(PauseMode.InventoryMenu))
            {
                return;
            }

            if (!inventoryOpen)
            {
                OpenInventory();
            }
            else
            {
                CloseInventory();
            }
        }


        private void OpenInventory()
        {
            onInventoryOpen.Invoke();
            inventoryOpen = true;
            pauseManager.PauseGameWithEffect(PauseMode.InventoryMenu);

            // The owned list is rebuilt from the savegame on each opening, so items gained since
            // the last opening appear.
            currentInventory.Clear();

            foreach (var item in inventoryItemsList)
            {
                if ( SavegameManager.Instance.IsItemInInventory(item) )
                {
                    currentInventory.Add(item);
                }
            }

            // InventoryRenderer keeps iterating this same list instance across frames while it
            // builds the previews.
            inventoryRenderer.Render(currentInventory);
        }

        private void CloseInventory()
        {
            onInventoryClosed.Invoke();
            inventoryOpen = false;
            // PauseManager restores time, cursor and sound at once, but only clears its paused
            // flag after the transition time.
            pauseManager.UnPauseGameWithEffect();
            inventoryRenderer.Close();
        }
    }
}
