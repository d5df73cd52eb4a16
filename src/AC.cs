/*
 * Keeps one audio object alive across scene loads: the first instance becomes the shared `sound`
 * and later copies destroy themselves. It loops random ambient clips on its own AudioSource. It
 * plays named effects by spawning a prefab at a world position, which destroys itself when the
 * clip ends. Effects are found by clip name in a list built once at startup, and the two volume
 * setters write straight to exposed mixer parameters.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections.Generic;
using System;

public class AC : MonoBehaviour
{
    public AudioMixer masterMixer;
    public AudioMixerGroup effectsMixer;
    public AudioMixerGroup musicMixer;

    private List<Sound> sounds;
    public GameObject soundEffectsPrefab;

    private AudioSource ambientSource;

    [Header("SOUNDS")]
    public AudioClip[] effectsSounds;
    public AudioClip[] ambientSounds;

    /// <summary>
    /// Set by the first Awake to run; other scripts reach the audio through it.
    /// </summary>
    public static AC sound;

    private void Awake()
    {
        if (sound == null)
        {
            sound = this;
        }
        else
        {
            // A duplicate returns before AwakeAC, so the surviving instance's playlist and effect
            // list are never rebuilt.
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);

        AwakeAC();
    }
    private void AwakeAC()
    {
        ambientSource = GetComponent<AudioSource>();
        PlayNextAmbient();

        // Effects are keyed by each clip's asset name; with duplicate names, Find returns the
        // first one added.
        sounds = new List<Sound>();
        for (int i = 0; i < effectsSounds.Length; i++)
        {
            sounds.Add(new Sound(effectsSounds[i].name, effectsSounds[i]));
        }
    }

    public void Play(Vector2 targetPos, string name, float volume = 1f)
    {
        GameObject cell = Instantiate(soundEffectsPrefab);
        cell.transform.position = targetPos;
        AudioSource cellAudio = cell.GetComponent<AudioSource>();

        // An unknown name logs a message and removes the spawned object at once, so no silent
        // object is left behind.
        Sound sound = sounds.Find(item => item.name == name);
        if (sound != null)
        {
            cellAudio.clip = sound.clip;
            cellAudio.Play();
            cellAudio.volume = volume;

            // The object lives exactly the clip's length in seconds, measured at normal pitch.
            Destroy(cell, sound.clip.length);
        }
        else
        {
            Debug.Log("No " + name + " sound");
            Destroy(cell);
        }
    }

    public void AdvancedPlay(Vector2 targetPos, string name, float volume, float pitch)
    {
        GameObject cell = Instantiate(soundEffectsPrefab);
        cell.transform.position = targetPos;
        AudioSource cellAudio = cell.GetComponent<AudioSource>();

        Sound sound = sounds.Find(item => item.name == name);
        if (sound != null)
        {
            cellAudio.clip = sound.clip;
            cellAudio.Play();
            cellAudio.volume = volume;
            cellAudio.pitch = pitch;

            // The clip lasts its length divided by the pitch, e.g. twice as long at pitch 0.5.
            Destroy(cell, sound.clip.length / pitch);
        }
        else
        {
            Debug.Log("No " + name + " sound");
            Destroy(cell);
        }
    }

    public void SetEffectVolume(float value)
    {
        masterMixer.SetFloat("EffectsVolume", value);
    }
    public void SetMusicVolume(float value)
    {
        masterMixer.SetFloat("MusicVolume", value);
    }

    private void PlayNextAmbient()
    {
        // The integer Range overload excludes its upper bound, so the index runs from 0 to Length
        // - 1 and the same clip may be picked twice in a row.
        AudioClip music = ambientSounds[UnityEngine.Random.Range(0, ambientSounds.Length)];
        ambientSource.clip = music;
        if (ambientSource.isActiveAndEnabled)
        {
            ambientSource.Play();
        }
        // Rescheduling itself after the clip's length makes an endless playlist; the clip is still
        // assigned while the source is inactive, so the chain keeps running.
        Invoke("PlayNextAmbient", music.length);
    }
    private void OnDisable()
    {
        // Stops the self-scheduling chain so no pending call fires after the object is disabled.
        CancelInvoke("PlayNextAmbient");
    }
}
