/*
 * Sets the Outliner on the same GameObject to match the stored outline preference on Start, and
 * does nothing while gameSettings is null. CheckOutline can be called again later to re-sync it.
 */
using EPOOutline;
using UnityEngine;

public class OutlineInit : MonoBehaviour
{
    protected Outliner outliner;
    void Awake()
    {
        outliner = GetComponent<Outliner>();
    }
    void Start()
    {
        CheckOutline();
    }

    public void CheckOutline()
    {
        if (SettingsManager.Instance.gameSettings != null)

            outliner.enabled = SettingsManager.Instance.gameSettings.outline;
    }
}
