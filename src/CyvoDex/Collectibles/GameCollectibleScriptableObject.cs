/*
 * Asset holding a collectible's id, durosAmount, type and prefab; instances are created from the
 * editor's asset menu.
 */
using UnityEngine;

namespace CyvoDex.Collectibles {
    [CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/GameCollectible", order = 1)]
    public class GameCollectibleScriptableObject : ScriptableObject {
        public int id;
        public int durosAmount;
        public CollectibleType type;
        public GameObject prefab;
    }
}
