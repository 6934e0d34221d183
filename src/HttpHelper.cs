/*
 * Connects Lua to DownloadManager. HttpPost turns a flat Lua table into a form and raises the
 * named Lua event with the response text. Download raises its event with a failure flag, the URL
 * and the body decoded by BaseHelper.TrimBom2Utf8.
 */
using UnityEngine;
using LuaInterface;
public static class HttpHelper
{
	public static void HttpPost( string url, LuaTable param, string eventName )
	{
		WWWForm form = new WWWForm();

		// The Lua table is 1-based and read as alternating key and value, so four entries {k1, v1,
		// k2, v2} give i = 1 and 3.
		for (int i = 1; i <= param.Values.Count; i += 2)
		{
			string key = param[i] as string;
			string value = param[i + 1] as string;
			form.AddField(key, value);
		}

		DownloadManager.Ins.Post(url, form, delegate(string error, string _url, WWW www)
			{
				if( error != null )
				{
					Debug.LogError( string.Format("Post Failed[{0}]: {1}", url, error ));
					return;
				}

				LuaFunSet.FireEvent(eventName, www.text);
			}
		);
	}

	public static void Download(string url0, string eventName )
	{
        DownloadManager.Ins.Download(url0, delegate(string error, string url, WWW www)
			{
				string value = string.Empty;
				bool failed = false;
				if( error != null )
				{
					failed = true;
				}
				else
				{
					value = BaseHelper.TrimBom2Utf8(www.bytes);
				}
				LuaFunSet.FireEvent(eventName, failed, url, value);
			}
		, false);
	}
}
