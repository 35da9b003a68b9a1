/*
 * xUnit tests that build small scenes with World, run frames and seconds through EngineLoop, and
 * drive helper components with simulated keys, direct calls and physics, then assert on the state
 * that results. Each test begins with World.Fresh and ends with World.NoErrors. The shared Add
 * helper makes one GameObject per component and lets a callback set its fields before the
 * component is returned. A key is held for one Step and released on the next, and timed checks
 * usually bracket a threshold, asserting just before it and just after it.
 */
using System.Collections.Generic;
using CyvoDex.Events;
using CyvoDex.LAF;
using CyvoDex.Utils;
using PixelCrushers.DialogueSystem;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Playables;
using UnityEngine.UI;
using Xunit;

public class HelperTests
{
    /// <summary>
    /// Returns the component captured inside World.Make's callback; wire runs right after
    /// AddComponent, so fields and events are set on the new component, as with the switcher's
    /// children below.
    /// </summary>
    static T Add<T>(string name, System.Action<T> wire = null) where T : Component
    {
        T c = null;
        World.Make(name, go => { c = go.AddComponent<T>(); wire?.Invoke(c); });
        return c;
    }

    // The arrow keys cycle the switcher's active child, wrapping both ways.
    [Fact]
    public void UsecaseSwitcherCyclesChildren()
    {
        World.Fresh();
        var kids = new GameObject[3];
        // The three children are parented inside the callback, so they already sit under the
        // switcher when the first Step runs.
        var sw = Add<UsecaseSwitcher>("Switcher", s => { for (int i = 0; i < 3; i++) (kids[i] = new GameObject("Case" + i)).transform.SetParent(s.transform); });
        EngineLoop.Step();
        // Down for one Step and up for the next, so each call makes one full key stroke across two
        // frames.
        void Press(Key k) { Keyboard.current.Press(k); EngineLoop.Step(); Keyboard.current.Release(k); EngineLoop.Step(); }
        Assert.Equal(new[] { true, false, false }, System.Array.ConvertAll(kids, k => k.activeSelf));
        // Left from the first child wraps to the last: index 0 goes to 2.
        Press(Key.LeftArrow);
        Assert.Equal(new[] { false, false, true }, System.Array.ConvertAll(kids, k => k.activeSelf));
        // Right from the last child wraps back to 0, and the next Right moves on to 1, which is
        // checked below.
        Press(Key.RightArrow);
        Assert.Equal(new[] { true, false, false }, System.Array.ConvertAll(kids, k => k.activeSelf));
        Press(Key.RightArrow);
        Assert.True(kids[1].activeSelf);
        World.NoErrors();
    }

    // The phone hides for Jes/Interfono speakers; Skip completes the typing, then continues; the detector passes on the code.
    [Fact]
    public void DialogueHelpers()
    {
        World.Fresh();
        var text = Add<TextMeshProUGUI>("Subtitle");
        var typewriter = Add<TextMeshProTypewriterEffect>("Typewriter");
        var controller = Add<DialogueSystemController>("Dialogue", c => c.subtitleTypewriter = typewriter);
        var phone = new GameObject("Phone");
        var phoneUi = Add<SilverPhoneUI>("PhoneUI", p => p.Set("phoneGO", phone)).gameObject;
        // Deactivating and reactivating the phone UI takes it through its disable and enable
        // handling once, before any conversation starts.
        phoneUi.SetActive(false);
        phoneUi.SetActive(true);
        var skip = Add<StandardUIContinueButtonSpeedUp>("Continue", b => b.typewriterEffect = typewriter);
        Add<SpeedUpText>("SpeedUp", s => s.Set("dialogueSystemSkip", skip).Set("controller", controller));
        // Each tuple is a speaker and a line; the first line belongs to Jes, which is what should
        // hide the phone after 0.1 s.
        DialogueManager.AddConversation("Call", ("Jes", "A long line that takes a while to type"), ("Silver", "Second"));
        DialogueManager.StartConversation("Call");
        EngineLoop.Run(0.1f);
        Assert.False(phone.activeSelf);
        Assert.True(typewriter.isPlaying);
        // There is no Step between press and release: the first Space is expected to finish the
        // typing at once, and the second to move on to entry 1, Silver's line.
        Keyboard.current.Press(Key.Space); Keyboard.current.Release(Key.Space);
        Assert.False(typewriter.isPlaying);
        Keyboard.current.Press(Key.Space); Keyboard.current.Release(Key.Space);
        Assert.True(DialogueManager.WasDisplayed("Call", 1));
        DialogueManager.StopConversation();
        // A conversation in which only Silver speaks must leave the phone shown.
        DialogueManager.AddConversation("Other", ("Silver", "Hi"));
        DialogueManager.StartConversation("Other");
        EngineLoop.Run(0.1f);
        Assert.True(phone.activeSelf);

        string code = null;
        var detector = Add<LanguageChangeDetector>("Detector");
        // The listener stores the code it receives, so ChangeLanguage has to pass "fr" through
        // unchanged.
        detector.onLanguageChanged.AddListener(c => code = c);
        detector.ChangeLanguage("fr");
        Assert.Equal("fr", code);
        World.NoErrors();
    }

