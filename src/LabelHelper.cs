/*
 * Measures a string's rendered size by lazily adding one UILabel to this object and reading
 * printedSize. GetTextPrintedSize relies on the static instance set in the constructor, and only
 * the first call's width and height size the label.
 */
using UnityEngine;


public class LabelHelper : MonoBehaviour
{
    private UILabel label;
    private LabelHelper()
    {
        instance = this;
    }

    public static LabelHelper instance = null;
    public static LabelHelper Ins
    {
        get { return instance; }
    }

    public static Vector2 GetTextPrintedSize(string text, int width, int height, int fontSize)
    {
        if (null == instance.label)
        {
            instance.Init(width, height);
        }
        if (null == instance.label)
        {
            Debug.LogError("GetTextPrintedSize Label is nil ");
            return Vector2.zero;
        }

        // A fontSize of 0 keeps whatever size the label last had, which is 24 right after Init.
        if (fontSize != 0)
        {
            instance.label.fontSize = fontSize;
        }
        instance.label.text = text;
        return instance.label.printedSize;
    }

    void Init(int width, int height)
    {
        label = gameObject.AddComponent<UILabel>();
        label.width = width;
        label.height = height;
        label.fontSize = 24;
        // A very low depth keeps this measuring label behind other widgets.
        label.depth = -9999;
        label.overflowMethod = UILabel.Overflow.ClampContent; 
        label.trueTypeFont = Singleton<UIRes>.Ins.defaultFont;
    }
    void Start()
    {

    }
}
