using System;
using System.Collections.Generic;
using UnityEngine;

public class SoundPoolManager : MonoBehaviour
{
    private class Voice
    {
        public AudioSource source;
        public float startTime;
        public float targetVolume;
        public float fadeInDuration;
        public Action onComplete;
    }

    private static SoundPoolManager instance;

    public AudioClip[] clips;
    public int poolSize = 8;

    private List<Voice> voices;
    private int nextVoice;

    public static SoundPoolManager GetInstance()
    {
        if (instance == null)
            instance = FindObjectOfType<SoundPoolManager>();
        if (instance == null)
            instance = new GameObject("SoundPoolManager").AddComponent<SoundPoolManager>();
        return instance;
    }

    protected void Awake()
    {
        if (instance != null && instance != this)
        {
            DestroyImmediate(gameObject);
            return;
        }
        instance = this;
        if (transform.parent == null)
            DontDestroyOnLoad(gameObject);
        CreatePool();
    }

    private void CreatePool()
    {
        if (voices != null)
            return;
        voices = new List<Voice>();
        for (int i = 0; i < poolSize; i++)
            voices.Add(new Voice { source = gameObject.AddComponent<AudioSource>() });
    }

    public void PlaySound2D(string name, float volume = 1f, float pitch = 1f, bool loop = false,
        float fadeInDuration = 0f, Action onComplete = null, bool stopSameSound = false, bool stealIfBusy = true)
    {
        playSoundDelayed(name, 0f, volume, pitch, loop, fadeInDuration, onComplete, stopSameSound, stealIfBusy);
    }

    public void playSoundDelayed(string name, float delay, float volume = 1f, float pitch = 1f, bool loop = false,
        float fadeInDuration = 0f, Action onComplete = null, bool stopSameSound = false, bool stealIfBusy = true)
    {
        AudioClip clip = null;
        if (clips != null)
            foreach (var c in clips)
                if (c != null && c.name == name)
                    clip = c;
        if (clip == null)
        {
            Debug.LogWarning("SoundPoolManager: unknown sound " + name);
            return;
        }

        CreatePool();
        if (stopSameSound)
            foreach (var v in voices)
                if (v.source.clip == clip)
                    Stop(v);

        var voice = voices.Find(v => !IsBusy(v));
        if (voice == null)
        {
            if (!stealIfBusy)
                return;
            voice = voices[nextVoice];
            nextVoice = (nextVoice + 1) % voices.Count;
            Stop(voice);
        }

        voice.source.clip = clip;
        voice.source.pitch = pitch;
        voice.source.loop = loop;
        voice.targetVolume = volume;
        voice.fadeInDuration = fadeInDuration;
        voice.source.volume = fadeInDuration > 0f ? 0f : volume;
        voice.onComplete = onComplete;
        voice.startTime = Time.time + delay;
        if (delay > 0f)
            voice.source.PlayDelayed(delay);
        else
            voice.source.Play();
    }

    private bool IsBusy(Voice v)
    {
        return v.source.isPlaying || Time.time < v.startTime;
    }

    private void Stop(Voice v)
    {
        v.source.Stop();
        v.startTime = 0f;
        v.onComplete = null;
    }

    protected void Update()
    {
        if (voices == null)
            return;
        foreach (var v in voices)
        {
            if (Time.time < v.startTime)
                continue;
            if (v.fadeInDuration > 0f && v.source.isPlaying)
                v.source.volume = Mathf.Min(v.targetVolume,
                    v.targetVolume * (Time.time - v.startTime) / v.fadeInDuration);
            if (v.onComplete != null && !v.source.isPlaying)
            {
                var cb = v.onComplete;
                v.onComplete = null;
                cb();
            }
        }
    }
}
