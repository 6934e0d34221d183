/*
 * Tests NGUI helpers after GameHost.Start or Boot: AddTexture with its parent, size, alpha and
 * position; NumUpManager's rising and fading labels until they are removed; ObjectTweenManager
 * scaling a clone and then notifying Lua; HelperSystem restoring a collider; and tab selection.
 * Objects are added under _ROOT/_UI_ROOT, and results are read from the managers' singleton
 * transforms.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The shared interface controls: textures from CommonTexture, floating numbers, object scale tweens.</summary>
	public class UIControlTests
	{
		[Fact]
		public void AddTextureAddsTheCommonTextureUnderThePanel()
		{
			GameHost.Start();
			GameObject panel = NGUITools.AddChild(GameObject.Find("_ROOT/_UI_ROOT"));
			panel.AddComponent<UIPanel>();

			GameObject go = UIHelper.AddTexture(panel, "Icon/Missing", 100, 50, 64, 32, 2, 1, 0, 0.5f);
			UITexture texture = go.GetComponent<UITexture>();
			Assert.Equal(panel.transform, go.transform.parent);
			Assert.Equal(new Vector2(64, 32), texture.localSize);
			Assert.Equal(0.5f, texture.alpha);
			Assert.Equal(new Vector3(-540, 410, 0), go.transform.localPosition);
		}

		[Fact]
		public void NumbersRiseOrFadeAndGoWhenTheirTweenEnds()
		{
			GameHost.Start();
			GameHost.Run(0.1f);
			Transform holder = NumUpManager.Ins.transform;
			// Four plays leave only two labels at first, with "x2" second. "+7" shows up later as
			// the one label left at 1.2 s, and none remain at 2.2 s.
			NumUpManager.PlayUpNum(0, 0, 0.5f, "+100", 0, 1, 24, 1, 0, 0);
			NumUpManager.PlayFadeNum(-0.3f, 0.1f, "x1", 9, 0, 1, 18, 1, 1, 1);
			NumUpManager.PlayFadeNum(-0.3f, 0.1f, "x2", 9, 0, 1, 18, 1, 1, 1);
			NumUpManager.PlayUpNum(0.2f, 0, 0.5f, "+7", 1, 1, 20, 0, 1, 0);
			Assert.Equal(2, holder.childCount);
			Assert.Equal("x2", holder.GetChild(1).GetComponent<UILabel>().text);

			GameHost.Run(0.5f);
			Transform rising = holder.GetChild(0);
			// After 0.5 s the rising label sits between 0.2 and 0.3 in y, and both labels are
			// about half faded.
			Assert.InRange(rising.position.y, 0.2f, 0.3f);
			Assert.InRange(rising.GetComponent<UILabel>().alpha, 0.4f, 0.6f);
			Assert.InRange(holder.GetChild(1).GetComponent<UILabel>().alpha, 0.4f, 0.6f);

			GameHost.Run(0.7f);
			Assert.Equal(1, holder.childCount);
			Assert.Equal("+7", holder.GetChild(0).GetComponent<UILabel>().text);
			GameHost.Run(1f);
			Assert.Equal(0, holder.childCount);
		}

		[Fact]
		public void PlayScaleScalesACloneInPlaceThenCallsLua()
		{
			LuaManager lua = GameHost.Boot();
			lua.DoString("AddListener('LuaCallback0', function(id) scaled = id end)");
			GameObject coin = NGUITools.AddChild(GameObject.Find("_ROOT/_UI_ROOT"));
			// The value 42 comes back later as the id passed to the Lua listener 'LuaCallback0'.
			ObjectTweenManager.PlayScale(coin, Vector3.one, new Vector3(2, 3, 1), 0.5f, 42, -1, 0);

			GameHost.Run(0.25f);
			// The tween works on a clone placed under ObjectTweenManager.Ins at local zero.
			Transform clone = ObjectTweenManager.Ins.transform.GetChild(0);
			Assert.Equal(Vector3.zero, clone.localPosition);
			// Halfway through, at 0.25 s of 0.5 s, x should be about 1.5 (from 1 to 2) and y about
			// 2 (from 1 to 3).
			Assert.InRange(clone.localScale.x, 1.3f, 1.7f);
			Assert.InRange(clone.localScale.y, 1.6f, 2.4f);
			Assert.True(GameHost.RunUntil(() => lua.DoString("return scaled")[0] != null, 1f));
			Assert.Equal(42.0, lua.DoString("return scaled")[0]);
			// After the callback the clone has been removed.
			Assert.Equal(0, ObjectTweenManager.Ins.transform.childCount);
		}

		[Fact]
		public void TheGuideRestoresAColliderBlockedTwice()
		{
			GameHost.Start();
			GameHost.Run(0.1f);
			BoxCollider col = NGUITools.AddChild(GameObject.Find("_ROOT/_UI_ROOT")).AddComponent<BoxCollider>();
			col.center = new Vector3(1, 2, 0);
			// Two blocks in a row followed by one revive must leave the center at its original (1,
			// 2, 0).
			HelperSystem.Ins.KillUICollider(null);
			HelperSystem.Ins.KillUICollider(null);
			HelperSystem.Ins.ReviveAllDiedCollider();
			Assert.Equal(new Vector3(1, 2, 0), col.center);
		}

		[Fact]
		public void TheSelectedTabIsTheGroupsActiveOneAndKeepsItsPressedSprite()
		{
			GameHost.Start();
			UITabSelectButton[] tabs = new UITabSelectButton[2];
			for (int i = 0; i < 2; i++)
			{
				GameObject go = NGUITools.AddChild(GameObject.Find("_ROOT/_UI_ROOT"));
				go.AddComponent<BoxCollider>();
				go.AddComponent<UISprite>().spriteName = "tab";
				tabs[i] = go.AddComponent<UITabSelectButton>();
				tabs[i].group = 7;
				tabs[i].pressedSprite = "tab_on";
			}
			UIHelper.SetTabButtonSelect(tabs[1].gameObject, true);
			Assert.Same(tabs[1], UITabSelectButton.GetActiveTabSelectButton(7));
			// Setting normalSprite after selection leaves the selected tab showing its pressed
			// sprite.
			tabs[1].normalSprite = "tab_off";
			Assert.Equal("tab_on", tabs[1].GetComponent<UISprite>().spriteName);
		}
	}
}
