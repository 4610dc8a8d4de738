/*
 * Drives the AudioSource on the same object: it plays, stops and fades its volume between zero and
 * the volume the source had at Awake. FadeIn and FadeOut only record a direction, a duration and a
 * start tick. Update then advances the tick each frame and sets the volume until the fade ends.
 * Play and Stop cancel any fade in progress.
 */
using System;
using UnityEngine;

[Serializable]
public class AudioController : MonoBehaviour
{
    private AudioSource music;
    
    private float maxVolume;
    
    private bool fadeIn;
    
    private float fadeDuration;
    
    private bool stopAfterFadeOut;
    
    /// <summary>
    /// Seconds since the current fade began; -1 means no fade is running, which is what Update
    /// checks.
    /// </summary>
    private float fadeTick;
    
    public AudioController()
    {
        this.fadeTick = -1;
    }
    
    public virtual void Awake()
    {
        this.music = this.GetComponent(typeof(AudioSource)) as AudioSource;
        this.maxVolume = this.music.volume;
    }
    
    public virtual void SetClip(AudioClip clip)
    {
        this.music.clip = clip;
    }
    
    public virtual void Play()
    {
        this.fadeTick = -1;
        if (this.music != null)
        {
            this.music.volume = this.maxVolume;
            this.music.Play();
        }
    }
    
    public virtual void Stop()
    {
        this.fadeTick = -1;
        if (this.music != null)
        {
            this.music.Stop();
        }
    }
    
    public virtual void FadeIn(float duration)
    {
        if (this.music == null)
        {
            return;
        }
        this.fadeIn = true;
        this.fadeDuration = duration;
        this.stopAfterFadeOut = false;
        this.fadeTick = 0;
        this.music.volume = 0;
        // Playback is started only if needed, so a fade-in on a playing source restarts its volume
        // from zero without restarting the clip.
        if (!this.music.isPlaying)
        {
            this.music.Play();
        }
    }
    
    public virtual void FadeOut(float duration, bool stopAfterFade)
    {
        if (this.music == null)
        {
            return;
        }
        // A fade-out on a source that is not playing is ignored and leaves any running fade as it
        // was.
        if (!this.music.isPlaying)
        {
            return;
        }
        this.fadeIn = false;
        this.fadeDuration = duration;
        this.stopAfterFadeOut = stopAfterFade;
        this.fadeTick = 0;
    }
    
    public virtual void Update()
    {
        if (this.music != null && this.fadeTick >= 0)
        {
            this.fadeTick += UnityEngine.Time.deltaTime;
            // Lerp clamps its factor to 0..1. With a 2-second fade-out, after 0.5 s the volume is
            // three quarters of maxVolume, and a zero duration reaches the end value on the first
            // frame.
            this.music.volume = UnityEngine.Mathf.Lerp(!this.fadeIn ? this.maxVolume : 0, !this.fadeIn ? 0 : this.maxVolume, this.fadeTick / this.fadeDuration);
            if (this.fadeTick >= this.fadeDuration)
            {
                this.fadeTick = -1;
                if (this.stopAfterFadeOut)
                {
                    this.music.Stop();
                }
            }
        }
    }
}
