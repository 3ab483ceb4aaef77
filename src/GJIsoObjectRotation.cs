/*
 * Holds the per-rotation data of an isometric object: offsets, particle effect descriptions,
 * animations, hit-zone polygons and a 3x3 occupancy grid. The grid is stored as a nine-character
 * string and kept as a bool array only at runtime. GJParticleEffect takes one
 * GJParticleEffectDescription and instantiates the resource named by RESOURCE_PATH plus its name,
 * at an offset from the coordinates it is given. It can also move that object sideways on flip.
 * GJParticleEffectDescription is a plain set of parameter slots, and GJParticleEffect gives them
 * meaning only for the smoke effect.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Boo.Lang.Runtime;

using UnityScript.Lang;

using UnityEngine;

[System.Serializable]
public partial class GJIsoObjectRotation
{
	public int offset_x = 0;
	public int offset_y = 0;
	public List<GJParticleEffectDescription> particle_fx = new List<GJParticleEffectDescription>();
	public Vector2 bubble_pos = new Vector2(0,0);
	public List<GJIsoObjectAnimation> anim = new List<GJIsoObjectAnimation>();
	public List<GJPolygon> hitzone_polygons = new List<GJPolygon>();
	public Vector2 road_connection = new Vector2(100500,100500);

	/// <summary>
	/// Not serialized, so after loading it is null and is rebuilt from data_grid_ser the first time
	/// data_grid or SetDataGrid needs it.
	/// </summary>
	[System.NonSerialized]
	public bool[,] _data_grid;
	/// <summary>
	/// Nine spaces mean all nine cells are free.
	/// </summary>
	public string data_grid_ser = "         ";

	private void SerializeDataGrid()
	{
		data_grid_ser = String.Empty;
		// Writes the grid row by row, cell (x,y) at index y*3+x. With only cell (2,0) set, the
		// string is two spaces, a "+" and six more spaces.
		for (int y = 0; y < 3; y++)
		{
			for (int x = 0; x < 3; x++)
			{
				data_grid_ser = RuntimeServices.op_Addition(data_grid_ser,  _data_grid[x, y] ? "+" : " ");
			}
		}
	}

	/// <summary>
	/// The inverse of SerializeDataGrid: '+' at index y*3+x marks cell (x,y) occupied.
	/// </summary>
	private void DeserializeDataGrid()
	{
		_data_grid = new bool[3, 3];
		// A string shorter than nine characters leaves the missing cells false, and any character
		// other than '+' reads as free.
		for (int i = 0; i < 9 && i < data_grid_ser.Length; i++)
			_data_grid[i % 3, i / 3] = data_grid_ser[i] == '+';
	}

	public virtual bool[,] data_grid
	{
		get
		{
			bool[,] grid;
			if (this._data_grid != null)
			{
				grid = this._data_grid;
			}
			else {
				this.DeserializeDataGrid();
				grid = this._data_grid;
			}
			// Writing into the returned array does not update data_grid_ser; only SetDataGrid
			// writes the string again.
			return grid;
		}
	}

	public virtual void SetDataGrid(int x, int y, bool val)
	{
		if (this._data_grid == null)
		{
			this.DeserializeDataGrid();
		}
		// x and y must each be 0 to 2, or the array index throws.
		this._data_grid[x, y] = val;
		this.SerializeDataGrid();
	}

	public virtual Texture texture
	{
		get
		{
			// Gives the texture of the first frame of the first layer of the first animation. It
			// is null when anim is null or any of those lists is empty.
			return (!(this.anim == null) && this.anim.Count != 0) ? ((this.anim[0].layers.Count != 0) ? ((this.anim[0].layers[0].frames.Count != 0) ? this.anim[0].layers[0].frames[0].texture : null) : null) : null;
		}
	}

	public virtual string texture_name
	{
		get
		{
			return (!(this.anim == null) && this.anim.Count != 0) ? ((this.anim[0].layers.Count != 0) ? ((this.anim[0].layers[0].frames.Count != 0) ? this.anim[0].layers[0].frames[0].texture_name : null) : null) : null;
		}
	}

	public virtual GJParticleEffectDescription GetParticleEffectByName(string name)
	{
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(this.particle_fx);
		while (enumerator.MoveNext())
		{
			object obj = enumerator.Current;
			if (!(obj is GJParticleEffectDescription))
				obj = Boo.Lang.Runtime.RuntimeServices.Coerce(obj, typeof(GJParticleEffectDescription));
			GJParticleEffectDescription curr;
			curr = (GJParticleEffectDescription)obj;
			// Returns the first description whose name matches, or null when none does.
			if (curr.name == name)
			{
				return curr;
			}
		}
		return null;
	}

	public virtual void ResetTextures()
	{
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(this.anim);
		while (enumerator.MoveNext())
		{
			object obj = enumerator.Current;
			if (!(obj is GJIsoObjectAnimation))
				obj = Boo.Lang.Runtime.RuntimeServices.Coerce(obj, typeof(GJIsoObjectAnimation));
			GJIsoObjectAnimation curr;
			curr = (GJIsoObjectAnimation)obj;
			curr.ResetTextures();
			UnityRuntimeServices.Update(enumerator, curr);
		}
	}

	public virtual GJIsoObjectAnimation GetAnimationByName(string name)
	{
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(this.anim);
		while (enumerator.MoveNext())
		{
			object obj = enumerator.Current;
			if (!(obj is GJIsoObjectAnimation))
				obj = Boo.Lang.Runtime.RuntimeServices.Coerce(obj, typeof(GJIsoObjectAnimation));
			GJIsoObjectAnimation curr;
			curr = (GJIsoObjectAnimation)obj;
			if (curr.name == name)
			{
				return curr;
			}
		}
		return null;
	}
}

[System.Serializable]
public partial class GJParticleEffect
{
	public GameObject go;
	public GJParticleEffectDescription fxd;

	Vector3 cur_coords;
	ParticleEmitter fx_pe;
	ParticleAnimator fx_pa;
	bool flip = false;

	public GJParticleEffect(GJParticleEffectDescription fx, Vector3 coords)
	{
		fxd = fx;
		cur_coords = coords;
		// The effect is loaded from RESOURCE_PATH joined with the description's name. It is placed
		// with fx.x added to coords.x and fx.y subtracted from coords.y, and with no rotation.
		object res = GJCommon.LoadResource(RuntimeServices.op_Addition(GJParticleEffectDescription.RESOURCE_PATH, fx.name));
		if (!(res is UnityEngine.Object))
			res = RuntimeServices.Coerce(res, typeof(UnityEngine.Object));
		go = UnityEngine.Object.Instantiate((UnityEngine.Object)res, new Vector3(coords.x + fx.x, coords.y - fx.y, coords.z), Quaternion.Euler(new Vector3(0, 0, 0))) as GameObject;

		// Components are looked up by name, so a prefab without one leaves that field null.
		fx_pe = (go.GetComponent("ParticleEmitter") as ParticleEmitter);
		fx_pa = (go.GetComponent("ParticleAnimator") as ParticleAnimator);

		UpdateParamsFromDescription(fx);
	}

	public virtual void SetFlip(bool f, int dx)
	{
		if (flip == f)
			return;
		// Calling with the current state does nothing. Otherwise x becomes cur_coords.x plus fxd.x
		// when unflipped, or minus fxd.x when flipped, and then plus dx. For x 50, fxd.x 10 and dx
		// 4 that is 64 unflipped and 44 flipped. y and z are kept.
		float new_x = (!f ? cur_coords.x + fxd.x : cur_coords.x - fxd.x) + dx;
		Vector3 pos = go.transform.position;
		pos.x = new_x;
		go.transform.position = pos;
		flip = f;
	}

	public virtual void UpdateParamsFromDescription(GJParticleEffectDescription desc)
	{
		// Only the "PE_Smoke" effect is tuned: p1 sets the size range, p2 the energy range, v1 the
		// local velocity and f1 the size growth. Other effects keep their prefab values.
		if (fxd.name == "PE_Smoke")
		{
			fx_pe.minSize = fxd.p1_min;
			fx_pe.maxSize = fxd.p1_max;
			fx_pe.minEnergy = fxd.p2_min;
			fx_pe.maxEnergy = fxd.p2_max;
			fx_pe.localVelocity = fxd.v1;
			fx_pa.sizeGrow = fxd.f1;
		}
	}

	public virtual void Destroy()
	{
		UnityEngine.Object.Destroy(go);
	}
}

[System.Serializable]
public partial class GJParticleEffectDescription
{
	public int x = 0;
	public int y = 0;
	public string name = String.Empty;

	public float p1_min = 1;
	public float p1_max = 1;
	public float p2_min = 1;
	public float p2_max = 1;
	public float p3_min = 1;
	public float p3_max = 1;
	public float p4_min = 1;
	public float p4_max = 1;
	public float p5_min = 1;
	public float p5_max = 1;

	public float f1 = 1;
	public float f2 = 1;
	public float f3 = 1;
	public float f4 = 1;
	public float f5 = 1;

	public Vector3 v1 = new Vector3(0, 0, 0);
	public Vector3 v2 = new Vector3(0, 0, 0);
	public Vector3 v3 = new Vector3(0, 0, 0);
	public Vector3 v4 = new Vector3(0, 0, 0);
	public Vector3 v5 = new Vector3(0, 0, 0);

	[System.NonSerialized]
	public static string RESOURCE_PATH = string.Empty;
	[System.NonSerialized]
	public static int DEFAULT_Z = 10;

	public virtual int id
	{
		get
		{
			// Every description reports id 0.
			return 0;
		}
	}
}
