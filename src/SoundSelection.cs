/*
 * Asset listing clips, created from the Create menu, that SoundPlayer picks among.
 */
using UnityEngine;

[CreateAssetMenu]
public class SoundSelection : ScriptableObject
{
    public AudioClip[] sounds;
}