    // GameEvent reaches enabled listeners only; the raiser waits its delay; the checklist needs every event; lights events.
    [Fact]
    public void GameEventsReachTheirListeners()
    {
        World.Fresh();
        var ev = ScriptableObject.CreateInstance<GameEvent>();
        int heard = 0, success = 0;
        var on = Add<GameEventListener>("On", l => l.Event = ev);
        on.response.AddListener(() => heard++);
        var off = Add<GameEventListener>("Off", l => l.Event = ev);
        // Adding 100 means any call reaching the disabled listener would show up in heard, not
        // only through a missing call.
        off.response.AddListener(() => heard += 100);
        off.enabled = false;
        Add<GameEventRaiser>("Raiser", r => r.Set("gameEvent", ev).Set("delay", 1f));
        // With a 1 s delay, 0.5 s gives no call and 1.1 s in total gives exactly one.
        EngineLoop.Run(0.5f);
        Assert.Equal(0, heard);
        EngineLoop.Run(0.6f);
        Assert.Equal(1, heard);

        var check = ScriptableObject.CreateInstance<GameEvent>();
        var a = Add<CyvoDexEvent>("A", e => e.Set("onEventCheck", check));
        var b = Add<CyvoDexEvent>("B", e => e.Set("onEventCheck", check));
        // Set returns the component, so the chained Event assignment also ties the checklist to
        // the shared check event; onSuccess should fire only after both A and B have been invoked.
        var list = Add<CheckListEvent>("List", l => l.Set("events", new List<CyvoDexEvent> { a, b }).Event = check);
        list.Get<UnityEngine.Events.UnityEvent>("onSuccess").AddListener(() => success++);
        a.Invoke();
        Assert.Equal(0, success);
        b.Invoke();
        Assert.Equal(1, success);

        int lights = 0;
        System.Action up = () => lights++, down = () => lights--;
        EventManager.turnLightsOn += up; EventManager.turnLightsOff += down;
        // Two ons and one off leave 1; the handlers are removed before the assert so these static
        // events do not carry over into other tests.
        EventManager.TriggerTurnLightsOnEvent(); EventManager.TriggerTurnLightsOnEvent(); EventManager.TriggerTurnLightsOffEvent();
        EventManager.turnLightsOn -= up; EventManager.turnLightsOff -= down;
        Assert.Equal(1, lights);
        World.NoErrors();
    }

