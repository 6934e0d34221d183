/*
 * Receives native SDK callbacks by method name on the SDK manager object and forwards them to
 * SDKReceiver. Start registers scope listeners for account switching, guest binding, password
 * change and bind success, adding the needed components only when absent, and adds a purchase
 * listener if none exists. Login success saves the returned JSON under "passportid", and login
 * failure reports that saved value instead, so the previous session id is reused.
 */
using UnityEngine;

/// <summary>
/// 安卓阿拉丁SDK接收器类
/// </summary>
public class SDKReceiver_Android_AP : MonoBehaviourX
{
	void Start()
	{
		Debug.Log ("SDK:SDKReceiver_Android_AP Start");
		
		scope.Listen ("SwitchAccount", delegate(object[] args) {
			// Switching account reuses the logout path and also stops the next automatic login.
			LogoutResult("");
			EvvorioHelper.StopNextAutologin();
		});
		
		scope.Listen ("GuestBindAccount", delegate(object[] args) {
			// The check keeps at most one register component on this object.
			if(gameObject.GetComponent<EvvorioSDK_Register>() == null)
			{
				EvvorioSDK_Register register = gameObject.AddComponent<EvvorioSDK_Register>();
				register.SetRegisterMode(EvvorioSDK_Register.EvvorioRegisterType.BIND_MODE);
			}
		});
		
		scope.Listen ("ModifyPwdAccount", delegate(object[] args) {
			if(gameObject.GetComponent<EvvorioSDK_ModifyPwd>() == null)
			{
				gameObject.AddComponent<EvvorioSDK_ModifyPwd>();
			}
			
		});
		
		scope.Listen ("EvvorioGameBindSuccess", delegate(object[] args) {
			LuaFunSet.FireEvent("EvvorioGameBindSuccess",null);
		});
		
		//Purchase server listener
		EvvorioIapListener iapListener = GetComponent<EvvorioIapListener>();
		if(null == iapListener)
		{
			gameObject.AddComponent<EvvorioIapListener>();
		}  
	}
	
	private void InitResult(string param)
	{
		Debug.LogWarning("[ANDROID_Evvorio_SDK] Init: " + param);
		SDKReceiver.OnSDKInitialized(param);
	}
	
	private void LoginResultSuccess( string loginJson )
	{
		Debug.LogWarning( "[ANDROID_Evvorio_SDK] Login Success: " + loginJson );
		EvvorioHelper.SaveConfig("passportid", loginJson);
		
		// A "1" fires PatchSuccessOnce and is reset to "0", so the event fires once per patch.
		var patchSuccess = EvvorioHelper.ReadConfig("Patch");
		if ( patchSuccess == "1" )
		{
			LuaFunSet.FireEvent("PatchSuccessOnce",null);
			EvvorioHelper.SaveConfig("Patch", "0");
		}
		
		SDKSender.SendSDKCommand("EventPoint", "SDKLOGIN_SUCCESS");
		SDKReceiver.OnLogin( loginJson );
	}
	
	private void LoginResultFail( string msg )
	{
		Debug.LogWarning( "[IOS_Evvorio_SDK] Login Fail: " + msg );

		string userId = EvvorioHelper.ReadConfig("passportid");
		// When nothing was saved, this passes whatever ReadConfig returns for a missing key.
		SDKReceiver.OnLogin(userId);
	}
	
	private void LogoutResult( string param)
	{
		Debug.LogWarning( "[ANDROID_Evvorio_SDK] SDK Logout" );
		SDKReceiver.OnLogout( string.Empty, true );
	}
	
	void PaySuccess( string param)
	{
		Debug.LogWarning( "[ANDROID_Evvorio_SDK] PaySuccess" );
		SDKReceiver.OnPayPending(param);
	}
	
	void PayFail( string param)
	{
		Debug.LogWarning( "[ANDROID_Evvorio_SDK] PayFail" );
		SDKReceiver.OnPayFailed(param);
	}
}
