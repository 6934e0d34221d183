/*
 * Simulates a payment dialog for development builds. SetPaymentInfo stores the order fields and
 * schedules LoadUI a tenth of a second later. LoadUI creates the panel under the UI root, fills
 * its two labels and wires both buttons. Either button goes through doResult: on confirm it posts
 * a recharge form to the stored callback host, then it destroys the panel. Then, 0.2 seconds
 * later, it reports "1" or "0" to the SDK manager object and removes this component.
 */
using System;
using System.Collections;
using UnityEngine;

public class DevSDK_PaymentUI : MonoBehaviour
{
	private const string CALLBACK_GAMEOBJECT_NAME = "_ROOT/_MANAGER/_SDK_MANAGER";

	private const float DEBUG_DELAY = 0.1f;

	private GameObject layoutInstance;

	private UILabel labelDesc;

	private UILabel labelTips;

	private UIButton btnConfrim;

	private UIButton btnCancel;

	private bool payConfirmed;

	private string payCallbackAddress;

	private double price;

	private string billNo;

	private string billTitle;

	private string IAPId;

	private string productId;

	private string productUnits;

	private string roleId;

	private int serverId;

	/// <summary>
	/// Looks up the SDK manager by path on every call and drops the message when that object is
	/// missing; RequireReceiver makes Unity log an error when no component on it handles funcName.
	/// </summary>
	private void sendSdkMessage(string funcName, string param)
	{
		GameObject gameObject = GameObjectHelper.Find("_ROOT/_MANAGER/_SDK_MANAGER");
		if (null != gameObject)
		{
			gameObject.SendMessage(funcName, param, SendMessageOptions.RequireReceiver);
		}
	}

	/// <summary>
	/// Returns null when the layout has no child with that name, and LoadUI dereferences every
	/// result, so each named child must exist in the prefab.
	/// </summary>
	private T GetComponentByName<T>(string name) where T : Component
	{
		GameObject gameObject = GameObjectHelper.FindChildByName(layoutInstance, name);
		if (gameObject)
		{
			return gameObject.GetComponent<T>();
		}
		return (T)null;
	}

	/// <summary>
	/// Runs through Invoke from SetPaymentInfo, so every payment field is already set when the
	/// labels are formatted; it returns true unconditionally.
	/// </summary>
	private bool LoadUI()
	{
		GameObject gameObject = ResourceMgr.Load("UILayout/Internal/DevSDK/PanelDevSDKPayment") as GameObject;
		GameObject parent = GameObject.Find("_ROOT/_UI_ROOT");
		layoutInstance = NGUITools.AddChild(parent, gameObject);
		labelDesc = this.GetComponentByName<UILabel>("DescLabel");
		labelTips = this.GetComponentByName<UILabel>("TipsLabel");
		btnConfrim = this.GetComponentByName<UIButton>("ButtonConfirm");
		btnCancel = this.GetComponentByName<UIButton>("ButtonCancel");
		UIEventListener.Get(btnConfrim.gameObject).onClick = OnConfirmClick;
		UIEventListener.Get(btnCancel.gameObject).onClick = OnCancelClick;
		// The description lists price, title, product id, units, IAP id, server id and role id,
		// with the bill number last in bold NGUI markup.
		labelDesc.text = string.Format("支付金额(CNY)：{0}\n商品名称：{1}\n充值表ID：{2}\n道具数量：{3}\nIAP标识：{4}\n服务器ID：{5}\n角色ID：{6}\n[b]{7}[/b]", price, billTitle, productId, productUnits, IAPId, serverId, roleId, billNo);
		// The tip shows payCallbackAddress in red NGUI colour markup, naming the host whose debug
		// recharge endpoint must be enabled.
		labelTips.text = $"1. 仅用于内部充值模拟调试\n2. 如果充值没有到账，请检查\n   [ee0000]{payCallbackAddress}[-]上的[ee0000]调试充值回调接口[-]是否开启";
		return true;
	}

	/// <summary>
	/// Posts a form shaped like a recharge notification; only playerid, goodsid, money and payext
	/// carry values, and the other fields are sent empty. The response is only logged, never
	/// checked.
	/// </summary>
	private IEnumerator postPayCallback()
	{
		string url = $"http://{payCallbackAddress}:8786/proxy_v2_recharge";
		WWWForm form = new WWWForm();
		form.AddField("gameid", string.Empty);
		form.AddField("channelid", string.Empty);
		form.AddField("serverid", string.Empty);
		form.AddField("uid", string.Empty);
		form.AddField("playerid", roleId);
		form.AddField("billno", string.Empty);
		form.AddField("goodsid", productId);
		form.AddField("money", price.ToString());
		form.AddField("payext", billNo);
		WWW www = new WWW(url, form);
		yield return www;
		Debug.LogWarning($"PayCallback:{www.text}");
	}

	private void doPayResultCallback()
	{
		// SDKReceiver_Dev.Dev_PayResult parses this string as an int, so it must stay numeric.
		sendSdkMessage("Dev_PayResult", (!payConfirmed) ? "0" : "1");
		Destroy(this);
	}

	/// <summary>
	/// The coroutine runs on this component, so it keeps running only until doPayResultCallback
	/// destroys the component 0.2 seconds later. The panel itself is destroyed right away.
	/// </summary>
	private void doResult(bool confirm)
	{
		payConfirmed = confirm;
		if (payConfirmed)
		{
			StartCoroutine(postPayCallback());
		}
		Invoke("doPayResultCallback", 0.2f);
		if (null != layoutInstance)
		{
			UnityEngine.Object.Destroy(layoutInstance);
		}
	}

	private void OnConfirmClick(GameObject obj)
	{
		doResult(true);
	}

	private void OnCancelClick(GameObject obj)
	{
		doResult(false);
	}

	/// <summary>
	/// SDKSender_Dev.ShowPay calls this right after AddComponent; nothing is shown until the 0.1 s
	/// Invoke fires LoadUI.
	/// </summary>
	public void SetPaymentInfo(string payCallbackAddress, double price, string billNo, string billTitle, string IAPId, string productId, string productUnits, string roleId, int serverId)
	{
		this.payCallbackAddress = payCallbackAddress;
		this.price = price;
		this.billNo = billNo;
		this.billTitle = billTitle;
		this.IAPId = IAPId;
		this.productId = productId;
		this.productUnits = productUnits;
		this.roleId = roleId;
		this.serverId = serverId;
		Invoke("LoadUI", 0.1f);
	}
}
