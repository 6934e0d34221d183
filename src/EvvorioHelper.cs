/*
 * Static helpers for the account flow: signed query URLs, XOR-then-Base64 encoding of PlayerPrefs
 * keys and values, a three-slot list of recent user names, and a cached hardware address.
 * SaveConfig and ReadConfig pass both key and value through the encoding, so entries are only
 * found through these two methods.
 */
using System;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class EvvorioHelper
{
	private static string _macAddress = string.Empty;

	/// <summary>
	/// Returns the input unchanged; callers still route every password through it.
	/// </summary>
	public static string GetEvvorioPassword(string p)
	{
		return p;
	}

	public static string GetEditPassword(string p)
	{
		return p;
	}

	/// <summary>
	/// The signature is an MD5 of the raw, unescaped argument strings joined in order between two
	/// fixed strings, while the query gets escaped copies; e.g. args "4","a b" sign over "4a b" but
	/// the query holds "a%20b". The placeholders in fmt must match args order.
	/// </summary>
	public static string GetEvvorioUrl(string url, string fmt, params object[] args)
	{
		StringBuilder signSource = new StringBuilder();
		object[] escapedArgs = new object[args.Length];
		for (int i = 0; i < args.Length; i++)
		{
			signSource.Append(args[i].ToString());
			escapedArgs[i] = Uri.EscapeDataString(args[i].ToString());
		}
		string sign = BaseHelper.StringToMd5("<SIGN_SALT_PREFIX>" + signSource.ToString() + "<SIGN_SALT_SUFFIX>");
		string query = string.Format(fmt, escapedArgs);
		return $"{url}?{query}&sign={sign}";
	}

	/// <summary>
	/// XORs the UTF-8 bytes through VfsHelper.XorBuff before Base64; null or empty input and any
	/// exception yield an empty string.
	/// </summary>
	public static string EncodeBase64(string value)
	{
		if (string.IsNullOrEmpty(value))
		{
			return string.Empty;
		}
		try
		{
			byte[] bytes = Encoding.UTF8.GetBytes(value);
			VfsHelper.XorBuff(ref bytes, 1);
			return Convert.ToBase64String(bytes, 0, bytes.Length);
		}
		catch (Exception)
		{
			return string.Empty;
		}
	}

	/// <summary>
	/// Applies the same XorBuff step after Base64 decoding; malformed input returns empty instead
	/// of throwing.
	/// </summary>
	public static string DecodeBase64(string value)
	{
		if (string.IsNullOrEmpty(value))
		{
			return string.Empty;
		}
		try
		{
			byte[] bytes = Convert.FromBase64String(value);
			VfsHelper.XorBuff(ref bytes, 1);
			return Encoding.UTF8.GetString(bytes);
		}
		catch (Exception)
		{
			return string.Empty;
		}
	}

	public static void SaveConfig(string key, string value)
	{
		PlayerPrefs.SetString(EncodeBase64(key), EncodeBase64(value));
	}

	public static string ReadConfig(string key)
	{
		// A missing key reads as an empty stored string, which decodes to empty.
		string value = PlayerPrefs.GetString(EncodeBase64(key));
		return DecodeBase64(value);
	}

	/// <summary>
	/// Keeps up to three names in oldUserName_1..3. It fills the first empty slot and stops when
	/// the name is already stored. Otherwise it shifts slots 2 and 3 down and writes the new name
	/// to slot 3; e.g. A,B,C plus D gives B,C,D.
	/// </summary>
	public static void SaveUserName(string value)
	{
		for (int i = 0; i < 3; i++)
		{
			string key = "oldUserName_" + (i + 1);
			if (!PlayerPrefs.HasKey(key))
			{
				PlayerPrefs.SetString(key, value);
				return;
			}
			if (PlayerPrefs.GetString(key) == value)
			{
				return;
			}
		}
		for (int j = 1; j < 3; j++)
		{
			string key = "oldUserName_" + j;
			string nextKey = "oldUserName_" + (j + 1);
			PlayerPrefs.SetString(key, PlayerPrefs.GetString(nextKey));
		}
		PlayerPrefs.SetString("oldUserName_3", value);
	}

	public static string[] ReadUserName()
	{
		string[] userNames = new string[3];
		for (int i = 0; i < 3; i++)
		{
			string key = "oldUserName_" + (i + 1);
			if (PlayerPrefs.GetString(key) != null)
			{
				userNames[i] = PlayerPrefs.GetString(key);
			}
			else
			{
				userNames[i] = string.Empty;
			}
		}
		return userNames;
	}

	/// <summary>
	/// Caches the first result for the process, including the "unknow_mac" fallback, which is
	/// non-empty, so the interfaces are enumerated only once.
	/// </summary>
	public static string GetMacAddress()
	{
		if (!string.IsNullOrEmpty(_macAddress))
		{
			return _macAddress;
		}
		_macAddress = "unknow_mac";
		try
		{
			foreach (NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces())
			{
				// An interface described as en0 wins even with an empty address; otherwise the
				// first non-empty address in enumeration order is used.
				if (networkInterface.Description == "en0")
				{
					_macAddress = networkInterface.GetPhysicalAddress().ToString();
					break;
				}
				string physicalAddress = networkInterface.GetPhysicalAddress().ToString();
				if (!string.IsNullOrEmpty(physicalAddress))
				{
					_macAddress = physicalAddress;
					break;
				}
			}
		}
		catch (Exception ex)
		{
			if (ex != null)
			{
				Debug.LogError(ex.ToString());
			}
		}
		return _macAddress;
	}

	public static void StopNextAutologin()
	{
		SaveConfig("auto_login_game", "0");
	}
}
