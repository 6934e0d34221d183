using UnityEngine;

/// <summary>
/// 播放界面与战斗音效
/// </summary>
public static class AudioControl
{
	private const string AUDIO_OBJECT_NAME = "_AUDIO_CONTROL";
	private static AudioSource source;

	public static void Init()
	{
		// The object is created once and survives scene loads, so one source serves every scene.
		if (source != null)
		{
			return;
		}
		GameObject go = new GameObject(AUDIO_OBJECT_NAME);
		Object.DontDestroyOnLoad(go);
		source = go.AddComponent<AudioSource>();
		source.playOnAwake = false;
	}

	public static void PlayOneShot(string path)
	{
		// The clip is loaded before Init, so a missing clip never creates the audio object.
		AudioClip clip = ResourceMgr.Load(path) as AudioClip;
		if (clip == null)
		{
			return;
		}
		Init();
		source.PlayOneShot(clip);
	}

	/// <summary>
	/// Plays at the actor through its own AudioSource, heard between the two distances.
	/// </summary>
	public static void PlayOneShotFromActor(GameObject actor, string path, float minDistance, float maxDistance)
	{
		AudioClip clip = ResourceMgr.Load(path) as AudioClip;
		if (actor == null || clip == null)
		{
			return;
		}
		// An AudioSource already on the actor is reused, and its distances and rolloff are
		// overwritten on every call.
		AudioSource actorSource = actor.GetComponent<AudioSource>();
		if (actorSource == null)
		{
			actorSource = actor.AddComponent<AudioSource>();
			actorSource.playOnAwake = false;
		}
		actorSource.minDistance = minDistance;
		actorSource.maxDistance = maxDistance;
		actorSource.rolloffMode = AudioRolloffMode.Linear;
		actorSource.PlayOneShot(clip);
	}
}