    // Timed, trigger, force, particle, director and player-steps events fire when their condition is met.
    [Fact]
    public void TimedAndPhysicsEvents()
    {
        World.Fresh();
        var fired = new Dictionary<string, int>();
        // Count(k) builds a listener that adds one to fired[k], starting from 0 through
        // GetValueOrDefault.
        UnityEngine.Events.UnityAction Count(string k) => () => fired[k] = fired.GetValueOrDefault(k) + 1;
        var loop = Add<LoopEvent>("Loop", l => { l.secondsToRepeat = 1; l.afterTime.AddListener(Count("loop")); });
        Add<OnEnableEvent>("Enable", e => { e.timeToDelay = 1; e.onEnable.AddListener(Count("enable")); });
        Add<TimeEvent>("Time", e => { e.secondsToWait = 1; e.afterTime.AddListener(Count("time")); });
        var wait = Add<WaitEvent>("Wait", e => e.afterTime.AddListener(Count("wait")));
        loop.StartLoop();
        wait.ExecuteAfter(0.5f);
        // Three loop calls in 2.05 s at a 1 s period means one at the start and one each at 1 s
        // and 2 s; the further 2 s after StopLoop must add none.
        EngineLoop.Run(2.05f);
        loop.StopLoop();
        EngineLoop.Run(2f);
        Assert.Equal(3, fired["loop"]);
        Assert.Equal(1, fired["enable"]);
        Assert.Equal(1, fired["time"]);
        Assert.Equal(1, fired["wait"]);

        // The zone needs one object tagged Box inside it for 1 s, so there is no call at 0.5 s and
        // one by 1.5 s; the box has no gravity, so it stays in place.
        World.Make("Zone", go => { go.AddComponent<BoxCollider>().isTrigger = true; var s = go.AddComponent<OnStayEvent>(); s.objectTag = "Box"; s.amountOfGameObjects = 1; s.secondsToWait = 1; s.afterWaitSeconds.AddListener(Count("stay")); });
        World.Make("Box", go => { go.tag = "Box"; go.AddComponent<BoxCollider>(); go.AddComponent<Rigidbody>().useGravity = false; });
        EngineLoop.Run(0.5f);
        Assert.False(fired.ContainsKey("stay"));
        EngineLoop.Run(1f);
        Assert.True(fired.ContainsKey("stay"));

        World.Make("Wall", go => { go.transform.position = new Vector3(10, 0, 0); go.AddComponent<BoxCollider>(); var f = go.AddComponent<ForceEvent>(); f.forceToTrigger = 3; f.onCollisionBiggerThanForce.AddListener(Count("force")); });
        // The ball starts 2 units from the wall and moves toward it at 10 units per second, so it
        // hits well within the 0.5 s run and is expected to exceed the forceToTrigger of 3 once.
        World.Make("Ball", go => { go.transform.position = new Vector3(8, 0, 0); go.AddComponent<SphereCollider>(); var rb = go.AddComponent<Rigidbody>(); rb.useGravity = false; rb.velocity = new Vector3(10, 0, 0); });
        EngineLoop.Run(0.5f);
        Assert.Equal(1, fired["force"]);

        // playOnAwake is false, so only the two emitted particles exist; with a 0.5 s lifetime
        // both die within the 1 s run, and the asserts expect one born call and one death call for
        // the pair.
        var ps = Add<ParticleSystem>("Particles", p => { p.playOnAwake = false; p.startLifetime = 0.5f; });
        var pe = ps.gameObject.AddComponent<ParticleSystemEvent>();
        pe.Get<UnityEngine.Events.UnityEvent>("onBornEvent").AddListener(Count("born"));
        pe.Get<UnityEngine.Events.UnityEvent>("onDeathEvent").AddListener(Count("death"));
        EngineLoop.Step();
        ps.Emit(2);
        EngineLoop.Run(1f);
        Assert.Equal(1, fired["born"]);
        Assert.Equal(1, fired["death"]);

        // The director holds at its 1 s duration, so the finished call is expected between 0.5 s
        // and 1.1 s after Play.
        var director = Add<PlayableDirector>("Director", d => d.duration = 1);
        var pm = director.gameObject.AddComponent<PlayableManager>();
        pm.onPlayableFinished.AddListener(Count("played"));
        director.Play();
        EngineLoop.Run(0.5f);
        Assert.False(fired.ContainsKey("played"));
        EngineLoop.Run(0.6f);
        Assert.True(fired.ContainsKey("played"));
        // The player is disabled so that its own movement does not change the positions set by
        // hand below.
        var player = Add<CyvoDex.Player.WalkingMovement>("Player", w => w.enabled = false).gameObject;
        Add<PlayerStepsEvent>("Steps", s => s.Set("metersAwayToTriggerEvent", 5f).Get<UnityEngine.Events.UnityEvent>("onStepsAway").AddListener(Count("steps")));
        EngineLoop.Step();
        // The player never gets more than 3 from where it started, yet one call is expected: 3 out
        // plus 3 back makes 6, which is over the 5 set.
        player.transform.position = new Vector3(3, 0, 0); EngineLoop.Step();
        player.transform.position = Vector3.zero; EngineLoop.Step();
        Assert.Equal(1, fired["steps"]);
        World.NoErrors();
    }

