/*
 * Receives callbacks by method name on the SDK manager object and subscribes to game events in
 * Start. The bind and password events add their panel only when that component is not already
 * present. SwitchAccount logs out and turns off the next auto login. Login success stores the
 * passport id, handles the patch flag, records an event point, and then hands the result to
 * SDKReceiver.
 */
using UnityEngine;

public class SDKReceiver_IOS_Evvorio : MonoBehaviourX
{
	private void Start()
	{
		Debug.Log("SDK:SDKReceiver_IOS_Evvorio Start");
		scope.Listen("SwitchAccount", delegate
		{
			LogoutResult(string.Empty);
			EvvorioHelper.StopNextAutologin();
		});
		scope.Listen("GuestBindAccount", delegate
		{
			if (gameObject.GetComponent<EvvorioSDK_Register>() == null)
			{
				EvvorioSDK_Register register = gameObject.AddComponent<EvvorioSDK_Register>();
				register.SetRegisterMode(EvvorioSDK_Register.EvvorioRegisterType.BIND_MODE);
			}
		});
		scope.Listen("ModifyPwdAccount", delegate
		{
			if (gameObject.GetComponent<EvvorioSDK_ModifyPwd>() == null)
			{
				gameObject.AddComponent<EvvorioSDK_ModifyPwd>();
			}
		});
		scope.Listen("EvvorioGameBindSuccess", delegate
		{
			LuaFunSet.FireEvent("RensaVoBindSuccess", null);
		});
		EvvorioIapListener iapListener = GetComponent<EvvorioIapListener>();
		if (iapListener == null)
		{
			gameObject.AddComponent<EvvorioIapListener>();
		}
	}

	private void InitResult(string param)
	{
		Debug.LogWarning("[IOS_Evvorio_SDK] Init: " + param);
		SDKReceiver.OnSDKInitialized(param);
	}

	private void LoginResultSuccess(string loginJson)
	{
		Debug.LogWarning("[IOS_Evvorio_SDK] Login Success: " + loginJson);
		// The whole login string is stored as passportid, which EvvorioSDK_ModifyPwd reads later.
		EvvorioHelper.SaveConfig("passportid", loginJson);
		string patchSuccess = EvvorioHelper.ReadConfig("Patch");
		if (patchSuccess == "1")
		{
			LuaFunSet.FireEvent("PatchSuccessOnce", null);
			// Resetting the flag to "0" makes PatchSuccessOnce fire only once for each time the
			// flag is set to "1".
			EvvorioHelper.SaveConfig("Patch", "0");
		}
		SDKSender.SendSDKCommand("EventPoint", "SDKLOGIN_SUCCESS");
		SDKReceiver.OnLogin(loginJson);
	}

	private void LoginResultFail(string msg)
	{
		Debug.LogWarning("[IOS_Evvorio_SDK] Login Fail: " + msg);
		Eventer.Fire("SwitchToRelogin");
		SDKReceiver.OnLogin(string.Empty);
	}

	private void LogoutResult(string param)
	{
		Debug.LogWarning("[IOS_Evvorio_SDK] SDK Logout");
		SDKReceiver.OnLogout(string.Empty, gameLogout: true);
	}

	private void PaySuccess(string param)
	{
		Debug.LogWarning("[V2 SDK] PaySuccess");
		SDKReceiver.OnPayPending(param);
	}

	private void PayFail(string param)
	{
		Debug.LogWarning("[V2 SDK] PayFail");
		SDKReceiver.OnPayFailed(param);
	}
}
