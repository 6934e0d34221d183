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

	private EvvorioRegisterType registerType;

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

	public void SetRegisterMode(EvvorioRegisterType mrt)
	{
		registerType = mrt;
	}

	private bool LoadUI()
	{
		GameObject prefab = ResourceMgr.Load("UILayout/V2/PanelNewAccount") as GameObject;
		GameObject gameObject = GameObject.Find("_ROOT/_UI_ROOT");
		layoutInstance = NGUITools.AddChild(gameObject, prefab);
		GameObject gameObject2 = GameObjectHelper.FindChildByName(layoutInstance, "ButtonCancel");
		UIEventListener.Get(gameObject2).onClick = OnButtonCancel;
		GameObject gameObject3 = GameObjectHelper.FindChildByName(layoutInstance, "ButtonRegister");
		UIEventListener.Get(gameObject3).onClick = OnButtonRegister;
		ctlPassword = GameObjectHelper.FindChildByName(layoutInstance, "Password1");
		ctlPassword2 = GameObjectHelper.FindChildByName(layoutInstance, "Password2");
		ctlUserName = GameObjectHelper.FindChildByName(layoutInstance, "Username");
		return true;
	}

	private void OnButtonCancel(object obj)
	{
		ClosePanel();
		return;
	}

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
			string text = jsonData["status"].ToString();
			if (text != "0")
			{
				return;
			}
			ClosePanel();
			EvvorioHelper.SaveUserName(lastBindUserName);
			EvvorioHelper.SaveConfig(lastBindUserName, lastBindPassword);
			EvvorioHelper.SaveConfig("username", lastBindUserName);
			EvvorioHelper.SaveConfig("password", lastBindPassword);
			EvvorioHelper.SaveConfig("user_type", "0");
			Eventer.Fire("EvvorioGameBindSuccess");
		}
		return;
	}

	private void OnRegisterAccountCallback(string error, string url, WWW www)
	{
		if (!string.IsNullOrEmpty(error))
		{
			Debug.LogError(error);
		}
		else
		{
			Debug.Log(www.text);
			JsonData obj = JsonMapper.ToObject(www.text);
			LuaFunSet.FireEvent("ShowAlertOSD", obj["msg"].ToString());
			string text = obj["status"].ToString();
			if (!(text != "0"))
			{
				string text2 = obj["data"]["passportid"].ToString();
				string text3 = obj["data"]["user_type"].ToString();
				string evvorioPassword = lastBindPassword;
				string value = lastBindUserName;
				ClosePanel();
				EvvorioHelper.SaveUserName(value);
				EvvorioHelper.SaveConfig(value, evvorioPassword);
				EvvorioHelper.SaveConfig("password", evvorioPassword);
				EvvorioHelper.SaveConfig("username", value);
				EvvorioHelper.SaveConfig("passportid", text2);
				EvvorioHelper.SaveConfig("user_type", text3);
				Eventer.Fire("EvvorioGameRegisterSuccess");
			}
		}
		return;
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

	private void OnBindAccount()
	{
		string text = EvvorioHelper.ReadConfig("passportid");
		if (string.IsNullOrEmpty(text))
		{
			LuaFunSet.FireEvent("ShowConfigAlertOSD", "MOBYGAME_HIT_PASSPORTID_INVALID");
			return;
		}
		string evvorioPassword = EvvorioHelper.GetEvvorioPassword(ctlPassword.GetComponent<UIInput>().value);
		string evvorioPassword2 = EvvorioHelper.GetEvvorioPassword(ctlPassword2.GetComponent<UIInput>().value);
		string value = ctlUserName.GetComponent<UIInput>().value;
		if (!CommonCheck(evvorioPassword, evvorioPassword2, value))
		{
			return;
		}
		object[] args = new object[] { 4u, text, value, evvorioPassword };
		string evvorioUrl = EvvorioHelper.GetEvvorioUrl("https://passport.example/user/bind", "gameid={0}&passportid={1}&username={2}&pwd={3}", args);
		lastBindUserName = value;
		lastBindPassword = evvorioPassword;
		DownloadManager.Ins.PostUrl(evvorioUrl, OnBindAccountCallback);
		return;
	}

	private void OnRegisterAccount()
	{
		string evvorioPassword = EvvorioHelper.GetEvvorioPassword(ctlPassword.GetComponent<UIInput>().value);
		string evvorioPassword2 = EvvorioHelper.GetEvvorioPassword(ctlPassword2.GetComponent<UIInput>().value);
		string value = ctlUserName.GetComponent<UIInput>().value;
		if (!CommonCheck(evvorioPassword, evvorioPassword2, value))
		{
			return;
		}
		string macAddress = EvvorioHelper.GetMacAddress();
		string deviceUniqueIdentifier = SystemInfo.deviceUniqueIdentifier;
		object[] args = new object[] { 4u, value, evvorioPassword, deviceUniqueIdentifier, macAddress, IOS_Evvorio_SDK_Define.platform };
		string evvorioUrl = EvvorioHelper.GetEvvorioUrl("https://passport.example/user/reg", "gameid={0}&username={1}&pwd={2}&uuid={3}&mac={4}&platform={5}", args);
		lastBindUserName = value;
		lastBindPassword = evvorioPassword;
		DownloadManager download = DownloadManager.Ins;
		download.PostUrl(evvorioUrl, OnRegisterAccountCallback);
		return;
	}
}
