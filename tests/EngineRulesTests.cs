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
