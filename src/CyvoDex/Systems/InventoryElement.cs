/*
 * Holds the local pose that an item model is given under the inventory preview camera.
 */
using UnityEngine;

namespace CyvoDex.Systems
{
    public class InventoryElement: MonoBehaviour
    {
        public Vector3 localPosition;
        public Quaternion localRotation;
    }
}
