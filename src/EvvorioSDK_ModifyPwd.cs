using LitJson;
using UnityEngine;

public class EvvorioSDK_ModifyPwd : MonoBehaviour
{
	private GameObject ctlOldPassword;

	private GameObject ctlPassword;

	private GameObject ctlPassword2;

	private GameObject layoutInstance;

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
		GameObject gameObject = ResourceMgr.Load("UILayout/V2/PanelModifyPwd") as GameObject;
		GameObject parent = GameObject.Find("_ROOT/_UI_ROOT");
		layoutInstance = NGUITools.AddChild(parent, gameObject);
		GameObject gameObject2 = GameObjectHelper.FindChildByName(layoutInstance, "ButtonCancel");
		UIEventListener.Get(gameObject2).onClick = OnButtonCancel;
		GameObject gameObject3 = GameObjectHelper.FindChildByName(layoutInstance, "ButtonTrue");
		UIEventListener.Get(gameObject3).onClick = OnButtonTrue;
		ctlPassword = GameObjectHelper.FindChildByName(layoutInstance, "NewPassword1");
		ctlPassword2 = GameObjectHelper.FindChildByName(layoutInstance, "NewPassword2");
		ctlOldPassword = GameObjectHelper.FindChildByName(layoutInstance, "OldPassword");
		return true;
	}

	private void OnButtonCancel(object obj)
	{
		ClosePanel();
	}

	private void OnModifyPwdCallback(string error, string url, WWW www)
	{
		if (!string.IsNullOrEmpty(error))
		{
			Debug.LogError(error);
			return;
		}
		Debug.Log(www.text);
		JsonData jsonData = JsonMapper.ToObject(www.text);
		string text = jsonData["status"].ToString();
		LuaFunSet.FireEvent("ShowAlertOSD", jsonData["msg"].ToString());
		if (!(text != "0"))
		{
			ClosePanel();
			string text2 = EvvorioHelper.ReadConfig("username");
			EvvorioHelper.SaveUserName(text2);
			EvvorioHelper.SaveConfig(text2, lastBindPassword);
			EvvorioHelper.SaveConfig("password", lastBindPassword);
			EvvorioHelper.SaveConfig("user_type", "0");
		}
	}

	private void OnButtonTrue(object obj)
	{
		OnButtonTrueAccount();
	}

	private bool CommonCheck(string password, string password2, string username)
	{
		if (string.IsNullOrEmpty(password) || string.IsNullOrEmpty(password2) || string.IsNullOrEmpty(username))
		{
			LuaFunSet.FireEvent("ShowConfigAlertOSD", "RENSAVO_HIT_NEW_AND_OLD_PASSWORD");
			return false;
		}
		if (password != password2)
		{
			LuaFunSet.FireEvent("ShowConfigAlertOSD", "RENSAVO_HIT_CHECK_2PASSWORD");
			return false;
		}
		if (password.Length < 3 || username.Length < 3)
		{
			LuaFunSet.FireEvent("ShowConfigAlertOSD", "RENSAVO_HIT_ACCOUNT_ORPASSWORD_SHORT");
			return false;
		}
		return true;
	}

	private void OnButtonTrueAccount()
	{
		string text = EvvorioHelper.ReadConfig("passportid");
		if (string.IsNullOrEmpty(text))
		{
			LuaFunSet.FireEvent("ShowConfigAlertOSD", "RENSAVO_HIT_PASSPORTID_INVALID");
			return;
		}
		string evvorioPassword = EvvorioHelper.GetEvvorioPassword(ctlPassword.GetComponent<UIInput>().value);
		string evvorioPassword2 = EvvorioHelper.GetEvvorioPassword(ctlPassword2.GetComponent<UIInput>().value);
		string evvorioPassword3 = EvvorioHelper.GetEvvorioPassword(ctlOldPassword.GetComponent<UIInput>().value);
		if (!CommonCheck(evvorioPassword, evvorioPassword2, evvorioPassword3))
		{
			return;
		}
		string evvorioUrl = EvvorioHelper.GetEvvorioUrl("https://account.portal.example/user/modify_pwd", "gameid={0}&passportid={1}&newpwd={2}&pwd={3}&platform={4}", 4u, text, evvorioPassword, evvorioPassword3, IOS_Evvorio_SDK_Define.platform);
		lastBindPassword = evvorioPassword;
		DownloadManager.Ins.PostUrl(evvorioUrl, OnModifyPwdCallback);
	}
}
