/*
 * Runs a sign-up panel in one of two modes, chosen through SetRegisterMode before Start builds the
 * UI. The register button checks the two password boxes and the username with CommonCheck. It then
 * posts either a registration request or a bind request for the saved passport id. Both callbacks
 * parse LitJson replies where status "0" means success. On success they close the panel, save the
 * credentials and user type, and fire a success event. lastBindUserName and lastBindPassword carry
 * the submitted credentials to whichever callback runs.
 */
using System;
using LitJson;
using UnityEngine;

public class EvvorioSDK_Register : MonoBehaviour
{
	public enum EvvorioRegisterType
	{
		REGISTER_MODE,
		BIND_MODE
	}

	private GameObject ctlUserName;

	private GameObject ctlPassword;

	private GameObject ctlPassword2;

	private GameObject layoutInstance;

	/// <summary>
	/// Defaults to REGISTER_MODE, the zero value, when SetRegisterMode is never called.
	/// </summary>
	private EvvorioRegisterType registerType;

	/// <summary>
	/// Shared by both modes: set just before posting and read by whichever callback answers.
	/// </summary>
	private string lastBindUserName = string.Empty;

	private string lastBindPassword = string.Empty;

	private void ClosePanel()
	{
		UnityEngine.Object.Destroy(this);
		UnityEngine.Object.Destroy(layoutInstance);
	}

	private void Start()
	{
		LoadUI();
	}

	/// <summary>
	/// Call right after AddComponent. Start, which builds the panel, runs later, and the value is
	/// read only on button clicks.
	/// </summary>
	public void SetRegisterMode(EvvorioRegisterType mode)
	{
		registerType = mode;
	}

	private bool LoadUI()
	{
		GameObject prefab = ResourceMgr.Load(UIDefine.IOS_EVVORIO_SDK_REGISTER_PREFAB) as GameObject;
		GameObject uiRoot = GameObject.Find("_ROOT/_UI_ROOT");
		layoutInstance = NGUITools.AddChild(uiRoot, prefab);
		GameObject buttonCancel = GameObjectHelper.FindChildByName(layoutInstance, "ButtonCancel");
		UIEventListener.Get(buttonCancel).onClick = OnButtonCancel;
		GameObject buttonRegister = GameObjectHelper.FindChildByName(layoutInstance, "ButtonRegister");
		UIEventListener.Get(buttonRegister).onClick = OnButtonRegister;
		ctlPassword = GameObjectHelper.FindChildByName(layoutInstance, "Password1");
		ctlPassword2 = GameObjectHelper.FindChildByName(layoutInstance, "Password2");
		ctlUserName = GameObjectHelper.FindChildByName(layoutInstance, "Username");
		return true;
	}

	/// <summary>
	/// Takes object; method-group conversion still lets it serve as the click handler.
	/// </summary>
	private void OnButtonCancel(object obj)
	{
		ClosePanel();
	}

	/// <summary>
	/// A non-zero status returns silently with the panel still open. On success the credentials are
	/// saved as a normal account before the bind event fires.
	/// </summary>
	private void OnBindAccountCallback(string error, string url, WWW www)
	{
		if (!string.IsNullOrEmpty(error))
		{
			Debug.LogError(error);
		}
		else
		{
			Debug.Log(www.text);
			JsonData jsonData = JsonMapper.ToObject(www.text);
			string status = jsonData["status"].ToString();
			if (status != "0")
			{
				return;
			}
			ClosePanel();
			EvvorioHelper.SaveUserName(lastBindUserName);
			EvvorioHelper.SaveConfig(lastBindUserName, lastBindPassword);
			EvvorioHelper.SaveConfig("username", lastBindUserName);
			EvvorioHelper.SaveConfig("password", lastBindPassword);
			EvvorioHelper.SaveConfig("user_type", IOS_Evvorio_SDK_Define.account_normal);
			Eventer.Fire("EvvorioGameBindSuccess");
		}
	}

	/// <summary>
	/// Shows the server's msg for every parsed reply, success or not. Only status "0" saves and
	/// fires the register event the login panel listens for.
	/// </summary>
	private void OnRegisterAccountCallback(string error, string url, WWW www)
	{
		if (!string.IsNullOrEmpty(error))
		{
			Debug.LogError(error);
		}
		else
		{
			Debug.Log(www.text);
			JsonData jsonData = JsonMapper.ToObject(www.text);
			LuaFunSet.FireEvent("ShowAlertOSD", jsonData["msg"].ToString());
			string status = jsonData["status"].ToString();
			if (status == "0")
			{
				string passportid = jsonData["data"]["passportid"].ToString();
				string userType = jsonData["data"]["user_type"].ToString();
				string password = lastBindPassword;
				string username = lastBindUserName;
				// Closes first; Unity destroys at frame end, so the saves below still run.
				ClosePanel();
				EvvorioHelper.SaveUserName(username);
				EvvorioHelper.SaveConfig(username, password);
				EvvorioHelper.SaveConfig("password", password);
				EvvorioHelper.SaveConfig("username", username);
				EvvorioHelper.SaveConfig("passportid", passportid);
				EvvorioHelper.SaveConfig("user_type", userType);
				Eventer.Fire("EvvorioGameRegisterSuccess");
			}
		}
	}

