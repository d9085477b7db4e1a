using UnityEngine;

/// <summary>
/// The game's sound effects (Global prefab), one AudioSource each; silent while sound is off.
/// </summary>
public class SoundManger : MonoBehaviour
{
    public static SoundManger instance;

    public AudioSource coinCountSound;
    public AudioSource winSound;
    public AudioSource failSound;
    public AudioSource countDownSound;
    public AudioSource crashSound;
    public AudioSource frictionSound;
    public AudioSource lowCrashSound;
    public AudioSource overtakeSound;
    public AudioSource sealSound;

    void Awake()
    {
        instance = this;
    }

    // The settlement's coin count-up, looping while it runs.
    public void PlayCoinCount(bool play)
    {
        PlayLoop(coinCountSound, play);
    }

    public void PlayCompleteSound(bool win)
    {
        Play(win ? winSound : failSound);
    }

    // The ticking of the last seconds, looping while time runs out.
    public void PlayCountDownSound(bool play)
    {
        PlayLoop(countDownSound, play);
    }

    public void SetCountDownVolume(float volume)
    {
        countDownSound.volume = volume;
    }

    public void PlayCrashSound()
    {
        Play(crashSound);
    }

    // Scraping along a road edge, looping while the bike touches it.
    public void PlayFrictionSound(bool play)
    {
        PlayLoop(frictionSound, play);
    }

    public void PlayLowcrashSound()
    {
        Play(lowCrashSound);
    }

    public void PlayOvertakeSound()
    {
        Play(overtakeSound);
    }

    public void PlaySealSound()
    {
        Play(sealSound);
    }

    void Play(AudioSource source)
    {
        if (GameStateManager.enableSound)
        {
            source.Play();
        }
    }

    // Starts a looping sound once and stops it when asked (or when sound is off).
    void PlayLoop(AudioSource source, bool play)
    {
        if (play && GameStateManager.enableSound)
        {
            if (!source.isPlaying)
            {
                source.loop = true;
                source.Play();
            }
        }
        else if (source.isPlaying)
        {
            source.Stop();
        }
    }
}
