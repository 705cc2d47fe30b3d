// Stand-in for the first-person controller package: damage data and the damage handlers that keep health; written from the callers in src/.
using System;
using UnityEngine;
using UnityEngine.Events;

public class DamageInfo
{
    public enum DamageType
    {
        Unknown,
        KillZone,
        Fall,
        Impact,
        Bullet,
        Explosion,
        Physical,
        Radiation,
        Chemical,
        Heat,
        Psycho,
        Hungry,
        Thirsty,
        Bleeding
    }

    public DamageInfo(float damage, Transform source, DamageType type)
    {
        Damage = damage;
        Source = source;
        Type = type;
    }

    public float Damage { get; set; }
    public Transform Source { get; set; }
    public DamageType Type { get; set; }
}

[Serializable]
public class DamageEvent : UnityEvent<DamageInfo> { }

// Keeps health; Damage lowers it (not while disabled or at zero) and raises OnDamage.
public class DamageHandler : MonoBehaviour
{
    public float MaxHealth = 100f;
    public DamageEvent OnDamage = new DamageEvent();

    [NonSerialized] float currentHealth = -1f;

    public float CurrentHealth
    {
        get { return currentHealth < 0f ? MaxHealth : currentHealth; }
        protected set { currentHealth = Mathf.Clamp(value, 0f, MaxHealth); }
    }

    protected bool IsDead { get { return CurrentHealth <= 0f; } }

    public virtual void Damage(DamageInfo info)
    {
        if (!enabled || info == null || IsDead)
            return;
        CurrentHealth = CurrentHealth - Mathf.Max(0f, info.Damage);
        OnDamage.Invoke(info);
        OnDamaged(info);
        if (IsDead)
            OnDeath();
    }

    protected virtual void OnDamaged(DamageInfo info) { }

    protected virtual void OnDeath() { }
}

// The player's damage handler: also drives the HUD and starts the Dead activity at zero.
public class FPPlayerDamageHandler : DamageHandler
{
    FPPlayerEventHandler Player { get { return GetComponentInParent<FPPlayerEventHandler>(); } }

    protected override void OnDamaged(DamageInfo info)
    {
        FPPlayerEventHandler player = Player;
        if (player != null && player.HUDFlashDamage != null)
            player.HUDFlashDamage(info);
        UpdateHud();
    }

    protected override void OnDeath()
    {
        FPPlayerEventHandler player = Player;
        if (player != null && !player.Dead.Active)
            player.Dead.Start();
    }

    public void Heal(float amount)
    {
        if (IsDead)
            return;
        CurrentHealth = CurrentHealth + amount;
        UpdateHud();
    }

    public void SetCurrentHealth(float health)
    {
        CurrentHealth = health;
        UpdateHud();
    }

    // Back to full health after a respawn; the Dead activity ends.
    public void NewSpawn()
    {
        CurrentHealth = MaxHealth;
        FPPlayerEventHandler player = Player;
        if (player != null)
            player.Dead.Stop();
        UpdateHud();
    }

    void UpdateHud()
    {
        FPPlayerEventHandler player = Player;
        if (player != null && player.HUDUpdateHpPercent != null)
            player.HUDUpdateHpPercent(MaxHealth > 0f ? CurrentHealth / MaxHealth * 100f : 0f);
    }
}
