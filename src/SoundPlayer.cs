/*
 * Plays a random clip from a named sound set on this object's AudioSource. Awake builds the name
 * lookup from the inspector array, so Play needs Awake to have run first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SoundPlayer : MonoBehaviour
{
    public SoundLibrary[] soundLibraries;

    private AudioSource audioSource;

    [System.Serializable]
    public struct SoundLibrary
    {
        public string name;
        public SoundSelection soundSelection;
    }

    private Dictionary<string, SoundSelection> _soundLibraries;

    private void Awake()
    {
        audioSource = GetComponent<AudioSource>();
        _soundLibraries = new Dictionary<string, SoundSelection>();
        foreach (SoundLibrary soundLibrary in soundLibraries)
        {
            // A repeated name keeps the last entry.
            _soundLibraries[soundLibrary.name] = soundLibrary.soundSelection;
        }
    }

    public void Play(string name)
    {
        // An unknown name throws KeyNotFoundException.
        AudioClip[] sounds = _soundLibraries[name].sounds;
        // Rounding halves the chance of the first and last clips; with three clips, values below
        // 0.25 pick index 0.
        audioSource.clip = sounds[Mathf.RoundToInt(Random.value * (sounds.Length - 1))];
        audioSource.Play();
    }
}
