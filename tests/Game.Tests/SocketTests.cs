/*
 * Boots the game and drives Lua's BaseSocketTask through BaseSocketManager against GameServer on
 * an IPv4 or IPv6 loopback listener, checking the code, body and body length passed to the
 * callback. A task dropped by BaseSocketManager.Reset never calls back. A host that cannot resolve
 * reports SL_LOCAL_NETWORK_DNS_FAIL, while Lua's UpdateCount keeps rising. The polling conditions
 * sleep 5 ms per check so socket work can progress between frames.
 */
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;
using static Game.Tests.GameHost;

namespace Game.Tests
{
	public class SocketTests
	{
		[Theory]
		[InlineData("127.0.0.1")]
		[InlineData("::1")]
		public void LuaSendsThroughTheSocketManagerAndGetsTheAnswer(string host)
		{
			GameHost.Boot();
			// Port 0 lets the operating system choose one; the chosen port is read back from
			// LocalEndpoint.
			TcpListener listener = new TcpListener(IPAddress.Parse(host), 0);
			listener.Start();
			GameServer.Run(listener);
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;

			// The Lua request 'ping\0\255' is 6 bytes: p, i, n, g, 0 and 255. The expected answer
			// has the same bytes, with #body equal to 6.
			Lua("task = BaseSocketTask() task:Init('" + host + "', " + port + ", 'ping\\0\\255', function(code, body, rest) answer = { code, body, #body } end) BaseSocketManager.Add(task)");
			Assert.True(GameHost.RunUntil(() => { Thread.Sleep(5); return Lua("return answer")[0] != null; }));
			Assert.Equal(new object[] { (double)BaseSocketTask.SL_LOCAL_NETWORK_OK, "ping\0\u00ff", 6.0 }, Lua("return answer[1], answer[2], answer[3]"));

			Lua("answer = nil task = BaseSocketTask() task:Init('127.0.0.1', " + port + ", 'x', function(code) answer = code end) BaseSocketManager.Add(task)");
			// The reset comes right after Add, and no callback arrives during the 0.5 s that
			// follow.
			BaseSocketManager.Reset();
			GameHost.Run(0.5f);
			Assert.Null(Lua("return answer")[0]);
			listener.Stop();
		}

		[Fact]
		public void AHostNameThatDoesNotResolveReportsDnsFailAndTheGameRunsOn()
		{
			GameHost.Boot();
			// The .invalid top-level domain never resolves.
			Lua("task = BaseSocketTask() task.RetryMax = 1 task:Init('no-such-host.invalid', 1, 'x', function(code) answer = code end) BaseSocketManager.Add(task)");
			Assert.True(GameHost.RunUntil(() => { Thread.Sleep(5); return Lua("return answer")[0] != null; }));
			Assert.Equal((double)BaseSocketTask.SL_LOCAL_NETWORK_DNS_FAIL, Lua("return answer")[0]);
			// Lua's UpdateCount must still grow after the failure, which shows the frame loop goes
			// on.
			double frames = (double)Lua("return UpdateCount")[0];
			GameHost.Run(0.5f);
			Assert.True((double)Lua("return UpdateCount")[0] > frames);
		}
	}
}
