/*
 * On click, reparses the attached UILabel's text for [url=...]...[/url] markup and records each
 * link's character span and URL. It then finds the character under the last NGUI touch position
 * and opens the URL whose span contains it.
 */
using UnityEngine;
using System.Collections;
using System.Text.RegularExpressions;

/// <summary>
/// 点击标签中的超链接时打开对应的Url
/// </summary>
public class MyOpenURLOnClick : MonoBehaviour
{
    //存储超链接的Url地址等
    private ArrayList labelUrlList;
    /// <summary>
    /// Returns the text between the next "[url=" and the following "]". For "[url=a.com]go[/url]"
    /// at index 0, start becomes 5 and end 10, giving "a.com".
    /// </summary>
    public string parseUrl(string text, int characterIndex)
    {
        if (characterIndex != -1 && characterIndex < text.Length)
        {
            int start = text.IndexOf("[url=", characterIndex);
            if (start != -1)
            {
                start += 5;
                int end = text.IndexOf("]", start);
                if (end != -1)
                {
                    return text.Substring(start, end - start);
                }
            }
        }
        return null;
    }

    /// <summary>
    /// 更新超链接列表
    /// </summary>
    private void UpdataURLList()
    {
        UILabel label = GetComponent<UILabel>();
        if (label != null)
        {
            Regex urlRegex = new Regex(@"\[url=.+?\].+?\[\/url\]");
            var matchList = urlRegex.Matches(label.text);
            labelUrlList = new ArrayList();
            foreach (Match match in matchList)
            {
                LabelUrl url = new LabelUrl();
                url.SourceUrl = match.Value;

                // IndexOf finds the first occurrence, so repeated identical links all get the span
                // of the first one.
                int index = label.text.IndexOf(url.SourceUrl);
                url.Begin = index;
                // End is inclusive, so a 19-character match at index 3 spans characters 3 through
                // 21.
                url.End = index + url.SourceUrl.Length - 1;

                string urlValue = parseUrl(url.SourceUrl, 0);
                if (!string.IsNullOrEmpty(urlValue))
                {
                    url.UrlValue = urlValue;
                }
                labelUrlList.Add(url);
            }
        }
    }

    void OnStart()
    {
    }

    private string FindUrlInList(int index)
    {
        // The first span that contains the index wins. An index of -1 matches none and gives an
        // empty string, as does a link whose URL could not be parsed.
        foreach (LabelUrl url in labelUrlList)
        {
            if (url.Begin <= index && url.End >= index)
            {
                return url.UrlValue;
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// On the specified label.
    /// </summary>
    void OnClick()
    {
        UILabel label = GetComponent<UILabel>();
        if (label != null)
        {
            // The list is rebuilt on every click, so it always reflects the label's current text.
            UpdataURLList();
            int index = label.GetCharacterIndexAtPosition(UICamera.lastWorldPosition);
            string url = FindUrlInList(index);
            if (!string.IsNullOrEmpty(url))
            {
                Application.OpenURL(url);
            }
        }
    }
}
