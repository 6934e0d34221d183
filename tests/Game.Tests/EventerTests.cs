/*
 * Pins down how Eventer dispatches to scoped listeners. A parent scope and its child both receive
 * Fire's arguments, and the parent's Destroy removes both. A scope destroyed mid-dispatch is
 * skipped, while a listener added then waits for the next Fire. Removal made inside nested Fire
 * calls completes once the outermost call returns.
 */
using System.Collections.Generic;
using Xunit;

namespace Game.Tests
{
	public class EventerTests
	{
		[Fact]
		public void ChildScopesReachFireAndDestroyTakesOutTheirListeners()
		{
			List<string> calls = new List<string>();
			EventScope parent = Eventer.Create();
			EventScope child = parent.CreateChild();
			parent.Listen("EvtScope", args => calls.Add("parent"));
			child.Listen("EvtScope", args => calls.Add("child " + args[0]));

			Eventer.Fire("EvtScope", 7);
			Assert.Equal(new[] { "parent", "child 7" }, calls);

			calls.Clear();
			parent.Destroy();
			Eventer.Fire("EvtScope", 7);
			Assert.Empty(calls);
		}

		[Fact]
		public void RemovalDuringDispatchKeepsTheWalkAndAddedCallbacksWaitForTheNextFire()
		{
			List<string> calls = new List<string>();
			EventScope a = Eventer.Create(), b = Eventer.Create(), late = Eventer.Create();
			a.Listen("EvtDispatch", args =>
			{
				calls.Add("a");
				// b is destroyed before its turn, so this Fire skips it, while c, registered after
				// b, still runs.
				b.Destroy();
				late.Listen("EvtDispatch", x => calls.Add("late"));
			});
			b.Listen("EvtDispatch", args => calls.Add("b"));
			EventScope c = Eventer.Create();
			c.Listen("EvtDispatch", args => calls.Add("c"));

			Eventer.Fire("EvtDispatch");
			Assert.Equal(new[] { "a", "c" }, calls);

			calls.Clear();
			a.Destroy();
			Eventer.Fire("EvtDispatch");
			Assert.Equal(new[] { "c", "late" }, calls);
			c.Destroy(); late.Destroy();
		}

		[Fact]
		public void NestedFireCompletesRemovalAtTheLastLeave()
		{
			List<string> calls = new List<string>();
			EventScope first = Eventer.Create(), second = Eventer.Create();
			int depth = 0;
			first.Listen("EvtNest", args =>
			{
				calls.Add("first" + depth);
				// depth++ makes only the first call recurse; the inner call sees depth 1 and logs
				// first1.
				if (depth++ == 0)
				{
					second.Destroy();
					Eventer.Fire("EvtNest");
				}
			});
			second.Listen("EvtNest", args => calls.Add("second"));
			Eventer.Fire("EvtNest");
			Assert.Equal(new[] { "first0", "first1" }, calls);
			// Once the outer Fire returns, second's listener is gone from the event's list and
			// only first's remains.
			Assert.Single(Eventer.globe.eventTable["EvtNest"].events);
			first.Destroy();
		}
	}
}