	private void OnButtonRegister(object obj)
	{
		if (registerType == EvvorioRegisterType.REGISTER_MODE)
		{
			OnRegisterAccount();
		}
		else if (registerType == EvvorioRegisterType.BIND_MODE)
		{
			OnBindAccount();
		}
	}

	/// <summary>
	/// Checks in order and stops at the first failure: any empty field, then mismatched passwords,
	/// then a length under 3. For example, passwords that arrive as "ab" and "ab" with username
	/// "abc" fail on length. The checks run on the helper-converted passwords, not the raw box
	/// text.
	/// </summary>
	private bool CommonCheck(string password, string password2, string username)
	{
		if (string.IsNullOrEmpty(password) || string.IsNullOrEmpty(password2) || string.IsNullOrEmpty(username))
		{
			LuaFunSet.FireEvent("ShowConfigAlertOSD", "MOBYGAME_HIT_ACCOUNT_OR_PASSWORD_EMPTY");
			return false;
		}
		if (password != password2)
		{
			LuaFunSet.FireEvent("ShowConfigAlertOSD", "MOBYGAME_HIT_CHECK_2PASSWORD");
			return false;
		}
		if (password.Length < 3 || username.Length < 3)
		{
			LuaFunSet.FireEvent("ShowConfigAlertOSD", "MOBYGAME_HIT_ACCOUNT_ORPASSWORD_SHORT");
			return false;
		}
		return true;
	}

	/// <summary>
	/// Needs a passport id saved by an earlier login; without one it shows an alert and sends
	/// nothing.
	/// </summary>
	private void OnBindAccount()
	{
		string passportid = EvvorioHelper.ReadConfig("passportid");
		if (string.IsNullOrEmpty(passportid))
		{
			LuaFunSet.FireEvent("ShowConfigAlertOSD", "MOBYGAME_HIT_PASSPORTID_INVALID");
			return;
		}
		string evvorioPassword = EvvorioHelper.GetEvvorioPassword(ctlPassword.GetComponent<UIInput>().value);
		string evvorioPassword2 = EvvorioHelper.GetEvvorioPassword(ctlPassword2.GetComponent<UIInput>().value);
		string username = ctlUserName.GetComponent<UIInput>().value;
		if (!CommonCheck(evvorioPassword, evvorioPassword2, username))
		{
			return;
		}
		object[] args = new object[] { IOS_Evvorio_SDK_Define.gameid, passportid, username, evvorioPassword };
		string evvorioUrl = EvvorioHelper.GetEvvorioUrl("https://passport.example/user/bind", "gameid={0}&passportid={1}&username={2}&pwd={3}", args);
		lastBindUserName = username;
		lastBindPassword = evvorioPassword;
		DownloadManager.Ins.PostUrl(evvorioUrl, OnBindAccountCallback);
	}

	/// <summary>
	/// Sends the game id, credentials, device identifiers and platform; the reply goes to
	/// OnRegisterAccountCallback.
	/// </summary>
	private void OnRegisterAccount()
	{
		string evvorioPassword = EvvorioHelper.GetEvvorioPassword(ctlPassword.GetComponent<UIInput>().value);
		string evvorioPassword2 = EvvorioHelper.GetEvvorioPassword(ctlPassword2.GetComponent<UIInput>().value);
		string username = ctlUserName.GetComponent<UIInput>().value;
		if (!CommonCheck(evvorioPassword, evvorioPassword2, username))
		{
			return;
		}
		string macAddress = EvvorioHelper.GetMacAddress();
		string deviceUniqueIdentifier = SystemInfo.deviceUniqueIdentifier;
		object[] args = new object[] { IOS_Evvorio_SDK_Define.gameid, username, evvorioPassword, deviceUniqueIdentifier, macAddress, IOS_Evvorio_SDK_Define.platform };
		string evvorioUrl = EvvorioHelper.GetEvvorioUrl("https://passport.example/user/reg", "gameid={0}&username={1}&pwd={2}&uuid={3}&mac={4}&platform={5}", args);
		lastBindUserName = username;
		lastBindPassword = evvorioPassword;
		DownloadManager.Ins.PostUrl(evvorioUrl, OnRegisterAccountCallback);
	}
}
