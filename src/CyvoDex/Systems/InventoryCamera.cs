/*
 * Renders one preview image at a time from a camera that stays disabled between renders.
 * RenderElement creates a new 256x256 ARGB32 render texture on every call and renders into it.
 * FinishRender switches the camera off again.
 */
using UnityEngine;

namespace CyvoDex.Systems
{
    public class InventoryCamera : MonoBehaviour
    {
        [SerializeField] private Camera renderCamera;

        private void Awake()
        {
            renderCamera.enabled = false;
            renderCamera.clearFlags = CameraClearFlags.SolidColor;
            // The clear background leaves pixels transparent wherever the model does not cover
            // them.
            renderCamera.backgroundColor = Color.clear;
        }

        public RenderTexture RenderElement()
        {
            renderCamera.enabled = true;

            RenderTexture newRenderTexture = new RenderTexture(256, 256, 32, RenderTextureFormat.ARGB32);

            newRenderTexture.Create();

            renderCamera.targetTexture = newRenderTexture;
            renderCamera.Render();

            return newRenderTexture;
        }

        public void FinishRender()
        {
            renderCamera.enabled = false;
        }
    }
}
