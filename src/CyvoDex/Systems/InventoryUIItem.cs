/*
 * Shows one entry in the inventory grid: an item's title and a preview image copied from a render
 * texture. Clicking the entry sends the item's localized title and description to
 * InventoryRenderer. RenderElement has to run before any click, because it sets both the item and
 * the renderer that OnClick uses.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace CyvoDex.Systems
{
    public class InventoryUIItem : MonoBehaviour
    {
        private InventoryItemScriptableObject inventoryItem;

        [SerializeField] TextMeshProUGUI title;
        [SerializeField] Button button;
        [SerializeField] RawImage image;

        InventoryRenderer inventoryRender;

        private void Awake()
        {
            // A click on the button shows this entry's item in the renderer's text area.
            button.onClick.AddListener(() => OnClick());
        }

        private void OnDestroy()
        {
            button.onClick.RemoveListener(() => OnClick());

            // The preview texture and material made in RenderElement belong to this entry.
            if (inventoryItem != null)
            {
                Destroy(image.texture);
                Destroy(image.material);
            }
        }

        public void RenderElement(InventoryItemScriptableObject element, RenderTexture texture, InventoryRenderer inventoryRenderer)
        {
            // Size and format match InventoryCamera's 256x256 ARGB32 render texture, as
            // Graphics.CopyTexture needs for a direct copy. Keeping a copy here lets the caller
            // destroy the render texture at once.
            var finalTexture = new Texture2D(256, 256, TextureFormat.ARGB32, false);
            Graphics.CopyTexture(texture, finalTexture);

            inventoryItem = element;
            image.enabled = true;
            image.texture = finalTexture;
            // Each entry instantiates its own copy of the InventoryRenderer material, so setting
            // its mainTexture does not change the other entries.
            image.material = Instantiate(Resources.Load("InventoryRenderer")) as Material;
            image.material.mainTexture = finalTexture;
            title.text = element.title.GetLocalizedString();
            inventoryRender = inventoryRenderer;
        }

        public void SetSelectedElement()
        {
            // Makes this entry's button the selected object in the current EventSystem.
            EventSystem.current.SetSelectedGameObject(button.gameObject);
        }

        public void OnClick()
        {
            inventoryRender.SetTitleAndDesc(inventoryItem.title.GetLocalizedString(), inventoryItem.desc.GetLocalizedString());
        }
    }
}
