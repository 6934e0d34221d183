/*
 * Drives an account entry panel: LoadUI builds and wires the prefab, then Start fills the boxes
 * from saved config and may log in automatically. Each login path posts a request through
 * DownloadManager. Both callbacks parse a LitJson reply where status "0" means success and any
 * other value shows msg. LoginSuccess saves the credentials, passport id and user type that the
 * next Start reads, then destroys the panel. lastUsername and lastPassword carry the credentials
 * from request to callback.
 */
using System;
using LitJson;
using UnityEngine;

public class EvvorioSDK_LoginUI : MonoBehaviourX
{
	/// <summary>
	/// Panel root created by LoadUI; ClosePanel destroys it together with this component.
	/// </summary>
	private GameObject layoutInstance;

	private GameObject ctlUsername;

	private GameObject ctlPassword;

	private GameObject ctlGuestDialog;

	private GameObject ctlUserNameMenu;

	/// <summary>
	/// Tracks menu visibility; both menu buttons and a name pick flip it.
	/// </summary>
	private bool isUserNameMenuOpen;

	/// <summary>
	/// Set before each login post so that OnLoginAccountCallback can pass them to LoginSuccess; a
	/// later request overwrites them.
	/// </summary>
	private string lastUsername = string.Empty;

	private string lastPassword = string.Empty;

	/// <summary>
	/// Unity defers destruction to the end of the frame, so callers keep running after this call.
	/// </summary>
	private void ClosePanel()
	{
		UnityEngine.Object.Destroy(this);
		UnityEngine.Object.Destroy(layoutInstance);
	}

	private void Start()
	{
		// Runs first because the lines below read the boxes it looks up.
		LoadUI();
		string username = EvvorioHelper.ReadConfig("username");
		ctlUsername.GetComponent<UIInput>().value = username;
		string password = EvvorioHelper.ReadConfig("password");
		ctlPassword.GetComponent<UIInput>().value = EvvorioHelper.GetEditPassword(password);
		// Any value but "0", empty included, starts an auto-login. The save below then writes "1",
		// so a "0" skips auto-login for this Start only.
		string autoLogin = EvvorioHelper.ReadConfig("auto_login_game");
		if (autoLogin != "0")
		{
			AutoLogin(username, password);
		}
		EvvorioHelper.SaveConfig("auto_login_game", "1");
		// The register panel fires this event name after sign-up; the handler logs in with the
		// credentials that panel saved.
		scope.Listen("EvvorioGameRegisterSuccess", OnEvvorioGameRegisterSuccess);
	}

	/// <summary>
	/// Chooses by the saved user_type. Any value other than guest or normal, such as empty on first
	/// run, sends nothing.
	/// </summary>
	private void AutoLogin(string username, string password)
	{
		string userType = EvvorioHelper.ReadConfig("user_type");
		if (userType == IOS_Evvorio_SDK_Define.account_guest)
		{
			DoGuestLoginAgain(username, password, userType);
		}
		else if (userType == IOS_Evvorio_SDK_Define.account_normal)
		{
			DoAccountLogin(username, password, userType);
		}
	}

	/// <summary>
	/// Reads back the credentials the register panel saved before firing, then logs in as a normal
	/// account.
	/// </summary>
	private void OnEvvorioGameRegisterSuccess(object[] args)
	{
		string password = EvvorioHelper.ReadConfig("password");
		string username = EvvorioHelper.ReadConfig("username");
		DoAccountLogin(username, password, IOS_Evvorio_SDK_Define.account_normal);
	}

	/// <summary>
	/// The reply reaches OnLoginAccountCallback, which reads lastUsername and lastPassword, so they
	/// are set before posting.
	/// </summary>
	private void DoAccountLogin(string username, string password, string user_type)
	{
		string uuid = SystemInfo.deviceUniqueIdentifier;
		object[] args = new object[] { IOS_Evvorio_SDK_Define.gameid, username, password, user_type, uuid };
		string url = EvvorioHelper.GetEvvorioUrl("https://passport.example/user/login", "gameid={0}&username={1}&pwd={2}&user_type={3}&uuid={4}", args);
		lastUsername = username;
		lastPassword = password;
		SDKSender.SendSDKCommand("EventPoint", "SDKLOGIN_REQUEST");
		DownloadManager.Ins.PostUrl(url, OnLoginAccountCallback);
	}

