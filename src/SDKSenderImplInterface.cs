using UnityEngine;

///*****************************此类调用的所有接口均为SDK客户端必须融合接口*****************************
///*****************************SDK客户端实现以下必须接口即可*****************************
public abstract class SDKSenderImplInterface
{

	///<summary>
	///获取SDKType字符串
	///</summary>
	public abstract string GetSDKType ();


	///<summary>
	///初始化SDK
	///</summary>
	///<returns>true:初始化SDK完成; false:初始化SDK未完成</returns>
	public abstract bool InitSDK ();

	///<summary>
	///显示登陆界面
	///</summary>	
	public abstract void ShowLogin ();
	
	///<summary>
	///显示用户中心
	///</summary>
	public virtual void ShowUserCenter(){ /* not supported, override if you want */ }

	///<summary>
	///显示支付界面
	///</summary>
	///<param name='price'>价格(单位:元)</param>
	///<param name='billNo'>订单号</param>
	///<param name='productid'>道具id</param>
	///<param name='productUnits'>当前价格对应道具数量</param>
	///<param name='productName'>道具名称（ios为兼容客户端调用，appstore默认购买道具）</param>
	///<param name='roleName'>角色名称(为兼容客户端调用)</param>
	///<param name='serverName'>区服名称(为兼容客户端调用)</param>
	///<param name='currentUnits'>角色当前已有元宝数量(已废弃)</param>
	///<param name='unitName'>货币名称,(已废弃)</param>
	public abstract void ShowPay (double price, string billNo ,string billTitle, string IAPId, string productId ,string productUnits , string roleId, int serverId, string currentUnits, string unitName);

	///<summary>
	///注销登陆
	///</summary>
	public abstract void Logout ();
	
	public virtual int GetLoginState ()
	{
		return 1;
	}
	
	//过渡TOKEN的有效时限 - 6小时
	public virtual int GetSessionLife(){ return 60 * 60 * 6; }
	public virtual string GetSDKParam(string paramType){ return string.Empty; }
	public virtual void SendSDKCommand(string command, string param){ /** like: GAME_INIT_ST **/ }
}
