/*
 * Remembers the first MusicCenter to wake as a static instance and hands out that object's
 * AudioSource, or null before any exists.
 */
using UnityEngine;

public class MusicCenter : MonoBehaviour
{
    static MusicCenter instance = null;

    public static AudioSource GetAudioSource()
    {
        if (instance != null)
        {
            return instance.gameObject.audio;
        }
        return null;
    }

	// Use this for initialization
	void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
	}

}
