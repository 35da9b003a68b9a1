/*
 * A DisplayInteraction subclass with a serialized exitButton reference and no added behaviour.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using CyvoDex.Interactables;
using UnityEngine.InputSystem;

namespace CyvoDex.LAF {
    public class EmailPC : DisplayInteraction {

        [SerializeField] private GameObject exitButton;

    }
}
