/*
 * Plays one looping background clip at a time from an inspector-set array and switches clips with
 * fades. Each Play method sets a pitch, then starts a one-second fade-in to a given volume on a
 * given track index. FadeOut lowers the volume over a given time and then stops playback. The
 * inEvent flag stays set for the whole fade-in, so Play and FadeOut calls made during that second
 * are ignored.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MusicManager : MonoBehaviour
{
    private AudioSource thisSource;
    [SerializeField] private AudioClip[] tracks;
    private bool inEvent;
    /// <summary>
    /// Holds only the fade-out coroutine, so a later fade-in can cancel it.
    /// </summary>
    private Coroutine fadeRoutine;

    void Start()
    {
        thisSource = gameObject.GetComponent<AudioSource>();
        inEvent = false;
        thisSource.Stop();
        thisSource.loop = true;
        thisSource.pitch = 1f;
        thisSource.volume = 0f;

        foreach (AudioClip ac in tracks)
        {
            // Loads each clip's audio data up front instead of waiting for its first play.
            ac.LoadAudioData();
        }
    }

    void Update()
    {
        
    }

    public void PlayBase()
    {
        if (!inEvent)
        {
            inEvent = true;
            thisSource.Stop();
            thisSource.pitch = 1f;
            // Index 3 means tracks must hold at least four clips, or the array access throws.
            StartCoroutine(FadeInTrack(3, 0.9f));
        }
    }

    public void PlayHappy()
    {
        if (!inEvent)
        {
            inEvent = true;
            thisSource.Stop();
            thisSource.pitch = 0.9f;
            StartCoroutine(FadeInTrack(2, 1f));
        }
    }

    public void PlayDark()
    {
        if (!inEvent)
        {
            inEvent = true;
            thisSource.Stop();
            thisSource.pitch = 0.4f;
            StartCoroutine(FadeInTrack(2, 1f));
        }
    }

    public void PlayTitle()
    {
        if (!inEvent)
        {
            inEvent = true;
            thisSource.Stop();
            thisSource.pitch = 0.5f;
            StartCoroutine(FadeInTrack(0, 1f));
        }
    }

    public void PlayEnding()
    {
        if (!inEvent)
        {
            inEvent = true;
            thisSource.Stop();
            thisSource.pitch = 0.8f;
            StartCoroutine(FadeInTrack(1, 0.6f));
        }
    }

    private IEnumerator FadeInTrack(int trackNum, float targetVol)
    {
        // This runs before the first yield, so an active fade-out is stopped before the new clip
        // starts; otherwise it would keep pulling the volume toward zero.
        if (fadeRoutine != null)
        {
            StopCoroutine(fadeRoutine);
        }
        thisSource.clip = tracks[trackNum];
        thisSource.volume = 0f;
        thisSource.Play();

        var t = 0f;
        float startTime = Time.time;

        while (Time.time - startTime < 1f)
        {
            t = (Time.time - startTime) / 1f;
            if (t > 1f)
                t = 1f;
            thisSource.volume = Mathf.Lerp(0f, targetVol, t);
            yield return new WaitForEndOfFrame();
        }
        // Sets the exact target, because the last loop step usually ends just below it.
        thisSource.volume = targetVol;
        inEvent = false;

        yield return null;
    }
    public void FadeOut(float fadeTime)
    {
        if (!inEvent)
        {
            fadeRoutine = StartCoroutine(FadingOut(fadeTime));
        }
    }

    private IEnumerator FadingOut(float fadeTime)
    {
        float initVol = thisSource.volume;
        var t = 0f;
        float startTime = Time.time;

        while (Time.time - startTime < fadeTime)
        {
            // With initVol 0.9 and fadeTime 2, at 0.5 seconds t is 0.25, so the volume is 0.675.
            t = (Time.time - startTime) / fadeTime;
            if (t > 1f)
            {
                t = 1f;
            }
            thisSource.volume = Mathf.Lerp(initVol, 0f, t);
            yield return new WaitForEndOfFrame();
        }
        thisSource.volume = 0f;
        thisSource.Stop();

        yield return null;
    }
}
