/*
 * Exercises the world systems in a simulated engine: rat behaviour and its rewards, bird areas,
 * the sun's day cycle with street sounds, sun rotation, weather and thunder, the countdown clock,
 * and the audio manager. Tests build objects with World.Make and advance time with EngineLoop;
 * Scene adds the save managers, a main camera, settings, gamepad handling and an AudioManager
 * whose clips are named after their enum values, so played clips can be checked by name. Rumble is
 * read from a gamepad device added during the test, and most tests end by asserting that no engine
 * errors were logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyvoDex.Audio;
using CyvoDex.Player;
using CyvoDex.Systems;
using EvbeRex.SuperSimpleSkybox.Runtime;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Audio;
using UnityEngine.InputSystem;
using Xunit;
using Random = UnityEngine.Random;

public class WorldTests
{
    /// <summary>
    /// Silent mono clip sampled at 100 Hz, so the sample count is seconds × 100 and its length is
    /// the given seconds; Clip("wings", 5) has 500 samples and lasts five seconds.
    /// </summary>
    static AudioClip Clip(string name, float seconds = 1) => AudioClip.Create(name, (int)(seconds * 100), 1, 100, false);

    /// <summary>
    /// The achievements passed in go to the save managers; the short final run lets every created
    /// manager start before the test uses it.
    /// </summary>
    static void Scene(params AchievementInfoScriptableObject[] achievements)
    {
        World.Fresh();
        SavegameTests.Managers(achievements);
        World.Make("Camera", go => go.tag = "MainCamera", typeof(Camera));
        var so = ScriptableObject.CreateInstance<AudioManagerScriptableObject>();
        // One clip per SoundType and MusicType, each named after its enum value; music clips last
        // three seconds, sounds one.
        so.sounds = Enum.GetValues<SoundType>().Select(t => new Sound { sound = t, clip = Clip(t.ToString()) }).ToArray();
        so.musics = Enum.GetValues<MusicType>().Select(t => new Music { sound = t, clip = Clip(t.ToString(), 3) }).ToArray();
        World.Make("Audio", go => go.AddComponent<AudioManager>().Set("scriptableObject", so).mixer = AudioMixer.Create("Mixer", "Music", "Sounds", "UI"));
        World.Make("Settings", go => World.Events(go.AddComponent<SettingsManager>()));
        World.Make("Gamepad", null, typeof(GamepadManager));
        EngineLoop.Run(0.05f);
    }

    [Fact]
    public void RatPatrolsFleesDiesFromHitsAndCountsWhenReturned()
    {
        // The achievement's target is five, so one counted rat leaves its progress at 1.
        var ach = ScriptableObject.CreateInstance<AchievementInfoScriptableObject>();
        ach.achievementID = "achievement1";
        ach.amount = 5;
        Scene(ach);
        AchievementsManager.Instance.CheckAchievementProgress();
        // This gamepad receives the rumble that the cart kill sends.
        var pad = InputSystem.AddDevice<Gamepad>();
        var player = World.Make("Player", go =>
        {
            go.tag = "Player";
            // The player starts at x = 40, far outside the rats' scare distance of 5.
            go.transform.position = new Vector3(40, 0, 0);
            go.AddComponent<CapsuleCollider>();
            go.AddComponent<WalkingMovement>().enabled = false;
            var aim = go.AddComponent<AimManager>();
            aim.enabled = false;
            aim.hand = new GameObject("Hand").AddComponent<Hand>();
        });
        var clips = new List<AudioClip> { Clip("squeak") };
        // Inactive template for the stun effect; a dead rat shows a clone of it.
        var stun = new GameObject("Stun", typeof(StunPosition));
        stun.SetActive(false);
        // Each rat gets a kinematic body and a disabled Picker, with health 20, scare distance 5,
        // patrol speed 1 and scare speed 3.
        Rat Make(float x) => World.Make("Rat", go =>
        {
            go.transform.position = new Vector3(x, 0, 0);
            go.AddComponent<BoxCollider>();
            go.AddComponent<NavMeshAgent>();
            var rb = go.AddComponent<Rigidbody>();
            rb.isKinematic = true;
            var p = go.AddComponent<Picker>().Set("rb", rb).Set("audioSource", go.AddComponent<AudioSource>());
            p.enabled = false;
            p.grabClips = p.throwClips = p.impactClips = clips;
            p.outlineColors = ScriptableObject.CreateInstance<OutlineColorScriptableObject>();
            var r = World.Events(go.AddComponent<Rat>()).Set("head", new GameObject("Head")).Set("tail", new GameObject("Tail")).Set("ratAnimator", go.AddComponent<Animator>());
            (r.health, r.scareDistance, r.patrolSpeed, r.scareSpeed, r.stunAnimation) = (20, 5, 1, 3, stun);
            r.onHitSound = r.onScareSound = r.onIdleSound = r.onDeathSound = clips;
        }).GetComponent<Rat>();
        // Hit places a body 0.3 units right of the rat moving left at 25 units per second without
        // gravity, so it strikes within the next steps; only the name Cart gets the Cart tag.
        GameObject Hit(Rat r, string name) => World.Make(name, go =>
        {
            go.tag = name == "Cart" ? "Cart" : "Untagged";
            go.transform.position = r.transform.position + Vector3.right * 0.3f;
            go.AddComponent<BoxCollider>();
            var b = go.AddComponent<Rigidbody>();
            (b.useGravity, b.velocity) = (false, new Vector3(-25, 0, 0));
        });
        // A fixed seed makes the patrol choices repeat from run to run.
        Random.InitState(3);
        Rat rat = Make(0), cartRat = Make(-40);

        // Six seconds of patrolling must move the rat off x = 0.
        EngineLoop.Run(6);
        Assert.NotEqual(0f, rat.transform.position.x);
        // Three units away is inside the scare distance, so the rat turns scared and heads for a
        // spot more than three units from the player.
        player.transform.position = rat.transform.position + new Vector3(3, 0, 0);
        EngineLoop.Run(0.1f);
        Assert.Equal(AIStatus.SCARED, rat.status);
        Assert.True(Vector3.Distance(rat.destination, player.transform.position) > 3);

        // Over enough hits that it survives, a rat with two hit clips plays both.
        var hitClips = new List<AudioClip> { Clip("hit1"), Clip("hit2") };
        (rat.onHitSound, rat.health) = (hitClips, 1000);
        // Collects the last one-shot after each hit.
        var played = new HashSet<AudioClip>();
        for (int i = 0; i < 8; i++)
        {
            // Each stone is removed after 0.2 seconds so it does not keep touching the rat through
            // the 0.6-second wait.
            UnityEngine.Object.Destroy(Hit(rat, "Stone"), 0.2f);
            EngineLoop.Run(0.6f);
            played.Add(rat.GetComponent<AudioSource>().lastOneShot);
        }
        Assert.Subset(played, hitClips.ToHashSet());
        // Health goes back to 20 so the next hit can kill.
        rat.health = 20;

        // A crowbar hit kills the rat: it stops being alive, becomes pickable, and its stun clone
        // appears 0.3 units above it.
        Hit(rat, "Crowbar");
        EngineLoop.Run(0.1f);
        Assert.False(rat.alive);
        Assert.True(rat.GetComponent<Picker>().enabled);
        var clone = rat.Get<StunPosition>("stunAnimationClone");
        Assert.True(clone.gameObject.activeSelf);
        Assert.Equal(rat.transform.position + Vector3.up * .3f, clone.transform.position);

        int raised = 0;
        // The listener watches the cart rat's own stunned-by-cart event asset, the one
        // World.Events created for it.
        World.Make("Listener", go =>
        {
            var l = go.AddComponent<GameEventListener>();
            l.Event = cartRat.Get<GameEvent>("onRatStunnedByCart");
            l.response.AddListener(() => raised++);
        });
        // A cart hit kills the cart rat, raises that event once, sets the low-frequency rumble to
        // 0.1 and leaves the achievement progress at 1.
        Hit(cartRat, "Cart");
        EngineLoop.Run(0.05f);
        Assert.False(cartRat.alive);
        Assert.Equal(1, raised);
        Assert.Equal(0.1f, pad.lowFrequencyMotorSpeed);
        Assert.Equal(1, SavegameManager.Instance.GetAchievementProgresses().Single(a => a.achievementID == "achievement1").progress);

        // Returning the dead rat makes it unpickable again and adds one to the rats_returned stat.
        rat.OnRatReturned();
        Assert.False(rat.GetComponent<Picker>().enabled);
        Assert.Equal(1, SavegameManager.Instance.GetStat("rats_returned"));
        World.NoErrors();
    }

    [Fact]
    public void PlayerInBirdAreaSendsItsBirdsToTheirTargetsOnce()
    {
        World.Fresh();
        BirdAI bird = null;
        Transform target = null;
        AudioSource sound = null;
        World.Make("Area", go =>
        {
            // A unit trigger box scaled by 4 around the origin, so the player at x = 20 is outside
            // it and at the origin inside.
            go.transform.localScale = Vector3.one * 4;
            go.AddComponent<BoxCollider>().isTrigger = true;
            bird = new GameObject("Bird", typeof(Animator)).AddComponent<BirdAI>().Set("target", target = new GameObject("Target").transform);
            target.SetParent(bird.transform);
            // The target sits at (0, 10, 10); with animDuration 2 the flight must be over within
            // the three-second run below.
            target.position = new Vector3(0, 10, 10);
            (bird.offset, bird.animDuration) = (0.5f, 2);
            sound = go.AddComponent<AudioSource>();
            sound.clip = Clip("wings", 5);
            go.AddComponent<BirdCollisionArea>().Set("audioSource", sound).birdList = new List<BirdAI> { bird };
        });
        var player = World.Make("Player", go => go.transform.position = new Vector3(20, 0, 0), typeof(CharacterController), typeof(PlayerMovementManager));
        EngineLoop.Run(1);
        Assert.False(bird.isFlying);

        // Entering the area starts the wing sound; three seconds later the bird is inactive and at
        // its target.
        player.transform.position = Vector3.zero;
        EngineLoop.Run(0.1f);
        Assert.True(sound.isPlaying);
        EngineLoop.Run(3);
        Assert.False(bird.gameObject.activeSelf);
        Assert.Equal(target.position, bird.transform.position);

        // The sound is stopped, then the player leaves and re-enters; the sound stays silent, so
        // the area sends its birds only once.
        sound.Stop();
        player.transform.position = new Vector3(20, 0, 0);
        EngineLoop.Run(0.1f);
        player.transform.position = Vector3.zero;
        EngineLoop.Run(0.1f);
        Assert.False(sound.isPlaying);
        World.NoErrors();
    }

    [Fact]
    public void SunLightRunsTheDayAndStreetSoundsFollowIt()
    {
        World.Fresh();
        // Two-key gradient from a at 0 to b at 1.
        Gradient Ramp(Color a, Color b)
        {
            var g = new Gradient();
            g.colorKeys = new[] { new GradientColorKey(a, 0), new GradientColorKey(b, 1) };
            return g;
        }
        var dome = new GameObject("Dome").AddComponent<MeshRenderer>();
        // The dome gets a material so its emission alpha can be read back.
        dome.sharedMaterial = new Material((Shader)null);
        var sun = World.Make("Sun", go =>
        {
            // The sun starts pitched 60 degrees; with transitionTime 100, the checks at 50 seconds
            // sit at the midpoint.
            go.transform.rotation = Quaternion.Euler(60, 0, 0);
            var s = go.AddComponent<SunLight>();
            (s.gradient, s.ambientGradient, s.skyDome, s.alphaDome) = (Ramp(Color.white, Color.black), Ramp(Color.red, new Color(0, 0, 1)), dome, 0.3f);
            (s.finalPosition, s.transitionTime) = (new Vector3(0, 10, 0), 100);
        }, typeof(Light)).GetComponent<SunLight>();
        var bird = World.Make("Street", go =>
        {
            var s = go.AddComponent<StreetSounds>();
            (s.birdSound, s.dayBird, s.nightBird) = (go.AddComponent<AudioSource>(), new[] { Clip("day") }, new[] { Clip("night") });
        }).GetComponent<AudioSource>();
        EngineLoop.Step();
        // The cycle is started only after the objects have had a step to start.
        sun.StartDayNightCicle();

        // Halfway: the light's green falls from 1 to 0.5 along white to black, the ambient blue
        // rises from 0 to 0.5 along red to blue, the height reaches 5 of 10 and the pitch is about
        // 30 degrees; the dome alpha is 0.3 and the birds use the day clip.
        EngineLoop.Run(50);
        Assert.Equal(DayStatus.DAY, sun.dayStatus);
        Assert.Equal(0.5f, sun.GetComponent<Light>().color.g, 0.01f);
        Assert.Equal(0.5f, RenderSettings.ambientLight.b, 0.01f);
        Assert.Equal(0.3f, dome.material.GetColor("_EmissionColor").a);
        Assert.Equal(5f, sun.transform.position.y, 0.05f);
        Assert.True(Quaternion.Angle(Quaternion.Euler(30, 0, 0), sun.transform.rotation) < 1);
        Assert.Equal("day", bird.clip.name);
        // At 85 seconds the status is DUSK and the birds switch to the night clip; at 125 seconds
        // it is NIGHT with the sun pitched about -20 degrees.
        EngineLoop.Run(35);
        Assert.Equal(DayStatus.DUSK, sun.dayStatus);
        Assert.Equal("night", bird.clip.name);
        EngineLoop.Run(40);
        Assert.Equal(DayStatus.NIGHT, sun.dayStatus);
        Assert.True(Quaternion.Angle(Quaternion.Euler(-20, 0, 0), sun.transform.rotation) < 1);
        Assert.Equal("night", bird.clip.name);
        World.NoErrors();
    }

    [Fact]
    public void SetSunPositionTurnsAroundItsRightAxis()
    {
        World.Fresh();
        var sun = World.Make("Sun", go =>
        {
            go.transform.rotation = Quaternion.Euler(0, 45, 0);
            go.AddComponent<SetSunPosition>().Set("rotationSpeed", 30f);
        }).transform;
        // At 30 degrees per second about the sun's own right axis, one second leaves right
        // unchanged and turns forward 30 degrees about it; the 45-degree yaw makes that axis
        // differ from world X.
        Vector3 right = sun.right, forward = sun.forward;
        EngineLoop.Run(1);
        Assert.True(Vector3.Distance(right, sun.right) < 1e-2f);
        Assert.True(Vector3.Distance(Quaternion.AngleAxis(30, right) * forward, sun.forward) < 1e-2f);
    }

    [Fact]
    public void WeatherShowsItsParticlesAndThunderFlickersOnce()
    {
        Scene();
        var pad = InputSystem.AddDevice<Gamepad>();
        ParticleSystem[] fx = null;
        World.Make("Weather", go =>
        {
            fx = new[] { "Rain", "Snow", "Confetti", "Stars" }.Select(n => new GameObject(n).AddComponent<ParticleSystem>()).ToArray();
            var w = go.AddComponent<WeatherManager>();
            (w.currentWeather, w.rain, w.snow, w.confetti, w.stars) = (WeatherType.Rain, fx[0], fx[1], fx[2], fx[3]);
        });
        // The starting weather, Rain, shows only the rain particles; switching to Stars shows only
        // the stars.
        Assert.Equal(new[] { true, false, false, false }, fx.Select(p => p.gameObject.activeSelf));
        WeatherManager.instance.UpdateWeather(WeatherType.Stars);
        Assert.Equal(new[] { false, false, false, true }, fx.Select(p => p.gameObject.activeSelf));

        var thunder = World.Make("Thunder", go => go.AddComponent<AudioSource>().clip = Clip("boom", 3), typeof(Light), typeof(ThunderLight));
        var light = thunder.GetComponent<Light>();
        // Appear plays the thunder clip and sets the low-frequency rumble to 1.
        thunder.GetComponent<ThunderLight>().Appear();
        Assert.True(thunder.GetComponent<AudioSource>().isPlaying);
        Assert.Equal(1f, pad.lowFrequencyMotorSpeed);
        // seen holds the light's state after Appear and then each change, so [false, true, false,
        // true, false] means two flashes ending off.
        var seen = new List<bool> { light.enabled };
        for (int i = 0; i < 150; i++)
        {
            EngineLoop.Step();
            if (seen[^1] != light.enabled) seen.Add(light.enabled);
        }
        Assert.Equal(new[] { false, true, false, true, false }, seen);
        // By the end of the 150 steps the rumble is back at 0.
        Assert.Equal(0f, pad.lowFrequencyMotorSpeed);
        // A second Appear brings no rumble and leaves the light off, so the thunder fires only
        // once.
        thunder.GetComponent<ThunderLight>().Appear();
        EngineLoop.Run(1);
        Assert.Equal(0f, pad.lowFrequencyMotorSpeed);
        Assert.False(light.enabled);
        World.NoErrors();
    }

    [Fact]
    public void TimeSystemCountsDownWhileRunningAtItsSpeed()
    {
        World.Fresh();
        var clock = World.Make("Clock", go => go.AddComponent<TimeSystem>().text = go.AddComponent<TextMeshProUGUI>()).GetComponent<TimeSystem>();
        // 90 seconds on the clock; the three seconds before Play must not count.
        clock.SetMatchTime(90);
        EngineLoop.Run(3);
        clock.Play();
        // After 30.5 seconds at normal speed 59.5 remain, shown as 00:59.
        EngineLoop.Run(30.5f);
        Assert.Equal("00:59", clock.text.text);
        // After faster, 10 seconds take 20 off (59.5 - 20 = 39.5, shown 00:39); after two calls to
        // slower, 10 seconds take 5 off (39.5 - 5 = 34.5, shown 00:34).
        clock.faster();
        EngineLoop.Run(10);
        Assert.Equal("00:39", clock.text.text);
        clock.slower();
        clock.slower();
        EngineLoop.Run(10);
        Assert.Equal("00:34", clock.text.text);
        // Stop freezes the display at its last value.
        clock.Stop();
        EngineLoop.Run(5);
        Assert.Equal("00:34", clock.text.text);
    }

    [Fact]
    public void AudioManagerPlaysMusicSoundsAndAlerts()
    {
        Scene();
        var am = AudioManager.Instance;
        // The manager's own music and sound sources, read to check what it plays.
        AudioSource music = am.Get<AudioSource>("musicAudio"), sounds = am.Get<AudioSource>("soundsAudio");
        World.Make("Music", go => go.AddComponent<PlayMusic>().musicToPlay = MusicType.CalmMusic);
        // PlayMusic starts CalmMusic looping within 2.1 seconds, and it still plays at full volume
        // four seconds later.
        EngineLoop.Run(2.1f);
        Assert.Equal("CalmMusic", music.clip.name);
        Assert.True(music.loop && music.isPlaying);
        EngineLoop.Run(4);
        Assert.True(music.isPlaying);
        Assert.Equal(1f, music.volume, 0.01f);
        // FadeMusicOut brings the music volume to 0 within 2.1 seconds.
        World.Make("Fade", null, typeof(FadeMusicOut));
        EngineLoop.Run(2.1f);
        Assert.Equal(0f, music.volume, 0.01f);

        // Each sound event plays the one-shot of the SoundType paired with it; ObjectToInventory
        // maps to the lower-case objectToInventory value.
        foreach (var (e, t) in new[] { (SoundEvent.NewNote, SoundType.NewNote), (SoundEvent.RemoveNote, SoundType.RemoveNote), (SoundEvent.EndTime, SoundType.EndTime),
            (SoundEvent.IncorrectUI, SoundType.IncorrectUI), (SoundEvent.IncorrectObject, SoundType.IncorrectObject), (SoundEvent.ObjectToInventory, SoundType.objectToInventory),
            (SoundEvent.Correct, SoundType.CorrectObject), (SoundEvent.Win, SoundType.Win), (SoundEvent.Lose, SoundType.Lose) })
        {
            am.UpdateSound(e);
            Assert.Equal(t.ToString(), sounds.lastOneShot.name);
        }
        // Muting writes 20 × log10(0.001) = -60 dB to MusicVolume and unmuting 20 × log10(0.7),
        // about -3.1 dB; muting sounds pauses the whole AudioListener.
        am.UpdateSound(SoundEvent.MuteMusic);
        am.mixer.GetFloat("MusicVolume", out float muted);
        am.UpdateSound(SoundEvent.UnmuteMusic);
        am.mixer.GetFloat("MusicVolume", out float unmuted);
        Assert.Equal((Mathf.Log10(0.001f) * 20, Mathf.Log10(0.7f) * 20), (muted, unmuted));
        am.UpdateSound(SoundEvent.MuteSounds);
        Assert.True(AudioListener.pause);
        am.UpdateSound(SoundEvent.UnmuteSounds);
        Assert.False(AudioListener.pause);

        // The time alert plays three Time one-shots within 3.05 seconds and no more in the two
        // seconds after it is stopped.
        int count = sounds.oneShotCount;
        am.UpdateSound(SoundEvent.StartTimeAlert);
        EngineLoop.Run(3.05f);
        Assert.Equal((count + 3, "Time"), (sounds.oneShotCount, sounds.lastOneShot.name));
        am.UpdateSound(SoundEvent.StopTimeAlert);
        EngineLoop.Run(2);
        Assert.Equal(count + 3, sounds.oneShotCount);

        // The phone plays its ring, hang-up and task clips on conversation start, conversation end
        // and a new task.
        var phone = World.Make("Phone", go => go.AddComponent<SilverPhoneAudio>().Set("audioSource", go.AddComponent<AudioSource>())
            .Set("onCallIncoming", Clip("ring")).Set("onHangout", Clip("hangup")).Set("onNewTask", Clip("task"))).GetComponent<SilverPhoneAudio>();
        var line = phone.GetComponent<AudioSource>();
        phone.OnConversationStart();
        Assert.Equal("ring", line.lastOneShot.name);
        phone.OnConversationEnd();
        Assert.Equal("hangup", line.lastOneShot.name);
        phone.OnNewTask();
        Assert.Equal("task", line.lastOneShot.name);
        World.NoErrors();
    }
}
