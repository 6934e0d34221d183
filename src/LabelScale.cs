/*
 * Plays a pop on a label: the target scales up by addScale over duration with ease-in-out, and
 * when that finishes onTweenFinished plays it back in reverse. The tween is built once, in Start
 * or in the first AddValue or SetText call, and each later call rewinds and replays it after
 * changing the text.
 */
using UnityEngine;


[AddComponentMenu("NGUI/Interaction/Label Scale")]
public class LabelScale : MonoBehaviour
{
    public float duration = 0.2f;
    public Vector3 addScale = new Vector3(1.2f, 1.2f, 1.2f);
    public Transform tweenTarget = null;

    private Vector3 mScale;
    private TweenScale tweenScale;
    private bool mStarted = false;

    void Start()
    {
        PlayTween();
    }

    void PlayTween()
    {
        if (mStarted)
        {
            return;
        }

        mStarted = true;
        if (tweenTarget == null)
        {
            tweenTarget = transform;
        }
        // Scale is read before the tween starts, so the peak is mScale times addScale per axis;
        // for example, (1,1,1) by (1.2,1.2,1.2) peaks at 1.2.
        mScale = tweenTarget.localScale;
        tweenScale = TweenScale.Begin(tweenTarget.gameObject, duration, Vector3.Scale(mScale, addScale));
        tweenScale.method = UITweener.Method.EaseInOut;
        EventDelegate ed = new EventDelegate(onTweenFinished);
        EventDelegate.Add(tweenScale.onFinished, ed);
    }

    public float AddValue(float value)
    {
        GameObject go = tweenTarget.gameObject;
        if (go == null)
        {
            Debug.LogError("Label Scale GameObject is null");
            return 0;
        }
        UILabel label = go.GetComponent<UILabel>();
        if (label == null)
        {
            Debug.LogError("Label Scale GameObject UILabel is null");
            return 0;
        }
        // The label text must parse as a float; for example, text "5" with value 2.5 becomes
        // "7.5", which is also returned.
        float curValue = float.Parse(label.text) + value;
        label.text = string.Empty + curValue;
        if (!mStarted)
        {
            PlayTween();
        }
        if (tweenScale != null)
        {
            // Rewinding first makes a call during a running pop restart from the start scale.
            tweenScale.ResetToBeginning();
        }
        tweenScale.PlayForward();
        return curValue;
    }

    public string SetText(string txt)
    {
        GameObject go = tweenTarget.gameObject;
        if (go == null)
        {
            Debug.LogError("Label Scale GameObject is null");
            return string.Empty;
        }
        UILabel label = go.GetComponent<UILabel>();
        if (label == null)
        {
            Debug.LogError("Label Scale GameObject UILabel is null");
            return string.Empty;
        }
        label.text = txt;
        if (!mStarted)
        {
            PlayTween();
        }
        if (tweenScale != null)
        {
            tweenScale.ResetToBeginning();
        }
        tweenScale.PlayForward();
        return txt;
    }

    void onTweenFinished()
    {
        tweenScale.PlayReverse();
    }
}
