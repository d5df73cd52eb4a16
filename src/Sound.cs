using UnityEngine;

/// <summary>
/// An effect clip kept by AC under the name it is played by.
/// </summary>
public class Sound
{
    public string name;
    public AudioClip clip;

    public Sound(string name, AudioClip clip)
    {
        this.name = name;
        this.clip = clip;
    }
}
