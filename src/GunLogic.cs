using System.Collections;
using Mirror;
using UnityEngine;

public class GunLogic : NetworkBehaviour
{

    [Header("Gun Configuration")]
    public GunSlot[] gunSlots = new GunSlot[3]; 
    public Transform holdingPoint;

    // Inventory and sync
    [SyncVar]
    public AmmoInventory ammoInventory = new AmmoInventory(true); 

    [Header("Audio")]
    AudioSource Shoot_Sound, Reload_Sound, Empty_Sound;

    [SyncVar] private int currentSlotIndex;

    [SyncVar(hook = nameof(OnLaserStateChanged))] public bool laserOn;
    /// <summary>
    /// Mirrors the active slot's clip count. Every clip change has to go through
    /// CurrentClipsizeAmmo, or the client display drifts from the server value.
    /// </summary>
    [SyncVar] public int syncedClipSize; // Client reads ammo from here easier.

    private float lastFireTime;
    private bool isReloading;
    private bool isShooting;
    private Coroutine shootingCoroutine;
    private InputActionController controller;

    private NetworkIdentity networkIdentity;
    private Actor actor;
    private Transform firePoint;
    private GunComponents gunComponents;

    private PlayerCamera playerCamera;

    /// <summary>
    /// Null when the slot entry is null, but indexing still throws if currentSlotIndex is outside
    /// gunSlots.
    /// </summary>
    public GunData CurrentGun => gunSlots[currentSlotIndex]?.gunData;
    public int CurrentClipsizeAmmo 
    {
        get => gunSlots[currentSlotIndex].currentClipSize;
        // Writes the slot and the SyncVar together, so code on the server that changes the clip
        // should use this setter and not the field.
        set
        {
            gunSlots[currentSlotIndex].currentClipSize = value;
            syncedClipSize = value;
        }
    }

    [System.Serializable]
    public class GunSlot
    {
        public GunData gunData;
        public int currentClipSize;
    }

    //for the install of the mirror networking package update so data gets synced for newly joined players.
    public override void OnStartServer()
    {
        // The server picks slot 0 directly, and Equip(0) also runs here because it is a Command
        // called on the server.
        base.OnStartServer();
        InitializeServer();
        ServerEquip(0);
        Equip(0);
    }

    [Server]
    private void InitializeServer() // Hardcoded starting ammo for testing.
    {

        // Add ammo
        ammoInventory.AddAmmo(AmmoType.Light, 36);  
        ammoInventory.AddAmmo(AmmoType.Medium, 200);
        ammoInventory.AddAmmo(AmmoType.Heavy, 60);
        ammoInventory.AddAmmo(AmmoType.Shells, 24);
        // Initialize clips for all slots
        for (int i = 0; i < gunSlots.Length; i++) 
        {
            if (gunSlots[i] != null && gunSlots[i].gunData != null) 
            {
                gunSlots[i].currentClipSize = gunSlots[i].gunData.Clip_Size;
            }
        }
    }

    void Awake()
    {
        actor = GetComponent<Actor>();
        controller = GetComponent<InputActionController>();
        networkIdentity = GetComponent<NetworkIdentity>();
        playerCamera = GetComponent<PlayerCamera>();
    }

    void OnEnable()
    {
        if (controller != null)
        {
            controller.OnShoot += OnShootInput;
            controller.OnShootRelease += OnShootReleaseInput;
            controller.OnDoReload += OnReloadInput;
            controller.OnWeaponSwap += OnWeaponSwapInput;
            controller.OnDoLaser += OnLaserInput;
            controller.OnWeaponSwapDelta += OnWeaponSwapDelta;
        }
    }

    void OnDisable()
    {
        if (controller != null)
        {
            controller.OnShoot -= OnShootInput;
            controller.OnShootRelease -= OnShootReleaseInput;
            controller.OnDoReload -= OnReloadInput;
            controller.OnWeaponSwap -= OnWeaponSwapInput;
            controller.OnDoLaser -= OnLaserInput;
            controller.OnWeaponSwapDelta -= OnWeaponSwapDelta;
        }
    }

    void OnLaserInput()
    {
        if (!isLocalPlayer) return;
        LaserCommand();
    }

    [Command]
    void LaserCommand()
    {
        laserOn = !laserOn;
    }

    private void OnLaserStateChanged(bool oldValue, bool newValue)
    {
        gunComponents.GetComponentInChildren<LaserScript>().SetLaser(newValue);
    }

    void OnWeaponSwapDelta(int delta)
    {
        if (!isLocalPlayer) return;
        EquipDelta(delta);
    }

