/*
 * Records error-level Unity log messages into a file in the document directory, and uploads then
 * deletes the previous session's file on start. The static HandleLog only appends to cache. Update
 * writes the cache once per frame, opening the writer lazily and first writing a header of version
 * and device fields split by SegmentSeparator. parseLogStr splits a read file back into those
 * segments for the upload.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;
using System.Collections;

/// <summary>
///  游戏崩溃日志上传
///  和以前的逻辑相比，我们认为 我们能捕获异常就认为崩溃了。
///  模块启动的时候，检测上次的日志文件是否存在，存在即读取(限定大小)并上传，然后删除掉。
///  将遇到的 Log.Error, Log.Assert, Log.Exception 记录下来。
/// </summary>
public class BugReport : UnityEngine.MonoBehaviour
{
	protected struct ReportData
	{
		public string log;
		public string version;
		public string deviceinfo;
		public int platform;
	}

	const string logName = "_sl_log.log";
	/// <summary>
	/// Written after the version line and after the device fields; parseLogStr splits on it.
	/// </summary>
	public const string SegmentSeparator = "^O(>>__<<)O^";
	const string luaException = "[string \"";
	const string luaReport = "[$";

	/// <summary>
	/// Shared by the static HandleLog and Update; Update empties it after each write.
	/// </summary>
	static StringBuilder cache = new StringBuilder();
	static string outFilename = string.Empty;
	static StreamWriter writer = null;

	// 部分日志需要过滤
	static string[] filters = new[]{
		"Animator.GotoState",
		"Invalid Layer Index",
		"SocketException",
		"UnknownHostException",
		"ConnectException",
	};
	/// <summary>
	/// 获取日志内容
	/// </summary>
	/// <param name="str">已经收集到的日志信息</param>
	/// <returns>日志上报数据</returns>
	protected ReportData parseLogStr(string str)
	{
		ReportData data = new ReportData();
		data.platform = 0;
		// The segments give, in order: version, device info, then log text; missing ones become
		// empty strings.
		string[] segments = str.Split(new string[] { SegmentSeparator }, StringSplitOptions.RemoveEmptyEntries);
		data.version = segments.Length > 0 ? segments[0] : string.Empty;
		data.deviceinfo = segments.Length > 1 ? segments[1] : string.Empty;
		data.log = segments.Length > 2 ? segments[2] : string.Empty;
		return data;
	}

	/// <summary>
	/// U3D本体开始调用后开始执行
	/// </summary>
	public void Start()
	{
		// Also stored for Update, which reopens this path for the new session.
		String bugReport = outFilename = Path.Combine(DirDefine.DOCUMENT_DIR, logName);
		if (File.Exists(bugReport))
		{
			// A Wi-Fi connection allows four times the limit; a limit of 10000 becomes 40000
			// bytes.
			int limitBytes = GlobeVar.bugMaxLen;
			if (SystemUtils.IsWifiEnable())
				limitBytes *= 4;

			string content = string.Empty;

			try
			{
				FileStream fs = File.OpenRead(bugReport);
				// Reads only the first bytes, so the header at the start of the file is kept.
				int byteSize = (int) Math.Min(fs.Length, limitBytes);
				byte[] bytes = new byte[byteSize];
				fs.Read(bytes, 0, byteSize);
				fs.Close();

				content = BaseHelper.TrimBom2Utf8(bytes);
			}
			catch (Exception)
			{}

			if (!string.IsNullOrEmpty(content))
				StartCoroutine(UploadLogContent(content, GlobeVar.bugReportUrl));

			// The content is already in memory, so the file is deleted without waiting for the
			// upload.
			File.Delete(bugReport);
		}

		// Registered after the old file is handled, so this session's logs never reach that read.
		Application.RegisterLogCallback(HandleLog);
	}

	private IEnumerator UploadLogContent(string str, string crashReportUrl)
	{
		ReportData post = parseLogStr(str);

		// Each field is URL-escaped before it is added to the form.
		post.version = WWW.EscapeURL(post.version);
		post.deviceinfo = WWW.EscapeURL(post.deviceinfo);
		post.log = WWW.EscapeURL(post.log);
		post.platform = 0;
		post.platform = 4;
		string url = crashReportUrl + "?platform=" + post.platform;

		WWWForm form = new WWWForm();
		form.AddField("version", post.version);
		form.AddField("deviceinfo", post.deviceinfo);
		form.AddField("content", post.log);

		WWW www = new WWW(url , form);

		// Waits for the request; its result is not checked.
		yield return www;
	}

	public static void HandleLog(string logString, string stackTrace, LogType type)
	{
		// Only Error, Assert and Exception entries are kept.
		if (type == LogType.Log || type == LogType.Warning)
			return;

		// 过滤部分日志
		for (int i = 0; i < filters.Length; i++)
		{
			if (logString.IndexOf(filters[i]) >= 0)
				return;
		}

		cache.Append(System.DateTime.Now.ToString("[MM/dd hh:mm:ss]"));
		cache.Append(logString);
	}

	private void Update()
	{
		// 没有累计期望生成的bugreport的内容
		if (cache.Length == 0)
			return;

		// The header is written once per session, on the first flush.
		if (writer == null)
		{
			StringBuilder header = new StringBuilder();
			String time = System.DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss");

			VersionData localVersion = BDFileDef.ReadLocalVersionData();
			string versionInfo = string.Format("Time={0},Bin={1},Local={2}{3}",
				time,
				GlobeVar.binaryVersion.ToString(),
				localVersion.ToString(),
				SegmentSeparator);
			header.Append(versionInfo);

			header.Append("dev=" + SystemInfo.deviceModel + ";");
			header.Append("uid=" + SystemInfo.deviceUniqueIdentifier + ";");
			header.Append("os=" + SystemInfo.operatingSystem + ";");
			header.Append("mem=" + SystemInfo.systemMemorySize + ";");
			header.Append("gfxsize=" + SystemInfo.graphicsMemorySize + ";");
			header.Append("gfxdev=" + SystemInfo.graphicsDeviceName + ";");

			string serverId = GlobeVar.GetParam("server_id");
			if (!string.IsNullOrEmpty(serverId))
				header.Append("server_id=" + serverId + ";");
			string userId = GlobeVar.GetParam("user_id");
			if (!string.IsNullOrEmpty(userId))
				header.Append("user_id=" + userId + ";");
			header.Append(SegmentSeparator);

			try
			{
				// Opened in append mode with UTF-8.
				writer = new StreamWriter(outFilename, true, System.Text.Encoding.UTF8);
				writer.Write(header.ToString());
				writer.Flush();
			}
			catch (Exception e)
			{
				writer = null;
				// Disabling the component stops Update from trying to write again.
				enabled = false;
				GameLog.Procedure(string.Format("Write Bug Report File: {0} Fail!, Info={1}", outFilename, e.ToString()));
				return;
			}
		}

		writer.Write(cache.ToString());
		writer.Flush();
		cache.Length = 0;
	}
}
