/*
 * Switches between the main menu and a story-chapter panel. The panel starts hidden; opening it
 * focuses and clicks the first chapter button, then hides the main menu through the pause menu,
 * and going back reverses this with focus on the new-game button.
 */
using UnityEngine;
using CyvoDex.Systems;

namespace CyvoDex.UI
{
    public class StorySelectionPanel : MonoBehaviour
    {
        [SerializeField] private LoadStoryChapterButton firstChapterButton;
        [SerializeField] private UnityEngine.UI.Button newGameButton;
        [SerializeField] private GameObject mainMenu;
        [SerializeField] private PauseMenu pauseMenu;


        void Start()
        {
            // Hidden at start, so the panel appears only through OnNewChapter.
            gameObject.SetActive(false);
        }

        public void OnNewChapter()
        {
            // Sets the EventSystem focus for keyboard or controller navigation before the panel is
            // shown.
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(firstChapterButton.gameObject);
            firstChapterButton.OnClick();
            pauseMenu.HideMainMenu();
            gameObject.SetActive(true);
        }

        public void OnBack()
        {
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(newGameButton.gameObject);
            pauseMenu.ShowMainMenu();
            gameObject.SetActive(false);
        }
    }
}
