/*
 * Describes one story chapter for the chapter menu: its display texts and image, the savegame
 * chapter key, and the scene it starts in. It also lists the items granted when the chapter is
 * selected and the collectibles counted on its button.
 */
using CyvoDex.Collectibles;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Localization;

namespace CyvoDex.Systems
{
    [CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/StoryChapterInfo", order = 1)]
    public class StoryChapterInfoScriptableObject : ScriptableObject
    {
        public StoryChapter storyChapter;
        public LocalizedString daysGone;
        public Sprite chapterImage;
        public LocalizedString chapterTitle;
        public LocalizedString chapterSubtitle;
        /// <summary>
        /// These items are written into the inventory, after it is cleared, when the chapter is
        /// picked from the menu.
        /// </summary>
        public List<InventoryItemScriptableObject> requiredInventoryItems;
        /// <summary>
        /// The scene name is passed to SceneLoader and stored in story progress.
        /// </summary>
        public string sceneToLoad;

        // Limit of items in this section
        public int amountOfNotes;
        /// <summary>
        /// Each entry counts toward the collected total shown on the chapter's button.
        /// </summary>
        public List<GameCollectibleScriptableObject> collectibles;

        // Limit of figures is 1 per section
        public GameCollectibleScriptableObject figure;
    }
}