    // Billboard, tweens, ad scroll, material swap, texture localization, saving indicator, fade and complete panel.
    [Fact]
    public void VisualHelpers()
    {
        World.Fresh();
        // The main camera sits at z 10, so the billboard at the origin should end up facing
        // Vector3.forward.
        Add<Camera>("Camera", c => { c.tag = "MainCamera"; c.transform.position = new Vector3(0, 0, 10); });
        var board = Add<Billboard>("Board");
        var move = Add<Move>("Mover", m => m.Set("finalPosition", new Vector3(0, 2, 0)).timeToMove = 1);
        var rotate = Add<Rotate>("Rotator", r => r.Set("finalRotation", new Vector3(0, 90, 0)).timeToRotate = 1);
        // Moving to x 100 over 2 s, the ad is expected to be between 45 and 60 after 1.1 s, about
        // half way.
        var ad = Add<AdTextAnimation>("Ad", a => { a.gameObject.AddComponent<RectTransform>(); a.animationTime = 2; a.endingPos = new Vector2(100, 0); });
        var shared = new Material(new Shader()); var red = new Material(new Shader());
        // Both slots share one material and index 1 is the one swapped; the assert checks that the
        // shared array holds red itself, not a copy.
        var swap = Add<MeshRenderer>("Screen", r => { r.sharedMaterials = new[] { shared, shared }; var c = r.gameObject.AddComponent<ChangeRandomMaterial>(); c.MaterialsList = new List<Material> { red }; c.materialIndex = 1; });
        var texLoc = Add<MeshRenderer>("Poster", r => r.sharedMaterials = new[] { shared }).gameObject.AddComponent<TextureLocalization>();
        var image = new GameObject("Saving"); image.SetActive(false);
        var saving = Add<SavingUI>("SavingUI", s => s.Set("image", image));
        var fade = Add<Image>("Fade", i => i.color = Color.black);
        var complete = Add<Animator>("Complete");
        var canvas = Add<CanvasManager>("Canvas", c => { c.Set("fadeScreen", fade); c.completePanel = complete.gameObject; c.timeToFade = 1; });
        bool moved = false;
        move.OnMoveEnded.AddListener(() => moved = true);
        move.PerformMove(); rotate.PerformRotation(); saving.ShowSaving(); canvas.ShowComplete();
        var tex = new Texture2D(1, 1);
        texLoc.ChangeTexture(tex);
        EngineLoop.Run(1.1f);
        Assert.True(Vector3.Distance(board.transform.forward, Vector3.forward) < 1e-3f);
        Assert.True(moved);
        Assert.True(Vector3.Distance(move.transform.localPosition, new Vector3(0, 2, 0)) < 1e-3f);
        Assert.True(Mathf.Abs(rotate.transform.localEulerAngles.y - 90) < 0.1f);
        Assert.InRange(ad.GetComponent<RectTransform>().anchoredPosition.x, 45, 60);
        Assert.Same(red, swap.sharedMaterials[1]);
        Assert.Same(tex, texLoc.GetComponent<MeshRenderer>().sharedMaterials[0].mainTexture);
        // With timeToFade 1, the black fade image should reach alpha 0 within the 1.1 s run.
        Assert.Equal(0, fade.color.a, 3);
        // The saving image is shown at 1.1 s and hidden by 2.1 s; the complete panel gets Show by
        // 2.1 s and Hide by 7.1 s.
        Assert.True(image.activeSelf);
        EngineLoop.Run(1f);
        Assert.False(image.activeSelf);
        Assert.True(complete.GetBool("Show"));
        EngineLoop.Run(5f);
        Assert.True(complete.GetBool("Hide"));
        World.NoErrors();
    }
}
