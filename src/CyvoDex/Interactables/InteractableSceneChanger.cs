/*
 * Turns a guided interactable into a scene exit. An accepted click runs the usual guided click
 * steps, hiding the outline through DeactivateOutlines. It then asks the assigned story scene
 * changer to change scene.
 */
using CyvoDex.Systems;
using UnityEngine;

namespace CyvoDex.Interactables
{
    public class InteractableSceneChanger : InteractableGuidedObject
    {
        [SerializeField]
        private StorySceneChanger storySceneChanger;

        [ContextMenu("OnClick Scene")] 
        public override void OnClick()
        {
            if (timeToRepeat == 0 || cooldown == false)
            {
                onClick.Invoke();

                if (disableOutlineOnClick)
                {
                    DeactivateOutlines();
                }

                if (timeToRepeat != 0)
                {
                    canvasManager.HideInteract();
                    cooldown = true;
                    StartCoroutine(RepeatCoroutine());
                }

                storySceneChanger.ChangeScene();
            }
        }
    }
}
