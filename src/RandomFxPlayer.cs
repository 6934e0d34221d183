/*
 * Plays a random state from names on the attached Animator. It then waits for that clip's length
 * plus a random delay between minTime and maxTime, and repeats until names is empty or no Animator
 * is present.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RandomFxPlayer : MonoBehaviour {
    public float minTime = 0;
    public float maxTime = 1;
    public List<string> names = new List<string>();
    private string PickRandomAnimator() {
        if (names.Count == 0) {
            return string.Empty;
        }
        int idx = UnityEngine.Random.Range(0, names.Count);
        return names[idx];
    }
    void Start() {
        StartCoroutine(PlayFx());
    }
	
    IEnumerator PlayFx() {
        var ani = GetComponent<Animator>();
        while (ani != null) {
            var name = PickRandomAnimator();
            if (string.IsNullOrEmpty(name)) {
                break;
            }
            ani.Play(name, -1, 0f);
            // Waits one frame so the state info reflects the newly played state before its length
            // is read.
            yield return null;
            
            var len = ani.GetCurrentAnimatorStateInfo(0).length;

            var delayTime = UnityEngine.Random.Range(minTime, maxTime);
            var waitTime = len + delayTime;
            yield return new WaitForSeconds(waitTime);
        }
    }
}
