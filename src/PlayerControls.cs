/*
 * Builds the Player action map at construction time. Each action's started, performed and canceled
 * events go through one closure to whichever IPlayerActions receiver was last passed to
 * SetCallbacks. The map emits nothing until Enable is called. Callbacks can be set before or after
 * Enable, and events that arrive with no receiver are dropped.
 */
using System;
using UnityEngine.InputSystem;

/// <summary>
/// The "Player" action map, written by hand: one action per IPlayerActions callback, with keyboard and mouse bindings
/// and gamepad bindings. Each callback gets the action's started, performed and canceled.
/// </summary>
public class PlayerControls
{
    /// <summary>
    /// Each PlayerControls owns its own map, so two instances bind the same controls separately.
    /// </summary>
    public PlayerActions Player { get; } = new PlayerActions();

    public interface IPlayerActions
    {
        void OnMove(InputAction.CallbackContext context);
        void OnLook(InputAction.CallbackContext context);
        void OnSprint(InputAction.CallbackContext context);
        void OnAim(InputAction.CallbackContext context);
        void OnDash(InputAction.CallbackContext context);
        void OnReload(InputAction.CallbackContext context);
        void OnLaserToggle(InputAction.CallbackContext context);
        void OnFire(InputAction.CallbackContext context);
        void OnSlot1(InputAction.CallbackContext context);
        void OnSlot2(InputAction.CallbackContext context);
        void OnSlot3(InputAction.CallbackContext context);
        void OnSlot4(InputAction.CallbackContext context);
        void OnSlotDelta(InputAction.CallbackContext context);
        void OnCameraRotation(InputAction.CallbackContext context);
    }

    public class PlayerActions
    {
        private readonly InputActionMap map = new InputActionMap("Player");
        private IPlayerActions callbacks;

        internal PlayerActions()
        {
            // WASD forms a composite of up, down, left and right, so W alone reads (0,1) and W
            // with D reads (1,1).
            Add("Move", (c, ctx) => c.OnMove(ctx), "<Gamepad>/leftStick").AddCompositeBinding("<Keyboard>/w", "<Keyboard>/s", "<Keyboard>/a", "<Keyboard>/d");
            Add("Look", (c, ctx) => c.OnLook(ctx), "<Mouse>/delta", "<Gamepad>/rightStick");
            Add("Sprint", (c, ctx) => c.OnSprint(ctx), "<Keyboard>/leftShift", "<Gamepad>/leftStickPress");
            Add("Aim", (c, ctx) => c.OnAim(ctx), "<Mouse>/rightButton", "<Gamepad>/leftTrigger");
            Add("Dash", (c, ctx) => c.OnDash(ctx), "<Keyboard>/space", "<Gamepad>/buttonEast");
            Add("Reload", (c, ctx) => c.OnReload(ctx), "<Keyboard>/r", "<Gamepad>/buttonWest");
            Add("LaserToggle", (c, ctx) => c.OnLaserToggle(ctx), "<Keyboard>/l", "<Gamepad>/buttonNorth");
            Add("Fire", (c, ctx) => c.OnFire(ctx), "<Mouse>/leftButton", "<Gamepad>/rightTrigger");
            Add("Slot1", (c, ctx) => c.OnSlot1(ctx), "<Keyboard>/1", "<Gamepad>/dpad/up");
            Add("Slot2", (c, ctx) => c.OnSlot2(ctx), "<Keyboard>/2", "<Gamepad>/dpad/right");
            Add("Slot3", (c, ctx) => c.OnSlot3(ctx), "<Keyboard>/3", "<Gamepad>/dpad/down");
            Add("Slot4", (c, ctx) => c.OnSlot4(ctx), "<Keyboard>/4", "<Gamepad>/dpad/left");
            // Only the mouse wheel feeds this action; there is no gamepad binding.
            Add("SlotDelta", (c, ctx) => c.OnSlotDelta(ctx), "<Mouse>/scroll/y");
            // These composites have only left and right parts, so Q reads -1 and E reads +1 in x;
            // ReadValue<float> returns that x.
            Add("CameraRotation", (c, ctx) => c.OnCameraRotation(ctx))
                .AddCompositeBinding(null, null, "<Keyboard>/q", "<Keyboard>/e")
                .AddCompositeBinding(null, null, "<Gamepad>/leftShoulder", "<Gamepad>/rightShoulder");
        }

        private InputAction Add(string name, Action<IPlayerActions, InputAction.CallbackContext> callback, params string[] bindings)
        {
            InputAction action = map.AddAction(name, bindings);
            // The receiver is looked up when the event fires, not when the action is added, so
            // SetCallbacks can change it later.
            Action<InputAction.CallbackContext> route = context => { if (callbacks != null) callback(callbacks, context); };
            action.started += route;
            action.performed += route;
            action.canceled += route;
            return action;
        }

        /// <summary>
        /// Replaces any earlier receiver, since only one is kept; passing null silences every
        /// action.
        /// </summary>
        public void SetCallbacks(IPlayerActions instance) => callbacks = instance;

        public void Enable() => map.Enable();

        public void Disable() => map.Disable();
    }
}
