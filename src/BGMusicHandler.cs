/*
 * Plays the run's background music on one AudioSource. Each Switch method stops the current clip
 * and starts another one: room, boss and post-fight tracks loop, while game-over and resurrect
 * play once.
 */
using UnityEngine;

/// <summary>
/// Plays the background music of the run: room, boss, game-over, resurrect and final-boss tracks.
/// </summary>
public class BGMusicHandler : MonoBehaviour
{
    public AudioSource audioSource;
    public AudioClip roomTrack;
    public AudioClip bossTrack;
    public AudioClip gameOverTrack;
    public AudioClip ressurectTrack;
    public AudioClip afterChuckFightTrack;

    /// <summary>
    /// Holds the clip that was playing when the resurrection started, so SwitchBackFromResurrect
    /// can go back to the room or boss track.
    /// </summary>
    private AudioClip trackBeforeResurrect;

    void Awake()
    {
        // Falls back to an AudioSource on the same object when none was assigned.
        if (audioSource == null)
        {
            audioSource = GetComponent<AudioSource>();
        }
    }

    private void Play(AudioClip track, bool loop)
    {
        audioSource.Stop();
        audioSource.clip = track;
        audioSource.loop = loop;
        audioSource.Play();
    }

    public void SwitchToRoomTracks()
    {
        Play(roomTrack, true);
    }

    public void SwitchToBossTracks()
    {
        Play(bossTrack, true);
    }

    public void SwitchToGameOver()
    {
        Play(gameOverTrack, false);
    }

    public void SwitchToResurrect()
    {
        trackBeforeResurrect = audioSource.clip;
        Play(ressurectTrack, false);
    }

    public void SwitchBackFromResurrect()
    {
        Play(trackBeforeResurrect, true);
    }

    public void SwitchToAfterChuckFight()
    {
        Play(afterChuckFightTrack, true);
    }

    public void SwitchToNextLevelAfterChuckFight()
    {
        Play(roomTrack, true);
    }
}
