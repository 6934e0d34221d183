/*
 * Picks the SDK bridge for the running platform in Awake. The Android, iOS or development sender
 * is installed into SDKSender and the matching receiver component is added to this object. Then a
 * "GAME_INIT_ST" event point is sent and SDK initialisation starts.
 */
using UnityEngine;

///*****************************此类调用的所有接口均为SDK客户端必须融合接口*****************************
///*****************************调用方式请勿改变*****************************
///*****************************SDK接入拿到此类，填写相应参数即可接入*****************************

public class SDKConfig : MonoBehaviour {
	
	private static SDKConfig instance;
	public static SDKConfig Ins {
		get{ return instance;}
	}


	void Awake ()
	{
		// Only the first instance is kept in Ins, yet every instance still installs a sender.
		if(instance == null)
		{
			instance = this;
		}
		if (Application.platform == RuntimePlatform.Android)
		{
			SDKSender.SetSenderImpl(new SDKSender_Android_AP());
			this.gameObject.AddComponent<SDKReceiver_Android_AP>();
		}
		else if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			SDKSender.SetSenderImpl(new SDKSender_IOS_Evvorio());
			this.gameObject.AddComponent<SDKReceiver_IOS_Evvorio>();
		}
		else
		{
			SDKSender.SetSenderImpl(new SDKSender_Dev());
			this.gameObject.AddComponent<SDKReceiver_Dev>();
		}
		//发送初始化事件
		//GAME_INIT_ST （开始游戏出版商及SDK初始化）
		SDKSender.SendSDKCommand("EventPoint", "GAME_INIT_ST");

		SDKSender.InitSDK ();
	}
	
	
	
}
