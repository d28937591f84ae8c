/*
 * Plays game sound effects through one AudioSource, reached through a static instance that Awake
 * sets and OnDestroy clears. A flag loaded from local storage gates one-shot and looping playback,
 * but StopSound ignores it.
 */
using UnityEngine;

public class AudioObject : MonoBehaviour
{
    private static AudioObject instance;
    private bool playSound = true;
    [SerializeField] private AudioSource source;
    public AudioClip BUTTON_CLICK_SMALL, BUTTON_CLICK, PAWN_MOVE, PAWN_KILL;
    
    private void Awake()
    {
        // The instance whose Awake runs last wins, and Instance stays null before any Awake.
        instance = this;
        SoundState = CommonLib.LocalStorageUtils.getBooleanValue("sound on/off");
    }

    private void OnDestroy()
    {
        instance = null;
    }

    public static AudioObject Instance
    {
        get
        {
            return instance;
        }
    }
    public void PlayButtonClick()
    {
        PlaySound(BUTTON_CLICK_SMALL);
    }
    public void PlaySound(AudioClip clip)
    {
        if(playSound)
        {
            source.PlayOneShot(clip);
        }
    }

    public void PlayLoopSound(AudioClip clip)
    {
        if (playSound)
        {
            source.clip = clip;
            source.loop = true;
            source.Play();
        }

    }
    public void StopSound()
    {
        source.Stop();
    }
    public bool SoundState
    {
        set
        {
            // Only gates new playback, so turning sound off leaves an already started loop playing
            // until StopSound.
            playSound = value;
        }
    }
}
