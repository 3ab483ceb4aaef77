/*
 * Animates one collectible item dropped in the isometric city. It spawns a sprite from the engine
 * prefab, bounces it away from where it starts, and after Collect flies it in screen space to a
 * GUI target. It then swells and fades the sprite out before asking the engine to remove it.
 * Update runs one phase per call, checking scaling first, then flying, then dropping. Collect
 * switches from dropping to flying, and the end of the flight starts scaling. SetCameras must run
 * before Collect, because the coordinate conversion uses both static cameras.
 */
using UnityEngine;

[System.Serializable]
public class GJIsoDropObject : GJGameObject
{
	[System.NonSerialized] public GameObject go;
	[System.NonSerialized] public exSprite spr;
	[SerializeField] protected int _drop_object_type;
	[System.NonSerialized] protected bool _is_flying;
	[System.NonSerialized] protected bool _is_dropping;
	[System.NonSerialized] protected bool _is_scaling;
	[System.NonSerialized] protected float dx, dy;
	[System.NonSerialized] protected float start_x, start_y;
	[System.NonSerialized] protected GJIsoDropObjectTypeDescription data;
	[System.NonSerialized] protected int timer;
	[System.NonSerialized] protected int drop_sign;
	[System.NonSerialized] protected float drop_angle;
	[System.NonSerialized] public float target_dx;
	[System.NonSerialized] public float target_dy;
	[System.NonSerialized] protected bool is_dead;
	[System.NonSerialized] protected static Camera moving_camera, static_camera;
	[System.NonSerialized] float _target_x;
	[System.NonSerialized] float _target_y;
	[System.NonSerialized] float _start_x;
	[System.NonSerialized] float _start_y;

	[System.NonSerialized] static int FLY_FRAMES = 22;
	/// <summary>
	/// The drop length counts Update calls, while FLY_TIME and SCALING_TIME below are seconds
	/// measured against GJCommon.ticks_in_seconds.
	/// </summary>
	[System.NonSerialized] static float DROP_TIME = 50;
	[System.NonSerialized] static float FLY_TIME = 0.65f;
	[System.NonSerialized] static float SCALING_TIME = 0.35f;

	public static void SetCameras ( Camera moving_camera, Camera static_camera )
	{
		GJIsoDropObject.moving_camera = moving_camera;
		GJIsoDropObject.static_camera = static_camera;
	}

	public GJIsoDropObject ()
	{
		Init ();
		is_dead = false;
		// The sprite stays hidden until a nonzero type is assigned.
		spr.renderer.enabled = false;
	}
	
	public GJIsoDropObject ( int type )
	{
		Init ();
		drop_object_type = type;
	}



	protected virtual string spr_name_suffix
	{
		get { return string.Empty; }
	}

	protected virtual void Init ()
	{
		// The integer Random.Range excludes 1000, so z falls between 1.0 and 1.0999, giving each
		// drop its own depth.
		go = (GameObject) GameObject.Instantiate( GJIsoEngine.dropitem_prefab, 
					new Vector3( 0, 0, 1.000f + Random.Range(0, 1000) / 10000f ),
					Quaternion.Euler(new Vector3(0, 0, 0)) );
		spr = go.GetComponent("exSprite") as exSprite;
		spr_width = (int)spr.width;
		GJIsoEngine.OnDropItemAddedOnScreen( this );
		GJIsoEngine.stats_objects++;
		_is_dropping = true;
		// The integer range -10..9 includes 0, and Unity's Mathf.Sign returns 1 for 0, so
		// drop_sign is always +1 or -1.
		drop_sign = (int) Mathf.Sign( (float) Random.Range(-10, 10) );
		// Picks an angle within about ±60 degrees (±1.047 rad), retrying until it is at least 1
		// rad away from the previous drop's angle.
		do 
		{
			drop_angle = Random.Range(-1047.1976f, 1047.1976f) / 1000f;
		} while ( Mathf.Abs(drop_angle - prev_angle) < 1 );
		prev_angle = drop_angle;
		timer = 0;
	}
	
	/// <summary>
	/// Shared by all instances, so consecutive drops skew in visibly different directions.
	/// </summary>
	[System.NonSerialized] static float prev_angle = 0;

	/// <summary>
	/// Static, so every sprite change in any instance overwrites it.
	/// </summary>
	[System.NonSerialized] public static int spr_width;


	
	protected virtual string GetSpriteName ()
	{
		return GJIsoEngine.GetDropObjectTypeDescriptionByID( _drop_object_type ).spr_name + string.Empty;
	}





	protected virtual int drop_object_type
	{
		get { return _drop_object_type; }
		set 
		{
			_drop_object_type = value;
			string name = null;
			// Type 0 hides the sprite. If the name lookup throws, the error is logged and
			// SetSprite still receives a null name.
			if ( _drop_object_type != 0 )
			{
				spr.renderer.enabled = true;
				try
				{
					name = GetSpriteName ();
				}
				catch ( System.Exception e )
				{
					Debug.LogError("Set drop_object_type = " + value + " error!\n" + e);
				}
				GJGUIEngine.atlas_dict.SetSprite( spr, name );
				spr_width = (int)spr.width;
				if (!MainGame.prefs.retina_drop ) spr.scale = Vector2.one * MainGame.prefs.retina_factor;
			}
			else
			{
				spr.renderer.enabled = false;
			}
		}
	}
	
