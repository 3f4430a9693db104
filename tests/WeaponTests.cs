/*
 * These xUnit tests drive the player's GunLogic through simulated keyboard and mouse input (Tap,
 * Set) and advance time with Run. They then check the gun attached under mount point 0, clip and
 * reserve counts, hits on the turret, camera shake and the laser sight. A hosted Scene is built
 * for each test through the field initializer.
 */
using UnityEngine;
using Xunit;
using static Host;

public class WeaponTests
{
    readonly Scene scene = new Scene().StartHost();
    GunLogic Guns => scene.Player.GetComponent<GunLogic>();
    Transform Mount => scene.Player.GetComponent<MountRegistry>().GetMountPoint(0);
    int TurretHealth => scene.Turret.GetComponent<Health>().currentHealth;

    [Fact]
    public void StartsWithSlotZerosGunAttachedUnderMountZero_AndNoOtherMount()
    {
        Run(0.02f);
        Transform gun = Assert.Single(Children(Mount));
        Assert.Equal("Pistol", gun.name);
        // The gun is offset by the negated holding point, which places its holding point at the
        // mount's origin.
        Assert.Equal(-gun.GetComponent<GunComponents>().Holdingpoint.localPosition, gun.localPosition);
        Assert.Equal(12, Guns.GetCurrentClipSize());
        Assert.Equal(36, Guns.GetCurrentAmmo());
        // Mount index 1 must return null.
        Assert.Null(scene.Player.GetComponent<MountRegistry>().GetMountPoint(1));
    }

    [Fact]
    public void EquipsBySlotKeyAndScroll_IgnoringMovesOutOfRange()
    {
        Tap("<Keyboard>/2");
        Run(0.02f);
        Assert.Equal("Rifle", Assert.Single(Children(Mount)).name);
        Assert.Equal(30, Guns.GetCurrentClipSize());
        // Key 4 must leave the Rifle equipped, so the following scroll-up moves it on to the
        // Shotgun.
        Tap("<Keyboard>/4");
        Tap("<Mouse>/scroll/y");
        Assert.Equal("Shotgun", Guns.CurrentGun.name);
        // The scroll-up past the last slot is ignored. The three scroll-downs go Shotgun, Rifle,
        // Pistol, and the last one is ignored.
        Tap("<Mouse>/scroll/y");
        Tap("<Mouse>/scroll/y", -1);
        Tap("<Mouse>/scroll/y", -1);
        Tap("<Mouse>/scroll/y", -1);
        Assert.Equal("Pistol", Guns.CurrentGun.name);

        // A slot with no gun data equips nothing, so the mount is left empty and the clip reads 0.
        Guns.gunSlots[2].gunData = null;
        Tap("<Keyboard>/3");
        Run(0.02f);
        Assert.Empty(Children(Mount));
        Assert.Equal(0, Guns.GetCurrentClipSize());
    }

    [Fact]
    public void SemiAutomaticFiresOncePerPress_WithinItsCooldown_HitsAndShakesTheCamera()
    {
        Run(1);
        Transform camera = Children(scene.Player.transform).Find(t => t.name == "Camera");
        Tap("<Mouse>/leftButton");
        // The second press lands within the cooldown, so the clip drops only from 12 to 11.
        Tap("<Mouse>/leftButton");
        Assert.Equal(11, Guns.GetCurrentClipSize());
        Assert.NotEqual(Quaternion.identity, camera.localRotation);
        Run(0.7f);
        Assert.Equal(Quaternion.identity, camera.localRotation);
        // The one hit takes 10 from the turret's 100.
        Assert.Equal(90, TurretHealth);
        Tap("<Mouse>/leftButton");
        Assert.Equal(10, Guns.GetCurrentClipSize());
    }

    [Fact]
    public void AutomaticFiresAtFireRateUntilRelease_AndAShotFiresBulletCountPellets()
    {
        Run(1);
        Tap("<Keyboard>/2");
        Set("<Mouse>/leftButton", 1);
        Run(1);
        Set("<Mouse>/leftButton", 0);
        // One second of holding spends 10 or 11 rounds of the 30-round clip, and the clip then
        // stays put after release.
        Assert.InRange(Guns.GetCurrentClipSize(), 19, 20);
        Run(1);
        Assert.InRange(Guns.GetCurrentClipSize(), 19, 20);

        // Health is reset because rifle fire may already have hit the turret, and zero accuracy
        // keeps every pellet on target.
        scene.Turret.GetComponent<Health>().currentHealth = 100;
        scene.Guns[2].Accuracy = 0;
        Tap("<Keyboard>/3");
        Tap("<Mouse>/leftButton");
        Run(0.5f);
        Assert.Equal(5, Guns.GetCurrentClipSize());
        // One press costs the turret 30 health, written as 6 × 5.
        Assert.Equal(100 - 6 * 5, TurretHealth);
    }

