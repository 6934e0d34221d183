/*
 * Runs a local login panel that reports its result to the SDK manager object the same way a native
 * SDK callback would. ShowLogin stores the auto-login flag and schedules LoadUI after a short
 * delay. LoadUI builds the panel from a prefab and shows either the manual login group or a
 * welcome group that logs in by itself after a pending delay. Both paths end in doLoginCallback,
 * which sends the result by SendMessage and then destroys this component. The last used id is kept
 * in PlayerPrefs, and the F and E keys in Update simulate a failed or a closed login.
 */
using UnityEngine;
using System;

/// <summary>
/// 测试SDK本地登陆界面
/// </summary>
public class DevSDK_LoginUI : MonoBehaviour
{
	private const string CALLBACK_GAMEOBJECT_NAME = "_ROOT/_MANAGER/_SDK_MANAGER"; // 每个平台 SDK 需要监听 Native Callback 的 Game Object 的路径
	/// <summary>
	/// Seconds used both before LoadUI runs and before the login result is sent after a click.
	/// </summary>
	private const float DEBUG_DELAY = 0.1f;
	/// <summary>
	/// Seconds the welcome group stays visible before doAutoLoginCallback fires.
	/// </summary>
	private const float AUTO_LOGIN_PENDING = 2.5f;
	
	private GameObject layoutInstance;
	private GameObject groupLogin; // Panel of login.
	private UIInput inputId; // Edit box for userid.
	private UIButton btnLogin; // Login button.
	private GameObject groupAutoLogin; // Panel of Auto logic.
	private UILabel labelAutoLogin; // Label of "Welcome, xxxxxx".
	private GameObject btnRelogin; // Relogin button
	
	private string id;
	/// <summary>
	/// Set by the F key; when true, doLoginCallback sends Dev_Login_Failed instead of the id.
	/// </summary>
	private bool loginFailed;
	/// <summary>
	/// Set by the E key; when true, doLoginCallback sends nothing.
	/// </summary>
	private bool loginClose;
	private bool noAutoLogin;

	/// <summary>
	/// 控制是否取消自动登录
	/// </summary>
	private bool autoLoginCancelled;

	/// 发送 SDK Message
	private void sendSdkMessage(string funcName, string param)
	{
		// If the manager object is missing, the message is dropped; DontRequireReceiver also
		// avoids an error when no method of that name exists.
		GameObject go = GameObjectHelper.Find( CALLBACK_GAMEOBJECT_NAME );
		if( null != go )
		{
			go.SendMessage( funcName, param, SendMessageOptions.DontRequireReceiver );
		}
	}

	/// <summary>
	/// 根据名字获取组件
	/// </summary>
	/// <returns>The component by name.</returns>
	/// <param name="name">Name.</param>
	/// <typeparam name="T">The 1st type parameter.</typeparam>
	private T GetComponentByName<T>(string name) where T : Component
	{
		// Returns null when the child is absent or lacks a T, and LoadUI uses the results
		// directly, so the prefab is expected to contain each name it asks for.
		GameObject child = GameObjectHelper.FindChildByName (layoutInstance, name);
		if (child) 
		{
			return child.GetComponent<T>();
		}
		return null;
	}

