/*
 * Password-change panel attached as a component to the SDK manager object. Start loads the prefab
 * under the UI root and wires the cancel and confirm buttons. Confirm reads three inputs,
 * validates them, and posts a signed modify_pwd URL carrying the stored passportid. The response
 * handler shows the server message and, on status "0", closes the panel and rewrites the stored
 * credentials. ClosePanel destroys both this component and the panel instance.
 */
using LitJson;
using UnityEngine;

public class EvvorioSDK_ModifyPwd : MonoBehaviour
{
	private GameObject ctlOldPassword;

	private GameObject ctlPassword;

	private GameObject ctlPassword2;

	private GameObject layoutInstance;

	/// <summary>
	/// Set just before the request is sent, so the callback persists the password that was actually
	/// submitted.
	/// </summary>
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

	private bool LoadUI()
	{
		GameObject prefab = ResourceMgr.Load(UIDefine.IOS_EVVORIO_SDK_MODIFY_PWD) as GameObject;
		GameObject parent = GameObject.Find("_ROOT/_UI_ROOT");
		layoutInstance = NGUITools.AddChild(parent, prefab);
		GameObject buttonCancel = GameObjectHelper.FindChildByName(layoutInstance, "ButtonCancel");
		UIEventListener.Get(buttonCancel).onClick = OnButtonCancel;
		GameObject buttonTrue = GameObjectHelper.FindChildByName(layoutInstance, "ButtonTrue");
		UIEventListener.Get(buttonTrue).onClick = OnButtonTrue;
		ctlPassword = GameObjectHelper.FindChildByName(layoutInstance, "NewPassword1");
		ctlPassword2 = GameObjectHelper.FindChildByName(layoutInstance, "NewPassword2");
		ctlOldPassword = GameObjectHelper.FindChildByName(layoutInstance, "OldPassword");
		return true;
	}

	private void OnButtonCancel(object obj)
	{
		ClosePanel();
	}

	/// <summary>
	/// Transport errors are only logged and leave the panel open. The body must be JSON with status
	/// and msg fields, and msg is shown whatever the status.
	/// </summary>
	private void OnModifyPwdCallback(string error, string url, WWW www)
	{
		if (!string.IsNullOrEmpty(error))
		{
			Debug.LogError(error);
			return;
		}
		Debug.Log(www.text);
		JsonData jsonData = JsonMapper.ToObject(www.text);
		string status = jsonData["status"].ToString();
		LuaFunSet.FireEvent("ShowAlertOSD", jsonData["msg"].ToString());
		if (status == "0")
		{
			ClosePanel();
			// Re-adds the current username to the recent-names list, stores the new password both
			// under the username itself and under "password", and marks the account as normal
			// rather than guest.
			string username = EvvorioHelper.ReadConfig("username");
			EvvorioHelper.SaveUserName(username);
			EvvorioHelper.SaveConfig(username, lastBindPassword);
			EvvorioHelper.SaveConfig("password", lastBindPassword);
			EvvorioHelper.SaveConfig("user_type", IOS_Evvorio_SDK_Define.account_normal);
		}
	}

	private void OnButtonTrue(object obj)
	{
		OnButtonTrueAccount();
	}

	/// <summary>
	/// The order of the checks decides which alert appears: empty fields first, then a mismatch,
	/// then length. New and old passwords need at least three characters; the confirmation passes
	/// because it equals the new one.
	/// </summary>
	private bool CommonCheck(string password, string password2, string oldPassword)
	{
		if (string.IsNullOrEmpty(password) || string.IsNullOrEmpty(password2) || string.IsNullOrEmpty(oldPassword))
		{
			LuaFunSet.FireEvent("ShowConfigAlertOSD", "RENSAVO_HIT_NEW_AND_OLD_PASSWORD");
			return false;
		}
		if (password != password2)
		{
			LuaFunSet.FireEvent("ShowConfigAlertOSD", "RENSAVO_HIT_CHECK_2PASSWORD");
			return false;
		}
		if (password.Length < 3 || oldPassword.Length < 3)
		{
			LuaFunSet.FireEvent("ShowConfigAlertOSD", "RENSAVO_HIT_ACCOUNT_ORPASSWORD_SHORT");
			return false;
		}
		return true;
	}

	/// <summary>
	/// Needs the passportid that SDKReceiver_IOS_Evvorio.LoginResultSuccess stores on login.
	/// </summary>
	private void OnButtonTrueAccount()
	{
		string passportid = EvvorioHelper.ReadConfig("passportid");
		if (string.IsNullOrEmpty(passportid))
		{
			LuaFunSet.FireEvent("ShowConfigAlertOSD", "RENSAVO_HIT_PASSPORTID_INVALID");
			return;
		}
		string evvorioPassword = EvvorioHelper.GetEvvorioPassword(ctlPassword.GetComponent<UIInput>().value);
		string evvorioPassword2 = EvvorioHelper.GetEvvorioPassword(ctlPassword2.GetComponent<UIInput>().value);
		string oldPassword = EvvorioHelper.GetEvvorioPassword(ctlOldPassword.GetComponent<UIInput>().value);
		if (!CommonCheck(evvorioPassword, evvorioPassword2, oldPassword))
		{
			return;
		}
		// Arguments follow the placeholders (game id, passport id, new password, old password,
		// platform), and the same order feeds the signature.
		string evvorioUrl = EvvorioHelper.GetEvvorioUrl("https://account.portal.example/user/modify_pwd", "gameid={0}&passportid={1}&newpwd={2}&pwd={3}&platform={4}", IOS_Evvorio_SDK_Define.gameid, passportid, evvorioPassword, oldPassword, IOS_Evvorio_SDK_Define.platform);
		lastBindPassword = evvorioPassword;
		DownloadManager.Ins.PostUrl(evvorioUrl, OnModifyPwdCallback);
	}
}
