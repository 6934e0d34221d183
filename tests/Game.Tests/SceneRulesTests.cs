/*
 * Tests battle features of the player's scene on a copy of the game's assets with Resources/Check
 * added: a body with a collider, hit point and highlighted mesh, a particle and line fx, an empty
 * sound, a mother-ship panel and an empty lightmap. CheckAssets is built once for the class;
 * Battle boots on it, tilts the scene camera to 45 degrees, enters the scene and the battle. Add
 * places a type-7 actor whose settings are fixed except camp, x, z and sequence, and Actor, Pos
 * and Near read actors back and compare their positions. Lua globals are read through
 * GameHost.Lua, imported statically.
 */
using System.IO;
using System.Collections.Generic;
using LuaInterface;
using UnityEngine;
using Xunit;
using static Game.Tests.GameHost;

namespace Game.Tests
{
	/// <summary>
	/// The battle jobs in the player's scene, run on a copy of Assets with a body, an fx, a lightmap, a
	/// sound and a mother-ship panel of the tests' own (scene content the game does not ship).
	/// </summary>
	public class SceneRulesTests
	{
		/// <summary>
		/// A static initializer, so MakeAssets runs once and every test that boots on CheckAssets
		/// shares the folder.
		/// </summary>
		static readonly string CheckAssets = MakeAssets();

		static string MakeAssets()
		{
			string dir = GameHost.Root + "-assets";
			foreach (string f in Directory.GetFiles(GameHost.Assets, "*", SearchOption.AllDirectories))
			{
				// The relative path keeps each file's subfolders under the new root.
				string to = Path.Combine(dir, Path.GetRelativePath(GameHost.Assets, f));
				Directory.CreateDirectory(Path.GetDirectoryName(to));
				// Overwriting replaces files left in the folder from an earlier run.
				File.Copy(f, to, true);
			}
			string check = Path.Combine(dir, "Resources", "Check");
			Directory.CreateDirectory(check);
			// The collider reaches from y 0 to 2 (centre 1, size 2), p_hit sits at height 1, and
			// the mesh carries the highlighting tag the look tests use.
			File.WriteAllText(Path.Combine(check, "Body.prefab"), "<GameObject><Animator/><BoxCollider center='0,1,0' size='1,2,1'/>" +
				"<GameObject name='p_hit'><Transform localPosition='0,1,0'/></GameObject>" +
				"<GameObject name='mesh'><SkinnedMeshRenderer/><ActorHighLightingTag/></GameObject></GameObject>");
			File.WriteAllText(Path.Combine(check, "Fx.prefab"), "<GameObject><ParticleSystem/><LineRenderer/></GameObject>");
			// An empty file is enough: the sound test checks only the source's maxDistance.
			File.WriteAllText(Path.Combine(check, "Hit.wav"), "");
			// The panel the fighter test instantiates, with a child camera 50 units back on z.
			File.WriteAllText(Path.Combine(check, "PanelMotherShip.prefab"), "<GameObject name='PanelMotherShip'><GameObject name='renleimujian_G'/>" +
				"<GameObject name='PanelMotherShip_Camera'><Camera/><Transform localPosition='0,0,-50'/></GameObject></GameObject>");
			Directory.CreateDirectory(Path.Combine(dir, "Resources", "Chunk", "Lightmap"));
			// Read by AddLightmapping with the name "Test" in the camera test.
			File.WriteAllText(Path.Combine(dir, "Resources", "Chunk", "Lightmap", "Test_Lightmap.png"), "");
			return dir;
		}

		static GameObject Actor(int id) { return ActorManager.Ins.GetActor(id); }
		static Vector3 Pos(int id) { return Actor(id).transform.position; }
		/// <summary>
		/// The tolerance is 0.01, and the message shows both vectors on failure.
		/// </summary>
		static void Near(Vector3 expected, Vector3 actual) { Assert.True(Vector3.Distance(expected, actual) < 0.01f, expected + " != " + actual); }

		static int Add(int camp, float x, float z, int sequence = 1)
		{
			// Only camp, x, z and sequence vary; GetActorTypeId returns the 7 given here.
			return ActorManager.Ins.AddActor("Check/Body", 7, x, 0, z, camp, 1, 0.5f, 8, 120, 1, 1, true, false, sequence, 1, 0, 0, 0, 50, 2);
		}

		/// <summary>Boots the game and enters a battle, the scene camera looking down at 45 degrees.</summary>
		static void Battle()
		{
			GameHost.Boot(CheckAssets);
			// Set before Enter, which the last camera test shows takes the camera's rotation on
			// each entry.
			SceneManager.Ins.sceneCamera.transform.rotation = Quaternion.Euler(45, 0, 0);
			SceneManager.Ins.Enter();
			ActorManager.Ins.EnterBattle();
		}

