/*
 * Holds the static login and session state that the SDK reports back, and forwards SDK results to
 * Lua through LuaFunSet.FireEvent. OnLogin stores a non-empty token and starts the session clock,
 * while OnLogout and failed logins reset the state to the offline marker. SDKSender reads it back
 * through PrepareRelogin, GetLoginToken and the session accessors. Init results and account values
 * from EvvorioHelper are plain getters.
 */
using UnityEngine;

///***********************此类是由SDK调用客户端的所有接口*************************
///***********************SDK接入拿到此类，务必实现相应功能*************************

public static class SDKReceiver {
	private const string OFFLINE_LOGIN_PARAM = "OFFLINE";
	private const float LOGIN_PARAM_LIFE = 20.0f;
	/// <summary>
	/// 登录事件回调
	/// </summary>
	///仅限调用一次
	public static void OnLogin(string param)
	{
		if(param.Length > 0)
		{
			loginToken = param;
			// A kept token is time-stamped so PrepareRelogin can reuse it for 20 seconds;
			// otherwise float.MinValue makes the next PrepareRelogin ask for a login.
			// keepLoginToken is then reset to true for the next login.
			if (keepLoginToken) {
				loginTokenTick = Time.realtimeSinceStartup;
			}else{
				loginTokenTick = float.MinValue;
			}
			keepLoginToken = true;

			sdkSessionTick = Time.realtimeSinceStartup;
			sdkSessionInvaild = false;
			LuaFunSet.FireEvent ("SDKUserLogin",null);

            SDKSender.SendSDKCommand("EventPoint", "LOGIN_ACCOUNT");
		}else
		{
			// An empty parameter means a failed login: the state goes back to offline, but the
			// token is left empty rather than "OFFLINE".
			clearLoginParam();
			loginToken = string.Empty;
		}
	}

	static void clearLoginParam(){
		loginToken = OFFLINE_LOGIN_PARAM;
		loginTokenTick = float.MinValue;

		sdkSessionInvaild = true;
		sdkSessionTick = float.MinValue;
	}
	
	private static string initParam = string.Empty;
	static bool isSDKReady = false;

	static string loginToken = OFFLINE_LOGIN_PARAM; //进入游戏时的登录参数， 这里用的是会话级的缓存
	static bool keepLoginToken = true;
	static float loginTokenTick = float.MinValue; //进入游戏时的登录参数， 保存时间，超过20秒的登录参数弃用
	static float sdkSessionTick = float.MinValue;
	static bool sdkSessionInvaild = true;

	
	public static void SetLoginTokenKeep( bool value ){
		keepLoginToken = value;
	}

	/// <summary>
	/// 决定是否显示登录界面。true = 显示登录界面
	/// 登录token有效时间 20秒
	/// </summary>
	/// <returns><c>true</c> if this instance prepare relogin otherwise, <c>false</c>.</returns>
	public static bool PrepareRelogin(){
		// A tick of zero or below means there is no usable token; a token stamped at 100 s is
		// reused until 120 s and is cleared after that.
		if (loginTokenTick <= 0.0f || Time.realtimeSinceStartup - loginTokenTick > LOGIN_PARAM_LIFE) {
			clearLoginParam ();
			return true;
		} 
		return false;
	}

	public static void MarkSessionInvaild(){ sdkSessionInvaild = true; }
	public static bool IsSessionInvaildMarked(){ return sdkSessionInvaild; }
	public static float GetSessionTick(){ return sdkSessionTick; }

	///<summary>
	///获取登录参数
	///</summary>
	///<returns>
	///登录参数
	///</returns>
	public static string GetLoginToken(bool clearLoginToken)
	{
		string token = loginToken;
		// Passing true makes the token single-use: later calls get "OFFLINE" and PrepareRelogin
		// asks for a login, while the session fields stay as they are.
		if( clearLoginToken ){ 
			loginToken = OFFLINE_LOGIN_PARAM;
			loginTokenTick = float.MinValue;
		}
		return token;
	}
	
	
	///<summary>
	///登出事件回调
	///</summary>
	public static void OnLogout(string param, bool gameLogout = true)
	{
		clearLoginParam();
		if( gameLogout ){ LuaFunSet.FireEvent ("SDKUserLogout",null); }
	}
	
	///<summary>
	///支付处理中事件回调
	///</summary>
	///<param name='param'>参数</param>
	public static void OnPayPending(string param)
	{
		LuaFunSet.FireEvent ("RechargePending",new object[]{param});
	}
	
	///<summary>
	///支付失败事件回调
	///</summary>
	///<param name='param'>参数</param>
	public static void OnPayFailed(string param)
	{
		LuaFunSet.FireEvent ("RechargeFailed",new object[]{param});
	}


    public static void OnSDKInitialized(string param)
    {
        initParam = param;
        isSDKReady = true;
    }

    public static bool IsSDKReady()
    {
        return isSDKReady;
    }

    public static string GetInitParam()
    { 
        return initParam;
    }



	static public bool IsGuestMode()
	{
		string userType = EvvorioHelper.ReadConfig("user_type");
		return userType == IOS_Evvorio_SDK_Define.account_guest;
	}

	static public string GetSdkAccountName()
	{	
		return EvvorioHelper.ReadConfig("username");
	}
	
	
	///<summary>
	///请求appstore商品列表
	///</summary>
	///<param name='strList'>道具列表</param>
	public static void RequestAppstoreProductList(string strList)
	{
		Debug.Log("RequestAppstoreProductList:"+strList);
	}

	public static int GetSdkSpecVersionId()
	{
		return IOS_Evvorio_SDK_Define.sdk_ver_id;
	}
	
	public static void IapConfirmPaySuccess()
	{
	}

}
