using System;
using LitJson;
using UnityEngine;

public class EvvorioSDK_LoginUI : MonoBehaviourX
{
	private GameObject layoutInstance;

	private GameObject ctlUsername;

	private GameObject ctlPassword;

	private GameObject ctlGuestDialog;

	private GameObject ctlUserNameMenu;

	private bool Isopen;

	private string lastUsername = string.Empty;

	private string lastPassword = string.Empty;

	private void ClosePanel()
	{
		UnityEngine.Object.Destroy(this);
		UnityEngine.Object.Destroy(layoutInstance);
	}

	private void Start()
	{
		LoadUI();
		string username = EvvorioHelper.ReadConfig("username");
		ctlUsername.GetComponent<UIInput>().value = username;
		string password = EvvorioHelper.ReadConfig("password");
		ctlPassword.GetComponent<UIInput>().value = EvvorioHelper.GetEditPassword(password);
		string autoLogin = EvvorioHelper.ReadConfig("auto_login_game");
		if (autoLogin != "0")
		{
			AutoLogin(username, password);
		}
		EvvorioHelper.SaveConfig("auto_login_game", "1");
		scope.Listen("EvvorioGameRegisterSuccess", OnEvvorioGameReigisterSuccess);
		return;
	}

	private void AutoLogin(string username, string password)
	{
		string userType = EvvorioHelper.ReadConfig("user_type");
		if (userType == "1")
		{
			DoGuestLoginAgain(username, password, userType);
		}
		else if (userType == "0")
		{
			DoAccountLogin(username, password, userType);
		}
		return;
	}

	private void OnEvvorioGameReigisterSuccess(object[] args)
	{
		string password = EvvorioHelper.ReadConfig("password");
		string username = EvvorioHelper.ReadConfig("username");
		DoAccountLogin(username, password, "0");
		return;
	}

	private void DoAccountLogin(string username, string password, string user_type)
	{
		string uuid = SystemInfo.deviceUniqueIdentifier;
		object[] args = new object[] { 4u, username, password, user_type, uuid };
		string url = EvvorioHelper.GetEvvorioUrl("https://passport.example/user/login", "gameid={0}&username={1}&pwd={2}&user_type={3}&uuid={4}", args);
		lastUsername = username;
		lastPassword = password;
		SDKSender.SendSDKCommand("EventPoint", "SDKLOGIN_REQUEST");
		DownloadManager.Ins.PostUrl(url, OnLoginAccountCallback);
		return;
	}

	private void DoGuestLoginAgain(string username, string password, string user_type)
	{
		string uuid = SystemInfo.deviceUniqueIdentifier;
		string text = "1";
		object[] args = new object[] { 4u, username, password, user_type, uuid, text };
		string url = EvvorioHelper.GetEvvorioUrl("https://passport.example/user/login", "gameid={0}&username={1}&pwd={2}&user_type={3}&uuid={4}&guest={5}", args);
		lastUsername = username;
		lastPassword = password;
		SDKSender.SendSDKCommand("EventPoint", "SDKLOGIN_REQUEST");
		DownloadManager.Ins.PostUrl(url, OnLoginAccountCallback);
		return;
	}

	private void LoginSuccess(string username, string password, string passportid, string user_type)
	{
		SDKSender.SendSDKCommand("EventPoint", "SDKLOGIN_SUCCESS");
		string val = EvvorioHelper.ReadConfig("Patch");
		if (val == "1")
		{
			LuaFunSet.FireEvent("PatchSuccessOnce", null);
			EvvorioHelper.SaveConfig("Patch", "0");
		}
		EvvorioHelper.SaveConfig("username", username);
		EvvorioHelper.SaveConfig("password", password);
		EvvorioHelper.SaveConfig("passportid", passportid);
		if (user_type == "0")
		{
			EvvorioHelper.SaveUserName(username);
			EvvorioHelper.SaveConfig(username, password);
		}
		EvvorioHelper.SaveConfig("user_type", user_type);
		ClosePanel();
		SDKSender_IOS_Evvorio.SendEvvorioSdkMessage("LoginResultSuccess", passportid);
		LuaFunSet.FireEvent("ShowConfigAlertOSD", "MOBYGAME_HIT_LOGIN_SUCCESS");
		LuaFunSet.FireEvent("EvvorioAccountLoginSuccess", null);
	}

