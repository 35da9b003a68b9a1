/*
 * Copies the saved post-processing setting onto the attached camera's URP data each time the
 * component is enabled after a savegame has loaded.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal;

public class PostProcessingInit : MonoBehaviour
{
    private Camera camera;

    private void Awake()
    {
        camera = GetComponent<Camera>();
    }

    private void OnEnable()
    {
        // Without a loaded savegame, the camera keeps whatever post-processing flag it already
        // had.
        if (SettingsManager.Instance != null && SettingsManager.Instance.isSavegameLoaded)
        {
            CheckPostProcessing();
        }
    }

    public void CheckPostProcessing()
    {
        camera.GetComponent<UniversalAdditionalCameraData>().renderPostProcessing = SettingsManager.Instance.configSettings.postProcessingSettings;
    }
}
