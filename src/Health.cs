/*
 * Keeps a networked health total that the server lowers and raises, invoking the UnityEvents on
 * the server for each change, and runs a client RPC when the total reaches zero. Once health is at
 * zero, later damage and healing are ignored.
 */
using UnityEngine;
using UnityEngine.Events;
using Mirror;

public class Health : NetworkBehaviour
{
    [Header("Health Settings")]
    [SyncVar] public int currentHealth;

    [SyncVar] public int maxHealth = 100;
    
    public UnityEvent<int> OnHealthChanged;
    public UnityEvent<int> OnTakeDamage;
    public UnityEvent OnDeath;
    
    [HideInInspector]public bool IsDead = false; 

    public override void OnStartServer()
    {
        currentHealth = maxHealth;
    }

    [Server]
    public void TakeDamage(int amount)
    {
        if (currentHealth <= 0) return;

        currentHealth -= amount;
        OnTakeDamage?.Invoke(amount);
        OnHealthChanged?.Invoke(currentHealth);

        // Overkill is clamped after the events fire: 30 health taking 50 damage invokes
        // OnHealthChanged with -20, then is set to 0 before the death RPC.
        if (currentHealth <= 0)
        {
            currentHealth = 0;
            RpcOnDeath();
        }
    }

    [Server]
    public void Heal(int amount)
    {
        if (currentHealth <= 0) return;

        currentHealth = Mathf.Min(currentHealth + amount, maxHealth);
        OnHealthChanged?.Invoke(currentHealth);
    }

    [ClientRpc]
    void RpcOnDeath()
    {
        IsDead = true; 
        OnDeath?.Invoke();
        Debug.Log(gameObject.name + " has died.");
    }
}
