/*
 * Static front for the platform SDK: each call forwards to the SDKSenderImplInterface installed by
 * SetSenderImpl. With none installed, a call returns a neutral default or fires the matching game
 * event itself. Login and session checks combine the implementation with state held in
 * SDKReceiver.
 */
using UnityEngine;

///*****************************SDKSender发送事件（SDK客户端必须融合接口）*****************************
///*****************************SDKSenderImpl实现客户端接口*****************************

public static class SDKSender {
	
	private static SDKSenderImplInterface senderImpl = null;

	public static void SetSenderImpl( SDKSenderImplInterface impl )
	{
		senderImpl = impl;
	}
	
	///<summary>
	///获取SDKType字符串
	///</summary>
	public static string GetSDKType()
	{
		if (senderImpl != null) {
			return senderImpl.GetSDKType ();
		}
		return string.Empty;
	}
	
	///<summary>
	///初始化SDK
	///</summary>
	///<returns>true:初始化SDK完成; false:初始化SDK未完成</returns>
	public static bool InitSDK()
	{
		if (senderImpl != null) {
			return senderImpl.InitSDK ();
		}
		return false;
	}
	
	///<summary>
	///显示登陆界面
	///</summary>	
	///<param name='keepLoginToken'>
	///上次登录token是否继续保留,为了避免注销导致token失效，应设为false
	///</param>
	public static void ShowLogin(bool keepLoginToken)
	{
		if (senderImpl != null) {
			// The keep flag is stored first because PrepareRelogin and the next OnLogin read it;
			// the login screen opens only when no recent token can be reused.
			SDKReceiver.SetLoginTokenKeep(keepLoginToken);
			if( SDKReceiver.PrepareRelogin() ){
				senderImpl.ShowLogin();
			}
		}
	}
	
	///<summary>
	///显示用户中心
	///</summary>
	public static void ShowUserCenter()
	{
		if (senderImpl != null) {
			senderImpl.ShowUserCenter ();
		}
	}
	

	///<summary>
	///显示支付界面
	///</summary>
	///<param name='price'>价格(单位:元)</param>
	///<param name='billNo'>订单号</param>
	///<param name='productid'>道具id（0为兼容客户端调用）</param>
	///<param name='productUnits'>当前价格对应道具数量（0为兼容客户端调用）</param>
	///<param name='productName'>道具名称（ios为兼容客户端调用，appstore默认购买道具）</param>
	///<param name='roleId'>角色id</param>
	///<param name='serverId'>区服id </param>
	///<param name='currentUnits'>角色当前已有元宝数量 </param>
	///<param name='unitName'>货币名称,(已废弃)</param>
	public static void ShowPay(double price,string billNo ,string billTitle, string IAPId, string productId ,string productUnits ,string roleId, int serverId, string currentUnits, string unitName)
	{
		if (senderImpl != null) {
			senderImpl.ShowPay (price, billNo, billTitle, IAPId, productId, productUnits, roleId, serverId, currentUnits, unitName);
		}else
		{
			// Without an implementation, the payment is reported as pending with an empty
			// parameter.
			SDKReceiver.OnPayPending(string.Empty);
		}
	}
	
	///<summary>
	///注销登陆
	///</summary>
	public static void Logout()
	{
		if (senderImpl != null) {
			senderImpl.Logout ();
		}else
		{
			LuaFunSet.FireEvent ("SDKUserLogout",null);
		}
	}
	
	public static int GetLoginState()
	{
		if (senderImpl != null) {
			return senderImpl.GetLoginState();
		}
		return -1;
	}	

	public static bool IsSessionVaild()
	{
		if (senderImpl != null) {
			// The session is invalid when marked by a logout or failed login, or once more than
			// the session life has passed since the last OnLogin: with the default 21600 s, a
			// session started at 100 s expires after 21700 s. A life of zero or less, or no
			// implementation, counts as valid.
			if( SDKReceiver.IsSessionInvaildMarked() ){ return false; }
			float life = senderImpl.GetSessionLife();
			if( life > 0 ){ 
				float pass = Time.realtimeSinceStartup - SDKReceiver.GetSessionTick();
				if( pass > life ){
					return false;
				}else{
					return true;
				}
			}
		}
		return true;
	}

	public static string GetSDKParam(string paramType)
	{
		if (senderImpl != null) 
		{
			return senderImpl.GetSDKParam(paramType);
		}
		return string.Empty;
	}
	
	public static void SendSDKCommand(string command, string param = "")
	{
		if (senderImpl != null) {
			senderImpl.SendSDKCommand(command,param);
		} 
	}
}
