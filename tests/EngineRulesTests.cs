using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The rule engine of the map objects, and the easing of the GUI and iso animations.
public class EngineRulesTests
{
	[Fact]
	public void RulesSeeOnlyTheObjectsOfTheirTypesWhileTheyAreOnTheMap()
	{
		var engine = new GameObject("engine").AddComponent<GJGameEngine>();
		var rent = new R_CORent(new[] { GEOT.T_CO_HOUSE });
		var junk = new R_CORemoveJunk(new[] { GEOT.T_CO_JUNK });
		engine.AddRule(rent);
		engine.AddRule(junk);
		var house = new GJGameObject { types = new List<int> { GEOT.T_CO_HOUSE, GEOT.T_CO_BUILD } };
		var ignored = new GJGameObject { types = new List<int> { GEOT.T_CO_JUNK }, ignore_rules = true };
		engine.AddObject(house);
		engine.AddObject(ignored);
		Assert.Equal(new[] { house }, rent.groups[0].objects);
		Assert.Empty(junk.groups[0].objects);
		engine.RemoveObject(house);
		Assert.Empty(rent.groups[0].objects);
	}

	// A piece of junk that only records that its removal was started.
	class Junk : COJunk
	{
		public bool removing;
		public override bool removing_is_in_progress { get => removing; set => removing = value; }
		public override bool IsObjectAvailable() => true;
	}

	[Fact]
	public void TheJunkAndFogRulesTakeEveryTappedObjectOnTheirPass()
	{
		// Four pieces of junk are checked two a frame: both tapped ones of the first two start.
		var junk = new R_CORemoveJunk(new[] { GEOT.T_CO_JUNK });
		var pieces = new List<Junk> { new Junk(), new Junk(), new Junk(), new Junk() };
		junk.groups[0].objects.AddRange(pieces);
		pieces[0].Click();
		pieces[1].Click();
		junk.Update();
		Assert.True(pieces[0].removing && pieces[1].removing);
		// A single fog block is checked too: outside the main state its tap is cleared.
		var fog = new R_COExpansion(new[] { GEOT.T_CO_EXPANSION });
		var block = new COExpansion();
		fog.groups[0].objects.Add(block);
		block.Click();
		MainGame.SetGlobalState(MainGame.GSTATE_MAP_EDITING);
		try { fog.Update(); } finally { MainGame.SetGlobalState(MainGame.GSTATE_MAIN); }
		Assert.False(block.is_clicked);
	}

	[Fact]
	public void EasingCurvesStartSlowOrEndSlowAndStayInRange()
	{
		Assert.Equal(2.5f, GJTween.GetEasedParameter(GJTween.TWEEN_EASE_IN, 2, 0, 10, 0.5f), 3);
		Assert.Equal(7.5f, GJTween.GetEasedParameter(GJTween.TWEEN_EASE_OUT, 2, 0, 10, 0.5f), 3);
		Assert.Equal(10f, GJTween.GetEasedParameter(GJTween.TWEEN_EASE_OUT, 2, 0, 10, 1.2f), 3);
		Assert.Equal(1f, GJTween.GetZoomInBounceParameter(1f), 3);
		Assert.True(GJTween.GetZoomInBounceParameter(0.8f) > 1f);
	}
}

// How a city object's animation steps through its frames: it loops, or stops on its last
// frame and reports the end when a follow-up animation is waiting.
public class AnimationStepTests
{
	static GJIsoObjectAnimation TwoFrames(string after)
	{
		var layer = new GJIsoObjectLayer();
		layer.frames.Add(new GJIsoObjectFrame { time = 0.05f, cycles = 1 });
		layer.frames.Add(new GJIsoObjectFrame { time = 0.05f, cycles = 1 });
		var a = new GJIsoObjectAnimation { play_after_end = after, do_play_after_end = true };
		a.layers.Add(layer);
		return a;
	}

	// Moves the frame clock on by exactly ms, as a frame of that length would.
	static bool StepAfter(GJIsoObjectAnimationProgress p, int ms)
	{
		GJCommon.ticks_in_seconds += ms / 1000f;
		return p.Step();
	}

	[Fact]
	public void AnAnimationWithAFollowUpStopsOnItsLastFrameAndOneWithoutLoops()
	{
		GJCommon.UpdateTicks();
		var once = new GJIsoObjectAnimationProgress();
		once.Init(TwoFrames("normal"));
		var loop = new GJIsoObjectAnimationProgress();
		loop.Init(TwoFrames(""));
		Assert.True(once.is_anim && loop.is_anim);
		Assert.False(once.Step());
		Assert.True(StepAfter(once, 70) & loop.Step());
		Assert.Equal(1, once.layer_frame[0]);
		Assert.Equal(1, loop.layer_frame[0]);
		Assert.False(once.IsReachedEnd());
		StepAfter(once, 70);
		loop.Step();
		Assert.Equal(1, once.layer_frame[0]);
		Assert.True(once.IsReachedEnd());
		Assert.Equal(0, loop.layer_frame[0]);
	}

