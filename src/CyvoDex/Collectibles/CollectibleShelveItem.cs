/*
 * Hides this shelf object unless the save data marks its collectible as collected, checking at
 * Start if a save is already loaded, otherwise when OnSavegameLoaded is called.
 */
using UnityEngine;
using CyvoDex.Systems;

namespace CyvoDex.Collectibles {
    public class CollectibleShelveItem : MonoBehaviour {

        [SerializeField] private GameCollectibleScriptableObject collectibleSO;
        private void Start() {
            if (SavegameManager.Instance.isSavegameLoaded) {
                OnSavegameLoaded();
            }
        }

        public void OnSavegameLoaded() {
            if (!SavegameManager.Instance.IsThisCollectibleCollected(collectibleSO)) {
               gameObject.SetActive(false);
            }
        }
    }
}
