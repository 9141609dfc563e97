/*
 * Plays sounds by name from a list of child Sound components and sets the mixer's overall volume,
 * either from a saved preference or from a UI slider.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class AudioController : MonoBehaviourSingleton<AudioController>
{
    public AudioMixer Mixer;
    public List<Sound> AllSounds = new List<Sound>();

    public void Start()
    {
        SetVolume(PlayerPrefs.GetFloat("Volume", 0));
    }

    public void OnValidate()
    {
        // Refills the serialized AllSounds list with every Sound below this object each time the
        // inspector validates.
        GetComponentsInChildren(AllSounds);
    }

    public void PlaySound(string name)
    {
        // Takes the first Sound whose Name matches exactly, so a later Sound with the same name is
        // never played.
        var s = AllSounds.Find(x => x.Name == name);
        if (s == null)
        {
            Debug.LogWarning("Sound: " + name + " not found!");
            return;
        }

        s.Source.Play();
    }

    public AudioSource GetSource(string name)
    {
        return AllSounds.Find(x => x.Name == name).Source;
    }

    public void SetVolume(float v)
    {
        Mixer.SetFloat("OverallVolume", v);
    }

    public void SetVolume(Slider s)
    {
        SetVolume(s.value);
    }
}
