/*
 * Registers the first UIAudioCenter to wake as a static instance, initialises AudioControl, and
 * exposes that object's AudioSource and an on/off switch for its AudioListener.
 */
using UnityEngine;

public class UIAudioCenter : MonoBehaviour
{
    static UIAudioCenter instance = null;
    AudioListener listener;

    public static AudioSource GetAudioSource()
    {
        if (instance != null)
        {
            return instance.gameObject.audio;
        }
        return null;
    }

    public static void SetListenerEnable(bool enable)
    {
        if (null != instance.listener)
        {
            instance.listener.enabled = enable;
        }
    }

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        // Every instance, not only the registered one, finds its own listener and calls
        // AudioControl.Init.
        listener = GetComponent<AudioListener>();
        AudioControl.Init();
    }
}
