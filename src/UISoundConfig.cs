/*
 * Reads the sound configuration string from a GameObject's UISoundConfig component, returning
 * "(default)" when the object or the component is absent.
 */
using UnityEngine;


public class UISoundConfig : MonoBehaviour
{

    public const string defaultconfig = "(default)";

    public string soundConfig;

    public static string GetSoundConfig(GameObject go)
    {
        if (go == null)
        {
            return defaultconfig;
        }

        UISoundConfig uiSoundConfig = go.GetComponent<UISoundConfig>();

        if(uiSoundConfig == null)
		{
            return defaultconfig;
        }

        return uiSoundConfig.soundConfig;

    }
}