	public virtual Rect GetBoundingRect ()
	{
		float factor = GJIsoEngine.GetZoomFactor ();
		return new Rect(spr.transform.position.x * factor, 
						(spr.transform.position.y - spr.height) * factor , 
						spr.width * factor * spr.scale.x, 
						spr.height * factor * spr.scale.y);
	}
	

	public virtual void MoveSprite ( float x, float y )
	{
		Vector3 pos = spr.transform.position;
		pos.x = x;
		spr.transform.position = pos;
		pos = spr.transform.position;
		pos.y = y;
		spr.transform.position = pos;
	}

	public virtual void OnClick ()
	{
		_is_clicked = true;
	}
	
	/// <summary>
	/// Projects a world point through the moving camera to screen pixels, then back into the static
	/// camera's world, so the item keeps its on-screen spot after changing layers.
	/// </summary>
	public static Vector2 ConvertDropObjectCoordsToScreen ( Vector2 p )
	{
		Vector2 v = (Vector2) moving_camera.WorldToScreenPoint((Vector3) p);
		v = (Vector2) static_camera.ScreenToWorldPoint((Vector3) v);
		return v;
	}

	public virtual void Collect () {
		Vector2 screen_pos = ConvertDropObjectCoordsToScreen((Vector2)spr.transform.position);
		// The layer is switched to the static-items layer so the flight is no longer affected by
		// moving the city camera.
		go.layer = GJIsoEngine.LAYER_STATIC_ITEMS;
		spr.transform.position = (Vector3)screen_pos;
		_x = screen_pos.x;
		_y = screen_pos.y;
		_target_x = target_x;
		_target_y = target_y;
		fly_start_time = GJCommon.ticks_in_seconds;
		_is_flying = true;
		_is_dropping = false;


		dx = -(x - target_x*1) / FLY_FRAMES;
		dy = -(y - target_y*1) / FLY_FRAMES;
		_start_x = x;
		_start_y = y;
	}

	float fly_start_time;

	protected virtual float target_x
	{
		get { return data.target.x * GJGUIEngine.multiplier - spr.width / 2; }
	}

	protected virtual float target_y
	{
		get { return data.target.y * GJGUIEngine.multiplier + spr.height / 2; }
	}

	public override void Update ()
	{
		float k;

		if ( _is_scaling )
		{
			k = ( GJCommon.ticks_in_seconds - fly_start_time ) / SCALING_TIME;
			if ( k >= 1 )
			{
				spr.scale = Vector2.one;
				GJIsoEngine.RemoveDropObject( this );
			}
			else
			{
				// The scale eases from 1.0 to 1.5. Alpha = 3 - 2·scale, so it fades from 1 to 0;
				// for example, scale 1.25 gives alpha 0.5. Offsetting by half the growth keeps the
				// sprite centred on the target.
				float scale = GJTween.GetEasedParameter ( GJTween.TWEEN_EASE_OUT, 2, 1.0f, 1.5f, k );
				spr.scale = new Vector2 ( scale, scale );
				float a = 3 - scale*2;
				Color c = spr.color;
				c.a = a;
				spr.color = c;
				MoveTo ( _target_x - spr.width * (scale - 1) / 2, 
						 _target_y + spr.height * (scale - 1) / 2 );
			}
		}
		else if ( _is_flying )
		{
			k = ( GJCommon.ticks_in_seconds - fly_start_time ) / FLY_TIME;



			float fly_x = GJTween.GetEasedParameter ( GJTween.TWEEN_EASE_OUT, 1.11f, _start_x, _target_x, k );
			float fly_y = GJTween.GetEasedParameter ( GJTween.TWEEN_EASE_OUT, 1.11f, _start_y, _target_y, k );


			MoveTo ( fly_x, fly_y );
			// The flight ends when k reaches 1 (0.65 s). The clock restarts so that scaling
			// measures its own 0.35 s.
			if ( k >= 1 )
			{
				_is_flying = false;
				is_dead = true;
				_is_scaling = true;
				fly_start_time = GJCommon.ticks_in_seconds;
			}
		}
		else
		if ( _is_dropping )
		{
			if ( timer == 0 )
			{
				start_x = x;
				start_y = y;
			}
			timer++;
			// f runs from 0.02 upward. The sideways offset is up to 100 units times the sign, and
			// the sine term tilts the path by drop_angle in proportion to progress.
			float f = timer / DROP_TIME;
			Vector2 pos = GJTween.GetBounceBall ( f ) * MainGame.prefs.retina_factor;
			float drop_size = pos.x * drop_sign * 100;
			float drop_height = pos.y * 50;
			MoveTo ( start_x + drop_size, start_y + drop_height + Mathf.Sin(drop_angle) * f * drop_size * 0.7f ); 
			RoundCoordinates ();
			// The drop ends on the 51st call, when timer reaches 51, after which the OnDropStopped
			// hook runs.
			if ( timer > DROP_TIME ) 
			{
				_is_dropping = false;
				OnDropStopped ();
			} 

		}
	}

	protected virtual void OnDropStopped ()
	{
	}
	
	
	public virtual bool is_flying
	{
		get { return _is_flying; }
	}
};
