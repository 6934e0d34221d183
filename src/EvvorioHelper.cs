using System;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class EvvorioHelper
{
	private static string _macAddress = string.Empty;

	public static string GetEvvorioPassword(string p)
	{
		return p;
	}

	public static string GetEditPassword(string p)
	{
		return p;
	}

	public static string GetEvvorioUrl(string url, string fmt, params object[] args)
	{
		StringBuilder stringBuilder = new StringBuilder();
		object[] array = new object[args.Length];
		for (int i = 0; i < args.Length; i++)
		{
			stringBuilder.Append(args[i].ToString());
			array[i] = Uri.EscapeDataString(args[i].ToString());
		}
		string text = BaseHelper.StringToMd5("<SIGN_SALT_PREFIX>" + stringBuilder.ToString() + "<SIGN_SALT_SUFFIX>");
		string text2 = string.Format(fmt, array);
		return $"{url}?{text2}&sign={text}";
	}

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

	public static string DecodeBase64(string value)
	{
		if (string.IsNullOrEmpty(value))
		{
			return string.Empty;
		}
		try
		{
			byte[] array = Convert.FromBase64String(value);
			VfsHelper.XorBuff(ref array, 1);
			return Encoding.UTF8.GetString(array);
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
		string value = PlayerPrefs.GetString(EncodeBase64(key));
		return DecodeBase64(value);
	}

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
			string key2 = "oldUserName_" + j;
			string key3 = "oldUserName_" + (j + 1);
			PlayerPrefs.SetString(key2, PlayerPrefs.GetString(key3));
		}
		PlayerPrefs.SetString("oldUserName_3", value);
	}

	public static string[] ReadUserName()
	{
		string[] array = new string[3];
		for (int i = 0; i < 3; i++)
		{
			string key = "oldUserName_" + (i + 1);
			if (PlayerPrefs.GetString(key) != null)
			{
				string text = PlayerPrefs.GetString(key);
				array[i] = text;
			}
			else
			{
				array[i] = string.Empty;
			}
		}
		return array;
	}

	public static string GetMacAddress()
	{
		if (!string.IsNullOrEmpty(_macAddress))
		{
			return _macAddress;
		}
		_macAddress = "unknow_mac";
		try
		{
			NetworkInterface[] allNetworkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
			NetworkInterface[] array = allNetworkInterfaces;
			foreach (NetworkInterface networkInterface in array)
			{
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