    void OnWeaponSwapInput(int slotIndex)
    {
        if (!isLocalPlayer) return;
        Equip(slotIndex);
        // Equipping a new weapon always turns the laser off. laserOn is cleared too, or the new
        // gun's RegisterGun would turn it back on from the synced value.
        if (laserOn) LaserCommand();
        gunComponents.GetComponentInChildren<LaserScript>().LaserDisable();
    }

    void CleanupFirePoint()
    {
        if (holdingPoint == null) return;
        foreach (Transform child in holdingPoint)
        {
            // Clears the previously spawned gun model before a new one is instantiated under
            // holdingPoint.
            Destroy(child.gameObject);
        }
    }

    [Command]
    public void Equip(int index) // Networked - delegates to server
    {
        if (index < 0 || index >= gunSlots.Length) return; // Check bounds
        currentSlotIndex = index;
        ServerEquip(currentSlotIndex);
    }

    [Command]
    public void EquipDelta(int delta) // Networked - delegates to server
    {
        // Moves are rejected, not wrapped. With 3 slots, slot 2 plus a delta of 1 is ignored.
        if (currentSlotIndex + delta > gunSlots.Length - 1 || currentSlotIndex + delta < 0) return; // Check bounds
        currentSlotIndex += delta;
        Debug.Log(currentSlotIndex);
        ServerEquip(currentSlotIndex);
    }

    [Server]
    public void ServerEquip(int index) // Server-only authoritative logic
    {
        // Stops any automatic fire coroutine and pending reload first, so neither can go on with
        // the new gun.
        StopShooting();
        CancelInvoke(nameof(CompleteReload));
        isReloading = false;
        CleanupFirePoint();

        // Validate and update
        if (IsValidSlot(index))
        {
            // Prefab assigned, holdingpoint is valid(not destroyed).
            if (CurrentGun.Gun_Prefab && holdingPoint)
            {
                GameObject gun = Instantiate(CurrentGun.Gun_Prefab, holdingPoint);
                gunComponents = gun.GetComponent<GunComponents>();
                firePoint = gunComponents.Firepoint;


                NetworkServer.Spawn(gun);

                // Local offset for gun model, so the gun is locally on the correct place for the client/main player.
                var attach = gun.GetComponent<NetworkAttachment>();
                // Uses the negated local position of the gun's own holding point, so the grip
                // lands on the attachment point.
                attach?.Initialize(networkIdentity, 0, -gunComponents.Holdingpoint.localPosition);

            }
            // The new slot's stored clip is published so the client shows this gun's ammo and not
            // the last one's.
            syncedClipSize = gunSlots[index].currentClipSize;
        }
        else // Store empty on index.
        {
            // CurrentGun may be null here. The setter still writes through
            // gunSlots[currentSlotIndex], which throws if that slot entry is null.
            CurrentClipsizeAmmo = 0;
            syncedClipSize = 0;
        }
    }

    public void RegisterGun(GunComponents comps)
    {
        gunComponents = comps;
        gunComponents.GetComponentInChildren<LaserScript>().SetLaser(laserOn);
    }

    void OnShootInput()
    {
        if (!isLocalPlayer) return;

        if (CurrentGun == null) return;
        CmdStartShooting();
    }

    void OnShootReleaseInput()
    {
        if (!isLocalPlayer) return;

        CmdStopShooting();
    }

    bool IsValidSlot(int index) => index >= 0 && gunSlots.Length > index && gunSlots[index]?.gunData != null;

    [Command]
    void CmdStartShooting()
    {
        if (CurrentGun == null) return;

        isShooting = true;

        // Start shooting
        if (CurrentGun.IsAutomatic)
        {
            // This guard prevents a second coroutine from firing in parallel if the shoot input
            // repeats.
            if (shootingCoroutine == null)
            {
                shootingCoroutine = StartCoroutine(AutomaticFire());
            }
        }

        else
        {
            // A semi-automatic gun fires once per press. CanShoot still enforces the fire-rate
            // cooldown.
            Shoot();

        }
    }

    [Command]
    void CmdStopShooting()
    {
        StopShooting();
    }

    void StopShooting()
    {
        isShooting = false;
        if (shootingCoroutine != null)
        {
            StopCoroutine(shootingCoroutine);
            shootingCoroutine = null;
        }
    }

    [Server]
    IEnumerator AutomaticFire()
    {
        while (isShooting)
        {
            Shoot();
            // Example: Fire_Rate 10 waits 0.1 s between shots. A Fire_Rate of 0 would give an
            // infinite wait.
            yield return new WaitForSeconds(1f / CurrentGun.Fire_Rate);
        }
    }