	/// <summary>
	/// Same as DoAccountLogin plus guest=1, for logging back into a guest account whose
	/// server-issued credentials were saved.
	/// </summary>
	private void DoGuestLoginAgain(string username, string password, string user_type)
	{
		string uuid = SystemInfo.deviceUniqueIdentifier;
		string guest = "1";
		object[] args = new object[] { IOS_Evvorio_SDK_Define.gameid, username, password, user_type, uuid, guest };
		string url = EvvorioHelper.GetEvvorioUrl("https://passport.example/user/login", "gameid={0}&username={1}&pwd={2}&user_type={3}&uuid={4}&guest={5}", args);
		lastUsername = username;
		lastPassword = password;
		SDKSender.SendSDKCommand("EventPoint", "SDKLOGIN_REQUEST");
		DownloadManager.Ins.PostUrl(url, OnLoginAccountCallback);
	}

	/// <summary>
	/// Saves before closing so the next Start finds the values. Here only normal accounts join the
	/// name list and get their password stored under a key equal to the username, which
	/// OnchangeUserName reads.
	/// </summary>
	private void LoginSuccess(string username, string password, string passportid, string user_type)
	{
		SDKSender.SendSDKCommand("EventPoint", "SDKLOGIN_SUCCESS");
		// The Patch flag fires its event once, then resets to "0".
		string patchSuccess = EvvorioHelper.ReadConfig("Patch");
		if (patchSuccess == "1")
		{
			LuaFunSet.FireEvent("PatchSuccessOnce", null);
			EvvorioHelper.SaveConfig("Patch", "0");
		}
		EvvorioHelper.SaveConfig("username", username);
		EvvorioHelper.SaveConfig("password", password);
		EvvorioHelper.SaveConfig("passportid", passportid);
		if (user_type == IOS_Evvorio_SDK_Define.account_normal)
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

	/// <summary>
	/// A transport error is only logged, and the panel stays open.
	/// </summary>
	private void OnLoginAccountCallback(string error, string url, WWW www)
	{
		if (!string.IsNullOrEmpty(error))
		{
			Debug.LogError(error);
		}
		else
		{
			JsonData jsonData = JsonMapper.ToObject(www.text);
			string status = jsonData["status"].ToString();
			if (status != "0")
			{
				LuaFunSet.FireEvent("ShowAlertOSD", jsonData["msg"].ToString());
			}
			else
			{
				string passportid = jsonData["data"]["passportid"].ToString();
				string user_type = jsonData["data"]["user_type"].ToString();
				LoginSuccess(lastUsername, lastPassword, passportid, user_type);
			}
		}
	}

	/// <summary>
	/// Creates a guest account on the server from the game id, platform and device identifiers; no
	/// typed credentials are needed.
	/// </summary>
	private void DoFirstGuestLogin(GameObject obj)
	{
		string deviceUniqueIdentifier = SystemInfo.deviceUniqueIdentifier;
		string macAddress = EvvorioHelper.GetMacAddress();
		object[] args = new object[] { IOS_Evvorio_SDK_Define.gameid, IOS_Evvorio_SDK_Define.platform, deviceUniqueIdentifier, macAddress };
		string evvorioUrl = EvvorioHelper.GetEvvorioUrl("https://passport.example/user/guest_login", "gameid={0}&platform={1}&uuid={2}&mac={3}", args);
		DownloadManager.Ins.PostUrl(evvorioUrl, OnGuestCallback);
	}

	/// <summary>
	/// Unlike the account callback, username and pwd come from the reply, because the server
	/// created them.
	/// </summary>
	private void OnGuestCallback(string error, string url, WWW www)
	{
		if (!string.IsNullOrEmpty(error))
		{
			Debug.LogError(error);
		}
		else
		{
			JsonData jsonData = JsonMapper.ToObject(www.text);
			string status = jsonData["status"].ToString();
			if (status != "0")
			{
				LuaFunSet.FireEvent("ShowAlertOSD", jsonData["msg"].ToString());
			}
			else
			{
				string passportid = jsonData["data"]["passportid"].ToString();
				string user_type = jsonData["data"]["user_type"].ToString();
				string username = jsonData["data"]["username"].ToString();
				string password = jsonData["data"]["pwd"].ToString();
				LoginSuccess(username, password, passportid, user_type);
			}
		}
	}

	/// <summary>
	/// Empty fields show an alert and send nothing. The credentials are saved at once, before any
	/// reply arrives.
	/// </summary>
	private void OnButtonLogin(GameObject obj)
	{
		string username = ctlUsername.GetComponent<UIInput>().value;
		string evvorioPassword = EvvorioHelper.GetEvvorioPassword(ctlPassword.GetComponent<UIInput>().value);
		if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(evvorioPassword))
		{
			LuaFunSet.FireEvent("ShowConfigAlertOSD", "MOBYGAME_HIT_ACCOUNT_OR_PASSWORD_EMPTY");
		}
		else
		{
			DoAccountLogin(username, evvorioPassword, IOS_Evvorio_SDK_Define.account_normal);
			EvvorioHelper.SaveConfig("username", username);
			EvvorioHelper.SaveConfig("password", evvorioPassword);
		}
	}