    /// <summary>
    /// The 0.3-second gap between taps lets each tap fire, since a tap 0.7 seconds after the last
    /// shot fired in the semi-automatic test.
    /// </summary>
    void Shoot(int times)
    {
        for (int i = 0; i < times; i++)
        {
            Tap("<Mouse>/leftButton");
            Run(0.3f);
        }
    }

    [Fact]
    public void ReloadLoadsAfterReloadTime_CappedByReserve()
    {
        Run(1);
        Shoot(3);
        Tap("<Keyboard>/r");
        Run(1.2f);
        // After 1.2 seconds the reload hasn't finished, but by 1.6 seconds it has moved 3 rounds
        // from 36 to the clip.
        Assert.Equal(9, Guns.GetCurrentClipSize());
        Run(0.4f);
        Assert.Equal(12, Guns.GetCurrentClipSize());
        Assert.Equal(33, Guns.GetCurrentAmmo());

        // Reserve drops from 33 to 2, so reloading a 9-round clip adds only 2, giving 11 and an
        // empty reserve.
        Guns.ammoInventory.ConsumeAmmo(AmmoType.Light, 31);
        Shoot(3);
        Tap("<Keyboard>/r");
        Run(2);
        Assert.Equal(11, Guns.GetCurrentClipSize());
        Assert.Equal(0, Guns.GetCurrentAmmo());
    }

    [Fact]
    public void EmptyClipReloadsInsteadOfFiring_FullClipOrEmptyReserveStartsNone()
    {
        Run(1);
        Tap("<Keyboard>/r");
        Run(2);
        // A reload request with a full clip changes neither count.
        Assert.Equal((12, 36), (Guns.GetCurrentClipSize(), Guns.GetCurrentAmmo()));

        // Twelve taps empty the clip, and the thirteenth starts a reload instead of firing.
        Shoot(13);
        Assert.Equal(0, Guns.GetCurrentClipSize());
        Run(1.5f);
        Assert.Equal((12, 24), (Guns.GetCurrentClipSize(), Guns.GetCurrentAmmo()));

        Guns.ammoInventory.ConsumeAmmo(AmmoType.Light, 24);
        // With no reserve left, the taps after the clip empties start no reload, so both counts
        // stay at 0.
        Shoot(14);
        Run(2);
        Assert.Equal((0, 0), (Guns.GetCurrentClipSize(), Guns.GetCurrentAmmo()));
    }

    [Fact]
    public void LaserDrawsToTheFirstLayerZeroHit_PassesOtherLayers_AndASwapTurnsItOff()
    {
        Run(0.02f);
        Tap("<Keyboard>/l");
        Run(0.04f);
        Transform gun = Children(Mount)[0];
        LineRenderer line = gun.GetComponentInChildren<LineRenderer>();
        Light light = gun.GetComponentInChildren<Light>();
        Vector3 start = gun.GetComponent<GunComponents>().Laserpoint.position;
        Assert.True(Guns.laserOn && line.enabled && light.enabled);
        Assert.Equal(start, line.GetPosition(0));
        // The beam ends at z 9.5, and the light sits 0.01 in front of it.
        Assert.Equal(9.5f, line.GetPosition(1).z, 3);
        Assert.Equal(9.49f, light.transform.position.z, 3);

        scene.Turret.layer = 2;
        Run(0.04f);
        // With the turret on layer 2, the ray passes through and the line runs 50 units from the
        // start. With nothing hit, the light goes off.
        Assert.Equal(start.z + 50, line.GetPosition(1).z, 3);
        Assert.False(light.enabled);

        // Swapping guns turns the laser off, and the new gun's line renderer is disabled.
        Tap("<Keyboard>/2");
        Run(0.04f);
        Assert.False(Guns.laserOn);
        Assert.False(Children(Mount)[0].GetComponentInChildren<LineRenderer>().enabled);
    }
}
