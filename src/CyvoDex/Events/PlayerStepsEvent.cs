/*
 * Adds up the path length the WalkingMovement player travels, frame by frame, and fires
 * onStepsAway once when it reaches metersAwayToTriggerEvent.
 */
using UnityEngine;
using UnityEngine.Events;
using CyvoDex.Player;

namespace CyvoDex.Events {
    public class PlayerStepsEvent : MonoBehaviour {

        [SerializeField] private UnityEvent onStepsAway;
        [SerializeField] private float metersAwayToTriggerEvent;
        private WalkingMovement player;
        private Vector3 lastPosition;
        private float metersMoved = 0;
        private bool triggered = false;

        private void Awake() {
            player = FindObjectOfType<WalkingMovement>();
        }

        private void Start() {
            // Sampled at Start, after Awake has found the player, so the first Update measures
            // from here.
            lastPosition = player.transform.position;
        }

        private void Update() {
            if (triggered) {
                return;
            }
            // Sums per-frame distance rather than distance from the start, so walking 3 m out and
            // 3 m back counts as 6 m.
            float distance = Vector3.Distance(player.transform.position, lastPosition);
            metersMoved += distance;
            lastPosition = player.transform.position;

            // triggered stops all further tracking after the single invoke.
            if (metersMoved >= metersAwayToTriggerEvent) {
                onStepsAway.Invoke();
                triggered = true;
            }
        }
    }
}
