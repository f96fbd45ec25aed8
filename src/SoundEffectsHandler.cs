using UnityEngine;

/// <summary>
/// The one shared AudioSource for active-item sound effects.
/// </summary>
public class SoundEffectsHandler : MonoBehaviour
{
    public static SoundEffectsHandler Instance { get; private set; }

    public AudioSource audioSource;

    void Awake()
    {
        Instance = this;
        if (audioSource == null)
        {
            audioSource = GetComponent<AudioSource>();
        }
    }

    public void StopSoundEffect()
    {
        audioSource.Stop();
    }
}