	/// <summary>
	/// 加载UI组件
	/// </summary>
	bool LoadUI()
	{
		GameObject prefab = ResourceMgr.Load(UIDefine.DEV_SDK_LOGIN_PREFAB) as GameObject;
		GameObject uiRoot = GameObject.Find("_ROOT/_UI_ROOT");
		// The panel root is kept so every login path can destroy the whole panel in one call.
		layoutInstance = NGUITools.AddChild (uiRoot, prefab);
		
		groupLogin = GameObjectHelper.FindChildByName (layoutInstance, "LoginGroup");
		inputId = GetComponentByName<UIInput>("InputUserName");
		btnLogin = GetComponentByName<UIButton>("ButtonLogin");
		
		//PanelAutoLogin
		groupAutoLogin = GameObjectHelper.FindChildByName (layoutInstance, "AutoLoginGroup");
		labelAutoLogin = GetComponentByName<UILabel>("AutoLoginLabel");
		btnRelogin = GameObjectHelper.FindChildByName (layoutInstance, "ButtonRelogin");

		//btnLogin events
		UIEventListener.Get(btnLogin.gameObject).onClick = OnLoginClick;
		// Binding onSubmit as well lets the submit action in the input start the same login as a
		// click.
		UIEventListener.Get (btnLogin.gameObject).onSubmit = OnLoginClick;
		
		//btnRelogin events
		UIEventListener.Get (btnRelogin).onClick = OnReloginClick;
		
		string lastUserName = PlayerPrefs.GetString("LastLoginUserName");
		// A stored name alone does not start auto-login: with "abc" stored and noAutoLogin false
		// the welcome group shows and logs in after 2.5 s, while with noAutoLogin true the login
		// group shows with "abc" prefilled.
		if (lastUserName.Length > 0) 
		{
			id = lastUserName;
			inputId.value = lastUserName;
			if (noAutoLogin == false)
			{
				//PanelAutoLogin.label
				labelAutoLogin.text = string.Format ("[bb8844][b]欢迎回来[/b][-]\n[ffffff]{0}[-]", lastUserName);
				NGUITools.SetActiveSelf (groupAutoLogin, true);
				// Invoke looks the method up by its string name, so renaming doAutoLoginCallback
				// would silently stop auto-login.
				Invoke ("doAutoLoginCallback", AUTO_LOGIN_PENDING);
			} 
			else
			{
				NGUITools.SetActiveSelf (groupLogin, true);
			}
		} 
		else
		{
			NGUITools.SetActiveSelf (groupLogin, true);
		}
		
		GameObject bg = GameObjectHelper.FindChildByName (layoutInstance, "Background");
		if( bg != null )
		{
			UIEventListener.Get( bg ).onClick = delegate(GameObject go) {
				// “等待时点击整个界面”等同于 “等待过程中点击按钮”，能够降低用户认知成本
				if (groupAutoLogin.activeSelf)
				{
					doAutoLoginCallback();
				}
			};
		}

		return true;
	}
	
	void doLoginCallback()
	{
		if (loginClose == false)
		{
			if (loginFailed == false)
			{
				sendSdkMessage("Dev_Login", id);
			}
			else
			{
				sendSdkMessage("Dev_Login_Failed", string.Empty);
			}
			Destroy(this);
		}
	}
	
	void doAutoLoginCallback()
	{
		// 如果之前点击了取消登录，那么这里直接返回
		if( autoLoginCancelled )
		{
			// The component stays alive here, so the login has to finish through OnLoginClick.
			return;
		}
		
		if (null != layoutInstance)
		{
			Destroy(layoutInstance);
		}
		
		doLoginCallback ();
	}
	
	void OnLoginClick(GameObject obj)
	{
		// 获取输入 id 信息
		id = inputId.value;
		// An empty input falls back to the device identifier, so an id is never empty.
		if (id.Length == 0) 
		{
			id = SystemInfo.deviceUniqueIdentifier;
		}
		
		// Saved before the callback so the next run can offer auto-login for this id.
		PlayerPrefs.SetString ("LastLoginUserName", id);
		
		if (null != layoutInstance) 
		{
			Destroy (layoutInstance);
		}
		
		// 增加延时，使界面按钮的点击动画可以完整播放
		Invoke ("doLoginCallback", DEBUG_DELAY);
	}
	
	/// <summary>
	/// Setting the flag makes the still pending auto-login Invoke return without effect.
	/// </summary>
	void OnReloginClick(GameObject obj)
	{
		// 之前点击了取消登录 
		autoLoginCancelled = true;
		
		// Show login panel
		NGUITools.SetActiveSelf (groupAutoLogin, false);
		NGUITools.SetActiveSelf (groupLogin, true);
	}
	
	/// <summary>
	/// 注册登录回调
	/// </summary>
	public void ShowLogin(bool noAutoLogin)
	{
		this.noAutoLogin = noAutoLogin;
		Invoke("LoadUI", DEBUG_DELAY);
	}

	// Update is called once per frame
	void Update () 
	{
		// test failure
		if( Input.GetKeyDown(KeyCode.F) )
		{
			// Only marks the failure; it takes effect when doLoginCallback next runs.
			loginFailed = true;
		}
		else if( Input.GetKeyDown(KeyCode.E) )
		{
			// Set before destroying so any scheduled callback sends no result.
			loginClose = true;
			if (null != layoutInstance)
			{
				Destroy(layoutInstance);
			}
			Destroy(this);
		}
	}
}
