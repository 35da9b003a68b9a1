/*
 * Rotates the attached object every frame about its own right axis, at a speed set in the
 * Inspector.
 */
using UnityEngine;

namespace EvbeRex.SuperSimpleSkybox.Runtime
{
    public class SetSunPosition : MonoBehaviour
    {
        [SerializeField]
        private float rotationSpeed = 10f;

        private void Update()
        {
            // Scaling by deltaTime gives rotationSpeed in degrees per second, so the default 10
            // turns a full circle in 36 seconds.
            transform.Rotate(transform.right * rotationSpeed * Time.deltaTime, Space.World);
        }
    }
}
