/*
 * Tests for the first-person player: walking and running, looking, grabbing and throwing,
 * interactables, collectibles, a switched door and a keypad. Player resets the world and writes an
 * optional settings file. It builds the menu-level managers, then registers and loads a Story
 * scene. That scene holds a floor, a player body with camera, hand and ground check, the UI
 * canvases and a grabbable crate straight ahead at eye height. Each test then drives virtual
 * keyboard, mouse or gamepad input, or calls component methods, and advances simulated time with
 * EngineLoop before asserting positions, counters and UI state. The static colors and clip are
 * refreshed by every Player call and reused by objects the tests add later.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using CyvoDex.Audio;
using CyvoDex.Collectibles;
using CyvoDex.Interactables;
using CyvoDex.Player;
using CyvoDex.Systems;
using EPOOutline;
using CyvoDex.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class PlayerTests
{
    /// <summary>
    /// Both are assigned in Player, so a test must call Player before creating objects that use
    /// them.
    /// </summary>
    static OutlineColorScriptableObject colors;
    static AudioClip clip;

    // The managers, a floor, the player as the story scene holds it and a crate 2 m ahead; returns the camera's AimManager.
    static AimManager Player(bool inverted = false)
    {
        World.Fresh();
        // Seven named layers get indices 8 to 14; the player body uses 8, which is "Player".
        string[] layers = { "Player", "NoPlayerCollision", "PlayerCollision", "Shelving", "GrabbingObject", "GrabbableObject", "Picker" };
        for (int i = 0; i < layers.Length; i++) LayerMask.AddLayer(layers[i], 8 + i);
        // With gravity off, the crate stays at its position until grabbed or thrown.
        Physics.gravity = Vector3.zero;
        // The settings file is written before the settings manager is created, so inverted
        // controls, mouse sensitivity 30 and gamepad sensitivity 80 are loaded from it.
        if (inverted) File.WriteAllText(Path.Combine(World.Data, "GameSettings.json"), "{\"mouseSensitivity\":30,\"gamePadSensitivity\":80,\"invertedControls\":true}");
        SavegameTests.Managers();
        // 4410 samples at 44100 Hz make a 0.1 s mono clip, used for every sound below.
        clip = AudioClip.Create("clip", 4410, 1, 44100, false);
        var sounds = ScriptableObject.CreateInstance<AudioManagerScriptableObject>();
        // One Sound entry per SoundType value, each with the same clip.
        sounds.sounds = Enum.GetValues<SoundType>().Select(s => new Sound { sound = s, clip = clip }).ToArray();
        var objectSounds = ScriptableObject.CreateInstance<ObjectSoundsScriptableObject>();
        objectSounds.lightGrabClips.Add(clip);
        var steps = ScriptableObject.CreateInstance<PlayerSoundsScriptableObject>();
        steps.walkingSounds.Add(clip);
        steps.runningSounds.Add(clip);
        colors = ScriptableObject.CreateInstance<OutlineColorScriptableObject>();
        EngineLoop.Build(() =>
        {
            World.Events(new GameObject("Settings").AddComponent<SettingsManager>());
            new GameObject("Audio").AddComponent<AudioManager>().Set("mixer", AudioMixer.Create("Mixer", "Music", "Sounds", "UI"))
                .Set("scriptableObject", sounds).Set("soundsScriptableObject", objectSounds);
            new GameObject("MenuCamera", typeof(Camera)).tag = "MainCamera";
        });
        EngineLoop.Run(0.1f);
        AimManager aim = null;
        SceneManager.RegisterScene("Story", 1, () =>
        {
            // The box is centred 0.5 m below the origin and 1 m tall, so its top face sits at y =
            // 0.
            new GameObject("Floor").AddComponent<BoxCollider>().Set("center", Vector3.up / -2).size = new Vector3(999, 1, 999);
            var body = new GameObject("Player", typeof(CharacterController), typeof(AudioSource), typeof(PlayerInput)) { layer = 8 };
            // The body stands at y = 1 and the camera is 0.8 above it, so the eye is at y = 1.8,
            // level with the crate; the ground check sits 1 below the body, at the floor's top.
            body.transform.position = Vector3.up;
            body.GetComponent<PlayerInput>().actions = new PlayerControls().asset;
            World.Events(body.AddComponent<PlayerDeviceManager>());
            var cam = new GameObject("Camera", typeof(Camera)) { tag = "MainCamera" };
            cam.transform.SetParent(body.transform, false);
            cam.transform.localPosition = Vector3.up * 0.8f;
            var hand = new GameObject("Hand", typeof(Hand)).GetComponent<Hand>();
            hand.transform.SetParent(cam.transform, false);
            hand.virtualObject = new GameObject("Virtual");
            var check = new GameObject("GroundCheck").transform;
            check.SetParent(body.transform, false);
            check.localPosition = -Vector3.up;
            new GameObject("Crosshair", typeof(Image), typeof(Crosshair));
            new GameObject("ThrowCanvas", typeof(ThrowCanvas)).GetComponent<ThrowCanvas>().throwImage = new GameObject("Fill", typeof(Image)).GetComponent<Image>();
            new GameObject("Canvas").AddComponent<CanvasManager>().Set("fadeScreen", new GameObject("Fade").AddComponent<Image>())
                .keepPressPanel = new GameObject("KeepPress", typeof(Animator), typeof(TextMeshPro));
            Object.FindObjectOfType<CanvasManager>().pressPanel = new GameObject("Press", typeof(Animator), typeof(TextMeshPro));
            aim = cam.AddComponent<AimManager>();
            aim.playerBody = body.transform;
            aim.hand = hand;
            aim.throwingForce = 10;
            var walk = body.AddComponent<WalkingMovement>();
            walk.Set("controller", body.GetComponent<CharacterController>()).Set("audioSource", body.GetComponent<AudioSource>()).Set("playerSounds", steps);
            walk.groundCheck = check;
            // Mask value 1 selects layer 0 only, the layer the floor is on.
            walk.groundMask = 1;
            var crate = new GameObject("Crate", typeof(BoxCollider), typeof(Rigidbody), typeof(AudioSource));
            // The crate is a half-metre cube 2 m straight ahead of the eye.
            crate.transform.position = new Vector3(0, 1.8f, 2);
            crate.transform.localScale = Vector3.one / 2;
            crate.AddComponent<Picker>().Set("rb", crate.GetComponent<Rigidbody>()).Set("audioSource", crate.GetComponent<AudioSource>()).outlineColors = colors;
        });
        SceneManager.LoadScene("Story");
        // Two seconds let the scene start and the player settle before any input.
        EngineLoop.Run(2);
        return aim;
    }

    // Move walks the controller forward with footsteps; Run and ToggleRun are faster; a heavy object in hand slows it.
    [Fact]
    public void MoveRunAndToggleRunMoveThePlayerAndWeightSlowsIt()
    {
        AimManager aim = Player();
        Keyboard keys = Keyboard.current;
        Transform body = aim.playerBody;
        // Walk holds the given key together with W for 1 s, releases both, lets 0.2 s pass and
        // returns the distance moved along z.
        float Walk(Key run)
        {
            float z = body.position.z;
            keys.Press(run);
            keys.Press(Key.W);
            EngineLoop.Run(1);
            keys.Release(Key.W);
            keys.Release(run);
            EngineLoop.Run(0.2f);
            return body.position.z - z;
        }
        // Mass 4 makes the crate heavy; holding the left button keeps it in hand for the first
        // walk.
        Object.FindObjectOfType<Picker>().GetComponent<Rigidbody>().mass = 4;
        Mouse.current.Press(Mouse.current.leftButton);
        EngineLoop.Run(0.5f);
        // Key.X is passed where plain walking is expected. Carrying the 4 kg crate gives 9 m, an
        // empty hand 12 m, and Shift or CapsLock 18 m, all rounded to whole metres.
        Assert.Equal(9f, Walk(Key.X), 0);
        Mouse.current.Release(Mouse.current.leftButton);
        EngineLoop.Run(0.5f);
        Assert.Equal(12f, Walk(Key.X), 0);
        // One second of walking plays at least five footstep one-shots on the body's audio source.
        Assert.True(body.GetComponent<AudioSource>().oneShotCount >= 5);
        Assert.Equal(18f, Walk(Key.LeftShift), 0);
        Assert.Equal(18f, Walk(Key.CapsLock), 0);
        Assert.Equal(12f, Walk(Key.X), 0);
        World.NoErrors();
    }

    // The mouse turns pitch (clamped) and yaw by mouseSensitivity, the stick by gamePadSensitivity; the crosshair fades in over the crate.
    [Fact]
    public void LookTurnsCameraAndBodyAndCrosshairFadesInOverGrabbable()
    {
        AimManager aim = Player();
        Transform crosshair = Object.FindObjectOfType<Crosshair>().transform;
        // Before any look input the crosshair's scale is above 1.3; after the look it is below
        // 1.1.
        Assert.True(crosshair.localScale.x > 1.3f);
        // A move of (60, 30) gives 30° of yaw on the body and a pitch of 345°, that is 15° upward,
        // on the camera.
        Mouse.current.MoveBy(new Vector2(60, 30));
        EngineLoop.Run(0.5f);
        Assert.Equal(30f, aim.playerBody.eulerAngles.y, 1);
        Assert.Equal(345f, aim.transform.localEulerAngles.x, 1);
        Assert.True(crosshair.localScale.x < 1.1f);
        // A huge upward move is clamped so the camera points straight up, forward.y = 1.
        Mouse.current.MoveBy(new Vector2(0, 10000));
        EngineLoop.Step();
        Assert.Equal(1f, aim.transform.forward.y, 3);
        Gamepad pad = InputSystem.AddDevice<Gamepad>();
        // Full right stick for 0.5 s adds 40° of yaw, from 30° to 70°.
        pad.Set(pad.rightStick, new Vector2(1, 0));
        EngineLoop.Run(0.5f);
        Assert.Equal(70f, aim.playerBody.eulerAngles.y, 0);
        World.NoErrors();
    }

    // Grab picks up the crate in reach and pulls it to the hand, releasing drops it, Throw charges and throws it; inverted swaps them.
    [Fact]
    public void GrabCarryDropAndThrowAndInvertedControlsSwap()
    {
        AimManager aim = Player();
        Mouse mouse = Mouse.current;
        Picker crate = Object.FindObjectOfType<Picker>();
        Image charge = Object.FindObjectOfType<ThrowCanvas>().throwImage;
        // Holding the left button picks up the crate in reach; after 1 s it has been pulled to the
        // hand's z position.
        mouse.Press(mouse.leftButton);
        EngineLoop.Run(1);
        Assert.Same(crate, aim.GetObjectInHands());
        Assert.Equal(aim.handPosition.z, crate.transform.position.z, 1);
        mouse.Release(mouse.leftButton);
        EngineLoop.Run(0.5f);
        Assert.False(crate.isHold);
        // The crate is grabbed again, then holding the right button for 0.5 s fills the charge
        // image halfway.
        mouse.Press(mouse.leftButton);
        EngineLoop.Run(0.5f);
        mouse.Press(mouse.rightButton);
        EngineLoop.Run(0.5f);
        Assert.Equal(0.5f, charge.fillAmount, 1);
        // Releasing the right button throws: the crate is no longer held and moves forward faster
        // than 3 along z with almost no sideways or vertical speed.
        mouse.Release(mouse.rightButton);
        EngineLoop.Run(0.2f);
        Vector3 v = crate.GetComponent<Rigidbody>().velocity;
        Assert.False(crate.isHold);
        Assert.True(v.z > 3 && Mathf.Abs(v.x) + Mathf.Abs(v.y) < 0.1f);

        // A second world is built with the inverted settings file; now the right button grabs and
        // the left button charges.
        aim = Player(true);
        mouse = Mouse.current;
        mouse.Press(mouse.rightButton);
        EngineLoop.Run(0.5f);
        Assert.NotNull(aim.GetObjectInHands());
        mouse.Press(mouse.leftButton);
        EngineLoop.Run(0.5f);
        Assert.Equal(0.5f, Object.FindObjectOfType<ThrowCanvas>().throwImage.fillAmount, 1);
        World.NoErrors();
    }

    // Hovering shows the outline and after 0.5 s the prompt; Interact clicks once a press within the cooldown; the button moves back; the guided outline follows the distance.
    [Fact]
    public void InteractableHoverPromptClickCooldownAndGuidedOutline()
    {
        Player();
        var button = World.Make("Button", go =>
        {
            // The button stands 1.5 m ahead at eye height, in front of the crate, so the aim hits
            // it first; it moves 0.2 along x when pressed and has a 3 s repeat time.
            go.transform.position = new Vector3(0, 1.8f, 1.5f);
            go.AddComponent<InteractableButtonWithAnimation>().Set("timeToRepeat", 3f).distance = 0.2f;
            go.GetComponent<InteractableObject>().outlineColors = colors;
        }, typeof(BoxCollider)).GetComponent<InteractableButtonWithAnimation>();
        int clicks = 0;
        button.onClick.AddListener(() => clicks++);
        Animator prompt = Object.FindObjectOfType<CanvasManager>().pressPanel.GetComponent<Animator>();
        void Interact(float seconds)
        {
            Keyboard.current.Press(Key.E);
            EngineLoop.Run(seconds);
            Keyboard.current.Release(Key.E);
        }
        // The outline appears within 0.3 s, but the prompt shows only after 0.6 s of hovering.
        EngineLoop.Run(0.3f);
        Assert.True(button.outline.enabled);
        Assert.False(prompt.GetBool("Show"));
        EngineLoop.Run(0.3f);
        Assert.True(prompt.GetBool("Show"));
        Assert.Equal("Press to interact", prompt.GetComponent<TextMeshPro>().text);
        // E is pressed at 0.6 s, giving one click and the button pushed out to x = 0.2; a second
        // later it is back at 0.
        Interact(0.5f);
        Assert.Equal(1, clicks);
        Assert.Equal(0.2f, button.transform.position.x, 1);
        EngineLoop.Run(1);
        Assert.Equal(0f, button.transform.position.x, 3);
        // The second press comes about 1.7 s after the first, within the 3 s repeat time, so no
        // click; the third, at about 3.7 s, clicks.
        Interact(0.2f);
        Assert.Equal(1, clicks);
        EngineLoop.Run(2);
        Interact(0.2f);
        Assert.Equal(2, clicks);
        // With the repeat time at 0, two quick presses 0.6 s apart still leave the button back at
        // its rest position afterwards.
        button.Set("timeToRepeat", 0f);
        EngineLoop.Run(1.5f);
        Interact(0.1f);
        EngineLoop.Run(0.6f);
        Interact(0.1f);
        EngineLoop.Run(1.5f);
        Assert.Equal(0f, button.transform.position.x, 3);

        // The guided object sits at the origin, close to the player, where its outline is mostly
        // opaque; hover switches to the hover colour, exit restores the base colour, and at 30 m
        // away the alpha drops to 0.
        colors.interactableGuidedColor = Color.white;
        Outlinable guided = World.Make("Guided", go => go.AddComponent<InteractableGuidedObject>().outlineColors = colors).GetComponent<Outlinable>();
        EngineLoop.Run(0.1f);
        Assert.True(guided.OutlineParameters.Color.a > 0.5f);
        colors.interactableGuidedHoverColor = Color.red;
        guided.GetComponent<InteractableGuidedObject>().OnHover();
        EngineLoop.Run(0.1f);
        Assert.Equal(Color.red, guided.OutlineParameters.Color);
        guided.GetComponent<InteractableGuidedObject>().OnExit();
        EngineLoop.Run(0.1f);
        Assert.Equal(Color.white.r, guided.OutlineParameters.Color.r);
        guided.transform.position = new Vector3(30, 0, 0);
        EngineLoop.Run(0.1f);
        Assert.Equal(0f, guided.OutlineParameters.Color.a);
        World.NoErrors();
    }

    // A 50-duro collectible is collected for good, pays the savegame and counts BankAccount up; shelf items show only what is collected.
    [Fact]
    public void CollectibleIsCollectedForGoodAndCountsTheMoneyUp()
    {
        Player();
        var coin = ScriptableObject.CreateInstance<GameCollectibleScriptableObject>();
        coin.id = 4;
        coin.durosAmount = 50;
        TextMeshProUGUI balance = null;
        // The balance text is captured by the assignment inside the Set argument.
        World.Make("Bank", go => go.AddComponent<BankAccount>().Set("text", balance = new GameObject("Text").AddComponent<TextMeshProUGUI>())
            .Set("textToPay", new GameObject("Pay").AddComponent<TextMeshProUGUI>()).Set("textToPayBackground", new GameObject("Bg")).Set("coinsDrop", go.GetComponent<AudioSource>()),
            typeof(Animator), typeof(AudioSource));
        InteractableCollectible Coin() => World.Make("Coin", go => go.AddComponent<InteractableCollectible>().Set("collectibleSO", coin).outlineColors = colors).GetComponent<InteractableCollectible>();
        InteractableCollectible collectible = Coin();
        EngineLoop.Step();
        // Clicking hides the coin and starts the balance at 5 Ð, which counts up to 50 Ð within
        // 1.5 s; the savegame stat saved_money becomes 50.
        collectible.OnClick();
        Assert.False(collectible.gameObject.activeSelf);
        Assert.Equal("5 Ð", balance.text);
        EngineLoop.Run(1.5f);
        Assert.Equal("50 Ð", balance.text);
        Assert.Equal(50, SavegameManager.Instance.GetStat("saved_money"));

        // The loop is reset while the data path is kept, so the new managers reload the savegame
        // just written.
        EngineLoop.Reset();
        Application.SetPersistentDataPath(World.Data);
        SavegameTests.Managers();
        EngineLoop.Run(0.1f);
        collectible = Coin();
        var other = ScriptableObject.CreateInstance<GameCollectibleScriptableObject>();
        var shelf = new[] { coin, other }.Select(c => World.Make("Shelf", go => go.AddComponent<CollectibleShelveItem>().Set("collectibleSO", c))).ToArray();
        EngineLoop.Step();
        // The == null check uses Unity's destroyed-object comparison: the new coin with the
        // already-collected id is gone after one step.
        Assert.True(collectible == null);
        // Only the shelf item for the collected coin is shown; the one for the uncollected
        // collectible is hidden.
        Assert.True(shelf[0].activeSelf);
        Assert.False(shelf[1].activeSelf);
        World.NoErrors();
    }

    // A switched door starts locked (red lamps), refuses to open, unlocks by its switch (green lamps), then opens once; by checkpoint it opens silently.
    [Fact]
    public void LockedDoorOpensAfterItsSwitchAndSilentlyByCheckpoint()
    {
        Player();
        // Four bare materials stand in for green, green emissive, red and red emissive, in the
        // order passed to Set below.
        Material[] lamps = Enumerable.Range(0, 4).Select(i => new Material((Shader)null)).ToArray();
        AudioClip locked = AudioClip.Create("locked", 1, 1, 1, false);
        (ElectronicLockacleDoorLogic, InteractableObject, Animator, LockableDoorSwitchLogic, MeshRenderer) Door()
        {
            // The panel's renderer has three empty material slots.
            var panel = World.Make("Panel", go => go.AddComponent<LockableDoorPanelLogic>().Set("green", lamps[0]).Set("greenEmisive", lamps[1]).Set("red", lamps[2]).Set("redEmisive", lamps[3])
                .GetComponent<MeshRenderer>().sharedMaterials = new Material[3], typeof(MeshRenderer));
            var leaf = World.Make("Leaf", null, typeof(Animator), typeof(AudioSource)).GetComponent<Animator>();
            var click = World.Make("Door", go => go.AddComponent<InteractableObject>().outlineColors = colors, typeof(BoxCollider)).GetComponent<InteractableObject>();
            var door = World.Make("Logic", go => go.AddComponent<ElectronicLockacleDoorLogic>().Set("doorPanelLogic", panel.GetComponent<LockableDoorPanelLogic>()).Set("interactabledoor", click)
                .Set("doorAnimators", new List<Animator> { leaf }).Set("interactableCollider", click.GetComponent<Collider>()).Set("doorLockedClip", locked).Set("openDoorClip", clip)).GetComponent<ElectronicLockacleDoorLogic>();
            var lever = World.Make("Switch", go => go.AddComponent<LockableDoorSwitchLogic>().Set("lockacleDoorLogic", door).Set("switchObj", go.transform).outlineColors = colors, typeof(BoxCollider))
                .GetComponent<LockableDoorSwitchLogic>();
            // One step lets the new door parts start before the test acts.
            EngineLoop.Step();
            return (door, click, leaf, lever, panel.GetComponent<MeshRenderer>());
        }
        var (door, click, leaf, lever, lights) = Door();
        // Locked state: slot 1 holds the plain green and slot 2 the emissive red; slot 0 is
        // untouched.
        Assert.Equal(new[] { null, lamps[0], lamps[3] }, lights.sharedMaterials);
        // Clicking the locked door fires OpenLocked, not Open, and plays the locked clip.
        click.OnClick();
        Assert.True(leaf.GetTrigger("OpenLocked"));
        Assert.False(leaf.GetTrigger("Open"));
        Assert.Same(locked, leaf.GetComponent<AudioSource>().clip);
        // The switch unlocks the door and swaps the lamps to emissive green and plain red.
        lever.OnClick();
        Assert.Equal(new[] { null, lamps[1], lamps[2] }, lights.sharedMaterials);
        // Now a click opens the door with the open clip and disables the door's collider, so it
        // opens only once.
        click.OnClick();
        Assert.True(leaf.GetTrigger("Open"));
        Assert.Same(clip, leaf.GetComponent<AudioSource>().clip);
        Assert.False(click.GetComponent<Collider>().enabled);

        (door, click, leaf, lever, lights) = Door();
        int opened = 0;
        door.onDoorOpen.AddListener(() => opened++);
        // A fresh door opened by checkpoint raises onDoorOpen once and fires Open without
        // assigning any clip; the switch's collider is disabled.
        door.OpenDoorByCheckpoint();
        Assert.Equal(1, opened);
        Assert.True(leaf.GetTrigger("Open"));
        Assert.Null(leaf.GetComponent<AudioSource>().clip);
        Assert.False(lever.GetComponent<Collider>().enabled);
        World.NoErrors();
    }

    // The keypad fires onPasswordIsCorrect for 1234, clears and fires onPasswordIsIncorrect for a wrong code, restarts on a fifth digit and clears after 12 s.
    [Fact]
    public void KeypadChecksThePasswordAndClears()
    {
        Player();
        TextMeshProUGUI code = null;
        var pad = World.Make("Keypad", go => go.AddComponent<EnterPasswordScreenUI>().Set("currentCode", code = go.AddComponent<TextMeshProUGUI>()).Set("correctPassword", "1234"))
            .GetComponent<EnterPasswordScreenUI>();
        int right = 0, wrong = 0;
        pad.onPasswordIsCorrect.AddListener(() => right++);
        pad.onPasswordIsIncorrect.AddListener(() => wrong++);
        // The fourth digit completes 1234, which fires the correct event and clears the code; the
        // fifth digit starts a new code showing "5".
        foreach (char c in "12345") pad.TypeValue(c.ToString());
        Assert.Equal((1, 0, "5"), (right, wrong, code.text));
        // The entry is still shown after 11.5 s and cleared by 12.5 s, so it clears about 12 s
        // after the last digit.
        EngineLoop.Run(11.5f);
        Assert.Equal("5", code.text);
        EngineLoop.Run(1);
        Assert.Equal("", code.text);
        // Four digits that do not match fire the incorrect event once and clear the display.
        foreach (char c in "1243") pad.TypeValue(c.ToString());
        Assert.Equal((1, 1, ""), (right, wrong, code.text));
        World.NoErrors();
    }
}