    [Command]
    void OnReloadInput()
    {
        Reload();
    }


    [Server]
    void Shoot()
    {
        if (CurrentGun == null || !CanShoot()) return;


        //Only shakes the screen of the player that shot (if the camera is not null, so it doesnt throw a netID error for the shooting camera)
        if (playerCamera != null) playerCamera.ShakeScreen(connectionToClient, 2, 4, 0.1f, 0.5f);


        lastFireTime = Time.time;
        // One round is used per trigger pull, even if the shot fires several pellets through
        // Bullet_Count.
        CurrentClipsizeAmmo--;

        Debug.Log($"[Server] Fired! Clip: {CurrentClipsizeAmmo}, Ammo left in inventory: {ammoInventory.GetAmmo(CurrentGun.AmmoType)}");

        if (firePoint != null)
        {
            for (int i = 0; i < CurrentGun.Bullet_Count; i++)
            {
                // Calculate spread/direction
                float accuracyAngle = CurrentGun.Accuracy;

                // If accuracy is 0 there is no spread, otherwise a random spread within the accuracy angle is used.
                float spread = accuracyAngle == 0 ? 0 : UnityEngine.Random.Range(-accuracyAngle / 2f, accuracyAngle / 2f);
                // Spread is applied around the world Y axis, relative to holdingPoint, not
                // firePoint.
                Vector3 fireDir = Quaternion.Euler(0, spread, 0) * holdingPoint.forward;



                // Lifetime is range divided by speed. For example, a range of 100 at speed 50
                // lives for 2 s.
                ProjectileManager.Instance.SpawnProjectile(CurrentGun.ProjectilePresetType, firePoint.position, fireDir, CurrentGun.Bullet_Damage, CurrentGun.Bullet_Speed, CurrentGun.Bullet_Range / CurrentGun.Bullet_Speed, actor);

            }
        }
    }

    bool CanShoot()
    {
        // Fire rate cooldown
        if (Time.time < lastFireTime + (1f / CurrentGun.Fire_Rate))
            return false;

        // Ammo check
        if (CurrentClipsizeAmmo <= 0)
        {
            Debug.LogWarning("[Server] Tried to shoot with 0 ammo in clip!");

            // An empty clip starts a reload here. Reload returns early if a reload is already
            // running or there is no reserve ammo.
            Reload();

            // Auto-reload on empty
            return false;
        }

        // Reload block
        if (isReloading)
            return false;

        return true;
    }

    [Server]
    void Reload()
    {
        if (isReloading) return;
        if (CurrentGun == null) return;

        // Can't reload if magazine is full
        if (CurrentClipsizeAmmo >= CurrentGun.Clip_Size) return;

        // Check if we have ammo in reserve
        int reserveAmmo = ammoInventory.GetAmmo(CurrentGun.AmmoType);
        int ammoNeeded = CurrentGun.Clip_Size - CurrentClipsizeAmmo;

        // With no reserve ammo the reload never starts, so isReloading stays false.
        if (reserveAmmo <= 0 || ammoNeeded <= 0) return;

        isReloading = true;

        // Invoke  'CompleteReload' method after reload time has passed.
        Invoke(nameof(CompleteReload), CurrentGun.Reload_Time);

        Debug.Log("Reloading...");
    }

    [Server]
    void CompleteReload()
    {
        if (CurrentGun == null) return;

        int reserveAmmo = ammoInventory.GetAmmo(CurrentGun.AmmoType);
        // The load is capped by reserve. With a clip size of 30, 12 rounds in the clip and 10 in
        // reserve, 10 are loaded and the clip reaches 22.
        int ammoToLoad = Mathf.Min(CurrentGun.Clip_Size - CurrentClipsizeAmmo, reserveAmmo);

        if (ammoToLoad > 0)
        {
            ammoInventory.ConsumeAmmo(CurrentGun.AmmoType, ammoToLoad);
            CurrentClipsizeAmmo += ammoToLoad;
        }

        // This is cleared even when nothing was loaded, so a reload cannot stay stuck.
        isReloading = false;
        Debug.Log($"Reload complete! Clip: {CurrentClipsizeAmmo}");
    }

    // Client-side getters for UI
    public int GetCurrentAmmo()
    {
        // Reads the synced inventory for the current gun's ammo type, and returns 0 when no gun is
        // equipped.
        return CurrentGun != null ? ammoInventory.GetAmmo(CurrentGun.AmmoType) : 0;
    }

    public int GetCurrentClipSize()
    {
        return syncedClipSize;
    }
}
