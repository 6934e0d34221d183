/*
 * Replays the assigned UITweener from its start forever, waiting its duration plus a random pause
 * between minInterval and maxInterval each time.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RandomTweenPlayer : MonoBehaviour
{
	///<summary>
	///Tweener
	///</summary>
    public UITweener tweener;
	///<summary>
	///播放最短间隔
	///</summary>
	public float minInterval = 1f;
	///<summary>
	///播放最长间隔
	///</summary>
	public float maxInterval = 2f;

	void Start ()
    {
		if(tweener != null)
		{
        	StartCoroutine (PlayFx ());
		}
    }
	
	IEnumerator PlayFx ()
    {
		// Clamping keeps the range ordered: with 3 and 2 both become 2, so every pause is 2
		// seconds.
		if(minInterval > maxInterval)
		{
			minInterval = maxInterval;
		}

        while (true) 
        {
			float time = tweener.duration + UnityEngine.Random.Range(minInterval,maxInterval);
			tweener.ResetToBeginning();
			tweener.PlayForward();
			tweener.enabled = true;
            yield return new WaitForSeconds (time);
        }
	}
}
