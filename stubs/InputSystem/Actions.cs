// Stand-in for Unity's Input System package (actions, action maps, action assets, control schemes):
// a plain replacement for this project's tests, not Unity's code. Button actions: press -> started + performed,
// release -> canceled. Value actions: performed on each change while non-zero (started first), canceled back at zero.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public enum InputActionType { Value, Button }
    public enum InputActionPhase { Disabled, Waiting, Started, Performed, Canceled }

    public struct InputBinding
    {
        public string name { get; internal set; }
        public string path { get; internal set; }
        public string groups { get; internal set; }
        public bool isComposite { get; internal set; }
        public bool isPartOfComposite { get; internal set; }
    }

    public class InputAction
    {
        readonly List<InputBinding> list = new List<InputBinding>();
        Vector2 value;
        bool inProgress;

        public InputAction(string name = null, InputActionType type = InputActionType.Value) { this.name = name; this.type = type; }
        public string name { get; }
        public InputActionType type { get; }
        public InputActionMap actionMap { get; internal set; }
        public IReadOnlyList<InputBinding> bindings => list;
        public bool enabled { get; private set; }
        public event Action<CallbackContext> started, performed, canceled;

        public void AddBinding(string path, string groups = null) => list.Add(new InputBinding { path = path, groups = groups });

        /// <summary>
        /// Every composite is read as a 2DVector, whatever its name; parts other than up, down,
        /// left and right add nothing. The Input System package also offers other composites, such
        /// as 1DAxis.
        /// </summary>
        public CompositeSyntax AddCompositeBinding(string composite)
        {
            list.Add(new InputBinding { path = composite, isComposite = true });
            return new CompositeSyntax(this);
        }

        public struct CompositeSyntax
        {
            readonly InputAction action;
            internal CompositeSyntax(InputAction action) { this.action = action; }
            public CompositeSyntax With(string name, string binding, string groups = null)
            {
                action.list.Add(new InputBinding { name = name, path = binding, groups = groups, isPartOfComposite = true });
                return this;
            }
        }

        public void Enable()
        {
            if (enabled) return;
            enabled = true;
            InputSystem.Track(this);
            if (type == InputActionType.Value) Refresh(null);
        }

        public void Disable()
        {
            if (!enabled) return;
            enabled = false;
            InputSystem.Untrack(this);
            if (!inProgress) return;
            inProgress = false;
            value = Vector2.zero;
            Fire(canceled, InputActionPhase.Canceled, null);
        }

        public T ReadValue<T>() where T : struct => Convert<T>(value);

        /// <summary>
        /// Only float (the x component) and Vector2 are supported, and any other T fails the cast.
        /// The Input System instead throws when reading a float from a Vector2 action.
        /// </summary>
        internal static T Convert<T>(Vector2 v) => (T)(typeof(T) == typeof(float) ? v.x : (object)v);

        internal void ResetSilently() { enabled = inProgress = false; value = Vector2.zero; }

        internal bool Binds(InputControl control) =>
            list.Exists(b => !b.isComposite && control.device.Control(b.path) == control);

        static Vector2 Read(string path)
        {
            Vector2 best = Vector2.zero;
            foreach (InputDevice d in InputSystem.devices)
            {
                InputControl c = d.Control(path);
                if (c != null && c.value.sqrMagnitude > best.sqrMagnitude) best = c.value;
            }
            return best;
        }

        // The bound control (or 2DVector composite) with the largest actuation gives the action's value.
        Vector2 Evaluate()
        {
            Vector2 best = Vector2.zero, comp = Vector2.zero;
            bool inComp = false;
            void Take(Vector2 v) { if (v.sqrMagnitude > best.sqrMagnitude) best = v; }
            foreach (InputBinding b in list)
            {
                if (b.isPartOfComposite)
                {
                    float v = Read(b.path).x;
                    switch (b.name.ToLowerInvariant())
                    {
                        case "up": comp.y += v; break;
                        case "down": comp.y -= v; break;
                        case "left": comp.x -= v; break;
                        case "right": comp.x += v; break;
                    }
                    continue;
                }
                if (inComp) Take(comp.normalized);
                inComp = b.isComposite;
                comp = Vector2.zero;
                if (!inComp) Take(Read(b.path));
            }
            if (inComp) Take(comp.normalized);
            return best;
        }

        internal void Refresh(InputControl source)
        {
            Vector2 v = Evaluate();
            if (type == InputActionType.Button)
            {
                bool down = v.magnitude >= 0.5f;
                if (down == inProgress) return;
                inProgress = down;
                value = down ? v : Vector2.zero;
                if (down) { Fire(started, InputActionPhase.Started, source); Fire(performed, InputActionPhase.Performed, source); }
                else Fire(canceled, InputActionPhase.Canceled, source);
                return;
            }
            if (v == value) return;
            value = v;
            if (v != Vector2.zero)
            {
                if (!inProgress) { inProgress = true; Fire(started, InputActionPhase.Started, source); }
                Fire(performed, InputActionPhase.Performed, source);
            }
            else if (inProgress) { inProgress = false; Fire(canceled, InputActionPhase.Canceled, source); }
        }

        // Each callback runs on its own (see InputSystem.Guard).
        void Fire(Action<CallbackContext> handlers, InputActionPhase phase, InputControl control)
        {
            if (handlers == null || (!enabled && phase != InputActionPhase.Canceled)) return;
            var ctx = new CallbackContext(this, control, phase, value);
            foreach (Action<CallbackContext> h in handlers.GetInvocationList()) InputSystem.Guard(() => h(ctx));
        }

        public struct CallbackContext
        {
            readonly Vector2 value;
            internal CallbackContext(InputAction action, InputControl control, InputActionPhase phase, Vector2 value)
            {
                this.action = action; this.control = control; this.phase = phase; this.value = value;
            }
            public InputAction action { get; }
            public InputControl control { get; }
            public InputActionPhase phase { get; }
            public bool started => phase == InputActionPhase.Started;
            public bool performed => phase == InputActionPhase.Performed;
            public bool canceled => phase == InputActionPhase.Canceled;
            public T ReadValue<T>() where T : struct => Convert<T>(value);
            public bool ReadValueAsButton() => value.magnitude >= 0.5f;
        }
    }

    public class InputActionMap
    {
        readonly List<InputAction> list = new List<InputAction>();
        public InputActionMap(string name = null) { this.name = name; }
        public string name { get; }
        public IReadOnlyList<InputAction> actions => list;
        public bool enabled => list.Exists(a => a.enabled);

        public InputAction AddAction(string name, InputActionType type = InputActionType.Value)
        {
            var action = new InputAction(name, type) { actionMap = this };
            list.Add(action);
            return action;
        }

        public void Enable() { foreach (InputAction a in list) a.Enable(); }
        public void Disable() { foreach (InputAction a in list) a.Disable(); }
    }

    public struct InputControlScheme
    {
        internal readonly List<string> requiredDevices;
        internal InputControlScheme(string name) { this.name = name; requiredDevices = new List<string>(); }
        public string name { get; }
        public InputControlScheme WithRequiredDevice(string devicePath) { requiredDevices.Add(devicePath); return this; }
        internal bool Supports(InputDevice device) => requiredDevices.Exists(r => device.Is(r.Trim('<', '>')));
    }

    public class InputActionAsset : ScriptableObject
    {
        readonly List<InputActionMap> maps = new List<InputActionMap>();
        readonly List<InputControlScheme> schemes = new List<InputControlScheme>();
        public IReadOnlyList<InputActionMap> actionMaps => maps;
        public IReadOnlyList<InputControlScheme> controlSchemes => schemes;

        public InputActionMap AddActionMap(string name)
        {
            var map = new InputActionMap(name);
            maps.Add(map);
            return map;
        }

        public InputControlScheme AddControlScheme(string name)
        {
            var scheme = new InputControlScheme(name);
            schemes.Add(scheme);
            return scheme;
        }

        public void Enable() { foreach (InputActionMap m in maps) m.Enable(); }
        public void Disable() { foreach (InputActionMap m in maps) m.Disable(); }
        void OnDestroy() => Disable();
    }
}
