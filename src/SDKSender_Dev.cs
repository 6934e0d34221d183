/*
 * Development SDK backend that answers locally instead of calling a native SDK. Init and logout
 * send messages straight to SDKReceiver_Dev on the SDK manager object. Login and pay attach the
 * DevSDK_LoginUI and DevSDK_PaymentUI components there. The pay callback host comes from a
 * SetGameServerAddress command and stays empty until one arrives.
 */
using UnityEngine;

public class SDKSender_Dev : SDKSenderImplInterface
{
	private const string SDK_TYPE_NAME = "DEV_MAYDAY";

	private const string CALLBACK_GAMEOBJECT_NAME = "_ROOT/_MANAGER/_SDK_MANAGER";

	/// <summary>
	/// Set by Logout and consumed by the next ShowLogin, which passes it to the login panel and
	/// clears it.
	/// </summary>
	private bool justLogout;

	private string payCallbackAddress = string.Empty;

	private void sendSdkMessage(string funcName, string param)
	{
		GameObject sdkManager = GameObjectHelper.Find(CALLBACK_GAMEOBJECT_NAME);
		if (null != sdkManager)
		{
			sdkManager.SendMessage(funcName, param, SendMessageOptions.RequireReceiver);
		}
	}

	public override string GetSDKType()
	{
		return SDK_TYPE_NAME;
	}

	public override bool InitSDK()
	{
		sendSdkMessage("Dev_SDKInit", string.Empty);
		return true;
	}

	public override void ShowLogin()
	{
		GameObject sdkManager = GameObjectHelper.Find(CALLBACK_GAMEOBJECT_NAME);
		if (null != sdkManager)
		{
			DevSDK_LoginUI loginUI = sdkManager.AddComponent<DevSDK_LoginUI>();
			loginUI.ShowLogin(justLogout);
			justLogout = false;
		}
	}

	public override void ShowPay(double price, string billNo, string billTitle, string IAPId, string productId, string productUnits, string roleId, int serverId, string currentUnits, string unitName)
	{
		// Builds a JSON-like string used only for the log. Rate is productUnits divided by price,
		// truncated to int; e.g. 60 units at 6.0 gives 10. Non-numeric productUnits throws in
		// int.Parse.
		string text = "{\"productId\":\"" + productId + "\",\"productName\":\"" + billTitle + "\",\"productDesc\":\"" + billTitle + "\",\"price\":\"" + (int)price + "\",\"coinNum\":\"" + currentUnits + "\",\"buyNum\":\"" + productUnits + "\",\"currency\":\"" + unitName + "\",\"rate\":\"" + (int)((double)int.Parse(productUnits) / price) + "\",\"ext\":\"" + roleId + "\"}";
		Debug.LogWarning(text);
		GameObject gameObject = GameObjectHelper.Find("_ROOT/_MANAGER/_SDK_MANAGER");
		if (null != gameObject)
		{
			DevSDK_PaymentUI devSDK_PaymentUI = gameObject.AddComponent<DevSDK_PaymentUI>();
			devSDK_PaymentUI.SetPaymentInfo(payCallbackAddress, price, billNo, billTitle, IAPId, productId, productUnits, roleId, serverId);
		}
	}

	public override void Logout()
	{
		justLogout = true;
		sendSdkMessage("Dev_Logoff", string.Empty);
	}

	public override int GetSessionLife()
	{
		// 21600 seconds is six hours.
		return 21600;
	}

	public override void SendSDKCommand(string command, string param)
	{
		if ("SetGameServerAddress" == command)
		{
			payCallbackAddress = param;
		}
	}

	public override string GetSDKParam(string paramType)
	{
		// Unknown types, like CAPS, yield an empty string.
		if (paramType.Equals("CPSID"))
		{
			return "0";
		}
		if (paramType.Equals("GAMEID"))
		{
			return GlobeVar.v2GameId;
		}
		if (paramType.Equals("CAPS"))
		{
			return string.Empty;
		}
		return string.Empty;
	}
}