		[Fact]
		public void ActorsComeFromTheSceneTemplateAndGoOnShutdown()
		{
			Battle();
			// AddDummy(3, 2, 3, 0.5f) stands at (3, 0.5, 3): the first and third arguments give x
			// and z, the last the height.
			int a = Add(1, 0, 0), b = Add(0, 2, 0), d = ActorManager.Ins.AddDummy(3, 2, 3, 0.5f);
			Assert.Equal(new Vector3(3, 0.5f, 3), Pos(d));
			Assert.Equal(new List<int> { a }, ActorManager.Ins.GetActorsByCamp(1));
			Assert.Equal(7, ActorManager.Ins.GetActorTypeId(b));

			// A dead actor stays in the manager, marked not alive and with its GROUND child
			// hidden.
			ActorManager.Ins.ActorDie(a);
			Assert.False(Actor(a).GetComponent<ActorAttr>().alive);
			Assert.False(Actor(a).transform.Find("GROUND").gameObject.activeSelf);
			GameObject dummy = Actor(d);
			ActorManager.Ins.DestroyActor(b);
			ActorManager.Ins.DestroyActor(d);
			// The next dummy reuses the destroyed dummy's object, while b is gone after a frame,
			// leaving a as the one actor counted.
			Assert.Same(dummy, Actor(ActorManager.Ins.AddDummy(0, 0, 0, 0)));
			GameHost.Run(0.1f);
			Assert.Null(Actor(b));
			Assert.Equal(1, ActorManager.Ins.GetActorCount());

			// Shutdown removes every actor, and ids start again from 1.
			Eventer.Fire("GameShutdown");
			GameHost.Run(0.1f);
			Assert.Equal(0, ActorManager.Ins.GetActorCount());
			Assert.Equal(1, Add(1, 0, 0));
		}

		[Fact]
		public void TheFollowPointFollowsTheBattleState()
		{
			Battle();
			// lead stands at x 20, near at 18 and far at 1; their centre is (20 + 18 + 1) / 3 =
			// 13.
			int lead = Add(1, 20, 0, 1), near = Add(1, 18, 0, 2), far = Add(1, 1, 0, 3), foe = Add(0, 14, 0);
			Assert.Same(Actor(lead), ActorManager.Ins.GetFollowActor());
			Near(new Vector3(13, 0, 0), ActorManager.Ins.GetFriendActorCenter());

			// Before the battle state the follow point is the lead's position, x 20.
			Eventer.Fire("HerosPrepareBattle");
			Assert.Equal(new Vector3(20, 0, 0), ActorManager.Ins.GetFollowPoint(10));
			// The second HerosPrepareBattle comes after the state change, and the awakened AI
			// makes the foe count.
			Eventer.Fire("EnterBattleState");
			Eventer.Fire("HerosPrepareBattle");
			Assert.Equal(ActorManager.BS_BATTLE, ActorManager.Ins.GetBattleState());
			foreach (int id in new[] { lead, near, far, foe }) Actor(id).GetComponent<ActorControl>().SetAIAwake(true);
			// With the foe at 14 the point lies halfway to the leader: (20 + 14) / 2 = 17.
			Assert.Equal(new Vector3(17, 0, 0), ActorManager.Ins.GetFollowPoint(10));
			ActorManager.Ins.ActorDie(lead);
			Assert.Same(Actor(near), ActorManager.Ins.GetFollowActor());
			// After the lead dies near follows, giving (18 + 14) / 2 = 16.
			Assert.Equal(new Vector3(16, 0, 0), ActorManager.Ins.GetFollowPoint(10));
			Eventer.Fire("LeaveBattleState");
			// Outside the battle state the point falls back to the follow actor, x 18.
			Assert.Equal(new Vector3(18, 0, 0), ActorManager.Ins.GetFollowPoint(10));

			// After the mission is complete, entering the battle state gives BS_OVER and the
			// follow point is zero.
			Eventer.Fire("GamePlayMissionComplete");
			Eventer.Fire("EnterBattleState");
			Assert.Equal(ActorManager.BS_OVER, ActorManager.Ins.GetBattleState());
			Assert.Equal(Vector3.zero, ActorManager.Ins.GetFollowPoint(10));
		}

