/*
 * Builds the two scenes in code, as builders that Program registers with SceneManager. MainMenu
 * puts every manager on one Managers object. Story builds the HUD, the player with camera and
 * hand, the pause menu, and a box, coin, door, switch and rat to interact with. Components are
 * made through Add and So, which set the named fields and pass the rest to B. B fills each
 * remaining unset serialized field with the object's own component or a blank, so components start
 * with no null references. The two GameEvents shared by both builders connect the MainMenu
 * managers to the listeners made in Story.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CyvoDex.Audio;
using CyvoDex.Collectibles;
using CyvoDex.Interactables;
using CyvoDex.Player;
using CyvoDex.Steam;
using CyvoDex.Systems;
using CyvoDex.UI;
using EPOOutline;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.Localization.Tables;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;

// The two scenes as the editor holds them: objects created and wired, blank art and sound.
static class Scenes
{
    /// <summary>
    /// B walks and fills only the fields of classes from this assembly, and stops at engine or
    /// library base classes.
    /// </summary>
    static readonly Assembly game = typeof(SettingsManager).Assembly;
    /// <summary>
    /// Field initializers run in textual order, so game is set before So reaches B, which compares
    /// against it. These events exist once per process, so MainMenu's managers and Story's
    /// listeners hold the same two objects.
    /// </summary>
    static readonly GameEvent settingsLoaded = So<GameEvent>(), savegameLoaded = So<GameEvent>();

    public static void MainMenu()
    {
        Go("Main Camera", null, default, typeof(Camera)).tag = "MainCamera";
        GameObject root = Go("Managers", null, default, typeof(PlayerInput), typeof(EventSystem));
        // A fresh PlayerControls asset, separate from the one Program reads bindings from.
        root.GetComponent<PlayerInput>().actions = new PlayerControls().asset;
        Add<SettingsManager>(root, "onSettingsLoaded", settingsLoaded);
        Add<SavegameManager>(root, "onSavegameLoaded", savegameLoaded);
        AchievementInfoScriptableObject Ach(string id, int amount) => So<AchievementInfoScriptableObject>("achievementID", id, "amount", amount);
        var achievements = Add<AchievementsManager>(root, "achievements", new[] { Ach("achievement1", 10), Ach("achievement3", 5), Ach("achievement21", 0) });
        root.AddComponent<SteamManager>();
        Add<SteamScript>(root);
        AudioMixer mixer = AudioMixer.Create("Mixer", "Master", "Music", "Sounds", "UI");
        // One silent clip per SoundType and MusicType value, named after that value, so every
        // sound or music lookup finds an entry.
        Add<AudioManager>(root, "mixer", mixer, "scriptableObject", So<AudioManagerScriptableObject>("mixer", mixer,
            "sounds", Enum.GetValues<SoundType>().Select(s => new Sound { sound = s, clip = Clip(s + "") }).ToArray(),
            "musics", Enum.GetValues<MusicType>().Select(m => new Music { sound = m, clip = Clip(m + "") }).ToArray()));
        Add<GamepadManager>(root);
        Add<SceneLoader>(root);
        Add<LoadingUI>(root, "tableReference", (TableReference)"Tips");
        Add<NotificationManager>(root);
        Add<PlayerDeviceManager>(root);
        // The achievement check runs whenever savegameLoaded is raised, through a listener on the
        // Managers object.
        On(root, savegameLoaded, achievements.CheckAchievementProgress);
    }

    public static void Story()
    {
        GameEvent paused = So<GameEvent>(), resumed = So<GameEvent>();
        // A 40 by 40 box, 1 thick, centred at y -0.5, so its top surface is at y 0.
        Go("Floor", null, new Vector3(0, -0.5f, 0), typeof(BoxCollider)).GetComponent<BoxCollider>().size = new Vector3(40, 1, 40);
        GameObject hud = Go("HUD", null, default, typeof(Canvas));
        GameObject Panel(string name) { var p = Go(name, hud, default, typeof(Animator)); Go("Text", p, default, typeof(TextMeshPro)); return p; }
        var canvas = Add<CanvasManager>(hud, "keepPressPanel", Panel("KeepPress"), "pressPanel", Panel("Press"));
        Add<ThrowCanvas>(hud);
        GameObject cross = Go("Crosshair", hud, default, typeof(Image));
        Add<Crosshair>(cross);
        var bank = Add<BankAccount>(Go("Bank", hud, default, typeof(Animator)));
        var subtitles = Add<SubtitlesManager>(Go("Subtitles", hud));

        GameObject player = Go("Player", null, new Vector3(0, 1, 0), typeof(CharacterController));
        player.tag = "Player";
        player.layer = LayerMask.NameToLayer("Player");
        // The eye sits 0.6 above a player at y 1, so at y 1.6, the height of the box and coin. The
        // box at (0, 1.6, 2) is straight ahead.
        GameObject eye = Go("Camera", player, new Vector3(0, 0.6f, 0), typeof(Camera), typeof(UniversalAdditionalCameraData), typeof(Outliner));
        eye.tag = "MainCamera";
        // Passing "rb" as null names that field, so B leaves it null instead of filling it.
        var aim = Add<AimManager>(eye, "playerBody", player.transform, "hand", Add<Hand>(Go("Hand", eye, new Vector3(0, 0, 1.3f)), "rb", null), "throwingForce", 20f);
        // A mask of 1 selects only layer 0, which the floor keeps because its layer is never set.
        Add<WalkingMovement>(player, "groundCheck", Go("GroundCheck", player, new Vector3(0, -1, 0)).transform, "groundMask", (LayerMask)1);

        Add<PostProcessingManager>(Go("PostProcessing"));
        var pauseManager = Add<PauseManager>(Go("PauseManager"), "onPausedGE", paused, "onResumedGE", resumed);
        GameObject menu0 = Go("PauseMenu", hud);
        // patchNotes is named with null for the same reason: B leaves named fields alone.
        var menu = Add<PauseMenu>(menu0, "pauseManager", pauseManager, "subtitlesManager", subtitles, "crosshair", cross, "patchNotes", null);
        foreach (Type t in new[] { typeof(GameSettings), typeof(GxSettings), typeof(ScreenSettings), typeof(SoundSettings), typeof(ControlsSettings) })
        {
            GameObject panel = Go(t.Name, menu0);
            Go("Panel", panel);
            // The component type is known only at run time, so AddComponent(Type) is used and B
            // fills its fields.
            B(panel.AddComponent(t));
        }

        // No gravity: the physics stand-in has no contact response to rest the box on a shelf.
        Physics.gravity = Vector3.zero;
        GameObject box = Go("Box", null, new Vector3(0, 1.6f, 2), typeof(BoxCollider), typeof(Rigidbody));
        box.layer = LayerMask.NameToLayer("Picker");
        box.GetComponent<BoxCollider>().size = Vector3.one * 0.4f;
        Add<Picker>(box, "childrenWithLayer", new List<GameObject> { box });
        var collectible = Add<InteractableCollectible>(Go("Coin", null, new Vector3(1, 1.6f, 1), typeof(BoxCollider)),
            "collectibleSO", So<GameCollectibleScriptableObject>("id", 1, "durosAmount", 50));

        GameObject door = Go("Door", null, new Vector3(0, 1, 6), typeof(BoxCollider), typeof(Animator), typeof(AudioSource), typeof(MeshRenderer));
        door.GetComponent<MeshRenderer>().sharedMaterials = new Material[3];
        Add<InteractableObject>(door);
        Add<LockableDoorPanelLogic>(door);
        // The switch's lockacleDoorLogic field gets the ElectronicLockacleDoorLogic added to the
        // door in this same call.
        Add<LockableDoorSwitchLogic>(Go("Switch", null, new Vector3(-1, 1.4f, 1), typeof(BoxCollider)), "lockacleDoorLogic", Add<ElectronicLockacleDoorLogic>(door));

        GameObject stun = Go("StunAnimation", null, default, typeof(StunPosition));
        stun.SetActive(false); // stands for the prefab
        GameObject rat = Go("Rat", null, new Vector3(4, 0, -4), typeof(BoxCollider), typeof(Rigidbody), typeof(NavMeshAgent), typeof(AudioSource));
        rat.GetComponent<Rigidbody>().isKinematic = true;
        // The rat has a Picker like the box, but it starts disabled.
        Add<Picker>(rat, "childrenWithLayer", new List<GameObject> { rat }).enabled = false;
        Add<Rat>(rat, "stunAnimation", stun, "patrolSpeed", 1f, "scareSpeed", 3f, "scareDistance", 4f);

        GameObject events = Go("GameEventListeners");
        // settingsLoaded calls aim.OnSavegameLoaded and menu.OnSettingsLoaded, in that order.
        On(events, settingsLoaded, aim.OnSavegameLoaded, menu.OnSettingsLoaded);
        On(events, savegameLoaded, bank.OnSavegameLoaded, subtitles.OnSavegameLoaded, collectible.OnSavegameLoaded);
        On(events, paused, canvas.OnGamePaused);
        On(events, resumed, canvas.OnGameResumed);
    }

    /// <summary>
    /// Parenting keeps local values (worldPositionStays false), and position is then set as local.
    /// The Hand at (0, 0, 1.3) is therefore 1.3 in front of its eye.
    /// </summary>
    static GameObject Go(string name, GameObject parent = null, Vector3 position = default, params Type[] components)
    {
        var go = new GameObject(name, components);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = position;
        return go;
    }

    static T Add<T>(GameObject go, params object[] fields) where T : Component => B(go.AddComponent<T>(), fields);
    static T So<T>(params object[] fields) where T : ScriptableObject => B(ScriptableObject.CreateInstance<T>(), fields);
    /// <summary>
    /// 4410 mono samples at 44100 Hz make a 0.1 s clip.
    /// </summary>
    static AudioClip Clip(string name) => AudioClip.Create(name, 4410, 1, 44100, false);

    /// <summary>
    /// Adds a new listener component for each call, with the responses in the order given.
    /// </summary>
    static void On(GameObject go, GameEvent e, params UnityAction[] responses)
    {
        var listener = go.AddComponent<GameEventListener>();
        listener.Event = e;
        foreach (UnityAction response in responses) listener.response.AddListener(response);
    }

    // Sets the named fields, then gives each other unset serialized one (or empty list) the object's own component
    // of that type, else a blank: a child object with the engine component, a clip, a sprite, a new asset.
    static T B<T>(T o, params object[] fields)
    {
        // fields alternates name and value, so an odd count indexes past its end.
        for (int i = 0; i < fields.Length; i += 2) o.Set((string)fields[i], fields[i + 1]);
        // Runs from the runtime type up through every base class still in the game assembly.
        // DeclaredOnly reads each class's own fields once.
        for (Type t = o.GetType(); t.Assembly == game; t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                // Array.IndexOf gives the name's position in fields. An even position means it was
                // passed as a name, while a missing name gives -1, and -1 % 2 is -1 in C#, so it
                // is filled. Fields that Unity wouldn't serialize, non-public ones without
                // SerializeField, are skipped.
                if (Array.IndexOf(fields, f.Name) % 2 == 0 || !f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
                // e is the element type of an array or the first type argument of a generic type
                // such as List<T>; for other types it is null.
                Type ft = f.FieldType, e = ft.IsArray ? ft.GetElementType() : ft.IsGenericType ? ft.GetGenericArguments()[0] : null;
                object v = f.GetValue(o);
                // Blank may itself return null, which leaves the field null.
                if (v == null) f.SetValue(o, Blank(ft, f.Name, o));
                else if (v is IList list && list.Count == 0 && e != null && Blank(e, f.Name, o) is object x)
                {
                    // A list gets the item added; an array can't grow, so it is replaced by a new
                    // one-element array. Non-empty collections are never touched.
                    if (!ft.IsArray) list.Add(x);
                    else { Array a = Array.CreateInstance(e, 1); a.SetValue(x, 0); f.SetValue(o, a); }
                }
            }
        return o;
    }

    static object Blank(Type t, string name, object owner)
    {
        if (t == typeof(AudioClip)) return Clip(name);
        if (t == typeof(Sprite)) return new Sprite();
        // The game's own ScriptableObjects are created and filled recursively through B.
        if (typeof(ScriptableObject).IsAssignableFrom(t) && t.Assembly == game) return B(ScriptableObject.CreateInstance(t));
        // From here on, only a Component owner gets anything, and only for GameObject or Component
        // fields. Any other type, such as a Material or a string, stays null.
        if (!(owner is Component c) || t != typeof(GameObject) && !typeof(Component).IsAssignableFrom(t)) return null;
        // The owner's own component of that type is reused; for example, an Animator field on the
        // Door gets the Door's Animator.
        if (t != typeof(GameObject) && c.GetComponent(t) is Component own) return own;
        // The game's own components and abstract types are never created. Such a field stays null
        // unless the owner already had one.
        if (t.Assembly == game || t.IsAbstract) return null;
        GameObject go = Go(name, c.gameObject, default, typeof(RectTransform));
        // The new child carries the field's name. A GameObject field takes the child, and a
        // component field takes the child's existing component, such as its RectTransform, or a
        // newly added one.
        return t == typeof(GameObject) ? go : go.GetComponent(t) ?? go.AddComponent(t);
    }
}
