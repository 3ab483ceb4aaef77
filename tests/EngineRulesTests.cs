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
		Assert.Equal(5f, GJTween.GetEasedParameter(GJTween.TWEEN_LINEAR, 2, 0, 10, 0.5f), 3);
		Assert.Equal(10f, GJTween.GetEasedParameter(GJTween.TWEEN_EASE_OUT, 2, 0, 10, 1.2f), 3);
		Assert.Equal(1f, GJTween.GetZoomInBounceParameter(1f), 3);
		Assert.True(GJTween.GetZoomInBounceParameter(0.8f) > 1f);
	}
}
