/*
 * Runs the in-game pause menu and its settings screens. Awake gathers the scene's settings
 * components, bank display and device manager, and wires the Back and Pause input actions to
 * flags. Update polls those flags each frame when the PauseManager allows it. It toggles the pause
 * panel or leaves the settings screen, and the isUserBacking latch makes one press act only once.
 * ShowPause flips paused and drives the pause manager, subtitles, crosshair and bank display
 * together. Each Show…Settings method hides the other categories first, so opening one through
 * them closes the rest.
 */
using System.Collections;
using CyvoDex.Audio;
using Steamworks;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Users;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace CyvoDex.Systems
{
    public class PauseMenu : MonoBehaviour
    {
        public GameObject settingsPanel;
        public GameObject mainButtons;
        public GameObject patchNotes;

        #region Settings
        /// <summary>
        /// Looked up once in Awake; the menu calls these directly afterwards, so each component
        /// must be present in the scene.
        /// </summary>
        private GxSettings gxSettings;
        private ScreenSettings displaySettings;
        private SoundSettings soundSettings;
        private GameSettings gameSettings;
        protected ControlsSettings controlsSettings;
        private BankAccount bankUI;
        #endregion

        public GameObject pausePanel;
        public GameObject credits;

        public SubtitlesManager subtitlesManager;
        public GameObject crosshair;

        public GameObject socialLinks;

        #region Controls
        protected PlayerControls playerControls;
        protected PlayerDeviceManager playerDeviceManager;
        /// <summary>
        /// True while the pause panel is open. Only ShowPause flips it, and PauseGame, ResumeGame
        /// and Update read it first because ShowPause toggles rather than sets.
        /// </summary>
        private bool paused;
        /// <summary>
        /// userBack and userPause mirror whether the UI Back and Pause actions are held.
        /// isUserBacking stays true from the frame a press is handled until Back is released, so a
        /// held Back triggers one action.
        /// </summary>
        protected bool userBack, userPause, isUserBacking;
        #endregion

        #region GameObjects
        [Header("Settings Selection")]
        public GameObject settingsSelection;
        public GameObject creditsSelection;

        public GameObject gameSelection;
        public GameObject gxSeelection;
        public GameObject displaySelection;
        public GameObject soundSelection;
        public GameObject controlsSelection;

        [Header("Buttons")]
        public Button gameButton;
        public Button screenButton;
        public Button gxButton;
        public Button soundButton;
        public Button controlsButton;
        public Button backButton;
        public Button saveButton;

        /// <summary>
        /// Selected by SelectedGameObjectCoroutine whenever the pause state changes or the main
        /// buttons reappear.
        /// </summary>
        public GameObject firstMenuButton;
        #endregion

        #region Actions
        /// <summary>
        /// Raised each time the settings screen is opened through ShowSettings.
        /// </summary>
        public GameEvent onSettingsGE;
        #endregion

        [SerializeField] protected ExitPanel exitPanel;
        /// <summary>
        /// Update asks it whether the pause menu may react this frame, and ShowPause pauses and
        /// unpauses through it.
        /// </summary>
        [SerializeField] private PauseManager pauseManager;


        private void Awake()
        {
            gameSettings = FindObjectOfType<GameSettings>();
            gxSettings = FindObjectOfType<GxSettings>();
            displaySettings = FindObjectOfType<ScreenSettings>();
            soundSettings = FindObjectOfType<SoundSettings>();
            controlsSettings = FindObjectOfType<ControlsSettings>();
            playerDeviceManager = FindObjectOfType<PlayerDeviceManager>();
            bankUI = FindObjectOfType<BankAccount>();

            // Starts hidden so the panel matches paused, which starts false; the panel may be left
            // unassigned.
            if (pausePanel != null)
            {
                pausePanel.SetActive(false);
            }

            // Created in Awake because OnEnable, which runs right after on this object, enables
            // it.
            playerControls = new PlayerControls();

            // Performed stores the button state and canceled clears it, so each flag reads as
            // "currently held" for Update to poll.
            playerControls.UI.Back.performed += ctx => userBack = ctx.ReadValueAsButton();
            playerControls.UI.Back.canceled += ctx => userBack = false;
            playerControls.UI.Pause.performed += ctx => userPause = ctx.ReadValueAsButton();
            playerControls.UI.Pause.canceled += ctx => userPause = false;
        }

        private void OnEnable()
        {
            playerControls.Enable();
        }

        private void OnDisable()
        {
            if (playerControls != null)
            {
                playerControls.Disable();
            }
        }

        private void Start()
        {
            // Passing false skips the settings reload and the bank display. It only closes every
            // settings panel and shows the main buttons.
            HideSettings(false);
            // If the save was already loaded before this object started, graphics and
            // post-processing are applied now; otherwise nothing is applied here.
            if (SettingsManager.Instance.isSavegameLoaded)
            {
                OnSettingsLoaded();
            }
        }

        #region Posteffect Load
        public void OnSettingsLoaded()
        {
            SettingsManager.Instance.LoadGxSettings();
            SettingsManager.Instance.LoadPostProcessing();
        }
        #endregion

        private void Update()
        {
            // When pause handling is not allowed, the whole frame is skipped. This includes the
            // isUserBacking reset at the end, so the latch keeps its value while gated.
            if (!pauseManager.CanManagePause(PauseMode.PauseMenu))
            { 
                return; 
            }

            // Outside the MainMenu scene, Pause opens a closed menu. Back closes an open menu only
            // while the settings panel is hidden, and both go through the isUserBacking latch.
            if (SceneManager.GetActiveScene().name != "MainMenu")
            {
                if ((userPause && !paused && !isUserBacking) || (userBack && paused && !settingsPanel.activeInHierarchy && !isUserBacking))
                {
                    isUserBacking = true;
                    ShowPause();
                }
                // In game scenes this only hides the cursor for controllers and leaves its
                // visibility unchanged for keyboard.
                if (playerDeviceManager.currentDevice == PlayerDevices.CONTROLLER)
                {
                    Cursor.visible = false;
                }
            }
            else
            {
                if (playerDeviceManager.currentDevice == PlayerDevices.CONTROLLER)
                {
                    Cursor.visible = false;
                }
                else
                {
                    Cursor.visible = true;
                }
            }

            //Settings
            if (userBack && settingsPanel.activeInHierarchy && !isUserBacking)
            {
                // Set before anything else. Otherwise the same held Back press, once settings are
                // hidden below, would close the pause menu on the next frame.
                isUserBacking = true;
                // Back leaves the settings screen only when focus is on a category tab or the back
                // button, not inside a category's own controls.
                if (EventSystem.current.currentSelectedGameObject == soundButton.gameObject ||
                    EventSystem.current.currentSelectedGameObject == gameButton.gameObject ||
                    EventSystem.current.currentSelectedGameObject == gxButton.gameObject ||
                    EventSystem.current.currentSelectedGameObject == controlsButton.gameObject ||
                    EventSystem.current.currentSelectedGameObject == screenButton.gameObject ||
                    EventSystem.current.currentSelectedGameObject == backButton.gameObject)
                {
                    HideSettings();
                }
                // Focus returns to the tab of whichever category reports isShown. If several do,
                // the last check, display, wins because each call overrides the previous
                // selection.
                if (soundSettings.isShown)
                {
                    EventSystem.current.SetSelectedGameObject(soundButton.gameObject);
                }
                if (gxSettings.isShown)
                {
                    EventSystem.current.SetSelectedGameObject(gxButton.gameObject);
                }
                if (gameSettings.isShown)
                {
                    EventSystem.current.SetSelectedGameObject(gameButton.gameObject);
                }
                if (controlsSettings.isShown)
                {
                    EventSystem.current.SetSelectedGameObject(controlsButton.gameObject);
                }
                if (displaySettings.isShown)
                {
                    EventSystem.current.SetSelectedGameObject(screenButton.gameObject);
                }
            }

            // Releasing Back re-arms the latch. A handled Pause press also sets the latch, but it
            // is cleared in the same frame when Back is not held.
            if (!userBack)
            {
                isUserBacking = false;
            }
        }

        /// <summary>
        /// Clearing first makes the later call count as a new selection, even if firstMenuButton
        /// was already selected. Waiting until the end of the frame lets objects activated this
        /// frame be in place.
        /// </summary>
        private IEnumerator SelectedGameObjectCoroutine()
        {
            EventSystem.current.SetSelectedGameObject(null);
            yield return new WaitForEndOfFrame();
            EventSystem.current.SetSelectedGameObject(firstMenuButton.gameObject);
        }

        #region Pause menu

        /// <summary>
        /// PauseGame and ResumeGame are one-way wrappers around the ShowPause toggle. Each acts
        /// only from the matching state and never in the MainMenu scene.
        /// </summary>
        public void PauseGame()
        {
            if (!paused)
            {
                if (SceneManager.GetActiveScene().name != "MainMenu")
                {
                    ShowPause();
                }
            }
        }

        public void ResumeGame()
        {
            if (paused)
            {
                if (SceneManager.GetActiveScene().name != "MainMenu")
                {
                    ShowPause();
                }
            }
        }

        /// <summary>
        /// Toggles rather than sets, so calling it twice returns to the starting state; callers
        /// check paused first.
        /// </summary>
        public void ShowPause()
        {
            paused = !paused;

            // Runs on both opening and closing, so focus moves to firstMenuButton even when the
            // panel is being hidden.
            StartCoroutine(SelectedGameObjectCoroutine());

            if (pausePanel != null)
            {
                pausePanel.SetActive(paused);
            }

            // Opening pauses in PauseMenu mode and hides subtitles and crosshair while showing the
            // bank display. Closing reverses these and also reapplies post-processing through the
            // SettingsManager.
            if (paused)
            {
                pauseManager.PauseGameWithEffect(PauseMode.PauseMenu);
                // paused is already true at this point, so HideSoundSettings also sends MuteSounds
                // to the AudioManager.
                HideGxSettings();
                HideSoundSettings();
                bankUI.Show(0);
                subtitlesManager.Hide();
                crosshair.SetActive(false);
            }
            else
            {
                pauseManager.UnPauseGameWithEffect();
                SettingsManager.Instance.LoadPostProcessing();
                subtitlesManager.Show();
                crosshair.SetActive(true);
                bankUI.Hide();
                exitPanel?.HideAll();
            }
        }
        #endregion

        #region Load parameters to repair changes
        /// <summary>
        /// Creates temporary settings, then reloads game, graphics and sound settings through the
        /// SettingsManager; display and controls settings are not reloaded here.
        /// </summary>
        protected void LoadAllParameters()
        {
            SettingsManager.Instance.CreateTemporalSettings();
            SettingsManager.Instance.LoadGameSettings();
            SettingsManager.Instance.LoadGxSettings();
            SettingsManager.Instance.LoadSoundSettings();
        }
        #endregion

        #region Show and hide settings
        /// <summary>
        /// Settings always open on the game category. The selection set first is replaced at the
        /// end, when ShowGameSettings selects gameButton.
        /// </summary>
        public void ShowSettings()
        {
            EventSystem.current.SetSelectedGameObject(gameSelection.transform.parent.gameObject);
            HideMainMenu();
            onSettingsGE.Raise();
            exitPanel?.HideAll();
            settingsPanel.SetActive(true);
            settingsSelection.SetActive(true);
            ShowGameSettings();
        }

        /// <summary>
        /// With the default true, closing reloads parameters and shows the bank display again after
        /// HideMainMenu hid it. Start passes false to build the closed state without either.
        /// </summary>
        public void HideSettings(bool reloadParameters = true)
        {
            if (reloadParameters)
            {
                LoadAllParameters();
            }
            if (reloadParameters)
            {
                bankUI.Show(0);
            }
            settingsPanel.SetActive(false);
            HideGameSettings();
            HideGxSettings();
            HideSoundSettings();
            HideControlsSettings();
            HideDisplaySettings();
            ShowMainMenu();
        }

        public void HideMainMenu()
        {
            HideMainButtons();
            HidePatchNotes();
            HideSocialLinks();
            bankUI.Hide();
        }

        public void ShowMainMenu()
        {
            settingsSelection.SetActive(false);
            ShowMainButtons();
            ShowPatchNotes();
            ShowSocialLinks();
            StartCoroutine(SelectedGameObjectCoroutine());
        }

        public void ShowCredits()
        {
            credits.SetActive(true);
        }

        /// <summary>
        /// Reads the save file, then restarts the current scene at normal time scale; the handler
        /// is called directly with this and no event args.
        /// </summary>
        public void ResetButton()
        {
            SavegameManager.Instance.ReadSaveFile();
            OnRestartedObjectsCleanedInTheScene(this, null);
        }

        /// <summary>
        /// Same pattern as ResetButton, but it loads the MainMenu scene instead of restarting.
        /// </summary>
        public void MainMenuButton()
        {
            SavegameManager.Instance.ReadSaveFile();
            OnExitObjectsCleanedInTheScene(this, null);
        }

        /// <summary>
        /// Resets Time.timeScale to 1 before loading, so the loaded scene starts at normal speed
        /// whatever scale was set before.
        /// </summary>
        protected void OnExitObjectsCleanedInTheScene(object sender, System.EventArgs e)
        {
            Time.timeScale = 1;
            SceneLoader.Instance.LoadScene("MainMenu");
        }

        protected void OnRestartedObjectsCleanedInTheScene(object sender, System.EventArgs e)
        {
            Time.timeScale = 1;
            SceneLoader.Instance.RestartScene();
        }

        /// <summary>
        /// Each Show…Settings method hides the other four categories, then shows its own panel,
        /// selection marker and the save button. Only the controls category hides the save button.
        /// </summary>
        public void ShowGxSettings()
        {
            HideDisplaySettings();
            HideGameSettings();
            HideSoundSettings();
            HideControlsSettings();
            gxSettings.ShowPanel(true);
            gxSettings.InitSettings();
            gxSeelection.SetActive(true);
            saveButton.gameObject.SetActive(true);
        }

        public void ShowDisplaySettings()
        {
            HideGxSettings();
            HideGameSettings();
            HideSoundSettings();
            HideControlsSettings();
            displaySettings.ShowPanel(true);
            displaySettings.InitSettings();
            displaySelection.SetActive(true);
            saveButton.gameObject.SetActive(true);
        }

        public void ShowGameSettings()
        {
            // Sends MuteSounds before switching. ShowSettings reaches the game category through
            // here, so opening settings mutes sounds as well.
            AudioManager.Instance.UpdateSound(SoundEvent.MuteSounds);
            HideDisplaySettings();
            HideGxSettings();
            HideSoundSettings();
            HideControlsSettings();
            gameSettings.ShowPanel(true);
            gameSettings.InitSettings();
            gameSelection.SetActive(true);
            saveButton.gameObject.SetActive(true);
            EventSystem.current.SetSelectedGameObject(gameButton.gameObject);
        }

        public void ShowSoundSettings()
        {
            HideDisplaySettings();
            HideGameSettings();
            HideGxSettings();
            HideControlsSettings();
            soundSettings.ShowPanel(true);
            soundSettings.InitSoundValues();
            soundSelection.SetActive(true);
            saveButton.gameObject.SetActive(true);
        }

        public void ShowControlsSettings()
        {
            HideDisplaySettings();
            HideGameSettings();
            HideGxSettings();
            HideSoundSettings();
            controlsSettings.ShowPanel(true);
            controlsSelection.SetActive(true);
            // Controls have no save button and, unlike the other categories, no init call before
            // showing.
            saveButton.gameObject.SetActive(false);
        }

        public void HideGameSettings()
        {
            gameSettings.ShowPanel(false);
            gameSelection.SetActive(false);
        }

        public void HideControlsSettings()
        {
            controlsSettings.ShowPanel(false);
            controlsSelection.SetActive(false);
        }

        public void HideGxSettings()
        {
            gxSettings.ShowPanel(false);
            gxSeelection.SetActive(false);
        }

        public void HideDisplaySettings()
        {
            displaySettings.ShowPanel(false);
            displaySelection.SetActive(false);
        }

        /// <summary>
        /// Sound is muted only while the pause menu is open. For example, HideSettings(false) in
        /// Start runs before any pause, so it sends no MuteSounds.
        /// </summary>
        public void HideSoundSettings()
        {
            if (paused)
            {
                AudioManager.Instance.UpdateSound(SoundEvent.MuteSounds);
            }
            soundSettings.ShowPanel(false);
            soundSelection.SetActive(false);
        }
        #endregion

        #region Show and hide main buttons
        public void ShowMainButtons()
        {
            mainButtons.SetActive(true);
        }

        public void HideMainButtons()
        {
            mainButtons.SetActive(false);
        }
        #endregion

        #region Show and hide social links
        public void ShowSocialLinks()
        {
            if (socialLinks != null)
            {
                socialLinks.SetActive(true);
            }
        }

        public void HideSocialLinks()
        {
            if (socialLinks != null)
            {
                socialLinks.SetActive(false);
            }
        }
        #endregion

        #region Show and hide patch notes
        public void ShowPatchNotes()
        {
            if (patchNotes != null)
            {
                // Patch notes are shown and hidden through the Animator's Show bool rather than
                // SetActive, so the object needs an Animator component.
                patchNotes.GetComponent<Animator>().SetBool("Show", true);
            }
        }

        public void HidePatchNotes()
        {
            if (patchNotes != null)
            {
                patchNotes.GetComponent<Animator>().SetBool("Show", false);
            }
        }
        #endregion

        public void ExitButton()
        {
            // Application.Quit has no effect when running inside the Unity editor.
            Application.Quit();
        }
    }
}
