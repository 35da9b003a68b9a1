/*
 * Loads nameOfTheScene asynchronously through SceneLoader when clicked, wiring itself to a Button
 * on the same object if one is present.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CyvoDex.UI {
    public class SceneButton : MonoBehaviour {

        public string nameOfTheScene;
        protected bool activated = false;

        private void Awake() {
            Button b = GetComponent<Button>();
            if (b != null) {
                b.onClick.AddListener(() => OnClick());
            }
        }

        public void OnClick() {
            // activated is never reset, so only the first click starts a load.
            if (!activated) {
                activated = true;
                SceneLoader.Instance.LoadSceneAsync(nameOfTheScene);
            }
        }
    }
}
