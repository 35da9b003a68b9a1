/*
 * Keeps the stun effect 0.3 units above its rat, updating in LateUpdate after the frame's Update
 * calls have run.
 */
using UnityEngine;

public class StunPosition : MonoBehaviour
{
    public Transform ratTransform;

    private void LateUpdate()
    {
        transform.position = ratTransform.position + Vector3.up * .3f;
    }
}