	private void OnLoginAccountCallback(string error, string url, WWW www)
	{
		if (!string.IsNullOrEmpty(error))
		{
			Debug.LogError(error);
		}
		else
		{
			JsonData obj = JsonMapper.ToObject(www.text);
			string text = obj["status"].ToString();
			if (text != "0")
			{
				LuaFunSet.FireEvent("ShowAlertOSD", obj["msg"].ToString());
			}
			else
			{
				string text2 = obj["data"]["passportid"].ToString();
				string text3 = obj["data"]["user_type"].ToString();
				LoginSuccess(lastUsername, lastPassword, text2, text3);
			}
		}
		return;
	}

	private void DoFirstGuestLogin(GameObject obj)
	{
		string deviceUniqueIdentifier = SystemInfo.deviceUniqueIdentifier;
		string macAddress = EvvorioHelper.GetMacAddress();
		object[] args = new object[] { 4u, IOS_Evvorio_SDK_Define.platform, deviceUniqueIdentifier, macAddress };
		string evvorioUrl = EvvorioHelper.GetEvvorioUrl("https://passport.example/user/guest_login", "gameid={0}&platform={1}&uuid={2}&mac={3}", args);
		DownloadManager download = DownloadManager.Ins;
		download.PostUrl(evvorioUrl, OnGuestCallback);
		return;
	}

	private void OnGuestCallback(string error, string url, WWW www)
	{
		if (!string.IsNullOrEmpty(error))
		{
			Debug.LogError(error);
		}
		else
		{
			JsonData obj = JsonMapper.ToObject(www.text);
			string text = obj["status"].ToString();
			if (text != "0")
			{
				LuaFunSet.FireEvent("ShowAlertOSD", obj["msg"].ToString());
			}
			else
			{
				string passportid = obj["data"]["passportid"].ToString();
				string user_type = obj["data"]["user_type"].ToString();
				string username = obj["data"]["username"].ToString();
				string password = obj["data"]["pwd"].ToString();
				LoginSuccess(username, password, passportid, user_type);
			}
		}
		return;
	}

	private void OnButtonLogin(GameObject obj)
	{
		string value = ctlUsername.GetComponent<UIInput>().value;
		string evvorioPassword = EvvorioHelper.GetEvvorioPassword(ctlPassword.GetComponent<UIInput>().value);
		if (string.IsNullOrEmpty(value) || string.IsNullOrEmpty(evvorioPassword))
		{
			LuaFunSet.FireEvent("ShowConfigAlertOSD", "MOBYGAME_HIT_ACCOUNT_OR_PASSWORD_EMPTY");
		}
		else
		{
			DoAccountLogin(value, evvorioPassword, "0");
			EvvorioHelper.SaveConfig("username", value);
			EvvorioHelper.SaveConfig("password", evvorioPassword);
		}
		return;
	}

	private void OnButtonRegister(GameObject obj)
	{
		if (gameObject.GetComponent<EvvorioSDK_Register>() == null)
		{
			EvvorioSDK_Register evvorioSDK_Register = gameObject.AddComponent<EvvorioSDK_Register>();
			evvorioSDK_Register.SetRegisterMode(EvvorioSDK_Register.EvvorioRegisterType.REGISTER_MODE);
		}
		return;
	}

	private void OnButtonaFastStart(GameObject obj)
	{
		if (ctlGuestDialog != null)
		{
			ctlGuestDialog.SetActive(true);
		}
		return;
	}

	private void OnCancelGuestMode(GameObject obj)
	{
		if (ctlGuestDialog != null)
		{
			ctlGuestDialog.SetActive(false);
		}
		return;
	}

	private void OnBtnUserNameMenu(GameObject obj)
	{
		if (!(ctlUserNameMenu == null))
		{
			Isopen = !Isopen;
			ctlUserNameMenu.SetActive(Isopen);
			if (Isopen)
			{
				string[] array = EvvorioHelper.ReadUserName();
				int num = 0;
				while (num < 3)
				{
					string key = "PanelUserName_" + (num + 1);
					SetUserNameImport(key, array[num]);
					num++;
				}
			}
		}
		return;
	}