		[Fact]
		public void LuaGetsTheMovedActorsEveryFourthLogicStepOfABattle()
		{
			Battle();
			// Steps of 0.07 seconds; a's transform is moved while b's is left alone.
			int a = Add(1, 0, 0), b = Add(1, 2, 0);
			Actor(a).transform.position = new Vector3(0.2f, 0, 0);
			for (int i = 0; i < 3; i++) Engine.Step(0.07f);
			// No entry for b after three steps.
			Assert.Null(Lua("return ActorPositions[" + b + "]")[0]);
			// After the fourth step b's (2, 0, 0) is in ActorPositions, while a, whose transform
			// alone was moved, still has none.
			Engine.Step(0.07f);
			Assert.Equal(new object[] { 2.0, 0.0, 0.0 }, Lua("local p = ActorPositions[" + b + "] return p[1], p[2], p[3]"));
			Assert.Null(Lua("return ActorPositions[" + a + "]")[0]);

			// A replay-mode position of (5, 0, 1) reaches Lua after another four steps, and the y
			// rotation is applied to the transform.
			ActorManager.Ins.SetActorPosInReplayMode(a, 5, 0, 1);
			ActorManager.Ins.SetActorRotationY(a, 90);
			for (int i = 0; i < 4; i++) Engine.Step(0.07f);
			Assert.Equal(new object[] { 5.0, 1.0 }, Lua("local p = ActorPositions[" + a + "] return p[1], p[3]"));
			Assert.Equal(90f, Actor(a).transform.eulerAngles.y, 3);

			// After leaving the battle, a new actor is not reported even after eight steps.
			ActorManager.Ins.LeaveBattle();
			int c = Add(1, 3, 3);
			for (int i = 0; i < 8; i++) Engine.Step(0.07f);
			Assert.Null(Lua("return ActorPositions[" + c + "]")[0]);
		}

		[Fact]
		public void ATapReportsTheActorsAndTheGroundUnlessTheUITakesIt()
		{
			Battle();
			// The listeners copy their arguments into the globals touched and ground.
			Lua("AddListener('TouchMonster', function(...) touched = {...} end) AddListener('BattlePointClick', function(...) ground = {...} end)");
			int hero = Add(1, 2, 0), foe = Add(0, 0, 6);
			Eventer.Fire("HerosPrepareBattle");
			GameHost.Run(0.1f);
			// Aims one unit above the foe's feet, inside its collider, which spans y 0 to 2.
			Vector3 screen = Camera.main.WorldToScreenPoint(Pos(foe) + Vector3.up);
			GameHost.Tap(screen.x, screen.y);
			// The ray looks down at 45 degrees, so passing (0, 1, 6) it drops one unit per unit of
			// z and meets the ground near z 7, inside the range 6 to 8.
			Assert.Equal(new object[] { (double)foe, 0.0, 0.0 }, Lua("return touched[1], touched[2], touched[5]"));
			Assert.Equal(0.0, Lua("return ground[2]")[0]);
			Assert.InRange((double)Lua("return ground[3]")[0], 6.0, 8.0);

			GameObject blocker = new GameObject("blocker");
			blocker.layer = LayersDefine.Ngui;
			blocker.transform.parent = GameObject.Find("_ROOT/_UI_ROOT").transform;
			// The blocker is put at the tap's screen point through the UI camera, so the same tap
			// hits the UI and neither listener runs.
			blocker.transform.position = GameObject.Find("_ROOT/_UI_ROOT/_NGUI_CAMERA").GetComponent<Camera>().ScreenToWorldPoint(new Vector3(screen.x, screen.y, 0));
			blocker.AddComponent<BoxCollider>();
			Lua("touched = nil ground = nil");
			GameHost.Tap(screen.x, screen.y);
			Assert.Equal(new object[] { null, null }, Lua("return touched, ground"));
		}

		[Fact]
		public void ActorsWalkTurnPoseAndChangeTheirLooks()
		{
			Battle();
			// The emission colour is set to black first, so the highlight's red and its return to
			// black can both be seen.
			Material glow = ((GameObject)Resources.Load("Check/Body")).GetComponentInChildren<SkinnedMeshRenderer>().material;
			glow.SetColor("_Emission", Color.black);
			int a = Add(1, 0, 0), b = Add(0, 0, 4);
			ActorControl control = Actor(a).GetComponent<ActorControl>();
			// At speed 4 the 4 units to x 4 take one second, inside the 1.5 seconds run.
			control.SetRunSpeed(4);
			control.SetWalkEnable(true);
			control.StartWalk(new Vector3(4, 0, 0));
			control.TurnAnimatorOn();
			GameHost.Run(1.5f);
			Near(new Vector3(4, 0, 0), Pos(a));
			// Once the walk has ended, asking for hurt only while walking plays nothing.
			Assert.False(PoseHelper.Play(Actor(a), "hurt", "walking"));
			// From a at (4, 0, 0) toward b at (0, 0, 4) the direction is (−4, 0, 4), so the actor
			// faces (−1, 0, 1) normalised.
			Assert.Equal(1, SpellAction.PlayPose(a, "attack", false, b, 1.5f, false));
			Assert.True(control.GetAnimator().GetCurrentAnimatorStateInfo(0).IsName("attack"));
			Near(new Vector3(-1, 0, 1).normalized, Actor(a).transform.forward);

			// Scale factors multiply: 2 × 1.5 = 3.
			control.ChangeScale(0, 2, false);
			control.ChangeScale(1, 1.5f, false);
			Assert.Equal(new Vector3(3, 3, 3), Actor(a).transform.localScale);
			// With one factor left, setting factor 0 to 4 with the last flag true reaches 4 after
			// a second of running.
			control.ChangeScaleNum(1);
			control.ChangeScale(0, 4, true);
			GameHost.Run(1f);
			Assert.Equal(new Vector3(4, 4, 4), Actor(a).transform.localScale);
			control.SetVisible(false);
			Assert.False(Actor(a).transform.Find("BODYROOT/BODY").gameObject.activeSelf);
			// Red for 0.5 seconds, then back to black by 0.6.
			control.ShowHighLighting(0.5f, 1, 0, 0);
			Assert.Equal(Color.red, glow.GetColor("_Emission"));
			GameHost.Run(0.6f);
			Assert.Equal(Color.black, glow.GetColor("_Emission"));
			Eventer.Fire("ActorZoomInOut", (double)a, true);
			Assert.True(Actor(a).transform.Find("BODYROOT").GetComponent<Animation>().IsPlaying("Actor_Show_Begin"));

			// The fx goes under p_hit named aura, and Del removes it after a frame.
			Assert.True(ActorFxHelper.Add(b, "Check/Fx", "p_hit", "aura", 0.5f));
			Assert.NotNull(Actor(b).transform.Find("BODYROOT/BODY/p_hit/aura"));
			Assert.True(ActorFxHelper.Del(b, "aura"));
			GameHost.Run(0.1f);
			Assert.Null(Actor(b).transform.Find("BODYROOT/BODY/p_hit/aura"));
		}

