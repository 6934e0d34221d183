/*
 * Static helpers that find a GameObject's legacy Animation component, its Animator or its
 * UITweener components, and then play, measure or toggle them. When the object or the component is
 * missing, each method returns 0, false or null instead of throwing, so callers test the result
 * and catch nothing.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class AnimationUtils
{
	/// <summary>
	/// Returns null for a null component, an empty name or a name that has no clip, so callers need
	/// only one null check.
	/// </summary>
	public static AnimationClip GetAnimationClip(Animation animation, string clipName)
	{
		if (animation == null || string.IsNullOrEmpty(clipName))
		{
			return null;
		}

		AnimationClip animationClip = animation.GetClip(clipName);
		if (animationClip == null)
		{
			return null;
		}

		return animationClip;
	}
	
	/// <summary>
	/// Samples frame 0 of the clip before playing, so the pose snaps to the clip's start at once.
	/// Returns the clip length in seconds, or 0 when anything is missing or Play fails. Unlike
	/// PlayClip, it does not call Stop first.
	/// </summary>
	public static float PlayClipByName(GameObject go, string name)
	{
		if (go == null)
		{
			return 0.0f;
		}
		
		Animation anim = go.GetComponent<Animation>();
		if (anim == null)
		{
			return 0.0f;
		}
		
		AnimationClip clip = anim.GetClip(name);
		if (clip == null)
		{
			return 0.0f;
		}
		go.SampleAnimation(clip, 0.0f);
		
		anim.clip = clip;
		bool played = anim.Play();
		if (false == played)
		{
			return 0.0f;
		}
		else
		{
			return clip.length;
		}
	}

	/// <summary>
	/// Works like PlayClipByName, but it also rejects an empty name and stops all playing
	/// animations before switching the default clip.
	/// </summary>
	public static float PlayClip(GameObject go, string clipName)
	{
		if (go == null)
		{
			return 0.0f;
		}

		Animation anim = go.GetComponent<Animation>();
		if (anim == null)
		{
			return 0.0f;
		}

		AnimationClip clip = GetAnimationClip(anim, clipName);
		if (clip == null)
		{
			return 0.0f;
		}
		go.SampleAnimation(clip, 0.0f);

		anim.Stop();
		anim.clip = clip;
		bool played = anim.Play();
		if (false == played)
		{
			return 0.0f;
		}
		else
		{
			return clip.length;
		}
	}

	public static bool Play(GameObject go, string stateName)
	{
		if (go == null)
		{
			return false;
		}
		Animator animator = go.GetComponent<Animator>();
		if (null == animator)
		{
			return false;
		}
		
		// Layer -1 plays the first state with this name in any layer. The result is true even when
		// no such state exists, because only the component is checked.
		animator.Play(stateName, -1);
		return true;
	}
	
	public static bool PlayFromPoint(GameObject go, string stateName, float point)
	{
		if (go == null)
		{
			return false;
		}
		Animator animator = go.GetComponent<Animator>();
		if (null == animator)
		{
			return false;
		}
		
		// point is normalized time, so 0.5 starts the state halfway through its length.
		animator.Play(stateName, -1, point);
		return true;
	}
	
	public static float GetTweenerLen(GameObject go)
	{
		if (go == null)
		{
			return 0.0f;
		}

		// Also searches go itself, and by default finds only active components.
		UITweener[] tweeners = go.GetComponentsInChildren<UITweener>();
		if (tweeners.Length == 0)
		{
			return 0.0f;
		}

		UITweener longestTweener = null;
		// Keeps the first tweener and replaces it only when a later one has a strictly longer
		// duration. Durations 0.3, 0.8 and 0.8 give 0.8. Delays are not added.
		for (int i = 0; i < tweeners.Length; i ++)
		{
			if (null == longestTweener)
			{
				longestTweener = tweeners[i];
			}
			else
			{
				if (longestTweener.duration < tweeners[i].duration)
				{
					longestTweener = tweeners[i];
				}
			}
		}

		return longestTweener.duration;
	}


	public static bool PlayAnimation(GameObject go, string animation)
	{
		if (go == null)
		{
			return false;
		}

		Animation anim = go.GetComponent<Animation>();
		if (anim == null)
		{
			return false;
		}

		// StopAll halts every other animation on the component. The result is false when the name
		// has no clip.
		return anim.Play(animation, PlayMode.StopAll);
	}
	
	public static float GetCurrentAnimatorLength(GameObject go)
	{
		if (go == null)
		{
			return 0.0f;
		}
		
		Animator anim = go.GetComponent<Animator>();
		if (anim != null)
		{
			// Reads only the current state of layer 0, in seconds.
			return anim.GetCurrentAnimatorStateInfo(0).length;
		}
		
		return 0.0f;
	}
	
	public static float GetAnimationLength(GameObject go, string animation)
	{
		if (go == null)
		{
			return 0.0f;
		}

		Animation anim = go.GetComponent<Animation>();
		if (anim == null)
		{
			return 0.0f;
		}
		
		// The indexer yields null for an unknown name, which maps to 0.
		AnimationState state = anim[animation];
		if (null == state)
		{
			return 0.0f;
		}
		
		return state.length;
	}

	public static bool SetAnimatorActive(GameObject go, bool value)
	{
		if (go == null)
		{
			return false;
		}

		Animator animator = go.GetComponent<Animator>();
		if (null == animator)
		{
			return false;
		}
		
		animator.enabled = value;
		return true;
	}
}
