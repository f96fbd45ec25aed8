/*
 * Base for an item the hero can use: Trigger runs the subclass's TriggerUltimate and records the
 * time only when the hero's cooldown has passed since the last use. Awake forwards to the
 * overridable onAwake hook.
 */
using UnityEngine;

public abstract class ActiveItem : Item
{
    public AudioClip soundEffect;
    public bool loopSoundEffect = false;

    public float LastTrigger { get; set; }

    public virtual void onAwake()
    {

    }

    private void Awake()
    {
        onAwake();
    }

    public override void Looted()
    {
        base.Looted();
        GameController.Instance.musicMixerGroup.audioMixer.SetFloat("MusicVolume", ApplicationModel.Settings.MusicVolume);
        SoundEffectsHandler.Instance.audioSource.loop = loopSoundEffect;
        SoundEffectsHandler.Instance.audioSource.clip = soundEffect;
        // Looting copies the configured cooldown into the hero's CoolDown base amount, which
        // IsTriggerable then reads back through CoolDown.Amount.
        HeroController.Instance.CoolDown.BaseAmount = ((ActiveItemConfig)ItemConfig).Cooldown;
    }

    public bool Trigger()
    {
        if (this.IsTriggerable())
        {
            LastTrigger = Time.time;
            TriggerUltimate();
            return true;
        }
        return false;
    }

    public abstract void TriggerUltimate();

    public virtual bool IsTriggerable()
    {
        // A LastTrigger of zero means the item has never fired, so the first use is allowed. For
        // example, with LastTrigger 10 and a cooldown of 5, triggering is allowed from time 15 on.
        return LastTrigger == 0f || LastTrigger + HeroController.Instance.CoolDown.Amount <= Time.time;
    }

    public virtual void ReplaceOther(float lastTrigger)
    {
        LastTrigger = lastTrigger;
    }
}