		[Fact]
		public void DamageNumbersRiseOverTheActorOneAfterAnother()
		{
			Battle();
			int a = Add(0, 0, 0);
			// The second number queues behind the first: one label after a step, and the second
			// label after 0.1 seconds.
			BloodManager.PlayBlood(a, 101, "8", 0);
			BloodManager.PlayBlood(a, 401, "Miss", 0);
			Engine.Step(0.05f);
			Transform numbers = BloodManager.Ins.transform;
			// Only the first number is showing after this step.
			Assert.Equal(1, numbers.childCount);
			UILabel first = numbers.GetChild(0).GetComponent<UILabel>();
			int depth = first.depth;
			Assert.Equal("-8", first.text);
			GameHost.Run(0.1f);
			Assert.Equal("Miss", numbers.GetChild(1).GetComponent<UILabel>().text);
			GameHost.Run(1f);
			Assert.False(numbers.GetChild(0).gameObject.activeSelf);
			// A spent label is reused: the child count stays 2 and the first label now shows +5.
			BloodManager.PlayBlood(a, 302, "5", 0);
			Engine.Step(0.05f);
			Assert.Equal(2, numbers.childCount);
			Assert.Equal("+5", first.text);
			GameHost.Run(1.1f);
			// This type code raises the label's depth by 10.
			BloodManager.PlayBlood(a, 103, "9", 0);
			Engine.Step(0.05f);
			Assert.Equal(depth + 10, first.depth);
			GameHost.Run(1.1f);
			// The first type code shows −7 and puts the depth back.
			BloodManager.PlayBlood(a, 101, "7", 0);
			Engine.Step(0.05f);
			Assert.Equal("-7", first.text);
			Assert.Equal(depth, first.depth);
		}

		[Fact]
		public void MovementTasksJumpPushSinkAndStop()
		{
			Battle();
			int a = Add(1, 0, 0), b = Add(0, 0, 2);
			Transform body = Actor(a).transform.Find("BODYROOT/BODY");
			// The body rises 2 by 0.5 seconds and is back at 0 by 1.1; the finished task can no
			// longer be removed.
			int jump = SpellAction.Jump(a, 1, 2);
			GameHost.Run(0.5f);
			Assert.Equal(2f, body.localPosition.y, 1);
			GameHost.Run(0.6f);
			Assert.Equal(0f, body.localPosition.y);
			Assert.False(SpellAction.RemoveHitEffectTask(jump));

			// b, pushed from z 2 by a behind it, ends between 3.9 and 4.3.
			SpellAction.HitBack(b, a, 1, 0.5f, 4, 0);
			GameHost.Run(0.6f);
			Assert.InRange(Pos(b).z, 3.9f, 4.3f);
			// Sinking, the body is between −0.7 and −0.5 after 0.3 seconds.
			SpellAction.DieFadeout(b, 0.5f, -1);
			GameHost.Run(0.3f);
			Assert.InRange(Actor(b).transform.Find("BODYROOT/BODY").localPosition.y, -0.7f, -0.5f);
			// Removing a running jump succeeds, and the body is back at 0 within 0.2 seconds.
			Assert.True(SpellAction.RemoveHitEffectTask(SpellAction.Jump(a, 1, 2)));
			GameHost.Run(0.2f);
			Assert.Equal(0f, body.localPosition.y);
		}

