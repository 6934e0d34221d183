using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class SceneRulesTests
	{
		[Fact]
		public void ShadeNestsAndPutsTheFrontActorsBack()
		{
			GameHost.Reset();
			GameObject actor = new GameObject("actor"), body = new GameObject("BODY");
			body.transform.parent = actor.transform;
			GameObject mask = new GameObject("mask");
			ShadeControl ctrl = new GameObject("shade").AddComponent<ShadeControl>();
			ctrl.shade = mask;
			mask.SetActive(false);
			ShadeManager shade = new ShadeManager();

			shade.BeginShade(actor, ctrl);
			shade.BeginShade(actor, ctrl);
			Assert.Equal(LayersDefine.SpellFrontObject, body.layer);
			Assert.True(mask.activeSelf);
			shade.EndShade(ctrl);
			Assert.True(mask.activeSelf);
			shade.EndShade(ctrl);
			Assert.False(mask.activeSelf);
			Assert.Equal(LayersDefine.Default, body.layer);

			shade.BeginShade(actor, null);
			shade.ShadeActor(actor);
			Assert.Equal(LayersDefine.Default, actor.layer);
			shade.BringFront(actor);
			shade.Reset(ctrl);
			Assert.Equal(LayersDefine.Default, body.layer);
		}

		[Fact]
		public void ActorScaleIsTheBodyScaleTimesEverySlot()
		{
			GameHost.Reset();
			ActorAttr attr = new GameObject("actor").AddComponent<ActorAttr>();
			attr.bodyScale = 2f;
			Assert.Equal(2f, attr.scale);
			attr.ChangeScale(0, 1.5f);
			attr.ChangeScale(1, 0.5f);
			Assert.Equal(1.5f, attr.scale);
			attr.ChangeScaleNum(1);
			Assert.Equal(3f, attr.scale);
		}

		[Fact]
		public void ChildLookupsFindInactiveChildrenAndTrailingSlashes()
		{
			GameHost.Reset();
			GameObject root = new GameObject("_HELPER_ROOT"), mid = new GameObject("mid"), leaf = new GameObject("leaf");
			mid.transform.parent = root.transform;
			leaf.transform.parent = mid.transform;
			mid.SetActive(false);
			Assert.Same(leaf, GameObjectHelper.FindChildByName(root, "leaf"));
			Assert.Null(GameObjectHelper.FindDirectChildByName(root, "leaf"));
			Assert.Null(GameObjectHelper.FindChildByName(root, "none"));
			Assert.Same(root, GameObjectHelper.Find("_HELPER_ROOT/"));
			Assert.True(GameObjectHelper.IsContain(root, leaf));
			GameObjectHelper.ChangeLayer(root, 5);
			Assert.Equal(5, leaf.layer);
		}
	}
}