	class RandomStart : GJIsoCityObject
	{
		public List<int> Start(GJIsoObjectAnimation a) { anim.Init(a); ResetAnimation(); return anim.layer_frame; }
	}

	[Fact]
	public void ACopiedFrameKeepsItsCyclesAndARandomStartStaysInItsLayer()
	{
		Assert.Equal(3, new GJIsoObjectFrame { cycles = 3 }.Clone().cycles);
		// Three layers of one frame each: a layer can only start on its one frame.
		var a = new GJIsoObjectAnimation();
		for (int i = 0; i < 3; i++)
		{
			var layer = new GJIsoObjectLayer { random_start = true };
			layer.frames.Add(new GJIsoObjectFrame());
			a.layers.Add(layer);
		}
		var co = new RandomStart();
		for (int n = 0; n < 20; n++) Assert.Equal(new[] { 0, 0, 0 }, co.Start(a));
	}
}

// The chain of map objects that taps and drawing go through, as walkers relink it in place.
public class MapChainTests
{
	[Fact]
	public void AnObjectAddedAfterAWalkerMovedKeepsEveryObjectInTheChain()
	{
		var map = new GJIsoCityObjectList();
		var castle = new GJIsoCityObject();
		var walker = new GJIsoCityObject();
		var house = new GJIsoCityObject();
		map.Add(castle);
		map.Add(walker);
		// The walker steps in front of the castle, as GJIsoEngine.ResortSingleObject moves it.
		map.RemoveTemporary(walker);
		map.InsertBackAfter(null, walker);
		map.Add(house);
		var chain = new List<GJIsoCityObject>();
		for (var co = map.first; co != null; co = co._next) chain.Add(co);
		Assert.Equal(new[] { walker, castle, house }, chain);
	}
}

// GUI scenes as the windows use them: animation offsets, sprites changed by name, linked scenes,
// and the pool of sprite objects that scenes hand back and take again.
public class GuiSceneTests
{
	static GJGUIScene SceneOf(params GJGUIElement[] elements)
	{
		var scene = GJGUIScene.Create("test");
		scene.elements.AddRange(elements);
		scene.OnEnable();
		return scene;
	}

	static GJGUIAnimation Slide(int id) =>
		new GJGUIAnimation { objects = { new GJGUIAnimationElement { element_id = id, dx = 40, time = 0.2f } } };

	[Fact]
	public void OffsetsAreScaledOnceAndAChainedAnimationKeepsWhereTheFirstEnded()
	{
		var a = new GJGUIElement { id = 1 };
		var b = new GJGUIElement { id = 2 };
		var scene = SceneOf(a, b);
		GJGUIEngine.multiplier = 2;
		try { scene.SetCustomOffset(10, 0); Assert.Equal(20f, a.x); }
		finally { GJGUIEngine.multiplier = 1; }
		scene.SetCustomOffset(0, 0);
		int ended = 0;
		scene.PlayAnimation(Slide(1));
		scene.AddAnimationEndListener(new CallableAction(delegate {
			scene.PlayAnimation(Slide(2));
			scene.AddAnimationEndListener(new CallableAction(delegate { ended++; }));
		}));
		for (int i = 0; i < 2; i++) { System.Threading.Thread.Sleep(300); scene.Update(); }
		Assert.Equal(new[] { 40f, 40f }, new[] { a.x, b.x });
		Assert.Equal(1, ended);
	}

	[Fact]
	public void AChangedTextureShowsTheNamedSpriteAlsoAfterAnotherWasShown()
	{
		var atlas = new exAtlas();
		atlas.elements = new[] { new exAtlas.Element { name = "test_icon_a" }, new exAtlas.Element { name = "test_icon_b" } };
		GJGUIEngine.atlas_dict.LoadAtlas(atlas);
		// The element is named after its first sprite, as elements often are.
		var e = new GJGUIElement { name = "test_icon_a", texture = new Texture2D(8, 8) { name = "test_icon_a" } };
		e.spr = new GameObject("icon").AddComponent<exSprite>();
		var scene = SceneOf(e);
		scene.ChangeTextureOfElement("test_icon_a", atlas, "test_icon_b");
		Assert.Equal(1, e.spr.index);
		scene.ChangeTextureOfElement("test_icon_a", "test_icon_a");
		Assert.Equal(0, e.spr.index);
	}

	[Fact]
	public void ARemovedLinkedSceneNoLongerMovesWithItsWindow()
	{
		var window = SceneOf(new GJGUIElement { texture = new Texture2D(8, 8) { name = "test_back" } });
		var item = SceneOf();
		window.LinkScene(item);
		GJGUIEngine.RemoveScene(item);
		window.AnimateFX(GJGUIScene.FX_APPEAR_FROM_TOP, 1f, null, false, null);
		Assert.Equal(0f, item.y);
	}