		[Fact]
		public void ABlinkStopsShortOfTheTargetAndWaitsOutAShade()
		{
			Battle();
			int a = Add(1, 0, 0), b = Add(0, 0, 10);
			// With the last flag false, a stops one unit short of b at z 10, that is at z 9.
			SpellAction.Blink(a, b, 1, false);
			GameHost.Run(0.25f);
			// While b holds the shade, a is not in front and stands still for the 0.5 seconds.
			SceneManager.Ins.BeginShade(b);
			float paused = Pos(a).z;
			GameHost.Run(0.5f);
			Assert.Equal(paused, Pos(a).z);
			SceneManager.Ins.EndShade();
			GameHost.Run(1f);
			Near(new Vector3(0, 0, 9), Pos(a));

			// With the flag true, a lands on the far side of b at z 11.
			SpellAction.Blink(a, b, 0.5f, true);
			GameHost.Run(0.6f);
			Near(new Vector3(0, 0, 11), Pos(a));
			ActorManager.Ins.SetActorPosInReplayMode(a, 0, 0, 0);
			SceneManager.Ins.BeginShade(b);
			// A blink begun during a shade puts a on the front layer, so it keeps moving and
			// reaches z 9.
			SpellAction.Blink(a, b, 0.5f, false);
			Assert.Equal(LayersDefine.SpellFrontObject, Actor(a).layer);
			GameHost.Run(0.6f);
			Near(new Vector3(0, 0, 9), Pos(a));
		}

		[Fact]
		public void LootFliesLandsPopsUpAndGoes()
		{
			Battle();
			int hero = Add(1, 0, 0), foe = Add(0, 0, 5);
			// The loot starts at the foe's p_hit, (0, 1, 5), with one object under OBJECT.
			SpellAction.LootDrop("UIAtlas/HP", "coin", true, "bg", 0.2f, hero, foe, "p_hit", "Check/Fx", "Check/Fx");
			Transform loot = LootDropMgr.Ins.transform.GetChild(0);
			Assert.Equal("coin", loot.name);
			Assert.Equal(new Vector3(0, 1, 5), loot.position);
			Assert.Equal(1, loot.Find("OBJECT").childCount);
			// By 0.8 seconds it lies still on the ground a little beyond z 5.
			GameHost.Run(0.8f);
			Assert.True(loot.GetComponent<LootObject>().stabled);
			Assert.Equal(0f, loot.position.y);
			Assert.True(loot.position.z > 5);

			// The popup comes 0.3 seconds later with the given background sprite and the mask
			// shown for the true flag.
			GameHost.Run(0.3f);
			Transform popup = GameObjectPointerMgr.Ins.transform.GetChild(0);
			Assert.Equal("bg", popup.Find("PropItemGroup/Background").GetComponent<UISprite>().spriteName);
			Assert.True(popup.Find("PropItemGroup/DNAMask").gameObject.activeSelf);
			// After 2.1 seconds more, the loot and the popup are both gone.
			GameHost.Run(2.1f);
			Assert.Equal(0, LootDropMgr.Ins.transform.childCount);
			Assert.Equal(0, GameObjectPointerMgr.Ins.transform.childCount);

			Actor(foe).transform.position = new Vector3(0, -2, 5);
			// With the foe below ground and no hit point, the loot still ends within one unit of
			// its target.
			SpellAction.LootDrop("UIAtlas/HP", "low", false, "bg", 0.2f, hero, foe, "", "Check/Fx", "Check/Fx");
			LootObject low = LootDropMgr.Ins.GetComponentInChildren<LootObject>();
			GameHost.Run(0.8f);
			Assert.InRange(Vector3.Distance(low.GetTargetPosition(), low.transform.position), 0f, 1f);
		}

		[Fact]
		public void APausedAnimationPlaysItsOwnClipAndABrokenSceneFileFailsToLoad()
		{
			GameHost.Start();
			List<string> errors = new List<string>();
			Application.RegisterLogCallback((text, trace, type) => { if (type == LogType.Exception) errors.Add(text); });
			GameObject go = new GameObject("paused");
			Animation anim = go.AddComponent<Animation>();
			anim.AddClip(new AnimationClip { name = "Idle", length = 1 }, "Idle");
			anim.AddClip(new AnimationClip { name = "Win", length = 1 }, "Win");
			go.SetActive(false);
			go.AddComponent<AnimationIgnoreTimeHelper>().myAnim = anim.GetClip("Win");
			go.SetActive(true);
			// A helper without a clip on a bare Animation must log no exception.
			new GameObject("bare").AddComponent<Animation>().gameObject.AddComponent<AnimationIgnoreTimeHelper>();
			// At time scale 0 the helper still plays Win; stood is where the clip has got to.
			Time.timeScale = 0;
			GameHost.Run(0.2f);
			float stood = anim["Win"].time;
			Time.timeScale = 1;
			GameHost.Run(0.5f);
			// One 0.05-second step at scale 0 adds 0.05 to the clip time, the check made below.
			Time.timeScale = 0;
			Engine.Step(0.05f);
			Time.timeScale = 1;
			Application.RegisterLogCallback(null);
			Assert.Equal(stood + 0.05f, anim["Win"].time, 2);
			Assert.True(anim.IsPlaying("Win"));
			Assert.Empty(errors);

			// A file that is not an asset bundle makes LoadScene return false.
			File.WriteAllText(Path.Combine(DirDefine.DOCUMENT_DIR, "broken.unity3d"), "not a bundle");
			Assert.False(BattleSceneManager.LoadScene("broken.unity3d"));
		}

