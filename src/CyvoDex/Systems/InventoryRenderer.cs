/*
 * Shows the inventory panel with one grid entry per item, each with a rendered preview of the
 * item's model. Render clears the previous grid and previews, fills the text area from the first
 * item, and starts a coroutine that builds the entries over several frames. For each item, the
 * coroutine places the item's prefab under a single shared preview camera, renders it to a
 * texture, and passes that texture to a new InventoryUIItem. It then removes the model again.
 * Entries later update the text area through SetTitleAndDesc.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace CyvoDex.Systems
{
    public class InventoryRenderer : MonoBehaviour
    {
        [SerializeField] GameObject container;
        [SerializeField] GameObject gridPanel;
        [SerializeField] GameObject gridElement;

        [SerializeField] TextMeshProUGUI titleText;
        [SerializeField] TextMeshProUGUI descText;

        [SerializeField] GameObject cameraPrefab;

        InventoryCamera renderCamera;

        private void Awake()
        {
            container.SetActive(false);
            // One preview camera is created per renderer and reused for every item. Models are
            // parented to it, which is how Render finds leftover models.
            renderCamera = Instantiate(cameraPrefab).GetComponent<InventoryCamera>();
            renderCamera.enabled = false;
        }

        public void Render(List<InventoryItemScriptableObject> currentInventory)
        {
            titleText.text = "";
            descText.text = "";

            foreach (Transform child in gridPanel.transform)
            {
                Destroy(child.gameObject);
            }

            // A render still running from an earlier opening is stopped and its model removed, so
            // it adds no entries and no model to these previews.
            StopAllCoroutines();
            foreach (InventoryElement element in renderCamera.GetComponentsInChildren<InventoryElement>())
            {
                // Destroy only takes effect after the current frame, so the model is first shrunk
                // to zero scale to keep it out of any render before then.
                element.transform.localScale = Vector3.zero;
                Destroy(element.gameObject);
            }

            StartCoroutine(RenderCoroutine(currentInventory));
            // The text shows the first item at once, because its grid entry only appears in a
            // later frame.
            if (currentInventory.Count>0)
            {
                SelectElement(currentInventory[0]);
            }
            container.SetActive(true);
        }

        private IEnumerator RenderCoroutine(List<InventoryItemScriptableObject> currentInventory)
        {
            bool first = true;
            renderCamera.enabled = true;
            foreach (var element in currentInventory)
            {
                var newElement = Instantiate(gridElement, gridPanel.transform).GetComponent<InventoryUIItem>();
                // Only one model sits under the camera at a time. It is created here and destroyed
                // before the loop moves on to the next item.
                var currentElement = Instantiate(element.prefab, renderCamera.transform).GetComponent<InventoryElement>();
                currentElement.transform.SetLocalPositionAndRotation(currentElement.localPosition, currentElement.localRotation);
                yield return new WaitForEndOfFrame();
                
                // The render happens after the end-of-frame wait, with the model already placed at
                // its stored local pose.
                RenderTexture selectedRender = renderCamera.RenderElement();

                newElement.RenderElement(element, selectedRender, this);
                // The entry has already copied the pixels into its own Texture2D, so the render
                // texture can be destroyed straight away.
                Destroy(selectedRender);

                if (first)
                {
                    first = false;
                    // Only the first entry takes the UI selection, so navigation starts on the
                    // item whose text Render already showed.
                    newElement.SetSelectedElement();
                }

                // Shrunk for the same reason as in Render, since Destroy is deferred to the end of
                // the frame.
                currentElement.transform.localScale = Vector3.zero;
                Destroy(currentElement.gameObject);
                renderCamera.FinishRender();
                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// Called by a clicked grid entry with strings that are already localized.
        /// </summary>
        public void SetTitleAndDesc(string title, string text)
        {
            titleText.text = title;
            descText.text = text;
        }

        /// <summary>
        /// Used only for the first item, before its grid entry exists.
        /// </summary>
        void SelectElement(InventoryItemScriptableObject item)
        {
            titleText.text = item.title.GetLocalizedString();
            descText.text = item.desc.GetLocalizedString();
        }

        public void Close()
        {
            container.SetActive(false);
        }

    }
}
