// Stand-in for Unity's Input System package (devices, controls, InputSystem) and the legacy UnityEngine.Input:
// a plain replacement for this project's tests, not Unity's code. Host calls: Keyboard.Press/Release(Key),
// Gamepad.Press/Release(GamepadButton), Mouse.MoveBy(delta), InputDevice.Press/Release(button), InputDevice.Set(control, value).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public enum InputDeviceChange { Added, Removed }

    public class InputControl
    {
        internal Vector2 value;
        internal InputControl(InputDevice device, string name) { this.device = device; this.name = name; }
        public string name { get; }
        public InputDevice device { get; }
        public string path => "/" + device.name + "/" + name;
        internal virtual void Touched(bool wasPressed) { }
        internal virtual void Flush(int frame) { }
    }

    public class InputDevice
    {
        readonly Dictionary<string, InputControl> controls = new Dictionary<string, InputControl>(StringComparer.OrdinalIgnoreCase);
        public string name { get; internal set; }
        public string displayName => name;
        public int deviceId { get; internal set; }
        internal IEnumerable<InputControl> allControls => controls.Values;
        public override string ToString() => GetType().Name + ":/" + name;

        protected T Add<T>(T control) where T : InputControl { controls[control.name] = control; return control; }

        internal bool Is(string layout)
        {
            for (Type t = GetType(); t != typeof(InputDevice); t = t.BaseType)
                if (string.Equals(t.Name, layout, StringComparison.OrdinalIgnoreCase)) return true;
            return false;
        }

        // "<Layout>/control/path" -> this device's control, or null.
        internal InputControl Control(string path)
        {
            int i = path.IndexOf('>');
            if (i < 0 || !Is(path.Substring(1, i - 1))) return null;
            return controls.TryGetValue(path.Substring(Math.Min(i + 2, path.Length)), out InputControl c) ? c : null;
        }

        public void Press(ButtonControl button) => Set(button, new Vector2(1, 0));
        public void Release(ButtonControl button) => Set(button, Vector2.zero);
        public void Set(InputControl control, Vector2 value) => InputSystem.Change(control, value);
        internal virtual void MakeCurrent() { }
        internal virtual void Removed() { }
    }

    public enum Key
    {
        None, Space, Enter, Tab, Backquote, Quote, Semicolon, Comma, Period, Slash, Backslash, Minus, Equals,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Digit1, Digit2, Digit3, Digit4, Digit5, Digit6, Digit7, Digit8, Digit9, Digit0,
        LeftShift, RightShift, LeftAlt, RightAlt, LeftCtrl, RightCtrl, Escape, LeftArrow, RightArrow, UpArrow, DownArrow,
        Backspace, PageDown, PageUp, Home, End, Insert, Delete, CapsLock,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12
    }

    public class Keyboard : InputDevice
    {
        static Keyboard cur;
        readonly Dictionary<Key, ButtonControl> keys = new Dictionary<Key, ButtonControl>();
        public static Keyboard current { get { InputSystem.Ensure(); return cur; } }

        public Keyboard()
        {
            foreach (Key k in Enum.GetValues<Key>())
            {
                if (k == Key.None) continue;
                string s = k.ToString();
                keys[k] = Add(new ButtonControl(this, s.StartsWith("Digit") ? s.Substring(5) : char.ToLowerInvariant(s[0]) + s.Substring(1)));
            }
        }

        public ButtonControl this[Key key] => keys[key];
        public void Press(Key key) => Press(this[key]);
        public void Release(Key key) => Release(this[key]);
        internal override void MakeCurrent() => cur = this;
        internal override void Removed() { if (cur == this) cur = null; }
        internal static void Clear() => cur = null;
    }

    /// <summary>
    /// Only delta and the left and right buttons exist here, whereas Unity's Mouse also has
    /// position, scroll, the middle button and more.
    /// </summary>
    public class Mouse : InputDevice
    {
        static Mouse cur;
        public static Mouse current { get { InputSystem.Ensure(); return cur; } }
        public Vector2Control delta { get; }
        public ButtonControl leftButton { get; }
        public ButtonControl rightButton { get; }

        public Mouse()
        {
            delta = Add(new Vector2Control(this, "delta") { perFrame = true });
            leftButton = Add(new ButtonControl(this, "leftButton"));
            rightButton = Add(new ButtonControl(this, "rightButton"));
        }

        // The delta adds up until the frame after the next one starts, then drops back to zero.
        public void MoveBy(Vector2 d) => Set(delta, delta.value + d);
        internal override void MakeCurrent() => cur = this;
        internal override void Removed() { if (cur == this) cur = null; }
        internal static void Clear() => cur = null;
    }

    /// <summary>
    /// Only these positional names exist here, whereas Unity's GamepadButton also has aliases such
    /// as A, B, X, Y, Cross and Circle.
    /// </summary>
    public enum GamepadButton
    {
        DpadUp, DpadDown, DpadLeft, DpadRight, North, East, South, West, LeftStick, RightStick,
        LeftShoulder, RightShoulder, Start, Select, LeftTrigger, RightTrigger
    }

    public class Gamepad : InputDevice
    {
        static readonly string[] buttonNames = { "dpad/up", "dpad/down", "dpad/left", "dpad/right", "buttonNorth", "buttonEast",
            "buttonSouth", "buttonWest", "leftStickPress", "rightStickPress", "leftShoulder", "rightShoulder", "start", "select",
            "leftTrigger", "rightTrigger" };
        static Gamepad cur;
        readonly ButtonControl[] buttons;
        public static Gamepad current { get { InputSystem.Ensure(); return cur; } }
        public static IReadOnlyList<Gamepad> all => InputSystem.devices.OfType<Gamepad>().ToList();
        public Vector2Control leftStick { get; }
        public Vector2Control rightStick { get; }
        public float lowFrequencyMotorSpeed { get; private set; }
        public float highFrequencyMotorSpeed { get; private set; }

        public Gamepad()
        {
            buttons = buttonNames.Select(n => Add(new ButtonControl(this, n))).ToArray();
            leftStick = Add(new Vector2Control(this, "leftStick"));
            rightStick = Add(new Vector2Control(this, "rightStick"));
        }

        public ButtonControl this[GamepadButton button] => buttons[(int)button];
        public void Press(GamepadButton button) => Press(this[button]);
        public void Release(GamepadButton button) => Release(this[button]);
        /// <summary>
        /// The stub only stores the two speeds so they can be read back, whereas Unity's Gamepad
        /// sends a rumble command to the device.
        /// </summary>
        public void SetMotorSpeeds(float lowFrequency, float highFrequency) { lowFrequencyMotorSpeed = lowFrequency; highFrequencyMotorSpeed = highFrequency; }
        internal override void MakeCurrent() => cur = this;
        internal override void Removed() { if (cur == this) cur = all.LastOrDefault(); }
        internal static void Clear() => cur = null;
    }

    public static class InputSystem
    {
        static List<InputDevice> list;
        static bool hooked;
        static int nextId;
        static readonly List<WeakReference<InputAction>> enabledActions = new List<WeakReference<InputAction>>();
        public static event Action<InputDevice, InputDeviceChange> onDeviceChange;

        public static IReadOnlyList<InputDevice> devices { get { Ensure(); return list; } }

        internal static void Ensure()
        {
            if (list != null) return;
            if (!hooked)
            {
                hooked = true;
                EngineLoop.Resetting += Reset;
                EngineLoop.EarlyUpdate += Flush;
            }
            list = new List<InputDevice>();
            Keyboard.Clear(); Mouse.Clear(); Gamepad.Clear();
            Add(new Keyboard(), null);
            Add(new Mouse(), null);
        }

        static void Reset()
        {
            foreach (InputAction a in EnabledActions()) a.ResetSilently();
            enabledActions.Clear();
            onDeviceChange = null;
            Users.InputUser.Clear();
            list = null;
            nextId = 0;
            Ensure();
        }

        static void Flush()
        {
            foreach (InputDevice d in devices.ToArray())
                foreach (InputControl c in d.allControls) c.Flush(Time.frameCount);
        }

        static T Add<T>(T device, string name) where T : InputDevice
        {
            string layout = typeof(T).Name;
            int n = list.Count(d => d.Is(layout));
            device.name = name ?? (n == 0 ? layout : layout + n);
            device.deviceId = ++nextId;
            list.Add(device);
            device.MakeCurrent();
            return device;
        }

        public static T AddDevice<T>(string name = null) where T : InputDevice
        {
            Ensure();
            T device = Add((T)Activator.CreateInstance(typeof(T)), name);
            Guard(() => onDeviceChange?.Invoke(device, InputDeviceChange.Added));
            return device;
        }

        public static void RemoveDevice(InputDevice device)
        {
            Ensure();
            if (!list.Remove(device)) return;
            device.Removed();
            Guard(() => onDeviceChange?.Invoke(device, InputDeviceChange.Removed));
        }

        // Callbacks into the game log their exceptions and keep them in EngineLoop.Errors, as Unity logs them.
        internal static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { EngineLoop.Errors.Add(e); Debug.LogException(e); }
        }

        internal static void Track(InputAction action) => enabledActions.Add(new WeakReference<InputAction>(action));
        internal static void Untrack(InputAction action) => enabledActions.RemoveAll(w => !w.TryGetTarget(out InputAction a) || a == action);

        static List<InputAction> EnabledActions()
        {
            var live = new List<InputAction>();
            foreach (var w in enabledActions) if (w.TryGetTarget(out InputAction a)) live.Add(a);
            return live;
        }

        // A control changed: stamp it, make its device current, switch control schemes, then update the bound actions.
        internal static void Change(InputControl control, Vector2 value)
        {
            Ensure();
            if (!list.Contains(control.device)) return;
            bool wasPressed = control.value.magnitude >= 0.5f;
            control.value = value;
            control.Touched(wasPressed);
            if (value != Vector2.zero)
            {
                control.device.MakeCurrent();
                PlayerInput.Noticed(control.device);
            }
            foreach (InputAction a in EnabledActions())
                if (a.enabled && a.Binds(control)) a.Refresh(control);
        }
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public class ButtonControl : InputControl
    {
        int downFrame = -1, upFrame = -1;
        bool pendingDown, pendingUp;
        internal ButtonControl(InputDevice device, string name) : base(device, name) { }
        public float ReadValue() => value.x;
        public bool isPressed => value.x >= 0.5f;
        public bool wasPressedThisFrame => downFrame == Time.frameCount;
        public bool wasReleasedThisFrame => upFrame == Time.frameCount;

        // Changes are seen from the next frame's early update on, as Unity processes input at the start of a frame.
        internal override void Touched(bool wasPressed)
        {
            if (!wasPressed && isPressed) pendingDown = true;
            if (wasPressed && !isPressed) pendingUp = true;
        }

        internal override void Flush(int frame)
        {
            if (pendingDown) downFrame = frame;
            if (pendingUp) upFrame = frame;
            pendingDown = pendingUp = false;
        }
    }

    public class Vector2Control : InputControl
    {
        internal bool perFrame, fresh;
        internal Vector2Control(InputDevice device, string name) : base(device, name) { }
        public Vector2 ReadValue() => value;
        internal override void Touched(bool wasPressed) => fresh = true;

        internal override void Flush(int frame)
        {
            if (!perFrame) return;
            if (fresh) fresh = false;
            else if (value != Vector2.zero) InputSystem.Change(this, Vector2.zero);
        }
    }
}

namespace UnityEngine
{
    /// <summary>
    /// Only two key codes exist here, unlike Unity's full KeyCode enum.
    /// </summary>
    public enum KeyCode { LeftArrow, RightArrow }

    public static class Input
    {
        /// <summary>
        /// Reads the Input System keyboard's key of the same name, so it sees presses made through
        /// Keyboard.Press, whereas Unity's legacy Input reads the old input manager.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => InputSystem.Keyboard.current[Enum.Parse<InputSystem.Key>(key.ToString())].wasPressedThisFrame;
    }
}