		[Fact]
		public void TheBenchMarkerStandsUnderItsParentOrNowhere()
		{
			GameHost.Boot(CheckAssets);
			int effects = Object.FindObjectsOfType<ParticleSystem>().Length;
			// The marker is parented under _BENCH_OBJECT.
			Assert.True(BenchHelper.ShowBenchFx(new Vector3(1, 0, 2), "Check/Fx"));
			Assert.Equal("_BENCH_OBJECT", BenchHelper.obj.transform.parent.name);
			Assert.True(BenchHelper.HideBenchFx());
			// Once that parent is destroyed, showing fails and leaves no extra particle systems
			// behind.
			Object.Destroy(GameObject.Find("_ROOT/_MANAGER/_SCENE_MANAGER/_BENCH_OBJECT"));
			Engine.Step(0.05f);
			Assert.False(BenchHelper.ShowBenchFx(Vector3.zero, "Check/Fx"));
			Engine.Step(0.05f);
			Assert.Equal(effects, Object.FindObjectsOfType<ParticleSystem>().Length);
		}

		[Fact]
		public void FightersFlyInWithTheirNamesAndShowTheirValue()
		{
			GameHost.Boot(CheckAssets);
			Lua("AddListener('FighterControl', function(id, pos) landed = id end)");
			Object.Instantiate(Resources.Load("Check/PanelMotherShip"));
			FighterManager.Ins.Init();
			LuaTable args = (LuaTable)Lua("return { value = 30, fighter_animation = 'fly' }")[0];
			// The fly animation and the drone child are set up from the args table.
			int f = FighterManager.Ins.AddFighter(1, "Wing", args);
			Transform fighter = FighterManager.Ins.GetFighter(f).transform;
			Assert.True(fighter.Find("MotherShip_Fighter_AG").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("fly"));
			Assert.True(fighter.Find("hx_k_wurenji_001").gameObject.activeSelf);
			GameObject name = FighterManager.Ins.GetUIName(f);
			Assert.Equal("Wing", name.GetComponentInChildren<UILabel>().text);
			GameHost.Run(0.2f);
			// The name label follows wurenji_G at NAME_OFFSET_Y above it, and FighterControl is
			// fired with the fighter's id within 5 seconds.
			Assert.Equal(FighterManager.Ins.WorldToUI(fighter.Find("wurenji_G").position, FighterManager.NAME_OFFSET_Y), name.transform.position);
			Assert.True(GameHost.RunUntil(() => Lua("return landed")[0] != null, 5f));
			Assert.Equal((double)f, Lua("return landed")[0]);

			// The name label is swapped for a number label showing the value 30.
			FighterManager.Ins.ShowValueUI(f, Vector3.zero);
			Assert.Null(FighterManager.Ins.GetUIName(f));
			Assert.Equal("30", FighterManager.Ins.GetUINumber(f).GetComponentInChildren<UILabel>().text);
			Assert.True(FighterManager.Ins.RemoveFighter(f));
			// Without fighter_animation the animator state name is empty.
			int two = FighterManager.Ins.AddFighter(1, "Two", (LuaTable)Lua("return { value = 5 }")[0]);
			Assert.True(FighterManager.Ins.GetFighter(two).transform.Find("MotherShip_Fighter_AG").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(""));
			FighterManager.Ins.Clear();
			GameHost.Run(0.1f);
			Assert.Equal(0, FighterManager.Ins.transform.childCount);
			// After Clear the children are gone after a frame, and Count is asserted at 1.
			Assert.Equal(1, FighterManager.Ins.Count);
		}

