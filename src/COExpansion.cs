/*
 * Marks a city plot as an expansion identified by an integer id, with its price data looked up
 * from game data, and dresses it with rotating fog-of-war sprites. The fog sprites are spawned
 * when the animation changes, re-scattered around the main sprite when effects are repositioned,
 * and turned each frame in Update. KillFogOfWar tears the sprites and the particle_fog emitter
 * down again. All of the fog behaviour is gated by the particle_fog_of_war preference.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class COExpansion : CityObject
{
	CityExpansionData	_expansion_data;
	public int expansion_id;
	[NonSerialized]
	public static int FENCE_ID=1046;

	public GameObject particle_fog;
	[NonSerialized]
	protected List<GameObject> rotating_go;
	[NonSerialized]
	protected List<exSprite> rotating_spr;
	[NonSerialized]
	protected List<Vector3> rotating_speed;
	[NonSerialized]
	protected List<float> rotating_angle;
	[NonSerialized]
	private static float POSITION_RANDOM=30;
	[NonSerialized]
	private static int	FOGS_NUM=1;
	[NonSerialized]
	private static int	FOGS_NUM2=2;
	
	[NonSerialized]
	private static int	counter;
	
	protected override void OnPreInit()
	{
		base.OnPreInit();
		need_text=false;
	}


	/// <summary>
	/// The renderer of the first sprite stands in for the whole group, so hiding it stops every
	/// sprite from turning.
	/// </summary>
	public override void Update()
	{
		if(!MainGame.prefs.particle_fog_of_war)
			return;

		int particles_num=rotating_spr.Count;

		if(particles_num==0)
			return;

		GameObject go=rotating_go[0];

		if(!go.renderer.enabled)
			return;

		for(int i=0;i<particles_num;i++)
				rotating_go[i].transform.Rotate(rotating_speed[i]);
	}



	public virtual CityExpansionData expansion_data
	{
		// The price data is fetched and cached on the first read; a null result is fetched again
		// on the next read.
		get {
			if(_expansion_data==null)
				_expansion_data=MainGame.game_data.GetExpansionPrice(expansion_id);
			return _expansion_data;
		}

		set {
			_expansion_data=value;
		}
	}

	public override string ToObjGJCode()
	{
		// The saved form is just the decimal id (12 becomes "12"), which FromObjGJCode parses
		// back.
		return expansion_id+"";
	}

	public override void FromObjGJCode(string s)
	{
		expansion_id=int.Parse(s);
	}


	protected override void UpdateEffectsPos()
	{
		base.UpdateEffectsPos();
		
		if(rotating_spr!=null)
		{
			for(int i=0;i<rotating_spr.Count;i++)
			{
				// Offsets are x in ±30 and y in 10..70, both times the retina factor; with factor
				// 2 and rolls 5 and -10, the sprite moves 10 left and 60 down.
				rotating_spr[i].transform.position=spr[0].transform.position-
					new Vector3(UnityEngine.Random.Range(-POSITION_RANDOM, POSITION_RANDOM)
					    			*MainGame.prefs.retina_factor,
					    			(UnityEngine.Random.Range(-POSITION_RANDOM, POSITION_RANDOM)+40)
					    			*MainGame.prefs.retina_factor,
					    			0.0001f);
			}
		}
	}

	protected override void OnAnimationChanged()
	{
		base.OnAnimationChanged();
		
		// The Count check keeps repeated animation changes from spawning duplicate fog.
		if(MainGame.prefs.particle_fog_of_war && rotating_spr.Count==0)
		{
			// The counter is static and shared by all instances, so the counts alternate: odd
			// gives 2 sprites and even gives 1.
			int fogs=((counter=counter+1)%2!=0)?FOGS_NUM2:FOGS_NUM;
			for(int i=0;i<fogs;i++)
			{
				GameObject go=GameObject.Instantiate(GJIsoEngine.sprite_prefab,
				                                       new Vector3(0,0,0), 
				                                       Quaternion.Euler(new Vector3(0, 0, 0))) as GameObject;
				exSprite spr=go.GetComponent("exSprite") as exSprite;

				exAtlas		atlas=GJIsoEngine.atlas_dict["fow_texture_sb"];

				spr.SetSprite(atlas, atlas.GetIndexByName("fow_texture_sb"), false);
				spr.anchor=exPlane.Anchor.MidCenter;
				spr.transform.position=this.spr[0].transform.position-
					new Vector3(0, 0, 0.0001f);

				rotating_go.Add(go);
				rotating_spr.Add(spr);
				// The integer Range gives -60..59, so the speed is -0.3..0.295 degrees per frame;
				// a roll of 40 gives 0.2.
				rotating_speed.Add(new Vector3(0, 0, (UnityEngine.Random.Range(-60, 60)*0.5f/100)));
				rotating_angle.Add(UnityEngine.Random.Range(-360, 360));
				
				GJIsoEngine.particles.Add(go);
			}
		}
	}

	public virtual void KillFogOfWar()
	{

		// Each sprite leaves the engine particle list before it is destroyed, and the lists are
		// then emptied so fog can spawn again.
		for(int i=0;i<rotating_spr.Count;i++)
		{
			GJIsoEngine.particles.Remove(rotating_go[i]);
			GameObject.Destroy(rotating_go[i]);
		}

		rotating_go.Clear();
		rotating_spr.Clear();
		rotating_speed.Clear();
		rotating_angle.Clear();

		if(particle_fog==null)
			return;

		GJIsoEngine.particles.Remove(particle_fog);
        particle_fog.particleEmitter.ClearParticles();
        particle_fog.particleEmitter.enabled=
        particle_fog.particleEmitter.emit=false;
		GameObject.Destroy(particle_fog);
		particle_fog=null;
	}

	public virtual void ReinitExpPrice()
	{
		expansion_data=MainGame.game_data.GetExpansionPrice(expansion_id);
	}

	/// <summary>
	/// The lists are built here because they are not serialized, and other methods read Count
	/// without checking for null.
	/// </summary>
	public COExpansion():base()
	{

		rotating_go=new List<GameObject>();
		rotating_spr=new List<exSprite>();
		rotating_speed=new List<Vector3>();
		rotating_angle=new List<float>();
		List<int>	tt=new List<int>();
		tt.Add(GEOT.T_CO_EXPANSION);
		InitGETypes(tt);
	}
}
