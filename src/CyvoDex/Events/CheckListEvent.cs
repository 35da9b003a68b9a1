/*
 * Listener that fires onSuccess only once every CyvoDexEvent in its list reports success,
 * rechecking each time its game event is raised.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace CyvoDex.Events {
    public class CheckListEvent : GameEventListener {

        [SerializeField] private List<CyvoDexEvent> events = new List<CyvoDexEvent>();
        [SerializeField] private UnityEvent onSuccess;

        /// <summary>
        /// An empty list passes the check, so onSuccess fires on the first raise.
        /// </summary>
        public void Check() {
            foreach (CyvoDexEvent item in events) {
                if (!item.IsSuccess()) {
                    return;
                }
            }
            onSuccess.Invoke();
        }

        public override void OnEventRaised() {
            base.OnEventRaised();
            Check();
        }
    }
}
