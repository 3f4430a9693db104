/*
 * Receives Input System callbacks for the Player action map and turns them into readable state
 * (movement, look, sprint, aim, camera rotation) and C# events for one-shot actions such as dash,
 * reload, laser, fire and weapon slots. Every callback first records whether the input came from a
 * gamepad or from keyboard and mouse. The map is created in Awake but enabled only when this
 * object becomes the local player, so copies owned by other players never read local input.
 * Disabling the component turns the map off.
 */
using Mirror;
using System;
using UnityEngine;
using UnityEngine.InputSystem;

public class InputActionController : NetworkBehaviour, PlayerControls.IPlayerActions
{
    private PlayerControls controls;
    public event Action OnDoReload;
    public event Action OnDoLaser;
    public event Action OnDoDash;
    public event Action OnShoot;
    public event Action OnShootRelease;
    public event Action<int> OnWeaponSwap;
    public event Action<int> OnWeaponSwapDelta;

    public Vector2 MoveInput { get; private set; }
    public Vector2 LookInput { get; private set; }
    public bool IsSprinting { get; private set; }
    public bool IsAiming { get; private set; }
    public bool IsUsingController { get; private set; }
    public float CamRotationInput { get; private set; }

    private void Awake()
    {
        controls = new PlayerControls();
        controls.Player.SetCallbacks(this);
    }

    public override void OnStartLocalPlayer()
    {
        controls.Player.Enable();
    }

    private void OnDisable()
    {
        controls.Player.Disable();
    }

    public void OnMove(InputAction.CallbackContext ctx)
    {
        UpdateLastInputDevice(ctx);
        // The value is stored in every phase, including canceled, where it reads as zero, so
        // releasing the stick resets MoveInput.
        MoveInput = ctx.ReadValue<Vector2>();
    }

    public void OnLook(InputAction.CallbackContext ctx)
    {
        UpdateLastInputDevice(ctx);
        LookInput = ctx.ReadValue<Vector2>();
    }

    public void OnSprint(InputAction.CallbackContext ctx)
    {
        UpdateLastInputDevice(ctx);
        // ReadValueAsButton makes this a held state: true while the button is past its press
        // point, false once it is released.
        IsSprinting = ctx.ReadValueAsButton();
    }

    public void OnAim(InputAction.CallbackContext ctx)
    {
        UpdateLastInputDevice(ctx);
        IsAiming = ctx.ReadValueAsButton();
    }

    public void OnDash(InputAction.CallbackContext ctx)
    {
        UpdateLastInputDevice(ctx);
        if (ctx.performed)
        {
            OnDoDash?.Invoke();
        }
    }

    public void OnReload(InputAction.CallbackContext ctx)
    {
        UpdateLastInputDevice(ctx);
        if (ctx.performed)
        {
            OnDoReload?.Invoke();
        }
    }

    public void OnLaserToggle(InputAction.CallbackContext ctx)
    {
        UpdateLastInputDevice(ctx);
        if (ctx.performed)
        {
            OnDoLaser?.Invoke();
        }
    }

    public void OnFire(InputAction.CallbackContext ctx)
    {
        UpdateLastInputDevice(ctx);
        // Press (performed) and release (canceled) raise separate events, so a listener can tell
        // how long the trigger is held.
        if (ctx.performed)
        {
            OnShoot?.Invoke();
        }
        if (ctx.canceled)
        {
            OnShootRelease?.Invoke();
        }
    }

    public void OnSlot1(InputAction.CallbackContext ctx)
    {
        UpdateLastInputDevice(ctx);
        if (ctx.performed)
        {
            // Slot callbacks pass zero-based indices: Slot1 sends 0 and Slot4 sends 3.
            OnWeaponSwap?.Invoke(0);
        }
    }

    public void OnSlot2(InputAction.CallbackContext ctx)
    {
        UpdateLastInputDevice(ctx);
        if (ctx.performed)
        {
            OnWeaponSwap?.Invoke(1);
        }
    }

    public void OnSlot3(InputAction.CallbackContext ctx)
    {
        UpdateLastInputDevice(ctx);
        if (ctx.performed)
        {
            OnWeaponSwap?.Invoke(2);
        }
    }

    public void OnSlot4(InputAction.CallbackContext ctx)
    {
        UpdateLastInputDevice(ctx);
        if (ctx.performed)
        {
            OnWeaponSwap?.Invoke(3);
        }
    }

    public void OnSlotDelta(InputAction.CallbackContext ctx)
    {
        UpdateLastInputDevice(ctx);
        if (ctx.performed)
        {
            // The cast truncates toward zero, so -1.0 passes -1, but 0.9 passes 0.
            OnWeaponSwapDelta?.Invoke((int)ctx.ReadValue<float>());
        }
    }

    void UpdateLastInputDevice(InputAction.CallbackContext ctx)
    {
        // A context without a control gives no device and leaves IsUsingController unchanged.
        // Devices that are neither a gamepad nor a keyboard or mouse also leave it unchanged.
        InputDevice device = ctx.control?.device;
        if (device == null) return;

        if (device is Gamepad)
        {
            IsUsingController = true;
        }
        else if (device is Keyboard || device is Mouse)
        {
            IsUsingController = false;
        }
    }

    public void OnCameraRotation(InputAction.CallbackContext ctx)
    {
        UpdateLastInputDevice(ctx);
        // Like MoveInput, it is written in every phase, so it returns to zero when the binding is
        // released.
        CamRotationInput = ctx.ReadValue<float>();
    }
}
