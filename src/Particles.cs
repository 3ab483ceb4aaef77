using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One-shot particle effects made from prefabs in Resources: "star_blast" (a drop lands),
/// "build_dust_blast" (a building lands), "castle_upgrade" (kept by MainGame until the upgrade
/// ends) and "level_up_fireworks" (kept until the level-up dialog closes). A missing prefab is
/// logged once and the effect is skipped.
/// </summary>
public static class Particles
{
	[NonSerialized] public static float ONE_SHOT_LIFETIME = 3f;

	[NonSerialized] static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
	[NonSerialized] static List<GameObject> temp_particles = new List<GameObject>();

	public static GameObject star_blast
	{
		get { return GetPrefab("star_blast"); }
	}

	static GameObject GetPrefab(string name)
	{
		GameObject prefab;
		if (!prefabs.TryGetValue(name, out prefab))
		{
			prefab = GJCommon.LoadResource(name) as GameObject;
			if (prefab == null)
				Debug.LogWarning("Particles: prefab '" + name + "' not found");
			prefabs[name] = prefab;
		}
		return prefab;
	}

	static GameObject Create(GameObject prefab, float x, float y, float z)
	{
		if (prefab == null)
			return null;
		return (GameObject)UnityEngine.Object.Instantiate(prefab, new Vector3(x, y, z), Quaternion.Euler(new Vector3(0f, 0f, 0f)));
	}

	/// <summary>
	/// Plays prefab at x, y (prefab's own z) and destroys it after ONE_SHOT_LIFETIME seconds.
	/// </summary>
	public static GameObject Start(GameObject prefab, float x, float y)
	{
		if (prefab == null)
			return null;
		GameObject go = Create(prefab, x, y, prefab.transform.position.z);
		if (GJGameEngine._me != null)
			GJGameEngine._me.AddTimer(ONE_SHOT_LIFETIME, null, new CallableAction(delegate { UnityEngine.Object.Destroy(go); }));
		return go;
	}

	/// <summary>
	/// Dust at the bottom centre of the object's first sprite (sprites are anchored top left).
	/// </summary>
	public static void StartBuildDustBlast(CityObject co)
	{
		if (co.spr == null || co.spr.Count == 0)
			return;
		exSprite s = co.spr[0];
		Vector3 pos = s.transform.position;
		GameObject go = Start(GetPrefab("build_dust_blast"), pos.x + s.width * s.scale.x / 2, pos.y - s.height * s.scale.y);
		if (go != null)
			go.transform.position = new Vector3(go.transform.position.x, go.transform.position.y, pos.z - 0.001f);
	}

	/// <summary>
	/// Effect over the centre of the castle sprite, just in front of it; the caller destroys it.
	/// </summary>
	public static GameObject StartCastleUpgrade(exSprite castle_sprite)
	{
		Vector3 pos = castle_sprite.transform.position;
		return Create(GetPrefab("castle_upgrade"), pos.x + castle_sprite.width * castle_sprite.scale.x / 2, pos.y - castle_sprite.height * castle_sprite.scale.y / 2, pos.z - 0.001f);
	}

	/// <summary>
	/// One firework at a random point of the upper screen half, in the units of the GUI particles
	/// camera (pixels / retina factor); kept until KillTempParticles.
	/// </summary>
	public static void LevelUpFireworks()
	{
		GameObject prefab = GetPrefab("level_up_fireworks");
		if (prefab == null)
			return;
		float k = MainGame.prefs != null ? MainGame.prefs.retina_factor : 1f;
		float x = UnityEngine.Random.Range(-0.35f, 0.35f) * GJGUIEngine.screen_width / k;
		float y = UnityEngine.Random.Range(0f, 0.35f) * GJGUIEngine.screen_height / k;
		temp_particles.Add(Create(prefab, x, y, prefab.transform.position.z));
	}

	public static void KillTempParticles()
	{
		foreach (GameObject go in temp_particles)
		{
			if (go != null)
				UnityEngine.Object.Destroy(go);
		}
		temp_particles.Clear();
	}
}
