// Stand-in for Steamworks.NET's SteamManager script: a plain replacement for this project's tests, not Steamworks.NET.
using Steamworks;
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    static SteamManager instance;
    bool initialized;

    public static bool Initialized => instance != null && instance.initialized;

    void Awake()
    {
        if (instance != null) { Destroy(gameObject); return; }
        instance = this;
        DontDestroyOnLoad(gameObject);
        // Init runs without the restart and DLL checks Steamworks.NET's script makes first.
        initialized = SteamAPI.Init();
        if (!initialized) Debug.LogError("[Steamworks.NET] SteamAPI_Init() failed: Steam is not running.");
    }

    void Update()
    {
        if (initialized) SteamAPI.RunCallbacks();
    }

    void OnDestroy()
    {
        if (!ReferenceEquals(instance, this)) return;
        instance = null;
        if (initialized) SteamAPI.Shutdown();
    }
}
