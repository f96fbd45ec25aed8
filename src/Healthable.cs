/*
 * Abstract base for damageable objects. Init fills both health values and builds a
 * HealthbarHandler when a healthBar image is linked. In this class every Hit overload ends in
 * Hit(damage, effectType), which subtracts damage, updates the bar and calls Die once health
 * reaches zero.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class Healthable : MonoBehaviour {
    public Image healthBar;

    private HealthbarHandler healthbarHandler;

    public float TotalHealth { get; set; }
    public float CurrentHealth { get; set; }
    public bool IsDead { get; set; }

    public virtual void Init(float totalHealth) {
        TotalHealth = totalHealth;
        CurrentHealth = TotalHealth;

        if (healthBar)
            healthbarHandler = new HealthbarHandler(healthBar, TotalHealth);
        IsDead = false;
    }

    private readonly object syncLock = new object();

    public virtual void Hit(float damage, EffectType effectType) {
        CurrentHealth -= damage;
        if (healthBar)
            healthbarHandler.CurrentHealth = CurrentHealth;
        lock (syncLock) {
            // The IsDead check makes Die run once, even when later hits push health further below
            // zero.
            if (CurrentHealth <= 0.0f && !IsDead) {
                Die(effectType);
            }
        }
    }

    public void RefreshHealthBar() {
        if (healthBar)
            healthbarHandler.CurrentHealth = CurrentHealth;
    }

    public virtual void Hit(float damage) {
        Hit(damage, EffectType.Default);
    }

    public virtual void Hit(Damageable damageable) {
        Hit(damageable.Damage);
    }

    public virtual void Die(EffectType effectType) {
        IsDead = true;
    }

    private void Start() { }
}
