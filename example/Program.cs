/*
 * Boots the game without a window and drives it with text commands. The data path, Steam client,
 * physics layers and startup locale selector are set up before any scene loads, because Scenes
 * looks those layers up by name while it builds. MainMenu loads and runs for one second of game
 * time before the Story load starts. Three scripted lines then play out before standard input
 * takes over. After every command a state line reports the scene, pause, saved money and held
 * object, and the exit code shows whether the engine loop gathered any errors.
 */
using System;
using System.Globalization;
using System.Linq;
using CyvoDex.Systems;
using Steamworks;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using UnityEngine.Localization.Settings;
using UnityEngine.SceneManagement;

// The host's part: sets up the stand-ins, loads the scenes, feeds the player's input from standard input, a line
// at a time: an action (press and release), hold/release ACTION, look DX DY, move X Y, wait SECONDS, quit.
static class Program
{
    /// <summary>
    /// Only read by Press to find binding paths; nothing in this file enables it.
    /// </summary>
    static readonly PlayerControls controls = new PlayerControls();

    static int Main(string[] args)
    {
        // The first argument wins over CYVODEX_DATA; with neither, the persistent data path is
        // left unchanged.
        string data = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("CYVODEX_DATA");
        if (data != null) Application.SetPersistentDataPath(data);
        SteamClientHost.Start(76561197960287930UL, Environment.UserName);
        string[] layers = { "Player", "NoPlayerCollision", "PlayerCollision", "Shelving", "Picker", "GrabbableObject", "GrabbingObject" };
        // Layers get indices 8 to 14 in array order, so "Picker", at position 4, becomes layer 12.
        for (int i = 0; i < layers.Length; i++) LayerMask.AddLayer(layers[i], 8 + i);
        LocalizationSettings.StartupLocaleSelectors.Add(new StartupSelector());
        SceneManager.RegisterScene("MainMenu", 0, Scenes.MainMenu);
        SceneManager.RegisterScene("Story", 1, Scenes.Story);
        SceneManager.LoadScene("MainMenu");
        EngineLoop.Run(1);
        SceneLoader.Instance.LoadSceneAsync("Story"); // as a chapter button does; the player then skips the loading screen
        // The endless ReadLine sequence is lazy, so standard input is read only after the three
        // scripted lines. TakeWhile ends it at end of input (null).
        foreach (string line in new[] { "wait 2", "Skip", "wait 5" }.Concat(Enumerable.Repeat(0, int.MaxValue).Select(_ => Console.ReadLine()).TakeWhile(l => l != null)))
        {
            // Quit is checked before the echo, so a quit line is never printed.
            if (EngineLoop.QuitRequested || line.Trim() == "quit") break;
            Console.WriteLine("> " + line);
            // Any exception from Do is reported as an unknown command, such as a bad number or an
            // action name with no Keyboard&Mouse binding. The state line still follows.
            try { Do(line.Split(' ', StringSplitOptions.RemoveEmptyEntries)); }
            catch { Console.WriteLine("unknown command: " + line); }
            var aim = UnityEngine.Object.FindObjectOfType<AimManager>();
            Picker held = aim != null ? aim.GetObjectInHands() : null;
            SavegameManager save = SavegameManager.Instance;
            // Money reads 0 until the savegame is loaded, and paused means a time scale of exactly
            // 0.
            Console.WriteLine($"[state] scene={SceneManager.GetActiveScene().name} paused={Time.timeScale == 0}"
                + $" money={(save != null && save.isSavegameLoaded ? save.GetStat("saved_money") : 0)} hand={(held != null ? held.name + " at " + held.transform.position : "nothing")}");
        }
        return EngineLoop.Errors.Count == 0 ? 0 : 1;
    }

    /// <summary>
    /// Every command except wait ends with a 0.05 s step, so the input is processed before the
    /// state line is printed.
    /// </summary>
    static void Do(string[] w)
    {
        if (w.Length == 0) return;
        // Invariant culture makes "0.5" parse the same on every machine locale.
        float F(int i) => float.Parse(w[i], CultureInfo.InvariantCulture);
        switch (w[0])
        {
            case "wait": EngineLoop.Run(F(1)); return;
            case "look": Mouse.current.MoveBy(new Vector2(F(1), F(2))); break;
            case "move":
                // The sign of X picks D or A and the sign of Y picks W or S, and every other key
                // is released. For example, "move 1 0" presses D and releases A, W and S. Keys
                // stay down until the next move.
                foreach (var (key, on) in new[] { (Key.D, F(1) > 0), (Key.A, F(1) < 0), (Key.W, F(2) > 0), (Key.S, F(2) < 0) })
                    if (on) Keyboard.current.Press(key); else Keyboard.current.Release(key);
                break;
            case "hold": Press(w[1], true); break;
            case "release": Press(w[1], false); break;
            // Any other word is an action name: it is pressed, held for 0.05 s and released, so a
            // button action sees started and performed, then canceled.
            default: Press(w[0], true); EngineLoop.Run(0.05f); Press(w[0], false); break;
        }
        EngineLoop.Run(0.05f);
    }

    // The action's key or mouse button in the Keyboard&Mouse scheme of PlayerControls.
    static void Press(string action, bool down)
    {
        // Takes the first action in any map whose name matches case-insensitively, then its first
        // Keyboard&Mouse binding. For example, "interact" gives "<Keyboard>/e".
        string path = controls.asset.actionMaps.SelectMany(m => m.actions).First(a => a.name.Equals(action, StringComparison.OrdinalIgnoreCase))
            .bindings.First(b => b.groups == "Keyboard&Mouse").path;
        string name = path.Substring(path.IndexOf('/') + 1);
        // The text after the first '/' names a Mouse property, found by reflection, or a Key
        // value: "leftButton" gives the left mouse button and "e" gives Key.E.
        ButtonControl c = path.StartsWith("<Mouse>") ? (ButtonControl)typeof(Mouse).GetProperty(name).GetValue(Mouse.current) : Keyboard.current[Enum.Parse<Key>(name, true)];
        if (down) c.device.Press(c); else c.device.Release(c);
    }
}
