/*
 * Implements the Android SDK sender by calling methods on the Unity player's current activity
 * through JNI, and by loopback: InitSDK and Logout send messages to the manager object, whose
 * receiver turns them into SDKReceiver calls. ShowLogin asks the activity to log in and then
 * reports an event point. ShowPay builds a JSON product description and calls the activity's pay
 * method. SendSDKCommand handles only EventPoint commands, mapping game event keys through a fixed
 * table to the names the activity logs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

/// <summary>
/// 安卓阿拉丁SDK发送器类
/// </summary>
public class SDKSender_Android_AP : SDKSenderImplInterface
{
	private const string SDK_TYPE_NAME = "ANDROID_EVVORIO"; // The name of the current SDK type.
	private const string CALLBACK_GAMEOBJECT_NAME = "_ROOT/_MANAGER/_SDK_MANAGER"; // 每个平台 SDK 需要监听 Native Callback 的 Game Object 的路径
	
	private const string JAVA_SDK_MGR_NAME = "com.unity3d.player.UnityPlayer"; // Java class holding the current activity.

	/// <summary>
	/// EventPoint数组
	/// </summary>
	static private Dictionary<string, string> eventPointArray = new Dictionary<string, string> {
        {"GAME_INIT_ST", "splash"},
		{"VERSION_REQUEST", "version_request"},
		{"VERSION_SUCCESS", "version_success"},
		{"PATCH_REQUEST", "patch_request"},
		{"PATCH_SUCCESS", "patch_success"},
		{"SDKLOGIN_REQUEST", "sdklogin_request"},
		{"SDKLOGIN_SUCCESS", "sdklogin_success"},
		{"LOGIN_ACCOUNT", "login_account"},
		{"GAME_GET_SERVER_LIST", "getserverlist"},
		{"GAME_ANNOUNCEMENT", "announcement"},
		{"GAME_LOGIN_ROLE", "login_role"},
	};
	
	public override string GetSDKType()
	{
		return SDK_TYPE_NAME;
	}

	public override bool InitSDK()
	{
		// The true return does not mean the SDK is ready; the result arrives when the receiver's
		// InitResult handles this message.
		SendEvvorioSdkMessage("InitResult", string.Empty);
		return true;
	}

	public override void ShowLogin()
	{
		// The using blocks release the Java references as soon as the call returns.
		using( AndroidJavaClass unityPlayer = new AndroidJavaClass( JAVA_SDK_MGR_NAME ) )
		using( AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>( "currentActivity" ) )
		{
			activity.Call( "login" );
		}
		
		// Routed back through SDKSender so the event point goes through ReportEventPoint.
		SDKSender.SendSDKCommand("EventPoint", "SDKLOGIN_REQUEST");
	}
	
	private static void JNI_exchangeGoods(double price, string billNo, string billTitle, string IAPId, string productId, string productUnits, string roleId, int serverId, string currentUnits, string unitName)
	{
		// The price is cast to int, which truncates it, so 199.9 becomes "199" in the description.
		string productDesc = "{\"productId\":\"" + productId + "\",\"productName\":\"" + billTitle + "\",\"productDesc\":\"" + billTitle + "\",\"price\":\"" + ((int)price).ToString() + "\",\"coinNum\":\"" + currentUnits + "\",\"buyNum\":\"" + productUnits + "\",\"内部订单号\":\"" + unitName + "\",\"rate\":\"" + serverId.ToString() + "\",\"ext\":\"" + billNo + "\"}";
		Debug.LogWarning("[V2 SDK] ShowPay: " + productDesc);

		// The callback address is built from unitName, the same value sent as the order field in
		// the description.
		string callback = "http://" + unitName + ":8787/mobypay"; /**< 第三方服务器，由cp搭建的支付回调服务器地址 */
		
	    using( AndroidJavaClass jc = new AndroidJavaClass( JAVA_SDK_MGR_NAME ) )
	    using( AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity") )
	    {
			// The price is divided by 100 before it is sent, so 600 is passed as "6".
			jo.Call ("onShowPay", IAPId, billNo, billTitle, (price / 100d).ToString(), serverId.ToString(), billTitle, unitName, callback);
	    }
	}
	
	public override void Logout()
	{
		SendEvvorioSdkMessage("LogoutResult", string.Empty);
	}

	public override void ShowPay(double price, string billNo, string billTitle , string IAPId, string productId, string productUnits, string roleId, int serverId, string currentUnits, string unitName)
	{
		JNI_exchangeGoods(price, billNo, billTitle, IAPId, productId, productUnits, roleId, serverId, currentUnits, unitName);
	}

	public override void ShowUserCenter()
	{
		// Not available
	}

	public override string GetSDKParam( string paramType )
	{
		// Any other paramType yields an empty string.
		string res = string.Empty;
		
		if ( paramType.Equals( "GAMEID" ) )
		{
			res = GlobeVar.v2GameId;
		}
		else if ( paramType.Equals( "sdkExitGame" ) )
		{
			res = "false";
		}
		
		return res;
	}
	
	private void ReportEventPoint(string param)
	{
	    string point = string.Empty;
	    // Keys not in the table are ignored and make no JNI call.
	    if(!eventPointArray.TryGetValue(param, out point))
	    {
	        return;
	    }
		
		using( AndroidJavaClass unityPlayer = new AndroidJavaClass( JAVA_SDK_MGR_NAME ) )
		using( AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>( "currentActivity" ) )
		{
			activity.Call( "LogPoint", point );
		}
	}
	
	public override void SendSDKCommand(string command, string param)
	{		
		// Any other command is ignored.
		if (command.Equals("EventPoint"))
		{
			ReportEventPoint(param);
		}
	}
	
    /// <summary>
    /// Helper function: Send Evvorio SDK Manager callback.
    /// </summary>
    /// <param name="funcName">Fun name.</param>
    /// <param name="param">The param.</param>
	public static void SendEvvorioSdkMessage( string funcName, string param )
	{
		// Looks up the same manager path as the receiver uses, so these messages reach its private
		// handlers such as InitResult and LogoutResult.
		GameObject go = GameObjectHelper.Find( CALLBACK_GAMEOBJECT_NAME );
		if( null != go )
		{
			go.SendMessage( funcName, param, SendMessageOptions.DontRequireReceiver );
		}
	}
}
