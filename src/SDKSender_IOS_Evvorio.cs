/*
 * iOS backend that calls statically linked native functions. ShowLogin invokes the native login
 * entry point and records a login-request event point. Init and logout do not reach native code;
 * they send InitResult or LogoutResult straight to SDKReceiver_IOS_Evvorio on the SDK manager
 * object.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

public class SDKSender_IOS_Evvorio : SDKSenderImplInterface
{
	private const string SDK_TYPE_NAME = "IOS_EVVORIO";

	private const string CALLBACK_GAMEOBJECT_NAME = "_ROOT/_MANAGER/_SDK_MANAGER";

	/// <summary>
	/// Maps the game's event-point keys to lower-case point names; SendSDKCommand looks the param
	/// up here and returns when the key is absent.
	/// </summary>
	private static Dictionary<string, string> eventPointArray = new Dictionary<string, string>
	{
		{
			"GAME_INIT_ST",
			"splash"
		},
		{
			"VERSION_REQUEST",
			"version_request"
		},
		{
			"VERSION_SUCCESS",
			"version_success"
		},
		{
			"PATCH_REQUEST",
			"patch_request"
		},
		{
			"PATCH_SUCCESS",
			"patch_success"
		},
		{
			"SDKLOGIN_REQUEST",
			"sdklogin_request"
		},
		{
			"SDKLOGIN_SUCCESS",
			"sdklogin_success"
		},
		{
			"LOGIN_ACCOUNT",
			"login_account"
		},
		{
			"GAME_GET_SERVER_LIST",
			"getserverlist"
		},
		{
			"GAME_ANNOUNCEMENT",
			"announcement"
		},
		{
			"GAME_LOGIN_ROLE",
			"login_role"
		}
	};

	/// <summary>
	/// "__Internal" binds to symbols linked into the iOS app binary itself rather than to a
	/// separate library.
	/// </summary>
	[DllImport("__Internal")]
	private static extern void evvorioShowLogin();

	[DllImport("__Internal")]
	private static extern void evvorioSDKShowPay(string orderNumber, string itemID, string itemName, double itemPrice, string paymentDes, string reserved, string IPID);

	[DllImport("__Internal")]
	private static extern void evvorioOnLog(string log);

	public override string GetSDKType()
	{
		return SDK_TYPE_NAME;
	}

	public override bool InitSDK()
	{
		SendEvvorioSdkMessage("InitResult", string.Empty);
		return true;
	}

	public override void ShowLogin()
	{
		evvorioShowLogin();
		SDKSender.SendSDKCommand("EventPoint", "SDKLOGIN_REQUEST");
	}

	public override void ShowPay(double price, string billNo, string billTitle, string IAPId, string productId, string productUnits, string roleId, int serverId, string currentUnits, string unitName)
	{
	}

	public override void Logout()
	{
		SendEvvorioSdkMessage("LogoutResult", string.Empty);
	}

	public override void ShowUserCenter()
	{
	}

	/// <summary>
	/// sdkExitGame returns "false", and unknown types return an empty string.
	/// </summary>
	public override string GetSDKParam(string paramType)
	{
		if (paramType.Equals("GAMEID"))
		{
			return GlobeVar.v2GameId;
		}
		if (paramType.Equals("sdkExitGame"))
		{
			return "false";
		}
		return string.Empty;
	}

	public override void SendSDKCommand(string command, string param)
	{
		string point = string.Empty;
		if (!eventPointArray.TryGetValue(param, out point))
		{
			return;
		}
	}

	/// <summary>
	/// Public and static, so it needs no sender instance. The message is dropped when the manager
	/// object is missing, and RequireReceiver logs an error when no component handles funcName.
	/// </summary>
	public static void SendEvvorioSdkMessage(string funcName, string param)
	{
		GameObject sdkManager = GameObjectHelper.Find(CALLBACK_GAMEOBJECT_NAME);
		if (null != sdkManager)
		{
			sdkManager.SendMessage(funcName, param, SendMessageOptions.RequireReceiver);
		}
	}
}
