/*
 * Builds the game's input actions in code. The constructor creates the asset and its two control
 * schemes, then passes a fresh map to each nested class, whose constructor adds and keeps that
 * map's actions. AddButton gives every button the same layout: keyboard or mouse bindings first
 * and the single gamepad binding last. Program's Press relies on that order when it takes the
 * first Keyboard&Mouse binding. Enable and Disable act on the whole asset or, through the nested
 * classes, on one map, and Dispose destroys the asset behind them all.
 */
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// The player's input actions in two maps, Gameplay and UI. Every action has a binding in the
/// "Keyboard&Mouse" control scheme and one in the "Controllers" scheme. Each instance has its own
/// actions, so enabling one instance does not enable another.
/// </summary>
public class PlayerControls
{
    /// <summary>
    /// Binding groups are compared as exact strings, and Program looks bindings up by this one.
    /// </summary>
    private const string KeyboardMouse = "Keyboard&Mouse";
    private const string Controllers = "Controllers";

    public InputActionAsset asset { get; }
    public GameplayActions Gameplay { get; }
    public UIActions UI { get; }

    public PlayerControls()
    {
        asset = ScriptableObject.CreateInstance<InputActionAsset>();
        // The scheme lists both devices as required.
        asset.AddControlScheme(KeyboardMouse).WithRequiredDevice("<Keyboard>").WithRequiredDevice("<Mouse>");
        asset.AddControlScheme(Controllers).WithRequiredDevice("<Gamepad>");
        // Gameplay is added before UI, and the two maps share no action name, so a search by name
        // across the asset finds at most one action.
        Gameplay = new GameplayActions(asset.AddActionMap("Gameplay"));
        UI = new UIActions(asset.AddActionMap("UI"));
    }

    public void Enable()
    {
        asset.Enable();
    }

    public void Disable()
    {
        asset.Disable();
    }

    public void Dispose()
    {
        // Object here is UnityEngine.Object, because UnityEngine is imported and System is not.
        // The asset is a ScriptableObject and is destroyed like one.
        Object.Destroy(asset);
    }

    /// <summary>
    /// Adds a button action bound to every keyboard or mouse path given and to one gamepad path.
    /// </summary>
    private static InputAction AddButton(InputActionMap map, string name, string gamepadPath, params string[] keyboardMousePaths)
    {
        // As a Button, a press gives started and performed, and a release gives canceled.
        InputAction action = map.AddAction(name, InputActionType.Button);
        // Every path given becomes its own binding, so ToggleRun reacts to both Caps Lock and left
        // Ctrl.
        foreach (string path in keyboardMousePaths)
        {
            action.AddBinding(path, groups: KeyboardMouse);
        }
        // Each button gets exactly one gamepad binding, added after all of its keyboard or mouse
        // bindings.
        action.AddBinding(gamepadPath, groups: Controllers);
        return action;
    }

    public class GameplayActions
    {
        /// <summary>
        /// Kept so that enabled, Enable and Disable act on this map alone, not on the whole asset.
        /// </summary>
        private readonly InputActionMap map;

        public InputAction Move { get; }
        public InputAction Look { get; }
        public InputAction Grab { get; }
        public InputAction Throw { get; }
        public InputAction Interact { get; }
        public InputAction Run { get; }
        public InputAction ToggleRun { get; }
        public InputAction Inventory { get; }
        public InputAction Journal { get; }

        public GameplayActions(InputActionMap map)
        {
            this.map = map;

            Move = map.AddAction("Move", InputActionType.Value);
            // The parts named Up, Down, Left and Right combine into one 2D value, so W and D held
            // together point up and right.
            Move.AddCompositeBinding("2DVector")
                .With("Up", "<Keyboard>/w", KeyboardMouse)
                .With("Down", "<Keyboard>/s", KeyboardMouse)
                .With("Left", "<Keyboard>/a", KeyboardMouse)
                .With("Right", "<Keyboard>/d", KeyboardMouse);
            // The stick is a second binding of the same action, in the Controllers group.
            Move.AddBinding("<Gamepad>/leftStick", groups: Controllers);

            Look = map.AddAction("Look", InputActionType.Value);
            // Look reads raw mouse movement, the value Program's look command supplies.
            Look.AddBinding("<Mouse>/delta", groups: KeyboardMouse);
            Look.AddBinding("<Gamepad>/rightStick", groups: Controllers);

            Grab = AddButton(map, "Grab", "<Gamepad>/rightTrigger", "<Mouse>/leftButton");
            Throw = AddButton(map, "Throw", "<Gamepad>/leftTrigger", "<Mouse>/rightButton");
            // Interact shares the gamepad's south button with UI's Skip, and ToggleRun shares the
            // north button with Next. While both maps are enabled, one gamepad press triggers both
            // actions; their keyboard keys differ.
            Interact = AddButton(map, "Interact", "<Gamepad>/buttonSouth", "<Keyboard>/e");
            Run = AddButton(map, "Run", "<Gamepad>/leftStickPress", "<Keyboard>/leftShift");
            ToggleRun = AddButton(map, "ToggleRun", "<Gamepad>/buttonNorth", "<Keyboard>/capsLock", "<Keyboard>/leftCtrl");
            Inventory = AddButton(map, "Inventory", "<Gamepad>/dpad/up", "<Keyboard>/i", "<Keyboard>/tab");
            Journal = AddButton(map, "Journal", "<Gamepad>/dpad/down", "<Keyboard>/j");
        }

        public bool enabled => map.enabled;

        public void Enable()
        {
            map.Enable();
        }

        public void Disable()
        {
            map.Disable();
        }
    }

    public class UIActions
    {
        private readonly InputActionMap map;

        public InputAction Back { get; }
        public InputAction Skip { get; }
        public InputAction Next { get; }
        public InputAction Pause { get; }
        public InputAction DebugResetSavegame { get; }
        public InputAction DebugGiveMoney { get; }

        public UIActions(InputActionMap map)
        {
            this.map = map;
            Back = AddButton(map, "Back", "<Gamepad>/buttonEast", "<Keyboard>/escape");
            Skip = AddButton(map, "Skip", "<Gamepad>/buttonSouth", "<Keyboard>/space");
            Next = AddButton(map, "Next", "<Gamepad>/buttonNorth", "<Keyboard>/enter", "<Keyboard>/n");
            Pause = AddButton(map, "Pause", "<Gamepad>/start", "<Keyboard>/p");
            // The debug actions are bound in both schemes like every other action.
            DebugResetSavegame = AddButton(map, "DebugResetSavegame", "<Gamepad>/select", "<Keyboard>/f9");
            DebugGiveMoney = AddButton(map, "DebugGiveMoney", "<Gamepad>/rightStickPress", "<Keyboard>/f10");
        }

        public bool enabled => map.enabled;

        public void Enable()
        {
            map.Enable();
        }

        public void Disable()
        {
            map.Disable();
        }
    }
}