		[Fact]
		public void SpellsFlyDrawPlayAndScaleTime()
		{
			Battle();
			int a = Add(1, 0, 0), b = Add(0, 0, 6);
			GameObject fly = SpellAction.PlayFly(a, a, "p_hit", b, "p_hit", "Check/Fx", 0.5f, 2, true, 0, 1);
			// Halfway through the 0.5-second flight the arc is above height 2, and it ends at b's
			// p_hit, (0, 1, 6).
			GameHost.Run(0.25f);
			Assert.True(fly.transform.position.y > 2);
			GameHost.Run(0.3f);
			Near(new Vector3(0, 1, 6), fly.transform.position);
			Assert.True(SpellAction.RemoveEntityEffect(fly));

			LuaTable nodes = (LuaTable)Lua("return { { " + a + ", 'p_hit' }, { 0, 0, 3 }, { " + b + ", '' } }")[0];
			// The path runs from a's p_hit through (0, 0, 3) to b's root; halfway through the
			// second it is near z 3.
			GameObject path = SpellAction.PlayFlyPath(a, nodes, "Check/Fx", 1, 0, true, 0, 1);
			GameHost.Run(0.5f);
			Assert.InRange(path.transform.position.z, 2.5f, 3.5f);
			// Finishing over 0.2 seconds brings it to b's root, (0, 0, 6).
			Assert.True(SpellAction.FinishFlyPath(path, 0.2f));
			GameHost.Run(0.3f);
			Near(new Vector3(0, 0, 6), path.transform.position);

			// The line's ends track the hit points, so moving b to x 2 moves the far end to (2, 1,
			// 6).
			LineRenderer beam = SpellAction.PlayLine(a, a, "p_hit", b, "p_hit", "Check/Fx", 1).GetComponent<LineRenderer>();
			Actor(b).transform.position = new Vector3(2, 0, 6);
			GameHost.Run(0.1f);
			Assert.Equal(new Vector3(0, 1, 0), beam.GetPosition(0));
			Assert.Equal(new Vector3(2, 1, 6), beam.GetPosition(1));
			// The fx is parented under p_hit, and the tenth argument, 2, becomes the playback
			// speed.
			GameObject fx = SpellAction.PlayFx(a, b, "Check/Fx", "p_hit", 1, 1, 1, true, 1, 2, 0);
			Assert.Equal("p_hit", fx.transform.parent.name);
			Assert.Equal(2f, fx.GetComponent<ParticleSystem>().playbackSpeed);
			Assert.True(SpellAction.RemoveFx(fx));
			// With b scaled 2 and the fifth argument 0, the fx keeps a world scale of 1.
			Actor(b).transform.localScale = new Vector3(2, 2, 2);
			Assert.Equal(1f, SpellAction.PlayFx(a, b, "Check/Fx", "p_hit", 0, 1, 1, true, 1, 1, 0).transform.lossyScale.x, 3);

			// Playing one more than MaxFxSize and then 25 steps of 0.1 seconds bring fps under
			// MiniFpsSize, yet PlayFx still returns an object.
			for (int i = 0; i <= FxManager.MaxFxSize; i++) Object.Destroy(SpellAction.PlayFx(a, b, "Check/Fx", "p_hit", 1, 1, 1, true, 1, 1, 0));
			for (int i = 0; i < 25; i++) Engine.Step(0.1f);
			Assert.True(GameManager.fps < (ulong)FxManager.MiniFpsSize);
			Assert.NotNull(SpellAction.PlayFx(a, b, "Check/Fx", "p_hit", 1, 1, 1, true, 1, 1, 0));

			// maxDistance takes the last argument, 20.
			SpellAction.PlayActorSound(a, "Check/Hit", 1, 20);
			Assert.Equal(20f, Actor(a).GetComponent<AudioSource>().maxDistance);
			SpellAction.SetTimeScale(0.5f);
			Assert.Equal(0.5f, Time.timeScale);
			// The time scale is set back to 1 for the tests after this one.
			SpellAction.SetTimeScale(1);
		}

