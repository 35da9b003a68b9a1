using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Classe que controla o carregamento de cenas. Singleton: Não deve existir mais de uma
/// </summary>
public class SceneLoader : MonoBehaviour
{
    #region Events

    public event EventHandler<EventArgs> onSceneLoaded;
    public event EventHandler<EventArgs> onSceneLoading;

    #endregion

    #region Fields

    protected AsyncOperation currentLoad;

    #endregion

    #region Singleton

    /// Instância do singleton
    public static SceneLoader Instance;

    public GameEvent onSceneLoadedGE;
    public GameEvent onSceneLoadingGE;
    public GameEvent onSceneTriggeredGE;

    private void Awake()
    {
        // The first instance persists across scenes, and any later copy destroys its whole
        // GameObject.
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            if (Instance != this)
            {
                Destroy(gameObject);
            }
        }
    }

    #endregion

    #region Public API

    /// <summary>
    /// Função que recarrega a cena ativa.
    /// </summary>
    public void RestartScene()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    /// <summary>
    /// Função que controla o carregamento de cenas de forma assíncrona. Pode ter como argumento os nomes especificados no Build Settings
    /// </summary>
    /// <param name="sceneName">Nome da cena a ser carregada</param>
    public void LoadSceneAsync(string sceneName)
    {
        StartCoroutine(LoadSceneAsyncCoroutine(sceneName));
    }

    public void PreloadScene(string sceneName)
    {
        // Loads in the background without the loading UI. Activation still waits for
        // TriggerSceneChange.
        StartCoroutine(LoadSceneAsyncCoroutine(sceneName, false));
    }

    /// <summary>
    /// Função que controla o carregamento normal de cenas. Pode ter como argumento os nomes especificados no Build Settings
    /// </summary>
    public void LoadScene(string sceneName)
    {
        SceneManager.LoadScene(sceneName);
    }

    public void QuitGame()
    {
        Application.Quit();
    }

    /// <summary>
    /// Coroutine que controla carregamento assíncrono.
    /// </summary>
    private IEnumerator LoadSceneAsyncCoroutine(string sceneName, bool showControls = true)
    {
        if (onSceneLoading != null) { onSceneLoading.Invoke(this, null); }
        onSceneLoadingGE.Raise();

        if (showControls)
        {
            LoadingUI.Instance.OnSceneLoading();
        }

        // Counted in real time, so the delay still elapses when timeScale is 0.
        yield return new WaitForSecondsRealtime(1.5f);

        currentLoad = SceneManager.LoadSceneAsync(sceneName);
        // Holding activation keeps the new scene from replacing the current one until
        // TriggerSceneChange runs.
        currentLoad.allowSceneActivation = false;


        // While activation is held, progress stops at 0.9 and isDone stays false, so 0.9 means
        // loaded and waiting.
        while (!currentLoad.isDone && currentLoad.progress < 0.9f)
        {
            yield return null;
        }

        if (showControls)
        {
            LoadingUI.Instance.OnSceneLoaded();
        }
        
        if (onSceneLoaded != null) { onSceneLoaded.Invoke(this, null); }
        onSceneLoadedGE.Raise();
    }

    public void TriggerSceneChange()
    {
        StartCoroutine(TriggerSceneCoroutine());
    }

    private IEnumerator TriggerSceneCoroutine()
    {
        yield return new WaitForSecondsRealtime(3f);
        // Needs an earlier LoadSceneAsync or PreloadScene, and acts on the most recent load only.
        currentLoad.allowSceneActivation = true;
        // Time returns to normal speed on every triggered scene switch.
        Time.timeScale = 1f;
        onSceneTriggeredGE.Raise();
        LoadingUI.Instance.HideLoading();
    }

    #endregion
}
