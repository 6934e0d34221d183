/*
 * Forwards SendMessage calls from the development sender and payment panel to SDKReceiver. A pay
 * result above zero counts as pending and anything else as failed; a non-numeric string throws in
 * int.Parse.
 */
using UnityEngine;

public class SDKReceiver_Dev : MonoBehaviour
{
	private void Dev_Login(string param)
	{
		SDKReceiver.OnLogin(param);
	}

	private void Dev_Login_Failed()
	{
		SDKReceiver.OnLogin(string.Empty);
	}

	private void Dev_Logoff()
	{
		SDKReceiver.OnLogout(string.Empty, gameLogout: true);
	}

	private void Dev_PayResult(string param)
	{
		int num = int.Parse(param);
		if (num > 0)
		{
			SDKReceiver.OnPayPending(param);
		}
		else
		{
			SDKReceiver.OnPayFailed(param);
		}
	}

	private void Dev_SDKInit(string param)
	{
		SDKReceiver.OnSDKInitialized(param);
	}
}
