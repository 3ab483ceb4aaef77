using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The rule engine that every job runs through, and the easing of the GUI and iso animations.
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
