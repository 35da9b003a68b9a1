/*
 * Shows a saving indicator for two real-time seconds per ShowSaving call, unaffected by time
 * scale.
 */
using System.Collections;
using UnityEngine;

public class SavingUI : MonoBehaviour
{
    [SerializeField]
    protected GameObject image;

    public void ShowSaving()
    {
        StartCoroutine(SavingCoroutine());
    }

    protected IEnumerator SavingCoroutine()
    {
        image.SetActive(true);
        yield return new WaitForSecondsRealtime(2);
        image.SetActive(false);
    }
}
