/// <summary>
/// Holds one hyperlink found in a label's text: the full matched markup, the URL extracted from it,
/// and the first and last character indices of that markup, both inclusive.
/// </summary>
public class LabelUrl
{
    private int begin;
    private int end;
    private string sourceUrl;
    private string urlValue;

    public string SourceUrl
    {
        get { return sourceUrl; }
        set { sourceUrl = value; }
    }

    public string UrlValue
    {
        get { return urlValue; }
        set { urlValue = value; }
    }

    public int End
    {
        get { return end; }
        set { end = value; }
    }

    public int Begin
    {
        get { return begin; }
        set { begin = value; }
    }
}
