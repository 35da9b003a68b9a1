// Stand-in for Unity's Input System package (PlayerInput, InputUser): a plain replacement for this project's tests,
// not Unity's code. PlayerInput takes the control schemes of its `actions` asset, pairs the first scheme whose devices
// are present, and switches scheme (raising InputUser.onChange) when input comes from a device of another scheme.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem.Users;

namespace UnityEngine.InputSystem
{
    public class PlayerInput : MonoBehaviour
    {
        InputControlScheme? scheme;
        List<InputDevice> paired = new List<InputDevice>();
        public InputActionAsset actions { get; set; }
        public string currentControlScheme => Scheme?.name;
        public InputUser user => new InputUser(this);
        public IReadOnlyList<InputDevice> devices { get { _ = Scheme; return paired; } }

        internal InputControlScheme? Scheme
        {
            get
            {
                if (scheme == null && actions != null)
                    foreach (InputControlScheme s in actions.controlSchemes)
                        if (TryPair(s, null)) break;
                return scheme;
            }
        }

        // Pairs the scheme if every device it requires is present (preferring `device`).
        bool TryPair(InputControlScheme s, InputDevice device)
        {
            var found = new List<InputDevice>();
            foreach (string r in s.requiredDevices)
            {
                string layout = r.Trim('<', '>');
                InputDevice d = device != null && device.Is(layout) ? device : InputSystem.devices.FirstOrDefault(x => x.Is(layout));
                if (d == null) return false;
                found.Add(d);
            }
            scheme = s;
            paired = found;
            return true;
        }

        internal static void Noticed(InputDevice device)
        {
            foreach (PlayerInput p in FindObjectsOfType<PlayerInput>())
            {
                if (!p.isActiveAndEnabled || p.Scheme == null || p.paired.Contains(device)) continue;
                string old = p.currentControlScheme;
                foreach (InputControlScheme s in p.actions.controlSchemes)
                    if (s.Supports(device) && p.TryPair(s, device))
                    {
                        if (s.name != old) InputUser.Raise(p.user, InputUserChange.ControlSchemeChanged, device);
                        break;
                    }
            }
        }
    }
}

namespace UnityEngine.InputSystem.Users
{
    public enum InputUserChange { ControlSchemeChanged }

    public struct InputUser
    {
        readonly PlayerInput player;
        internal InputUser(PlayerInput player) { this.player = player; }
        public InputControlScheme? controlScheme => player?.Scheme;
        public static event Action<InputUser, InputUserChange, InputDevice> onChange;

        internal static void Raise(InputUser user, InputUserChange change, InputDevice device) => InputSystem.Guard(() => onChange?.Invoke(user, change, device));
        internal static void Clear() => onChange = null;
    }
}