		[Fact]
		public void ShadesNestAndOnlyTheFrontActorsRunMeanwhile()
		{
			Battle();
			Lua("begun = 0 ended = 0 AddListener('BattleShowBeginShade', function() begun = begun + 1 end) AddListener('BattleShowEndShade', function() ended = ended + 1 end)");
			int a = Add(1, 0, 0), b = Add(0, 0, 4);
			ActorControl front = Actor(a).GetComponent<ActorControl>(), back = Actor(b).GetComponent<ActorControl>();
			GameObject mask = SceneManager.Ins.shadeControl.shade;
			// The nested BeginShade fires one begin; only a's body moves to the front layer, and
			// b's animator is stopped.
			SceneManager.Ins.BeginShade(a);
			SceneManager.Ins.BeginShade(a);
			Assert.Equal(new object[] { 1.0, 0.0 }, Lua("return begun, ended"));
			Assert.Equal(LayersDefine.SpellFrontObject, Actor(a).transform.Find("BODYROOT/BODY").gameObject.layer);
			Assert.False(front.IsFrozenByShowTime());
			Assert.True(back.IsFrozenByShowTime());
			Assert.True(back.GetAnimator().speed < 0.001f);
			Assert.True(mask.activeSelf);

			// BringFrontActor and ShadeActor move b between the front and default layers.
			SceneManager.Ins.BringFrontActor(b);
			Assert.Equal(LayersDefine.SpellFrontObject, Actor(b).layer);
			SceneManager.Ins.ShadeActor(b);
			Assert.Equal(LayersDefine.Default, Actor(b).layer);
			// One EndShade per BeginShade: after the first, FrozenCount is 1 and b is still
			// frozen.
			SceneManager.Ins.EndShade();
			Assert.Equal(1, SceneManager.Ins.FrozenCount);
			Assert.True(back.IsFrozenByShowTime());
			Assert.True(mask.activeSelf);
			// The last EndShade fires the end event, restores b's animator speed and layers, and
			// hides the mask.
			SceneManager.Ins.EndShade();
			Assert.Equal(new object[] { 1.0, 1.0 }, Lua("return begun, ended"));
			Assert.False(back.IsFrozenByShowTime());
			Assert.Equal(1f, back.GetAnimator().speed);
			Assert.Equal(LayersDefine.Default, Actor(a).layer);
			Assert.False(mask.activeSelf);

			// The fx material's _FrozenTime y is set to Time.time when a shade begins.
			Renderer fx = SpellAction.PlayFx(b, b, "Check/Fx", "p_hit", 1, 1, 1, true, 1, 1, 0).GetComponent<LineRenderer>();
			fx.sharedMaterial = new Material(Shader.Find("Fx"));
			fx.sharedMaterial.SetVector("_FrozenTime", Vector4.zero);
			SceneManager.Ins.BeginShade(a);
			SceneManager.Ins.EndShade();
			GameHost.Run(1f);
			SceneManager.Ins.BeginShade(a);
			Assert.Equal(Time.time, fx.sharedMaterial.GetVector("_FrozenTime").y);
			// Leaving the scene clears the frozen count, layers and mask even with a shade still
			// open.
			SceneManager.Ins.Leave();
			Assert.Equal(0, SceneManager.Ins.FrozenCount);
			Assert.Equal(LayersDefine.Default, Actor(a).layer);
			Assert.False(mask.activeSelf);
		}

		[Fact]
		public void TheSceneCameraFollowsTheHeroAndTurnsWithADrag()
		{
			GameHost.Boot(CheckAssets);
			Assert.Null(Camera.main);
			StageLoader.Ins.cameraRotation = true;
			SceneManager.Ins.sceneCamera.transform.rotation = Quaternion.Euler(45, 0, 0);
			SceneManager.Ins.Enter();
			int a = Add(1, 10, 10);
			Eventer.Fire("HerosPrepareBattle");
			GameHost.Run(0.5f);
			// The camera stands 40 units back along its forward from the hero at (10, 0, 10).
			Near(new Vector3(10, 0, 10) - Camera.main.transform.forward * 40, Camera.main.transform.position);
			// A drag from 0.3 to 0.55 of the width, a quarter of the screen, turns the camera to
			// 90 degrees of yaw.
			Input.FeedMousePosition(Screen.width * 0.3f, 100);
			Input.FeedMouseButton(0, true);
			Engine.Step(0.05f);
			Input.FeedMousePosition(Screen.width * 0.55f, 100);
			Engine.Step(0.05f);
			Input.FeedMouseButton(0, false);
			Engine.Step(0.05f);
			Assert.Equal(90f, Camera.main.transform.eulerAngles.y, 3);
			StageLoader.Ins.cameraRotation = false;

			Assert.False(SceneManager.Ins.PlayCameraAnimation("Shake"));
			// PlayCameraAnimation is false until the clip exists.
			SceneManager.Ins.cameraGroup.animation.AddClip(new AnimationClip { name = "Shake", length = 0.5f }, "Shake");
			Assert.True(SceneManager.Ins.PlayCameraAnimation("Shake"));
			SceneManager.Ins.SetGfxQualityLevel(0);
			Assert.Equal(0, SceneManager.Ins.GetGfxQualityLevel());
			Assert.Equal(GfxSetting.cullingMask, Camera.main.cullingMask);
			int lightmaps = LightmapSettings.lightmaps.Length;
			// AddLightmapping appends the lightmap, so the renderer's index equals the count
			// before.
			Assert.True(SceneManager.AddLightmapping(Actor(a), "Test"));
			Assert.Equal(lightmaps, Actor(a).GetComponentInChildren<Renderer>().lightmapIndex);
			SceneManager.Ins.Leave();
			Assert.Null(Camera.main);

			// Entering again takes the new 30-degree pitch.
			SceneManager.Ins.sceneCamera.transform.rotation = Quaternion.Euler(30, 0, 0);
			SceneManager.Ins.Enter();
			Near(new Vector3(30, 0, 0), Camera.main.transform.eulerAngles);
		}
	}
}