	[Fact]
	public void AnObjectFreedAgainUnderAReusedIdIsHiddenAndHandedOutOnce()
	{
		var prefab = new GameObject("test_pooled");
		prefab.AddComponent<exSprite>();
		GameObject Take(int id) => GJReusableGameObjects.Instantiate(prefab, Vector3.zero, Vector3.zero, id);
		var first = Take(990001);
		var second = Take(990002);
		GJReusableGameObjects.Destroy(first, 990001);
		GJReusableGameObjects.Destroy(second, 990002);
		// The first id gets the second's object back, and is freed again.
		var again = Take(990001);
		GJReusableGameObjects.Destroy(again, 990001);
		Assert.False(again.renderer.enabled);
		Assert.NotSame(Take(990003), Take(990004));
	}
}

// The map's view: the camera gliding to a point, the desktop pinch, and what is drawn over the
// map objects (their bubbles, which follow the zoom, and their effects).
public class MapViewTests
{
	class Glide : GJIsoMouseInput
	{
		public void Step() => ProcessCameraAutoMove();
	}

	class Pinch : GJMouseInput
	{
		public int started, changed;
		protected override void OnPinchStarted() => started++;
		protected override void OnPinchDistanceChanged(float dist) => changed++;
	}

	[Fact]
	public void TheCameraGlidesToItsPointAtAnyZoom()
	{
		Camera.main = new GameObject("camera").AddComponent<Camera>();
		GJIsoMouseInput.InitMaxCoord(-5000, 5000, -5000, 5000);
		GJIsoEngine.SetZoomFactorNoCheck(1.25f);
		var input = new GameObject("input").AddComponent<Glide>();
		GJIsoMouseInput.CameraAutoMove(100, -60);
		GJCommon.ticks_in_seconds += 2;
		input.Step();
		GJIsoEngine.SetZoomFactorNoCheck(1);
		Assert.Equal(new Vector2(100, -60), GJScreenCore.GetMainCameraXY());
	}

	[Fact]
	public void ADesktopPinchStartsOnceAndThenFollowsTheCursor()
	{
		var pinch = new GameObject("pinch").AddComponent<Pinch>();
		// The middle button marks the first point, the right button held pinches to the cursor.
		Input.SetMousePosition(new Vector3(100, 100, 0));
		Input.SetButton("Fire3", true);
		pinch.Update();
		Input.SetButton("Fire3", false);
		Input.SetButton("Fire2", true);
		foreach (float x in new[] { 200f, 250f, 300f })
		{
			Input.SetMousePosition(new Vector3(x, 100, 0));
			pinch.Update();
		}
		Input.SetButton("Fire2", false);
		Assert.Equal(1, pinch.started);
		Assert.Equal(2, pinch.changed);
	}

	[Fact]
	public void AnObjectIsListedOnceForItsBubbleAndNoMoreOnceKilled()
	{
		// KillMe reports to the game; the bubble's text is made from the bonus text prefab.
		new GameObject("game").AddComponent<MainGame>();
		MainGame.prefs ??= new GamePreferences();
		MainGame.atlas_fonts ??= new exAtlas();
		GJIsoEngine.bubble_prefab = new GameObject("bubble");
		GJIsoEngine.bubble_prefab.AddComponent<exSprite>();
		var co = new GJIsoCityObject();
		co.SetBubble("coins");
		co.SetBubble("wood");
		Assert.Single(GJIsoCityObject.bubbled_objects, o => o == co);
		co.KillMe();
		MainGame.me = null;
		Assert.DoesNotContain(co, GJIsoCityObject.bubbled_objects);
	}

	[Fact]
	public void AnEffectMadeWithoutItsObjectIsCreated()
	{
		var rt = new GJIsoObjectRotation();
		rt.particle_fx.Add(new GJParticleEffectDescription { name = "Fairy Particle" });
		var fxs = new List<GJParticleEffect>();
		GJIsoCityObject.InstantiateParticleEffects(rt, fxs, Vector3.zero);
		Assert.Single(fxs);
	}
}

// The pictures drawn from bytes (logos, preloader, mascot window): destroying one frees what it made.
public class PictureTests
{
	[Fact]
	public void ADestroyedPictureFreesTheTextureMadeFromItsBytes()
	{
		GJGUIScene.prefab ??= new GameObject("GUI prefab");
		var pic = new DynamicPicture("Preloader/logo_gg", string.Empty, true, new Vector2(1024, 1024));
		Texture tex = pic.material.mainTexture;
		Assert.True(tex != null);
		pic.Destroy();
		EngineLoop.Frame();
		Assert.True(tex == null);
	}
}
