/*
 * Shared constants: a path point radius, AI tick intervals, the actor resource folder, CSV
 * separators, and the field names read from Version.bytes and Config.bytes.
 */
using System;

public sealed class GameConfig
{
	public const float PATHPOINT_RADIUS = 10.0f;
	/// <summary>
	/// AI_FAST_UPDATE is a 60th of a second. AI_NORMAL_UPDATE is the float one step above 0.1f.
	/// </summary>
	public const float AI_FAST_UPDATE = 1f / 60f;
	public const float AI_NORMAL_UPDATE = 0.10000001f;
	
	public const string ACTOR_FOLDER = "Actor/";
	
	/// <summary>
	/// Both separators are two-character strings, so splitting needs the string overloads of Split
	/// rather than a char.
	/// </summary>
	public const string CSV_SPLIT = "/c";
	public const string CSV_LINE = "/b";
	
	public const string VERSION_FILENAME = "Version.bytes";
	public const string CONFIG_FILENAME = "Config.bytes";
	
	//Version.bytes字段名定义
	public const string VERSION_FIELDNAME = "bundleVersion";
	public const string BUNDLE_VERSION_CODE_FIELDNAME = "bundleVersionCode";
	public const string ADT_PACKAGENAME_FIELDNAME = "adtPackageName";
	public const string BUNDLE_IDENTIFIER_FIELDNAME = "iosBundleIdentifier";
	public const string CDN_URL_FIELDNAME = "cdnUrl";
	public const string SDK_V2_GAMEID = "v2GameId";
	
	//Config.bytes字段名定义
	public const string BUG_REPORT_URL_FIELDNAME = "bugReportUrl";
	public const string BUG_MAX_LENGTH_FIELDNAME = "bugMaxLength";
}
