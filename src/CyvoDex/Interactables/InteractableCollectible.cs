/*
 * Makes a one-time collectible that is removed when the savegame already records it as collected.
 * Hovering shows its duros value on the bank account display and leaving hides it. Clicking
 * records the collectible, credits its duros, saves progress and deactivates the object. The
 * savegame singleton is the shared state that decides both whether the object appears and what is
 * persisted on click.
 */
using CyvoDex.Audio;
using CyvoDex.Collectibles;
using CyvoDex.Systems;
using UnityEngine;

namespace CyvoDex.Interactables
{
    public class InteractableCollectible : InteractableObject
    {
        [SerializeField]
        private GameCollectibleScriptableObject collectibleSO;
        private BankAccount bankAccount;

        protected override void Start()
        {
            base.Start();
            // Found once here; OnHover, OnExit and OnClick use it whenever the collectible has a
            // positive duros amount.
            bankAccount = FindObjectOfType<BankAccount>();

            // If loading has already finished the collected check runs now; otherwise
            // OnSavegameLoaded must be called once it does, or a collected item stays in the
            // scene.
            if(SavegameManager.Instance.isSavegameLoaded)
            {
                OnSavegameLoaded();
            }
        }

        public void OnSavegameLoaded()
        {
            if (SavegameManager.Instance.IsThisCollectibleCollected(collectibleSO))
            {
                Destroy(gameObject);
            }
        }

        public override void OnHover()
        {
            base.OnHover();
            // Show and Hide share the same positive-amount test, so a zero-value collectible
            // neither opens nor closes the display.
            if (collectibleSO.durosAmount > 0)
            {
                bankAccount.Show(collectibleSO.durosAmount);
            }
        }

        public override void OnExit()
        {
            base.OnExit();
            if (collectibleSO.durosAmount > 0)
            {
                bankAccount.Hide();
            }
        }

        public override void OnClick()
        {
            if(timeToRepeat == 0 || cooldown == false)
            {
                if(onInteractPlayAudio)
                {
                    AudioManager.Instance.UpdateSound(onInteract);
                }

                onClick.Invoke();

                if(disableOutlineOnClick)
                {
                    outline.enabled = false;
                }

                if(timeToRepeat !=0)
                {
                    cooldown = true;
                    StartCoroutine(RepeatCoroutine());
                }
                
                // Recording, crediting and the light save all happen before the object is
                // deactivated, and the stored collected flag makes the Start check remove it on
                // the next load.
                SavegameManager.Instance.CollectCollectible(collectibleSO);
                if(collectibleSO.durosAmount > 0)
                {
                    SavegameManager.Instance.IncreaseDuros(collectibleSO.durosAmount, false);
                    bankAccount.AnimateMoney(collectibleSO.durosAmount);
                }
                SavegameManager.Instance.SaveProgress(SaveMode.LIGHT);
                this.gameObject.SetActive(false);
            }
        }
    }
}
