/*
 * Stops the coroutine stored in main_Coroutine when this object is destroyed.
 */
using System.Collections;
using UnityEngine;

public class ChangeMaterialsCoroutine : MonoBehaviour
{
    protected IEnumerator main_Coroutine;

    private void OnDestroy()
    {
        StopCoroutine(main_Coroutine);            
    }
}
