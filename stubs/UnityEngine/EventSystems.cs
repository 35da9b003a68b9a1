// Stand-in for Unity's UI event system (UnityEngine.EventSystems): a plain replacement for this project's tests, not Unity's code.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        static readonly List<EventSystem> enabledSystems = new List<EventSystem>();

        public static EventSystem current { get { enabledSystems.RemoveAll(s => s == null); return enabledSystems.Count > 0 ? enabledSystems[enabledSystems.Count - 1] : null; } }

        public GameObject currentSelectedGameObject { get; private set; }
        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;

        void OnEnable() { enabledSystems.Remove(this); enabledSystems.Add(this); }
        void OnDisable() => enabledSystems.Remove(this);
    }
}
