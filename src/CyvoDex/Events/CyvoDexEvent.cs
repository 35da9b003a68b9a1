/*
 * One step of a checklist: Invoke marks it successful, raises onEventCheck so listening checklists
 * recheck, then fires its own onSuccess.
 */
using UnityEngine;
using UnityEngine.Events;

namespace CyvoDex.Events {
    public class CyvoDexEvent : MonoBehaviour {

        [SerializeField] private GameEvent onEventCheck;
        private bool success = false;

        [SerializeField] private UnityEvent onSuccess;

        /// <summary>
        /// success is never reset, so repeated calls only re-raise and re-fire.
        /// </summary>
        public void Invoke() {
            success = true;
            onEventCheck.Raise();
            onSuccess.Invoke();
        }

        public bool IsSuccess() {
            return success;
        }
    }
}