	/// <summary>
	/// Adds at most one register component; its ClosePanel removes it, so the button works again
	/// later.
	/// </summary>
	private void OnButtonRegister(GameObject obj)
	{
		if (gameObject.GetComponent<EvvorioSDK_Register>() == null)
		{
			EvvorioSDK_Register register = gameObject.AddComponent<EvvorioSDK_Register>();
			register.SetRegisterMode(EvvorioSDK_Register.EvvorioRegisterType.REGISTER_MODE);
		}
	}

	/// <summary>
	/// Only shows the confirmation dialog; its confirm button runs DoFirstGuestLogin.
	/// </summary>
	private void OnButtonaFastStart(GameObject obj)
	{
		if (ctlGuestDialog != null)
		{
			ctlGuestDialog.SetActive(true);
		}
	}

	private void OnCancelGuestMode(GameObject obj)
	{
		if (ctlGuestDialog != null)
		{
			ctlGuestDialog.SetActive(false);
		}
	}

	/// <summary>
	/// Refills only when opening. i = 0 fills PanelUserName_1 with userNames[0], so ReadUserName
	/// must return at least three items.
	/// </summary>
	private void OnBtnUserNameMenu(GameObject obj)
	{
		if (ctlUserNameMenu != null)
		{
			isUserNameMenuOpen = !isUserNameMenuOpen;
			ctlUserNameMenu.SetActive(isUserNameMenuOpen);
			if (isUserNameMenuOpen)
			{
				string[] userNames = EvvorioHelper.ReadUserName();
				int i = 0;
				while (i < 3)
				{
					string key = "PanelUserName_" + (i + 1);
					SetUserNameImport(key, userNames[i]);
					i++;
				}
			}
		}
	}

	/// <summary>
	/// An empty name hides its entry; any other name sets the entry's label.
	/// </summary>
	private void SetUserNameImport(string key, string value)
	{
		GameObject entry = GameObjectHelper.FindChildByName(layoutInstance, key);
		UILabel label = entry.GetComponent<UILabel>();
		if (value == string.Empty)
		{
			entry.SetActive(false);
		}
		else
		{
			label.text = value;
		}
	}

