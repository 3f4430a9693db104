/*
 * Checks that device input written through Host reaches the local player's InputActionController
 * as values and events, and that a remote player's controller ignores it. Tests subscribe to
 * events, set or tap controls, then compare event names in order or read properties, with no frame
 * run in between.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Host;

public class InputTests
{
    readonly Scene scene = new Scene().StartHost();
    InputActionController Controller => scene.Player.GetComponent<InputActionController>();

    [Fact]
    public void DeviceInputReachesTheLocalPlayersController()
    {
        var events = new List<string>();
        Controller.OnDoDash += () => events.Add("dash");
        Controller.OnDoReload += () => events.Add("reload");
        Controller.OnDoLaser += () => events.Add("laser");
        Controller.OnWeaponSwap += slot => events.Add($"slot{slot}");
        Controller.OnWeaponSwapDelta += delta => events.Add($"delta{delta}");
        Set("<Keyboard>/w", 1);
        Set("<Keyboard>/d", 1);
        // W and D together give (1, 1); the diagonal is not scaled back to length 1.
        Assert.Equal(new Vector2(1, 1), Controller.MoveInput);
        Set("<Gamepad>/leftStick", 0.5f, -0.5f);
        // The stick value replaces the keyboard one rather than adding to it, even though W and D
        // are still held.
        Assert.Equal(new Vector2(0.5f, -0.5f), Controller.MoveInput);
        Set("<Mouse>/delta", 3, 4);
        Set("<Keyboard>/leftShift", 1);
        Set("<Mouse>/rightButton", 1);
        Set("<Keyboard>/e", 1);
        Assert.Equal((new Vector2(3, 4), true, true, 1f), (Controller.LookInput, Controller.IsSprinting, Controller.IsAiming, Controller.CamRotationInput));
        // Each key is pressed and released at once; keys 1 to 4 are expected to select slots 0 to
        // 3.
        foreach (string key in new[] { "space", "r", "l", "1", "2", "3", "4" }) Tap($"<Keyboard>/{key}");
        Tap("<Mouse>/scroll/y", -2.5f);
        Assert.Equal(new[] { "dash", "reload", "laser", "slot0", "slot1", "slot2", "slot3", "delta-2" }, events);
    }

    [Fact]
    public void FireReleasesAfterPress_SmallScrollGivesZero_LastDeviceSetsController()
    {
        var events = new List<string>();
        Controller.OnShoot += () => events.Add("shoot");
        Controller.OnShootRelease += () => events.Add("release");
        Controller.OnWeaponSwapDelta += delta => events.Add($"delta{delta}");
        Tap("<Mouse>/leftButton");
        // A scroll of 0.5 is still expected to raise a swap-delta event, with a delta of 0.
        Tap("<Mouse>/scroll/y", 0.5f);
        Assert.Equal(new[] { "shoot", "release", "delta0" }, events);

        // The last device used decides IsUsingController: the gamepad stick turns it on and a
        // keyboard key turns it off.
        Set("<Gamepad>/rightStick", 1, 0);
        Assert.True(Controller.IsUsingController);
        Set("<Keyboard>/leftShift", 1);
        Assert.False(Controller.IsUsingController);
        Set("<Keyboard>/leftShift", 0);
        Assert.False(Controller.IsSprinting);
    }

    [Fact]
    public void ARemotePlayersControlsStayOff()
    {
        // A second player spawned on the server must not take the device input, which keeps
        // reaching only the host's own player.
        GameObject remote = scene.MakePlayer("Remote", new Vector3(5, 1, 0));
        Mirror.NetworkServer.Spawn(remote);
        Set("<Keyboard>/w", 1);
        Assert.Equal(new Vector2(0, 1), Controller.MoveInput);
        Assert.Equal(Vector2.zero, remote.GetComponent<InputActionController>().MoveInput);
    }
}
