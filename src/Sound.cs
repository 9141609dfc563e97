/*
 * A named audio entry for AudioController. Reset and OnValidate fill Source with the AudioSource
 * on the same object when it is unset.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class Sound : MonoBehaviour
{
    public string Name;
    public AudioSource Source;

    public void OnValidate()
    {
        if (Source == null)
        {
            Source = GetComponent<AudioSource>();
        }
    }

    private void Reset()
    {
        if (Source == null)
        {
            Source = GetComponent<AudioSource>();
        }
    }
}
