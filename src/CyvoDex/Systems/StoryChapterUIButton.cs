/*
 * Fills one button in the chapter menu and starts its chapter. Render fills the texts from a
 * chapter asset and counts progress from the savegame: collected collectibles out of the chapter's
 * list, the single figure as 0 or 1, and GetDurosEarned against amountOfNotes. Selecting the
 * chapter resets dialogue variables, replaces the inventory with the chapter's required items,
 * saves progress at checkpoint 0 of its scene and loads that scene.
 */
using PixelCrushers.DialogueSystem;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CyvoDex.Systems
{
    public class StoryChapterUIButton : MonoBehaviour
    {

        [SerializeField] TextMeshProUGUI titleText;
        [SerializeField] TextMeshProUGUI subtitleText;
        [SerializeField] TextMeshProUGUI maxCollectibles;
        [SerializeField] TextMeshProUGUI maxNotes;
        [SerializeField] TextMeshProUGUI currentNotes;
        [SerializeField] TextMeshProUGUI currentCollectibles;
        [SerializeField] TextMeshProUGUI currentFigures;
        [SerializeField] TextMeshProUGUI maxFigures;
        [SerializeField] Image image;
        [SerializeField] Button selectButton;

        StoryChapterInfoScriptableObject chapterInfo;

        bool activated;

        public void Render(StoryChapterInfoScriptableObject chapterInfoSO)
        {
            chapterInfo = chapterInfoSO;
            titleText.text = chapterInfo.chapterTitle.GetLocalizedString();
            subtitleText.text = chapterInfo.chapterSubtitle.GetLocalizedString();
            image.sprite = chapterInfo.chapterImage;

            selectButton.onClick.AddListener(() => OnChapterSelected());

            maxCollectibles.text = chapterInfo.collectibles.Count.ToString();
            // Only collectibles in the chapter's own list are counted. For example, 2 of 5
            // collected shows 2 over 5.
            int current = 0;
            foreach (var collectible in chapterInfo.collectibles)
            {
                if (SavegameManager.Instance.IsThisCollectibleCollected(collectible))
                {
                    current += 1;
                }
            }

            // The figure tally has a fixed maximum of 1, matching the single figure field on the
            // chapter asset.
            maxFigures.text = "1";
            currentFigures.text = "0";

            if ( SavegameManager.Instance.IsThisCollectibleCollected(chapterInfo.figure))
            {
                currentFigures.text = "1";
            }

            currentCollectibles.text = current.ToString();
            maxNotes.text = chapterInfo.amountOfNotes.ToString();
            // The note count comes from SavegameManager per chapter, not from a list on the asset.
            currentNotes.text = SavegameManager.Instance.GetDurosEarned(chapterInfo.storyChapter).ToString();
        }

        public void OnChapterSelected()
        {
            // The flag makes selection one-shot, so repeated clicks while the scene loads do not
            // reset and save again.
            if (activated)
            {
                return;
            }
            activated = true;

            DialogueManager.ResetDatabase();
            // Clearing first leaves exactly the required items. For example, a chapter with two
            // required items starts with just those two.
            SavegameManager.Instance.ClearInventory();

            foreach (var item in chapterInfo.requiredInventoryItems)
            {
                SavegameManager.Instance.SaveItemInInventory(item);
            }
            // Checkpoint 0 is stored, so the scene resumes at whichever StoryCheckpoint has ID 0
            // in StoryCheckpointSaver's list.
            SavegameManager.Instance.SaveStoryProgress(chapterInfo.storyChapter, chapterInfo.sceneToLoad, 0);
            SceneLoader.Instance.LoadSceneAsync(chapterInfo.sceneToLoad);
        }
    }
}