	/// <summary>
	/// Loads the password stored under the picked name as a config key, then flips the flag to
	/// close the menu.
	/// </summary>
	private void OnchangeUserName(GameObject obj)
	{
		UILabel label = obj.GetComponent<UILabel>();
		if (ctlUsername != null)
		{
			ctlUsername.GetComponent<UIInput>().value = label.text;
		}
		if (ctlPassword != null)
		{
			ctlPassword.GetComponent<UIInput>().value = EvvorioHelper.ReadConfig(label.text);
		}
		if (ctlUserNameMenu != null)
		{
			isUserNameMenuOpen = !isUserNameMenuOpen;
			ctlUserNameMenu.SetActive(isUserNameMenuOpen);
		}
	}

	/// <summary>
	/// The core buttons, boxes and name entries must exist in the prefab. The guest dialog pieces
	/// are optional, and the dialog starts hidden. Always returns true.
	/// </summary>
	private bool LoadUI()
	{
		GameObject prefab = ResourceMgr.Load(UIDefine.IOS_EVVORIO_SDK_LOGIN_PREFAB) as GameObject;
		GameObject uiRoot = GameObject.Find("_ROOT/_UI_ROOT");
		layoutInstance = NGUITools.AddChild(uiRoot, prefab);
		GameObject buttonLogin = GameObjectHelper.FindChildByName(layoutInstance, "ButtonLogin");
		UIEventListener.Get(buttonLogin).onClick = OnButtonLogin;
		GameObject buttonRegister = GameObjectHelper.FindChildByName(layoutInstance, "ButtonRegister");
		UIEventListener.Get(buttonRegister).onClick = OnButtonRegister;
		GameObject buttonFastStart = GameObjectHelper.FindChildByName(layoutInstance, "ButtonaFastStart");
		UIEventListener.Get(buttonFastStart).onClick = OnButtonaFastStart;
		GameObject btnUserNameMenu = GameObjectHelper.FindChildByName(layoutInstance, "BtnUserNameMenu");
		UIEventListener.Get(btnUserNameMenu).onClick = OnBtnUserNameMenu;
		GameObject btnCloseUserNameMenu = GameObjectHelper.FindChildByName(layoutInstance, "BtnCloseUserNameMenu");
		UIEventListener.Get(btnCloseUserNameMenu).onClick = OnBtnUserNameMenu;
		ctlUsername = GameObjectHelper.FindChildByName(layoutInstance, "UsernameBox");
		ctlPassword = GameObjectHelper.FindChildByName(layoutInstance, "PasswordBox");
		// The loop bound matches the three entries that OnBtnUserNameMenu fills.
		for (int i = 1; i < 4; i++)
		{
			string name = "PanelUserName_" + i;
			GameObject userNameEntry = GameObjectHelper.FindChildByName(layoutInstance, name);
			UIEventListener.Get(userNameEntry).onClick = OnchangeUserName;
		}
		ctlUserNameMenu = GameObjectHelper.FindChildByName(layoutInstance, "UserNameMenu");
		ctlGuestDialog = GameObjectHelper.FindChildByName(layoutInstance, "GuestDialog");
		if (ctlGuestDialog != null)
		{
			ctlGuestDialog.SetActive(false);
		}
		GameObject btnUseGuestMode = GameObjectHelper.FindChildByName(layoutInstance, "btnUseGuestMode");
		if (btnUseGuestMode != null)
		{
			UIEventListener.Get(btnUseGuestMode).onClick = DoFirstGuestLogin;
		}
		GameObject btnGuestCancel = GameObjectHelper.FindChildByName(layoutInstance, "btnGuestCancel");
		if (btnGuestCancel != null)
		{
			UIEventListener.Get(btnGuestCancel).onClick = OnCancelGuestMode;
		}
		GameObject guestHitText = GameObjectHelper.FindChildByName(layoutInstance, "GuestHitText");
		if (guestHitText != null)
		{
			string guestHit = LuaFunSet.GetLuaString("MOBYGAME_GUEST_HIT");
			UILabel label = guestHitText.GetComponent<UILabel>();
			if (label != null)
			{
				label.text = guestHit;
			}
		}
		return true;
	}
}