	private void SetUserNameImport(string key, string value)
	{
		GameObject gameObject = GameObjectHelper.FindChildByName(layoutInstance, key);
		UILabel component = gameObject.GetComponent<UILabel>();
		if (value == string.Empty)
		{
			gameObject.SetActive(false);
		}
		else
		{
			component.text = value;
		}
		return;
	}

	private void OnchangeUserName(GameObject obj)
	{
		UILabel component = obj.GetComponent<UILabel>();
		if (ctlUsername != null)
		{
			ctlUsername.GetComponent<UIInput>().value = component.text;
		}
		if (ctlPassword != null)
		{
			ctlPassword.GetComponent<UIInput>().value = EvvorioHelper.ReadConfig(component.text.ToString());
		}
		if (ctlUserNameMenu != null)
		{
			Isopen = !Isopen;
			ctlUserNameMenu.SetActive(Isopen);
		}
		return;
	}

	private bool LoadUI()
	{
		GameObject prefab = ResourceMgr.Load("UILayout/V2/PanelAccountEntry") as GameObject;
		GameObject gameObject = GameObject.Find("_ROOT/_UI_ROOT");
		layoutInstance = NGUITools.AddChild(gameObject, prefab);
		GameObject gameObject2 = GameObjectHelper.FindChildByName(layoutInstance, "ButtonLogin");
		UIEventListener.Get(gameObject2).onClick = OnButtonLogin;
		GameObject gameObject3 = GameObjectHelper.FindChildByName(layoutInstance, "ButtonRegister");
		UIEventListener.Get(gameObject3).onClick = OnButtonRegister;
		GameObject gameObject4 = GameObjectHelper.FindChildByName(layoutInstance, "ButtonaFastStart");
		UIEventListener.Get(gameObject4).onClick = OnButtonaFastStart;
		GameObject gameObject5 = GameObjectHelper.FindChildByName(layoutInstance, "BtnUserNameMenu");
		UIEventListener.Get(gameObject5).onClick = OnBtnUserNameMenu;
		GameObject gameObject6 = GameObjectHelper.FindChildByName(layoutInstance, "BtnCloseUserNameMenu");
		UIEventListener.Get(gameObject6).onClick = OnBtnUserNameMenu;
		ctlUsername = GameObjectHelper.FindChildByName(layoutInstance, "UsernameBox");
		ctlPassword = GameObjectHelper.FindChildByName(layoutInstance, "PasswordBox");
		for (int i = 1; i < 4; i++)
		{
			string name = "PanelUserName_" + i;
			GameObject gameObject7 = GameObjectHelper.FindChildByName(layoutInstance, name);
			UIEventListener.Get(gameObject7).onClick = OnchangeUserName;
		}
		ctlUserNameMenu = GameObjectHelper.FindChildByName(layoutInstance, "UserNameMenu");
		ctlGuestDialog = GameObjectHelper.FindChildByName(layoutInstance, "GuestDialog");
		if (ctlGuestDialog != null)
		{
			ctlGuestDialog.SetActive(false);
		}
		GameObject gameObject8 = GameObjectHelper.FindChildByName(layoutInstance, "btnUseGuestMode");
		if (gameObject8 != null)
		{
			UIEventListener.Get(gameObject8).onClick = DoFirstGuestLogin;
		}
		GameObject gameObject9 = GameObjectHelper.FindChildByName(layoutInstance, "btnGuestCancel");
		if (gameObject9 != null)
		{
			UIEventListener.Get(gameObject9).onClick = OnCancelGuestMode;
		}
		GameObject gameObject10 = GameObjectHelper.FindChildByName(layoutInstance, "GuestHitText");
		if (gameObject10 != null)
		{
			string luaString = LuaFunSet.GetLuaString("MOBYGAME_GUEST_HIT");
			UILabel component = gameObject10.GetComponent<UILabel>();
			if (component != null)
			{
				component.text = luaString;
			}
		}
		return true;
	}
}
