/*
 * Drives the Dev SDK login and payment panels on the editor platform, and the account entry,
 * register and change-password panels on iPhone. Each action finds an NGUI object by its scene
 * path, sets an input value or sends OnClick, then runs the engine for a short time. Boot clears
 * the login state that SDKReceiver keeps across tests and adds Lua listeners that append "name
 * argument" strings to a Lua table. Fired waits until enough entries are there, then empties the
 * table, so each assertion sees only the events since the previous call. xUnit creates a new
 * instance for every test, so each test gets its own directory and loopback listener, and Dispose
 * removes them afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;
using static Game.Tests.GameHost;

namespace Game.Tests
{
	/// <summary>The Dev SDK's panels (editor) and the account panels (iOS), against the servers' stand-in reached through the proxy.</summary>
	public class SdkTests : IDisposable
	{
		/// <summary>
		/// Scene paths of the panel clones. Child names are appended to them directly, which is why
		/// each one ends in a slash.
		/// </summary>
		const string DevLogin = "_ROOT/_UI_ROOT/PanelDevSDKLogin(Clone)/";
		const string DevPay = "_ROOT/_UI_ROOT/PanelDevSDKPayment(Clone)/";
		const string Entry = "_ROOT/_UI_ROOT/PanelAccountEntry(Clone)/";
		const string NewAccount = "_ROOT/_UI_ROOT/PanelNewAccount(Clone)/";
		const string ModifyPwd = "_ROOT/_UI_ROOT/PanelModifyPwd(Clone)/";
		/// <summary>
		/// The suffix gives this class a directory of its own next to GameHost.Root. Dispose
		/// deletes it recursively.
		/// </summary>
		readonly string root = GameHost.Root + "-sdk";
		/// <summary>
		/// Port 0 lets the operating system choose a free port.
		/// </summary>
		readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);

		public SdkTests() { GameHost.ServeCdn(root, listener); }

		public void Dispose()
		{
			listener.Stop();
			Directory.Delete(root, true);
		}

		/// <summary>
		/// Sets UIInput.value directly rather than typing keys. GameObject.Find returns null for a
		/// wrong or inactive path, so a bad path throws NullReferenceException on this line.
		/// </summary>
		static void Type(string path, string value) { GameObject.Find(path).GetComponent<UIInput>().value = value; }
		/// <summary>
		/// SendMessage calls OnClick on every component of the object that has one. No raycast is
		/// involved, so colliders and overlapping panels have no effect on the click.
		/// </summary>
		static void Click(string path) { GameObject.Find(path).SendMessage("OnClick"); }

		/// <summary>
		/// The two password fields are set separately so that tests can enter a mismatched pair.
		/// </summary>
		static void Register(string name, string password1, string password2)
		{
			Type(NewAccount + "Username", name);
			Type(NewAccount + "Password1", password1);
			Type(NewAccount + "Password2", password2);
			Click(NewAccount + "ButtonRegister");
		}

		static void ModifyPassword(string old, string new1, string new2)
		{
			Type(ModifyPwd + "OldPassword", old);
			Type(ModifyPwd + "NewPassword1", new1);
			Type(ModifyPwd + "NewPassword2", new2);
			Click(ModifyPwd + "ButtonTrue");
		}

		/// <summary>Boots with SDKReceiver as a new process has it (its statics outlive Engine.Reset); Lua notes the SDK's events.</summary>
		static void Boot(RuntimePlatform platform)
		{
			GameHost.Boot(platform: platform);
			// Listeners do not exist yet at this point, so any event this logout raises straight
			// away is not recorded.
			SDKReceiver.OnLogout(string.Empty, gameLogout: false);
			// Listeners do not exist yet at this point, so any event this logout raises straight
			// away is not recorded. When an event has no argument, the listener records the
			// current login token instead; a logout therefore shows up as "SDKUserLogout OFFLINE".
			Lua("Fired = {} for _, n in ipairs({'SDKUserLogin', 'SDKUserLogout', 'RechargePending', 'RechargeFailed', 'ShowAlertOSD', 'ShowConfigAlertOSD', 'RensaVoBindSuccess'}) do " +
				"AddListener(n, function(a) table.insert(Fired, n .. ' ' .. tostring(a or SDKReceiver.GetLoginToken(false))) end) end");
		}

		/// <summary>The events Lua heard ("name argument", the login token when there is none), once count have come.</summary>
		static List<string> Fired(int count = 0)
		{
			// Lua numbers come back as double. With the default count of 0 the condition holds at
			// once, so Fired() only collects what is already there.
			Assert.True(GameHost.RunUntilServed(() => (double)Lua("return #Fired")[0] >= count, 40f));
			// Resetting the table inside the same chunk means the next call sees only newer
			// events.
			string fired = (string)Lua("local f = table.concat(Fired, '|') Fired = {} return f")[0];
			// "".Split('|') yields one empty string, so an empty result is turned into an empty
			// list explicitly.
			return fired.Length == 0 ? new List<string>() : new List<string>(fired.Split('|'));
		}

		static void ShowDevLogin()
		{
			SDKSender.ShowLogin(false);
			// The 0.2 s run lets the panel instantiate before its children are looked up.
			GameHost.Run(0.2f);
		}

		static void DevLogIn(string name)
		{
			ShowDevLogin();
			Type(DevLogin + "LoginGroup/InputUserName", name);
			Click(DevLogin + "LoginGroup/ButtonLogin");
			GameHost.Run(0.2f);
		}

		/// <summary>Opens the account panel on the SDK manager, as the game's Lua does.</summary>
		static void ShowAccountEntry()
		{
			// Every call adds another component. The 0.1 s run gives it time to build the panel
			// or, when an account is saved, to log in by itself.
			GameObject.Find("_ROOT/_MANAGER/_SDK_MANAGER").AddComponent<EvvorioSDK_LoginUI>();
			GameHost.Run(0.1f);
		}

		[Fact]
		public void DevSdkLogsATypedNameInAndTheRememberedNameByItself()
		{
			Boot(RuntimePlatform.WindowsEditor);
			DevLogIn("alice");
			Assert.Equal(new[] { "SDKUserLogin alice" }, Fired());
			Assert.Null(GameObject.Find("_ROOT/_UI_ROOT/PanelDevSDKLogin(Clone)"));
			Assert.True(SDKSender.IsSessionVaild());
			Assert.Equal("alice", SDKReceiver.GetLoginToken(false));
			// After PrepareRelogin the token reads "OFFLINE", but the name stays remembered for
			// the auto-login label checked below.
			Assert.True(SDKReceiver.PrepareRelogin());
			Assert.Equal("OFFLINE", SDKReceiver.GetLoginToken(false));

			ShowDevLogin();
			Assert.Contains("alice", GameObject.Find(DevLogin + "AutoLoginGroup/AutoLoginLabel").GetComponent<UILabel>().text);
			// Nothing fires within 2 s, yet a login has fired by 2.6 s. The automatic login
			// therefore comes somewhere between those two times.
			GameHost.Run(2f);
			Assert.Empty(Fired());
			GameHost.Run(0.6f);
			Assert.Equal(new[] { "SDKUserLogin alice" }, Fired());

			ShowDevLogin();
			// ButtonRelogin stops the automatic login: 3 s pass with no event. A blank name then
			// logs in as the device's unique identifier.
			Click(DevLogin + "AutoLoginGroup/ButtonRelogin");
			GameHost.Run(3f);
			Assert.Empty(Fired());
			Type(DevLogin + "LoginGroup/InputUserName", "");
			Click(DevLogin + "LoginGroup/ButtonLogin");
			GameHost.Run(0.2f);
			Assert.Equal(new[] { "SDKUserLogin " + SystemInfo.deviceUniqueIdentifier }, Fired());
		}

		[Fact]
		public void DevSdkLogOutShowsTheNamePanelWithoutAutoLogIn()
		{
			Boot(RuntimePlatform.WindowsEditor);
			DevLogIn("alice");
			// After logout, the panel opens without its auto-login group and with "alice" already
			// in the name field.
			SDKSender.Logout();
			Assert.False(SDKSender.IsSessionVaild());
			ShowDevLogin();
			Assert.Null(GameObject.Find(DevLogin + "AutoLoginGroup"));
			Assert.Equal("alice", GameObject.Find(DevLogin + "LoginGroup/InputUserName").GetComponent<UIInput>().value);
			// A click on the background does not close the name panel, which is still present 3 s
			// later.
			Click(DevLogin + "Background");
			GameHost.Run(3f);
			Assert.NotNull(GameObject.Find(DevLogin + "LoginGroup"));
			// Shows the login from DevLogIn, then the logout, which carried no argument and so
			// recorded the token "OFFLINE".
			Assert.Equal(new[] { "SDKUserLogin alice", "SDKUserLogout OFFLINE" }, Fired());
		}

		[Fact]
		public void DevSdkPaymentConfirmedPostsTheRechargeAndIsPendingCancelledFails()
		{
			Boot(RuntimePlatform.WindowsEditor);
			List<string> log = new List<string>();
			// The callback catches every Unity log message. The answer to the payment post is
			// checked through these messages.
			Application.RegisterLogCallback((text, stack, type) => log.Add(text));
			SDKSender.SendSDKCommand("SetGameServerAddress", "game.example");
			// The second argument, the bill id, is what DescLabel must contain.
			SDKSender.ShowPay(6, "BILL-1", "60 gems", "gems_60", "101", "60", "role-7", 3, "0", "gem");
			GameHost.Run(0.2f);
			Assert.Contains("BILL-1", GameObject.Find(DevPay + "DescLabel").GetComponent<UILabel>().text);
			Click(DevPay + "ButtonConfirm");
			// Short frames while the post is answered: the panel's component, and its post, go at 0.2 s.
			string answer = "PayCallback:{\"status\":1,\"msg\":\"unpaid\"}";
			// Each round sleeps 20 ms of wall time and steps only 1 ms of game time. The limit is
			// about 3 s of real time but just 0.15 s of game time, which keeps the panel alive
			// until the answer arrives.
			for (int i = 0; i < 150 && !log.Contains(answer); i++)
			{
				Thread.Sleep(20);
				Engine.Step(0.001f);
			}
			// The callback is removed so the closure and list do not keep collecting after this
			// point.
			Application.RegisterLogCallback(null);
			Assert.Contains(answer, log);
			GameHost.Run(0.3f);

			SDKSender.ShowPay(6, "BILL-2", "60 gems", "gems_60", "101", "60", "role-7", 3, "0", "gem");
			GameHost.Run(0.2f);
			// Cancelling the second payment closes the panel. The events show RechargePending 1
			// from the confirmed payment and RechargeFailed 0 from the cancelled one.
			Click(DevPay + "ButtonCancel");
			GameHost.Run(0.3f);
			Assert.Null(GameObject.Find("_ROOT/_UI_ROOT/PanelDevSDKPayment(Clone)"));
			Assert.Equal(new[] { "RechargePending 1", "RechargeFailed 0" }, Fired());
		}

		[Fact]
		public void AccountRegistersLogsInAndTheSavedAccountLogsInByItself()
		{
			Boot(RuntimePlatform.IPhonePlayer);
			ShowAccountEntry();
			Click(Entry + "ButtonRegister");
			GameHost.Run(0.1f);
			// Registering logs the account in at once, as the three expected events show.
			Register("carol", "pw1&a", "pw1&a");
			Click(NewAccount + "ButtonCancel");
			Assert.Equal(new[] { "ShowAlertOSD register success", "SDKUserLogin 100001", "ShowConfigAlertOSD MOBYGAME_HIT_LOGIN_SUCCESS" }, Fired(3));
			Assert.Null(GameObject.Find("_ROOT/_UI_ROOT/PanelAccountEntry(Clone)"));

			// SwitchAccount logs out, so the next batch opens with "SDKUserLogout OFFLINE". The
			// reopened panel is prefilled with "carol".
			Eventer.Fire("SwitchAccount");
			ShowAccountEntry();
			Assert.Equal("carol", GameObject.Find(Entry + "UsernameBox").GetComponent<UIInput>().value);
			// A wrong password gives an alert and no login.
			Type(Entry + "PasswordBox", "pw1&b");
			Click(Entry + "ButtonLogin");
			Assert.Equal(new[] { "SDKUserLogout OFFLINE", "ShowAlertOSD wrong password" }, Fired(2));
			Type(Entry + "PasswordBox", "pw1&a");
			Click(Entry + "ButtonLogin");
			Assert.Equal(new[] { "SDKUserLogin 100001", "ShowConfigAlertOSD MOBYGAME_HIT_LOGIN_SUCCESS" }, Fired(2));

			// With an account saved, opening the panel logs in with no clicks.
			ShowAccountEntry();
			Assert.Equal(new[] { "SDKUserLogin 100001", "ShowConfigAlertOSD MOBYGAME_HIT_LOGIN_SUCCESS" }, Fired(2));
		}

		[Fact]
		public void AccountGuestLogsInBindsAndChangesThePassword()
		{
			Boot(RuntimePlatform.IPhonePlayer);
			ShowAccountEntry();
			// Fast start opens the guest dialog, and confirming it logs in as a guest.
			Click(Entry + "ButtonaFastStart");
			Click(Entry + "GuestDialog/btnUseGuestMode");
			Assert.Equal(new[] { "SDKUserLogin 100001", "ShowConfigAlertOSD MOBYGAME_HIT_LOGIN_SUCCESS" }, Fired(2));
			Assert.True(SDKReceiver.IsGuestMode());

			// Once logged in as a guest, the register panel binds the guest to the new name rather
			// than creating a separate account.
			Eventer.Fire("GuestBindAccount");
			GameHost.Run(0.1f);
			Register("dave", "pw2", "pw2");
			Assert.Equal(new[] { "RensaVoBindSuccess 100001" }, Fired(1));
			Assert.False(SDKReceiver.IsGuestMode());
			Assert.Equal("dave", SDKReceiver.GetSdkAccountName());

			Eventer.Fire("ModifyPwdAccount");
			GameHost.Run(0.1f);
			ModifyPassword("pw2", "pw3", "pw3");
			Assert.Equal(new[] { "ShowAlertOSD password changed" }, Fired(1));

			// The login after switching uses "pw3", which proves the change of password took
			// effect.
			Eventer.Fire("SwitchAccount");
			ShowAccountEntry();
			Type(Entry + "PasswordBox", "pw3");
			Click(Entry + "ButtonLogin");
			Assert.Equal(new[] { "SDKUserLogout OFFLINE", "SDKUserLogin 100001", "ShowConfigAlertOSD MOBYGAME_HIT_LOGIN_SUCCESS" }, Fired(3));
		}

		[Fact]
		public void AccountPanelsCheckTheirFieldsBeforeAsking()
		{
			Boot(RuntimePlatform.IPhonePlayer);
			ShowAccountEntry();
			// Each failing action below adds exactly one alert, in the order of the list. Here,
			// empty fields give ACCOUNT_OR_PASSWORD_EMPTY, both for login and for register.
			Click(Entry + "ButtonLogin");
			Click(Entry + "ButtonRegister");
			GameHost.Run(0.1f);
			Click(NewAccount + "ButtonRegister");
			// "ab" is too short, yet the mismatch alert comes first, so the two passwords are
			// compared before lengths are checked.
			Register("ab", "pw1", "pw9");
			Type(NewAccount + "Password2", "pw1");
			Click(NewAccount + "ButtonRegister");
			Click(NewAccount + "ButtonCancel");
			GameHost.Run(0.1f);
			Eventer.Fire("GuestBindAccount");
			GameHost.Run(0.1f);
			// This bind fails with MOBYGAME_HIT_PASSPORTID_INVALID because no guest login has
			// taken place.
			Register("dave", "pw2", "pw2");

			Eventer.Fire("ModifyPwdAccount");
			GameHost.Run(0.1f);
			// With no passport id stored, the password change stops at
			// RENSAVO_HIT_PASSPORTID_INVALID.
			Click(ModifyPwd + "ButtonTrue");
			// Storing a passport id gets past that check. The empty fields then give
			// NEW_AND_OLD_PASSWORD, a pw3/pw4 pair gives CHECK_2PASSWORD, and the old password "p"
			// gives SHORT.
			EvvorioHelper.SaveConfig("passportid", "100001");
			Click(ModifyPwd + "ButtonTrue");
			ModifyPassword("pw2", "pw3", "pw4");
			Type(ModifyPwd + "NewPassword2", "pw3");
			Type(ModifyPwd + "OldPassword", "p");
			Click(ModifyPwd + "ButtonTrue");
			// Time for an answer, had a check let a request through.
			GameHost.RunUntilServed(() => false, 0.5f);
			Assert.Equal(new[]
			{
				"ShowConfigAlertOSD MOBYGAME_HIT_ACCOUNT_OR_PASSWORD_EMPTY", "ShowConfigAlertOSD MOBYGAME_HIT_ACCOUNT_OR_PASSWORD_EMPTY",
				"ShowConfigAlertOSD MOBYGAME_HIT_CHECK_2PASSWORD", "ShowConfigAlertOSD MOBYGAME_HIT_ACCOUNT_ORPASSWORD_SHORT",
				"ShowConfigAlertOSD MOBYGAME_HIT_PASSPORTID_INVALID",
				"ShowConfigAlertOSD RENSAVO_HIT_PASSPORTID_INVALID", "ShowConfigAlertOSD RENSAVO_HIT_NEW_AND_OLD_PASSWORD",
				"ShowConfigAlertOSD RENSAVO_HIT_CHECK_2PASSWORD", "ShowConfigAlertOSD RENSAVO_HIT_ACCOUNT_ORPASSWORD_SHORT",
			}, Fired());
			// Both panels stay open because no check let a request through.
			Assert.NotNull(GameObject.Find(NewAccount + "Username"));
			Assert.NotNull(GameObject.Find(ModifyPwd + "OldPassword"));
		}
	}
}
