/*
 * Starts the game and follows its start-up chain. After one simulated second the SDK is ready but
 * none of the four start events has fired. They then arrive in order within two more seconds, the
 * UI font and atlas are loaded, and Lua's UpdateCount grows once per 50 ms frame.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class BootTests
	{
		[Fact]
		public void StartRunsTheChainToTheLuaLoop()
		{
			GameHost.Start();
			List<string> fired = new List<string>();
			EventScope scope = Eventer.Create();
			foreach (string name in new[] { "CompanyLogoPlayFinish", "OBBRemoveUI", "OBBFileExisted", "ClearGameStartProgressBar" })
				scope.Listen(name, args => fired.Add(name));

			GameHost.Run(1.0f);
			Assert.True(SDKReceiver.IsSDKReady());
			Assert.Empty(fired);

			Assert.True(GameHost.RunUntil(() => fired.Contains("ClearGameStartProgressBar"), 2f));
			Assert.Equal(new[] { "CompanyLogoPlayFinish", "OBBRemoveUI", "OBBFileExisted", "ClearGameStartProgressBar" }, fired);
			Assert.NotNull(Singleton<UIRes>.Ins.defaultFont);
			Assert.NotNull(Singleton<UIRes>.Ins.bloodAtlas);

			double before = (double)Singleton<LuaManager>.Ins.DoString("return UpdateCount")[0];
			GameHost.Run(0.5f);
			double after = (double)Singleton<LuaManager>.Ins.DoString("return UpdateCount")[0];
			// Run(0.5f) steps ten 50 ms frames, hence the rise of 10.
			Assert.Equal(before + 10, after);
			scope.Destroy();
		}
	}
}
