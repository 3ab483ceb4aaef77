/*
 * Draws one placed object of an isometric city as a stack of exSprite layers, with one GameObject
 * per layer of the current animation, plus an optional floating bubble sprite and a text label.
 * Init resets the per-instance lists and may create the bubble. UpdateSprite then picks the
 * rotation, resolves the atlas and starts that rotation's first animation, which runs through
 * OnAnimationChanged into UpdateAnimationFrames, UpdatePosition and SetZ. Each frame, Update steps
 * the animation while any layer is visible, waves the bubble, tweens alpha and plays a short
 * click-bounce tint. Static lists track objects with bubbles, text or a tutorial arrow, and a
 * static stack of pre-made sprite GameObjects supplies new layers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Only _x_offset and _y_offset are serialized, because every other instance field is marked
/// NonSerialized and statics are never serialized.
/// </summary>
[System.Serializable]
public class GJIsoCityObject : GJGameObject
{
	/// <summary>
	/// Set by InitBubble, which also sets bubble_go_present; most code tests that flag rather than
	/// comparing bubble_go with null.
	/// </summary>
	[System.NonSerialized]
	private GameObject bubble_go;
	[System.NonSerialized]
	private bool bubble_go_present;
	[System.NonSerialized]
	public exSprite bubble_spr;
	/// <summary>
	/// A value of 0 means no custom depth, and SetZ then puts the bubble one layer step in front of
	/// my_z.
	/// </summary>
	[System.NonSerialized]
	public float bubble_custom_z;
	/// <summary>
	/// When false, Update pins the bubble's vertical offset to 0 instead of the cosine wave from
	/// GetBubbleY.
	/// </summary>
	[System.NonSerialized]
	public bool bubble_weaving;
	/// <summary>
	/// Holds the renderer state Update last wrote, so the bubble renderer is toggled only when the
	/// global bubbles_enabled flag changes.
	/// </summary>
	[System.NonSerialized]
	private bool bubble_enabled_vis;
	[System.NonSerialized]
	private GameObject back_go;
	[System.NonSerialized]
	public exSprite back_spr;
	/// <summary>
	/// go, spr and spr_coords are parallel lists in which index i is layer i of the current
	/// animation; OnAnimationChanged keeps all three at the layer count.
	/// </summary>
	[System.NonSerialized]
	protected System.Collections.Generic.List<GameObject> go;
	[System.NonSerialized]
	public System.Collections.Generic.List<exSprite> spr;
	[System.NonSerialized]
	public GJIsoObject co;
	[System.NonSerialized]
	public GJIsoObjectAnimationProgress anim;
	/// <summary>
	/// Both are set in UpdateAnimationFrames from layer 0's current frame; GetPixel and
	/// GetBoundingRect read atlas_el.
	/// </summary>
	[System.NonSerialized]
	public exAtlas.Element atlas_el;
	[System.NonSerialized]
	public exAtlas.Element atlas_el0;
	[System.NonSerialized]
	private GameObject text_go;
	[System.NonSerialized]
	public exSpriteFont text_spr;
	[System.NonSerialized]
	private int _bubble_type;
	[System.NonSerialized]
	protected string _bubble_spr_name;
	/// <summary>
	/// Holds the position each layer last got from MoveSprite; the scale setter puts sprites back
	/// at these points.
	/// </summary>
	[System.NonSerialized]
	protected System.Collections.Generic.List<UnityEngine.Vector2> spr_coords;
	/// <summary>
	/// Chosen by UpdateSprite; with mirrored_rotations it is rotations[0], and the other facing
	/// comes from horizontal flips.
	/// </summary>
	[System.NonSerialized]
	protected GJIsoObjectRotation current_rt;
	[System.NonSerialized]
	protected System.Collections.Generic.List<GJParticleEffect> fxs;
	/// <summary>
	/// Position the particle effects were last placed for; UpdateParticleEffectsPosition moves
	/// effects by the difference from this point.
	/// </summary>
	[System.NonSerialized]
	protected UnityEngine.Vector2 cur_coords;
	[System.NonSerialized]
	protected GJIsoObjectAnimation cur_anim;
	[System.NonSerialized]
	protected GJIsoLayerDescription _layer;
	[System.NonSerialized]
	protected string cur_anim_name;
	[System.NonSerialized]
	protected float my_z;
	[System.NonSerialized]
	protected bool playing_changing_animation;
	[System.NonSerialized]
	protected float bubble_dy;
	[System.NonSerialized]
	protected bool do_not_change_bubble;
	[System.NonSerialized]
	protected string current_text;
	[System.NonSerialized]
	protected bool _flipped;
	/// <summary>
	/// Kept as 1 or -1 by the flipped setter; sprite and bubble offsets use GetFlipSign instead,
	/// which also looks at the rotation.
	/// </summary>
	[System.NonSerialized]
	protected int flip_sign;
	/// <summary>
	/// 0 means no effect is running; FX_CLICK_BOUNCE is the only kind Update handles.
	/// </summary>
	[System.NonSerialized]
	protected int playing_fx;
	[System.NonSerialized]
	protected float playing_fx_time_start;
	[System.NonSerialized]
	protected float _scale;
	[System.NonSerialized]
	protected bool animating_alpha;
	[System.NonSerialized]
	protected float animating_alpha_from;
	[System.NonSerialized]
	protected float animating_alpha_to;
	[System.NonSerialized]
	protected float animating_alpha_time_start;
	[System.NonSerialized]
	protected float animating_alpha_time_len;
	[System.NonSerialized]
	protected bool showing_tutorial_arrow;
	[System.NonSerialized]
	protected bool bubble_visible;
	/// <summary>
	/// Multiplier applied on top of each frame's own alpha.
	/// </summary>
	[System.NonSerialized]
	protected float cur_alpha;
	/// <summary>
	/// InitBubble creates the text object only while this is set, and SetText does nothing when it
	/// is cleared.
	/// </summary>
	[System.NonSerialized]
	protected bool need_text;
	[System.NonSerialized]
	public int _iso_center_sort_y;
	[System.NonSerialized]
	public bool _particle_fx_enabled;
	/// <summary>
	/// These are the offsets already applied to sprite positions; the setters shift sprites by the
	/// difference between the new and old value, so repeated sets do not add up.
	/// </summary>
	protected float _x_offset;
	protected float _y_offset;
	[System.NonSerialized]
	private static GameObject txt_prefab;
	[System.NonSerialized]
	private static GJTextFieldProperties bonus_txt_prop;
	/// <summary>
	/// Written through the prev and next setters, which keep prev_is_null and next_is_null in step
	/// so that callers can test a bool.
	/// </summary>
	[System.NonSerialized]
	public GJIsoCityObject _prev;
	[System.NonSerialized]
	public GJIsoCityObject _next;
	[System.NonSerialized]
	public bool prev_is_null;
	[System.NonSerialized]
	public bool next_is_null;
	[System.NonSerialized]
	public bool ignore_iso_sort;
	/// <summary>
	/// While set, UpdateAnimationFrames uses frame alpha times 0.28 instead of cur_alpha, and
	/// Update skips the alpha tween and the click bounce.
	/// </summary>
	[System.NonSerialized]
	public bool temporary_disabled;
	/// <summary>
	/// Counts the entries in dummy_prefabs; pushes raise it and pops lower it.
	/// </summary>
	[System.NonSerialized]
	private static int dummy_prefabs_n;

	[System.NonSerialized]
	private static float BUBBLE_WAVING_SPEED = 3.2f;
	[System.NonSerialized]
	private static float BUBBLE_WAVING_AMPLITUDE = 7;
	[System.NonSerialized]
	private static float CLICK_BOUNCE_TIME_SECS = 0.2f;
	/// <summary>
	/// Objects whose bubble currently shows a sprite; UpdateAllBubbledObjects rescales their
	/// bubbles to the zoom.
	/// </summary>
	[System.NonSerialized]
	public static System.Collections.Generic.List<GJIsoCityObject> bubbled_objects = new System.Collections.Generic.List<GJIsoCityObject>();
	[System.NonSerialized]
	public static System.Collections.Generic.List<GJIsoCityObject> texted_objects = new System.Collections.Generic.List<GJIsoCityObject>();
	[System.NonSerialized]
	protected static System.Collections.Generic.List<GJIsoCityObject> cur_tutorial_arrow = new System.Collections.Generic.List<GJIsoCityObject>();
	[System.NonSerialized]
	protected static int FX_CLICK_BOUNCE = 1;
	[System.NonSerialized]
	public static string TUTORIAL_ARROW_NAME = "tutorial_arrow_down";
	/// <summary>
	/// Depth step between neighbouring layers, and between the object and its bubble, text and
	/// particles.
	/// </summary>
	[System.NonSerialized]
	public static float DIST_BETWEEN_SPR_LAYERS = 0.0001f;
	/// <summary>
	/// Cap on spare sprite objects; because pops lower the count, later calls to
	/// GenerateDummyObjectsPack can refill the stack.
	/// </summary>
	[System.NonSerialized]
	public static int MAX_DUMMY_OBJECTS = 2000;
	[System.NonSerialized]
	public static System.Collections.Generic.Stack<GameObject> dummy_prefabs = new System.Collections.Generic.Stack<GameObject>();
	[System.NonSerialized]
	public static bool bubbles_enabled = true;
	[System.NonSerialized]
	public static float TEMPORARY_DISABLED_ALPHA = 0.28f;

	/// <summary>
	/// Sets the defaults, then calls the virtual OnPreInit, so a subclass override runs before that
	/// subclass's own constructor body.
	/// </summary>
	public GJIsoCityObject() : base()
	{
		bubble_weaving = true;
		bubble_enabled_vis = true;
		go = new System.Collections.Generic.List<GameObject>();
		spr = new System.Collections.Generic.List<exSprite>();
		anim = new GJIsoObjectAnimationProgress();
		_bubble_spr_name = string.Empty;
		spr_coords = new System.Collections.Generic.List<UnityEngine.Vector2>();
		fxs = new System.Collections.Generic.List<GJParticleEffect>();
		cur_anim_name = string.Empty;
		current_text = "100500 shitty texT";
		flip_sign = 1;
		_scale = 1;
		cur_alpha = 1;
		need_text = true;
		_particle_fx_enabled = true;
		prev_is_null = true;
		next_is_null = true;
		this.OnPreInit();
		return;
	}

	protected virtual void OnPreInit()
	{
	}

	/// <summary>
	/// The value is cast to GJIsoCityObject, so a non-null value of another type throws
	/// InvalidCastException.
	/// </summary>
	public virtual object prev { 
		set
		{
			this._prev = (GJIsoCityObject)value;
			this.prev_is_null = (this._prev == null);
		}
	}

	public virtual object next { 
		set
		{
			this._next = (GJIsoCityObject)value;
			this.next_is_null = (this._next == null);
		}
	}

	public virtual void Init()
	{
		this.Init(true);
		return;
	}

	/// <summary>
	/// The setter brings every sprite's flip in line and then refreshes the frames; for mirrored
	/// objects at a non-zero rotation, UpdateAnimationFrames forces a flip whatever this value is.
	/// </summary>
	public virtual bool flipped { 
		get
		{
			return this._flipped;
		}
		set
		{
			this._flipped = value;
			this.flip_sign = ((!(this._flipped)) ? 1 : -1);
			foreach (exSprite spr in this.spr) {
				if (spr.isHFlipped != this._flipped) {
					spr.HFlip();
				}
			}
			this.UpdateAnimationFrames();
		}
	}

	public virtual float z { get{
		return my_z;
	} }

	/// <summary>
	/// InitBubble runs before UpdateSprite for a reason: at that point spr is empty, so
	/// UpdateBubblePos returns early, and the bubble only gets placed by the UpdateBubblePos call
	/// at the end of UpdateSprite. After that the object registers with GJIsoEngine.
	/// </summary>
	public virtual void Init(bool need_bubble)
	{
		this.anim = new GJIsoObjectAnimationProgress();
		this.go = new System.Collections.Generic.List<UnityEngine.GameObject>();
		this.spr = new System.Collections.Generic.List<exSprite>();
		this.fxs = new System.Collections.Generic.List<GJParticleEffect>();
		this.bubble_go = null;
		this.bubble_go_present = false;
		this.bubble_spr = null;
		this.back_go = null;
		this.back_spr = null;
		this.text_go = null;
		this.text_spr = null;
		this._bubble_type = 0;
		this._layer = null;
		this.showing_tutorial_arrow = false;
		if (need_bubble) {
			this.InitBubble();
		}
		this.UpdateSprite();
		GJIsoEngine.OnObjectAddedOnScreen(this);
		return;
	}

	/// <summary>
	/// Spare sprite objects are made in batches of 10 until the cap is reached or at least 0.01 s
	/// has passed since the call began. The cap is tested only before each batch, so a call
	/// starting at 1995 ends at 2005.
	/// </summary>
	public static void GenerateDummyObjectsPack()
	{
		float ticks_start = GJCommon.GetTicksInSeconds();
		while (dummy_prefabs_n < MAX_DUMMY_OBJECTS){
			for (int i = 0;
			 i < 10; i ++){
				GameObject go = (GameObject)UnityEngine.Object.Instantiate(GJIsoEngine.sprite_prefab, new Vector3((float)0, (float)0, (float)0), UnityEngine.Quaternion.Euler(new Vector3((float)0, (float)0, (float)0)));
				dummy_prefabs.Push(go);
				GJIsoCityObject.dummy_prefabs_n ++;
			}
			float ticks_cur = GJCommon.GetTicksInSeconds();
			if (!((ticks_cur - ticks_start) < 0.01f)) {
				break;
			}
		}
		return;
	}

	/// <summary>
	/// Each pack has its own time budget of about 0.01 s, so the total time grows with packs.
	/// </summary>
	public static void GenerateDummyObjectsPack(int packs)
	{
		for (int i = 0;
		 i < packs; i ++){
			GJIsoCityObject.GenerateDummyObjectsPack();
		}
		return;
	}

	/// <summary>
	/// Removes the object from the static lists, the particle list, the game engine and the scene,
	/// and then destroys its GameObjects. Layer objects are destroyed here and are not pushed back
	/// onto dummy_prefabs.
	/// </summary>
	public virtual void KillMe()
	{
		if (this.bubble_go != null) {
			UnityEngine.Object.Destroy(this.bubble_go);
		}
		GJIsoCityObject.bubbled_objects.Remove(this);
		GJIsoCityObject.texted_objects.Remove(this);
		this.KillParticleEffects();
		((GJGameEngine)MainGame.me).RemoveObject(this);
		GJIsoEngine.RemoveObjOnScene(this);
		foreach (GameObject go in this.go) {
			UnityEngine.Object.Destroy(go);
		}
		this.go.Clear();
		this.spr.Clear();
		this.spr_coords.Clear();
		UnityEngine.Object.Destroy(this.text_go);
		return;
	}

	/// <summary>
	/// Applies only to mirrored objects. At rotation 0 the sprites follow _flipped, and at any
	/// other rotation they are all flipped; for example, rotation 1 gives every layer HFlip.
	/// </summary>
	protected virtual void OnFlippedRotationUpdate()
	{
		bool left_mode = true;
		if ((this._rotation == 0)) {
			left_mode = this._flipped;
		}
		foreach (exSprite spr in this.spr) {
			if (spr.isHFlipped != left_mode) {
				spr.HFlip();
			}
		}
		return;
	}

	/// <summary>
	/// Gives the texture of the first frame of the first layer of the rotation's first animation,
	/// which serves as the key for atlas lookups.
	/// </summary>
	protected virtual string GetCurFrame0TextureName()
	{
		return this.current_rt.anim[0].layers[0].frames[0].texture_name;
	}

	/// <summary>
	/// If the rotation is out of range, the method logs and returns, and the previous current_rt
	/// stays. A texture missing from atlas_dict makes the indexer throw; that is caught and logged,
	/// and the atlas stays null. The method restarts from the rotation's first animation, whatever
	/// cur_anim_name is.
	/// </summary>
	protected virtual void UpdateSprite()
	{
		if (this.cur_co == null) {
			Debug.LogError("GJIsoCityObject.UpdateSprite() error: co in null!");
			return;
		} else {
			if (this.co.mirrored_rotations) {
				this.current_rt = this.cur_co.rotations[0];
			} else {
				if ((this.cur_co.rotations.Count <= this.rotation)) {
					Debug.LogError((((((("GJIsoCityObject.UpdateSprite() error: no rotation #" + this.rotation) + " (") + this.cur_co.rotations.Count) + " total), coid #") + this.id)));
					return;
				}
				this.current_rt = this.cur_co.rotations[this.rotation];
			}
			if ((this.cur_co.atlas == null)) {
				string firstSpriteLayerOf1StFrameName = this.GetCurFrame0TextureName();
				try {
					this.cur_co.atlas = GJIsoEngine.atlas_dict[firstSpriteLayerOf1StFrameName];
				} catch (System.Exception) {
					UnityEngine.Debug.LogError((((("Atlas for sprite '" + firstSpriteLayerOf1StFrameName) + "' is not found in the dictionary! (co: ") + this.cur_co) + ")"));
				}
			}
			this.cur_anim = this.current_rt.anim[0];
			this.anim.Init(this.cur_anim);
			this.OnAnimationChanged();
			if (this.co.mirrored_rotations) {
				this.OnFlippedRotationUpdate();
			}
			this.InstantiateParticleEffects();
			this.UpdateBubblePos();
		}
		return;
	}

	/// <summary>
	/// Adjusts the layer objects to the animation's layer count: surplus layers are destroyed from
	/// the front, and missing ones are added at the end, taken from dummy_prefabs when possible.
	/// Then the atlas, frames, position, depth and particle effects are refreshed.
	/// </summary>
	protected virtual void OnAnimationChanged()
	{
		// Removing index 0 moves later layers down, so the remaining objects keep their positions
		// and get new frames from UpdateAnimationFrames.
		while ((this.go.Count > this.anim.anim_link.layers.Count)){
			UnityEngine.Object.Destroy(this.go[0]);
			this.go.RemoveAt(0);
			this.spr.RemoveAt(0);
			this.spr_coords.RemoveAt(0);
			GJIsoEngine.stats_objects --;
		}
		while ((this.go.Count < this.anim.anim_link.layers.Count)){
			GameObject go = null;
			if ((GJIsoCityObject.dummy_prefabs_n > 0)) {
				go = GJIsoCityObject.dummy_prefabs.Pop();
				GJIsoCityObject.dummy_prefabs_n --;
			} else {
				go = (GameObject)UnityEngine.Object.Instantiate(GJIsoEngine.sprite_prefab, new Vector3((float)0, (float)0, (float)0), UnityEngine.Quaternion.Euler(new Vector3((float)0, (float)0, (float)0)));
			}
			// The component is looked up by type name as a string.
			exSprite spr = go.GetComponent("exSprite") as exSprite;
			this.go.Add(go);
			this.spr.Add(spr);
			this.spr_coords.Add(new UnityEngine.Vector2((float)0, (float)0));
			GJIsoEngine.stats_objects ++;
		}
		// The atlas is looked up again from the rotation's first-frame texture on every animation
		// change, not from the new animation's frames.
		string firstSpriteLayerOf1StFrameName = this.GetCurFrame0TextureName();
		try {
			this.cur_co.atlas = GJIsoEngine.atlas_dict[firstSpriteLayerOf1StFrameName];
		} catch (System.Exception) {
			UnityEngine.Debug.LogError((((("Not found sprite '" + firstSpriteLayerOf1StFrameName) + "'"))));
		}
		this.UpdateAnimationFrames();
		// New layers are created at the origin; UpdatePosition copies layer 0's position to every
		// layer, so they join the others.
		this.UpdatePosition();
		// Depths are set again because the number of layers may have changed.
		this.SetZ(this.my_z);
		this.InstantiateParticleEffects(this.cur_coords);
		return;
	}

	protected virtual void ResetAnimation()
	{
		int i = 0;
		foreach (GJIsoObjectLayer layer in this.anim.anim_link.layers) {
			// Random.Range with int arguments excludes the upper bound, so the start frame lies in
			// 0..Count-2 of the layer's frames and the last index is never picked.
			this.anim.layer_frame[i] = ((layer.random_start) ? (UnityEngine.Random.Range(0, (layer.frames.Count - 1))) : (0));
			i ++;
		}
		return;
	}

	/// <summary>
	/// -1 means no override; any other value replaces spr_index on every frame the method resolves,
	/// and is cached on that frame.
	/// </summary>
	protected virtual int GetCustomSpriteIndex()
	{
		return -1;
	}

	/// <summary>
	/// If the layer and sprite counts differ, the work is handed to OnAnimationChanged, which
	/// resizes the lists and calls this method back. Atlas and index lookups are cached on each
	/// frame object, so later calls go straight to SetSprite.
	/// </summary>
	protected virtual void UpdateAnimationFrames()
	{
		if ((this.anim.anim_link.layers.Count != this.spr.Count)) {
			this.OnAnimationChanged();
			return;
		}
		int i = 0;
		// Flipped when mirrored and rotation is not 0; otherwise flipped follows _flipped, the
		// same rule as GetFlipSign.
		bool left_mode = this.co.mirrored_rotations;
		if (left_mode) {
			left_mode = (this._rotation != 0);
		}
		if (!(left_mode)) {
			left_mode = this._flipped;
		}
		int x_sign = this.GetFlipSign();
		foreach (GJIsoObjectLayer layer in this.anim.anim_link.layers) {
			exSprite spr = this.spr[i];
			GJIsoObjectFrame frame = layer.frames[this.anim.layer_frame[i]];
			// A frame with an empty texture name hides that layer's renderer; the next frame with
			// a texture turns it back on.
			if (frame.texture_name == string.Empty) {
				spr.renderer.enabled = false;
				i ++;
				continue;
			} else {
				spr.renderer.enabled = true;
				if (spr.isHFlipped != left_mode) {
					spr.HFlip();
				}
				if ((frame.spr_atlas == null)) {
					int used_atlas_id = this.GetCustomSpriteIndex();
					if ((used_atlas_id != (-1))) {
						frame.spr_index = used_atlas_id;
					} else {
						if (((frame.spr_index == (-1)) && this.cur_co.atlas != null)) {
							frame.spr_index = this.cur_co.atlas.GetIndexByName(frame.texture_name);
						}
						// The name was not in the current atlas, so the atlas is swapped for the
						// one atlas_dict maps to this texture. If that fails too, the layer is
						// skipped and keeps its previous sprite.
						if ((frame.spr_index == (-1))) {
							try {
								this.cur_co.atlas = GJIsoEngine.atlas_dict[frame.texture_name];
							} catch (System.Exception) {
								this.cur_co.atlas = null;
							}
							if ((this.cur_co.atlas == null)) {
								UnityEngine.Debug.LogError((("GJIsoCityObject.UpdateAnimationFrames: Sprite '" + frame.texture_name) + "' not found in any atlas!"));
								i ++;
								continue;
							}
							frame.spr_index = this.cur_co.atlas.GetIndexByName(frame.texture_name);
							if ((frame.spr_index == (-1))) {
								UnityEngine.Debug.LogError((((((("GJIsoCityObject.UpdateAnimationFrames: Sprite '" + frame.texture_name) + "' not found in atlas \"") + this.cur_co.atlas.texture.name) + "\"! (it is impossable!)"))));
								i ++;
								continue;
							}
						}
					}
					frame.spr_atlas = this.cur_co.atlas;
				}
				spr.SetSprite(frame.spr_atlas, frame.spr_index, false);
				// At i == 0 the layer is layers[0], so both expressions read the same frame. If
				// layer 0's frame has no texture, neither field is updated.
				if ((i == 0)) {
					this.atlas_el = frame.spr_atlas.elements[frame.spr_index];
					this.atlas_el0 = layer.frames[this.anim.layer_frame[0]].spr_atlas.elements[layer.frames[this.anim.layer_frame[0]].spr_index];
				}
				// Example: offset_x 10, frame.x 2 and layer.x 3 give 15, or -15 when flipped.
				// Vertical parts are negated, so offset_y 5, frame.y 1 and layer.y 0 give -6.
				int ox = (((this.current_rt.offset_x + frame.x) + layer.x) * x_sign);
				UnityEngine.Vector2 offset = spr.offset;
				offset.x = ox;
				spr.offset = offset;
				int oy = ((0 - this.current_rt.offset_y - frame.y) - layer.y);
				offset = spr.offset;
				offset.y = oy;
				spr.offset = offset;
				// Example: frame alpha 0.8 with cur_alpha 0.5 gives 0.4; while temporarily
				// disabled it gives 0.8 * 0.28 = 0.224, ignoring cur_alpha.
				float alpha = ((this.cur_alpha != 1) ? ((frame.GetAlpha() * this.cur_alpha)) : (frame.GetAlpha()));
				if (this.temporary_disabled) {
					alpha = (frame.GetAlpha() * GJIsoCityObject.TEMPORARY_DISABLED_ALPHA);
				}
				spr.color = new UnityEngine.Color(spr.color.r, spr.color.g, spr.color.b, alpha);
				i ++;
			}
		}
		return;
	}

	/// <summary>
	/// Copies layer 0's current position to every layer; it needs at least one sprite.
	/// </summary>
	public virtual void UpdatePosition()
	{
		this.MoveSprite(new UnityEngine.Vector2(this.spr[0].transform.position.x, this.spr[0].transform.position.y));
		return;
	}

	/// <summary>
	/// Sets x and y on every layer and keeps each layer's own z, so the layer depths set by SetZ
	/// stay in place. Then the bubble and particle effects follow.
	/// </summary>
	public virtual void MoveSprite(UnityEngine.Vector2 c)
	{
		int i = 0;
		foreach (exSprite spr in this.spr) {
			Vector3 v3 = spr.transform.position;
			v3.x = c.x;
			spr.transform.position = v3;
			v3 = spr.transform.position;
			v3.y = c.y;
			spr.transform.position = v3;
			this.spr_coords[i] = c;
			i ++;
		}
		this.UpdateBubblePos();
		this.UpdateEffectsPos();
		return;
	}

	protected virtual void UpdateEffectsPos()
	{
		if ((this.spr.Count == 0)) {
			UnityEngine.Debug.LogError((("No sprites at IsoObject #" + this.id)));
		} else {
			this.UpdateParticleEffectsPosition(this.spr[0].transform.position.x, this.spr[0].transform.position.y);
		}
		return;
	}

	public virtual void OnPreClick()
	{
		this.OnClick();
		return;
	}

	public virtual void OnClick()
	{
		this._is_clicked = true;
		return;
	}

	/// <summary>
	/// The call does nothing if the text is unchanged, so repeating it is cheap. An empty string
	/// hides the label and removes the object from texted_objects; any other text shows it and adds
	/// the object once.
	/// </summary>
	public virtual void SetText(string txt)
	{
		if (((!(this.need_text)) || this.current_text == txt || this.text_spr == null)) {
			return;
		}
		this.current_text = txt;
		if ((txt == string.Empty)) {
			this.text_go.renderer.enabled = false;
			GJIsoCityObject.texted_objects.Remove(this);
		} else {
			this.text_go.renderer.enabled = true;
			if (!GJIsoCityObject.texted_objects.Contains(this)) {
				GJIsoCityObject.texted_objects.Add(this);
			}
			this.text_spr.text = txt;
		}
		return;
	}

	public virtual void SetBubble(string spr_name)
	{
		this.SetBubble(spr_name, 0);
		return;
	}

	/// <summary>
	/// Returns at once if the same sprite is already on an existing bubble. The bubble is created
	/// lazily, and only for a non-empty name. While do_not_change_bubble is set, a new sprite is
	/// not shown, but _bubble_spr_name is still updated.
	/// </summary>
	public virtual void SetBubble(string spr_name, float custom_z)
	{
		this.bubble_custom_z = custom_z;
		if ((this.bubble_go_present && this._bubble_spr_name == spr_name)) {
			return;
		}
		if (((!(this.bubble_go_present))  || this.bubble_spr == null || this.bubble_go == null)) {
			if ((spr_name == string.Empty)) {
				return;
			}
			this.InitBubble();
		}
		if ((spr_name == string.Empty)) {
			this.bubble_visible = false;
			this.bubble_go.renderer.enabled = false;
			GJIsoCityObject.bubbled_objects.Remove(this);
		} else {
			if ((!(this.do_not_change_bubble))) {
				this.bubble_visible = true;
				GJGUIEngine.atlas_dict.SetSprite(this.bubble_spr, spr_name);
				if ((GJIsoCityObject.bubbles_enabled)) {
					this.bubble_go.renderer.enabled = true;
				} else {
					// With bubbles globally off, the renderer takes the state Update last cached,
					// and Update keeps it in line from then on.
					this.bubble_go.renderer.enabled = this.bubble_enabled_vis;
				}
				if (!GJIsoCityObject.bubbled_objects.Contains(this)) {
					GJIsoCityObject.bubbled_objects.Add(this);
				}
			}
		}
		this._bubble_spr_name = spr_name;
		// The tutorial arrow is fixed at depth -10; any other sprite gets its depth from SetZ.
		if ((spr_name == GJIsoCityObject.TUTORIAL_ARROW_NAME)) {
			int t_depth = (-10);
			Vector3 v3 = this.bubble_go.transform.position;
			v3.z = t_depth;
			this.bubble_go.transform.position = v3;
		} else {
			this.SetZ(this.my_z);
		}
		if ((spr_name != string.Empty)) {
			GJIsoCityObject.UpdateAllBubbledObjects();
		}
		return;
	}

	/// <summary>
	/// Turns a pixel inside the layer 0 element into texture pixels: with coords.x 0.25, width 1024
	/// and x 10, xx is 0.25 + 10/1024 and ixx is 266. The sizes come from cur_co.atlas, while the
	/// pixel is read from layer 0's sprite atlas.
	/// </summary>
	public virtual UnityEngine.Color GetPixel(int x, int y)
	{
		float xx = (((float)this.atlas_el.coords.x) + ((x * 1f) / ((float)this.cur_co.atlas.texture.width)));
		float yy = (((float)this.atlas_el.coords.y) + ((y * 1f) / ((float)this.cur_co.atlas.texture.height)));
		int ixx = (int)((xx * ((float)this.cur_co.atlas.texture.width)));
		int iyy = (int)((yy * ((float)this.cur_co.atlas.texture.height)));
		return this.spr[0].atlas.texture.GetPixel(ixx, iyy);
	}

	/// <summary>
	/// Returns a zero rect when no bubble is shown. Otherwise the size is scaled by zoom and the
	/// rect is centred on the bubble's x: width 40 at zoom 1.5 gives 60 wide, starting 30 left of
	/// the bubble.
	/// </summary>
	public virtual UnityEngine.Rect GetBubbleBoundingRect()
	{
		UnityEngine.Rect result = default(UnityEngine.Rect);
		if (((!(this.bubble_go_present)) || this.bubble_go == null || (!(this.bubble_visible)))) {
			result = new Rect((float)0, (float)0, (float)0, (float)0);
		} else {
			float zoomFactor = GJIsoEngine.GetZoomFactor();
			result = new Rect(this.bubble_go.transform.position.x - ((this.bubble_spr.width * zoomFactor) / 2), this.bubble_go.transform.position.y, (this.bubble_spr.width * zoomFactor), (this.bubble_spr.height * zoomFactor));
		}
		return result;
	}

	/// <summary>
	/// Builds layer 0's screen rect from its position, the trim of its atlas element, the rotation
	/// offset and layer 0's offset. Any exception is logged and gives a zero rect.
	/// </summary>
	public virtual UnityEngine.Rect GetBoundingRect()
	{
		UnityEngine.Rect result = default(UnityEngine.Rect);
		if ((this.spr.Count == 0)) {
			UnityEngine.Debug.LogError((((("GetBoundingRect called for GJIsoCityObjects without sprites! (id=" + this.id) + ")"))));
			result = new Rect((float)0, (float)0, (float)0, (float)0);
		} else {
			try {
				int cutTop = 0;
				int cutLeft = 0;
				if (!(Boo.Lang.Runtime.RuntimeServices.EqualityOperator(this.atlas_el.trimRect, null))) {
					cutLeft = (int)(this.atlas_el.trimRect.x);
					cutTop = (int)(this.atlas_el.trimRect.y);
				}
				if ((this.spr[0] == null)) {
					throw new System.Exception("spr[0] is null");
				}
				result = new Rect((((this.spr[0].transform.position.x + cutLeft) + this.current_rt.offset_x) + this.cur_anim.layers[0].x), (((this.spr[0].transform.position.y - cutTop) - this.current_rt.offset_y) - this.spr[0].height - this.cur_anim.layers[0].y), this.spr[0].width, this.spr[0].height);
			} catch (System.Exception ex) {
				UnityEngine.Debug.LogError((((((((((((("GetBoundingRect error (id=" + this.id) + "):\n") + "atlas_el=") + this.atlas_el) + ", cur_anim=") + this.cur_anim) + "spr.Count=") + this.spr.Count) + "\n\n") + ex))));
				result = new Rect((float)0, (float)0, (float)0, (float)0);
			}
		}
		return result;
	}

	public virtual int offset_x { get{
		return this.current_rt.offset_x;
	} }

	public virtual int offset_y { get{
		return this.current_rt.offset_y;
	} }

	public virtual void SetZDuringSort(float z)
	{
		this.SetZ(z);
		return;
	}

	/// <summary>
	/// Skips the transform writes when the depth has not changed; the test is an exact float
	/// comparison.
	/// </summary>
	public virtual void SetZDuringSortSmart(float z)
	{
		if ((this.my_z != z)) {
			this.SetZ(z);
		}
		return;
	}

	/// <summary>
	/// The last layer gets z and each earlier layer is one step further: with three layers and z 5,
	/// the depths are 5.0002, 5.0001 and 5. Without a custom z, the bubble and text sit at 4.9999.
	/// </summary>
	public virtual void SetZ(float z)
	{
		this.my_z = z;
		int i = 0;
		int last_i = (this.spr.Count - 1);
		foreach (exSprite spr in this.spr) {
			float nz = z + GJIsoCityObject.DIST_BETWEEN_SPR_LAYERS * (last_i - i);
			Vector3 v3 = spr.transform.position;
			v3.z = nz;
			spr.transform.position = v3;
			i ++;
		}
		if (this.bubble_go != null) {
			if ((this._bubble_spr_name == GJIsoCityObject.TUTORIAL_ARROW_NAME)) {
				int t_depth = (-10);
				Vector3 v3 = this.bubble_go.transform.position;
				v3.z = t_depth;
				this.bubble_go.transform.position = v3;
			} else {
				float nz = (this.bubble_custom_z != 0f) ? (this.bubble_custom_z) : (this.my_z - GJIsoCityObject.DIST_BETWEEN_SPR_LAYERS);
				Vector3 v3 = this.bubble_go.transform.position;
				v3.z = nz;
				this.bubble_go.transform.position = v3;
			}
		}
		if (this.text_go != null) {
			float nz = this.my_z - GJIsoCityObject.DIST_BETWEEN_SPR_LAYERS;
			Vector3 v3 = this.text_go.transform.position;
			v3.z = nz;
			this.text_go.transform.position = v3;
		}
		return;
	}

	/// <summary>
	/// Does nothing once a bubble exists. The bubble starts hidden. The text prefab is loaded and
	/// fixed once and shared by all instances, and the text object is made only when need_text is
	/// set.
	/// </summary>
	protected virtual void InitBubble()
	{
		if (this.bubble_go_present) {
			return;
		}
		this.bubble_go = (GameObject)UnityEngine.Object.Instantiate(GJIsoEngine.bubble_prefab, new UnityEngine.Vector3((float)0, (float)0, (float)0), UnityEngine.Quaternion.Euler(new UnityEngine.Vector3((float)0, (float)0, (float)0)));
		this.bubble_go.name = ("Bubble CO #" + this.id);
		this.bubble_go_present = true;
		this.bubble_spr = this.bubble_go.GetComponent("exSprite") as exSprite;
		this.bubble_go.renderer.enabled = false;
		this.bubble_visible = false;
		if ((GJIsoCityObject.txt_prefab == null)) {
			GJIsoCityObject.txt_prefab = GJCommon.LoadResource(MainGame.prefs.bonus_prefab_name) as UnityEngine.GameObject;
			MainGame.FixTextPrefab(GJIsoCityObject.txt_prefab);
		}
		if ((this.need_text)) {
			this.text_go = (GameObject)UnityEngine.Object.Instantiate(GJIsoCityObject.txt_prefab, new UnityEngine.Vector3((float)0, (float)0, (float)0), UnityEngine.Quaternion.Euler(new UnityEngine.Vector3((float)0, (float)0, (float)0)));
			this.text_spr = this.text_go.GetComponent("exSpriteFont") as exSpriteFont;
			this.text_go.renderer.enabled = false;
			this.text_go.name = ("Bonus text CO #" + this.id);
		}
		if ((this.bubble_go == null)) {
			UnityEngine.Debug.LogError((("Couldn't init bubble! It is impossable.")));
		} else {
			this.UpdateBubblePos();
		}
		return;
	}

	/// <summary>
	/// Returns -1 when the object is shown mirrored: mirrored_rotations at a non-zero rotation, or
	/// else _flipped. Otherwise it returns 1.
	/// </summary>
	protected virtual int GetFlipSign()
	{
		bool left_mode = this.co.mirrored_rotations;
		if (left_mode) {
			left_mode = (this._rotation != 0);
		}
		if (!(left_mode)) {
			left_mode = this._flipped;
		}
		return (!(left_mode) ? 1 : -1);
	}

	/// <summary>
	/// Places the bubble relative to layer 0's position and sprite offset. Example: x 100, offset.x
	/// -15 and bubble_pos.x 20 with sign -1 give 65. The y part of bubble_pos is subtracted.
	/// </summary>
	public virtual void UpdateBubblePos()
	{
		if (((!(this.bubble_go_present)) || Boo.Lang.Runtime.RuntimeServices.EqualityOperator(this.current_rt, null) || this.spr.Count == 0 || this.bubble_spr == null)) {
			return;
		}
		UnityEngine.Vector2 BubbleOffset = this.GetBubbleOffset();
		float newX = (this.spr[0].transform.position.x + this.spr_0_offset.x + (BubbleOffset.x * this.GetFlipSign()));
		Vector3 v3 = this.bubble_spr.transform.position;
		v3.x = newX;
		this.bubble_spr.transform.position = v3;
		float newY = (this.spr[0].transform.position.y + (this.spr_0_offset.y - BubbleOffset.y));
		v3 = this.bubble_spr.transform.position;
		v3.y = newY;
		this.bubble_spr.transform.position = v3;
		if ((this.need_text)) {
			// The whole position is copied, z included, so the label takes the bubble's depth
			// until the next SetZ.
			this.text_spr.transform.position = this.bubble_spr.transform.position;
		}
		return;
	}

	public virtual UnityEngine.Vector2 GetBubbleOffset()
	{
		return this.current_rt.bubble_pos;
	}

	public virtual UnityEngine.Vector2 spr_0_offset { get{
		return this.spr[0].offset;
	} }

	/// <summary>
	/// Any exception, for example when no bubble exists, gives Vector2.zero; the conversion to
	/// Vector2 drops z.
	/// </summary>
	public virtual UnityEngine.Vector2 bubble_pos { get{
		try {
			return this.bubble_spr.transform.position;
		} catch (System.Exception) {
			return UnityEngine.Vector2.zero;
		}
	} }

	/// <summary>
	/// Half a layer step in front of my_z, between the last layer and the bubble.
	/// </summary>
	public virtual float GetParticlesZ()
	{
		return (this.GetZ() - (GJIsoCityObject.DIST_BETWEEN_SPR_LAYERS / 2f));
	}

	/// <summary>
	/// A "-" in the animation name selects the transition phase, and "tending" selects the tending
	/// phase; the effects are flipped to match this object.
	/// </summary>
	public virtual void InstantiateParticleEffects(UnityEngine.Vector2 coords)
	{
		this.cur_coords = coords;
		GJIsoCityObject.InstantiateParticleEffectsFP((((!(this.cur_anim_name.IndexOf("-") == -1)) ? 1 : 0)) != 0, this.current_rt, this.fxs, new UnityEngine.Vector3(coords.x, coords.y, this.GetParticlesZ()), true, this, (((!(this.cur_anim_name.IndexOf("tending") == -1)) ? 1 : 0)) != 0);
		return;
	}

	/// <summary>
	/// Effects are created at the origin with cur_coords at (0,0); UpdateEffectsPos then moves them
	/// by layer 0's position.
	/// </summary>
	public virtual void InstantiateParticleEffects()
	{
		this.InstantiateParticleEffects(new UnityEngine.Vector2((float)0, (float)0));
		this.UpdateEffectsPos();
		return;
	}

	public static void InstantiateParticleEffects(GJIsoObjectRotation current_rt, System.Collections.Generic.List<GJParticleEffect> fxs, UnityEngine.Vector3 coords)
	{
		GJIsoCityObject.InstantiateParticleEffectsFP(false, current_rt, fxs, coords, false, null, false);
		return;
	}

	public static void InstantiateParticleEffects(bool trans_phase, GJIsoObjectRotation current_rt, System.Collections.Generic.List<GJParticleEffect> fxs, UnityEngine.Vector3 coords)
	{
		GJIsoCityObject.InstantiateParticleEffectsFP(trans_phase, current_rt, fxs, coords, false, null, false);
		return;
	}

	public static void InstantiateParticleEffects(bool trans_phase, GJIsoObjectRotation current_rt, System.Collections.Generic.List<GJParticleEffect> fxs, UnityEngine.Vector3 coords, bool flip, GJIsoCityObject co)
	{
		GJIsoCityObject.InstantiateParticleEffectsFP(trans_phase, current_rt, fxs, coords, flip, co, false);
		return;
	}

	/// <summary>
	/// First destroys the effects already in fxs, so the list holds only what this call creates. An
	/// effect is created only when its own phase matches both flags: "Build" in its name marks
	/// transition and "Tending" marks tending. Positions add offset_x and subtract offset_y. With
	/// tend_phase, co must not be null.
	/// </summary>
	private static void InstantiateParticleEffectsFP(bool trans_phase, GJIsoObjectRotation current_rt, System.Collections.Generic.List<GJParticleEffect> fxs, UnityEngine.Vector3 coords, bool flip, GJIsoCityObject co, bool tend_phase)
	{
		GJIsoCityObject.KillParticleEffects(fxs);
		if ((current_rt.particle_fx.Count == 0)) {
			return;
		}
		if (tend_phase) {
			co._particle_fx_enabled = true;
		}
		foreach (GJParticleEffectDescription fx in current_rt.particle_fx) {
			bool fx_trans_phase = (((!(fx.name.IndexOf("Build") == -1)) ? 1 : 0)) != 0;
			bool fx_tend_phase = (((!(fx.name.IndexOf("Tending") == -1)) ? 1 : 0)) != 0;
			if ((fx_trans_phase != trans_phase)) {
				continue;
			}
			if ((fx_tend_phase != tend_phase)) {
				continue;
			}
			// Ordinary effects are created only while particle effects are enabled on the object;
			// phase effects ignore that flag, and so do the static forms that pass no object.
			if (!(fx_tend_phase || fx_trans_phase || co == null || co._particle_fx_enabled)) {
				continue;
			}
			GJParticleEffect new_fx = new GJParticleEffect(fx, new Vector3((coords.x + current_rt.offset_x), (coords.y - current_rt.offset_y), coords.z));
			if (flip) {
				bool left_mode = co.co.mirrored_rotations;
				if (left_mode) {
					left_mode = (co.rotation > 0);
				}
				if ((co.spr.Count > 0)) {
					// Mirrored objects at rotation > 0 flip their effects around half of layer 0's
					// width minus offset_x.
					new_fx.SetFlip(left_mode, ((int)((!(left_mode)) ? 0 : ((co.spr[0].width / 2) - current_rt.offset_x))));
				}
			}
			fxs.Add(new_fx);
		}
		return;
	}

	/// <summary>
	/// Moves every effect by the change since cur_coords: going from (0,0) to x 100 moves each
	/// effect 100 to the right.
	/// </summary>
	public virtual void UpdateParticleEffectsPosition(float x, float y)
	{
		if ((this.fxs.Count != 0)) {
			foreach (GJParticleEffect fx in this.fxs) {
				float newX = (fx.go.transform.position.x + (x - this.cur_coords.x));
				Vector3 v3 = fx.go.transform.position;
				v3.x = newX;
				fx.go.transform.position = v3;
				float newY = (fx.go.transform.position.y + (y - this.cur_coords.y));
				v3 = fx.go.transform.position;
				v3.y = newY;
				fx.go.transform.position = v3;
			}
		}
		this.cur_coords = new UnityEngine.Vector2(x, y);
		return;
	}

	public virtual void KillParticleEffects()
	{
		if ((this.fxs.Count == 0)) {
			return;
		}
		GJIsoCityObject.KillParticleEffects(this.fxs);
		return;
	}

	public static void KillParticleEffects(System.Collections.Generic.List<GJParticleEffect> fxs)
	{
		foreach (GJParticleEffect fx in fxs) {
			fx.Destroy();
		}
		fxs.Clear();
		return;
	}

	/// <summary>
	/// Result lies between -7 and 7, scaled by zoom and retina factor; Update writes it as the
	/// bubble sprite's y offset.
	/// </summary>
	public static float GetBubbleY()
	{
		return (Mathf.Cos((GJCommon.ticks_in_seconds * GJIsoCityObject.BUBBLE_WAVING_SPEED)) * GJIsoCityObject.BUBBLE_WAVING_AMPLITUDE * GJIsoEngine.GetZoomFactor() * MainGame.prefs.retina_factor);
	}

	/// <summary>
	/// The animation advances only while some layer reports isVisible; the loop starts from the
	/// last layer and stops at the first visible one.
	/// </summary>
	public override void Update()
	{
		bool can_show_stuff = false;
		for (int i = (this.spr.Count - 1);
		 i >= 0; i --){
			if (this.spr[i].isVisible) {
				can_show_stuff = true;
				break;
			}
		}
		if ((can_show_stuff)) {
			if (((this.anim.playing && this.anim.is_anim) && this.anim.Step())) {
				this.UpdateAnimationFrames();
			}
			// When an animation marked to chain reaches its end, play_after_end is started by
			// name.
			if ((this.anim.do_play_anim_after_end && this.anim.IsReachedEnd())) {
				this.PlayAnimation(this.anim.anim_link.play_after_end);
			}
		}
		if ((((this.bubble_go_present && this.bubble_visible) && this.bubble_go != null))) {
			if ((!(GJIsoCityObject.bubbles_enabled))) {
				if ((this.bubble_enabled_vis)) {
					this.bubble_spr.renderer.enabled = (this.bubble_enabled_vis = false);
				}
			} else {
				if ((!(this.bubble_enabled_vis))) {
					this.bubble_spr.renderer.enabled = (this.bubble_enabled_vis = true);
				}
				float newY = ((!(this.bubble_weaving)) ? 0 : (GJIsoCityObject.GetBubbleY()));
				UnityEngine.Vector2 bubble_offset = this.bubble_spr.offset;
				bubble_offset.y = newY;
				this.bubble_spr.offset = bubble_offset;
			}
		}
		// Example: fading from 0 to 1 over 2 s, 0.5 s in, gives n 0.25. The tween stops once n
		// reaches 1.
		if (((!(this.temporary_disabled)) && this.animating_alpha)) {
			float n = ((GJCommon.ticks_in_seconds - this.animating_alpha_time_start) / this.animating_alpha_time_len);
			this.alpha = GJTween.GetLinearTween(this.animating_alpha_from, this.animating_alpha_to, n);
			if (!((n < 1f))) {
				this.animating_alpha = false;
			}
		}
		if ((this.playing_fx == 0)) {
			return;
		}
		if ((this.temporary_disabled)) {
			return;
		}
		float ticks = GJCommon.ticks_in_seconds - this.playing_fx_time_start;
		int fx_kind = this.playing_fx;
		if ((fx_kind == GJIsoCityObject.FX_CLICK_BOUNCE)) {
			// After 0.2 s the bounce ends and the object returns to the brightened tending tint.
			if ((ticks > GJIsoCityObject.CLICK_BOUNCE_TIME_SECS)) {
				this.playing_fx = 0;
				this.tint = UnityEngine.Color.white;
				this.SetTendingMode(true);
				return;
			}
			// f goes from 0 to 1 over the bounce, and the tint rises from about 1.25 to 1.96 at
			// the midpoint and ends near 1.75.
			float f = ticks / GJIsoCityObject.CLICK_BOUNCE_TIME_SECS;
			float colorValue = Mathf.Sin((((f * 0.8f) + 0.1f) * 3.14159274f * 0.81f)) + 1;
			UnityEngine.Color c = new UnityEngine.Color(colorValue, colorValue, colorValue, 1);
			this.tint = c;
		}
		return;
	}

	/// <summary>
	/// Sets both scale axes and moves each layer back to its spr_coords point, so shifts from
	/// x_offset or y_offset made after the last MoveSprite are dropped.
	/// </summary>
	public virtual float scale { 
		get
		{
			return this._scale;
		}
		set
		{
			Vector2 v2 = new Vector2(value, value);
			this._scale = value;
			for (int i = 0;
			 i < this.spr.Count; i ++){
				exSprite spr = this.spr[i];
				spr.scale = v2;
				float dx = 0f;
				float dy = 0f;
				float newX = (this.spr_coords[i].x + dx);
				Vector3 v3 = spr.transform.position;
				v3.x = newX;
				spr.transform.position = v3;
				float newY = (this.spr_coords[i].y + dy);
				v3 = spr.transform.position;
				v3.y = newY;
				spr.transform.position = v3;
			}
		}
	}

	/// <summary>
	/// Replaces the RGB of each layer and keeps its alpha; the value must be a Color.
	/// </summary>
	public virtual object tint { 
		set
		{
			UnityEngine.Color c = (UnityEngine.Color)value;
			foreach (exSprite spr in this.spr) {
				spr.color = new UnityEngine.Color(c.r, c.g, c.b, spr.color.a);
			}
		}
	}

	/// <summary>
	/// Returns false without restarting when the name equals the current one. An empty name means
	/// the current animation, so it restarts that one. cur_anim_name is set before the lookup, so
	/// after a failed lookup the same name returns false.
	/// </summary>
	public virtual bool PlayAnimation(string name)
	{
		bool result = false;
		if (((name == this.cur_anim_name))) {
			result = false;
		} else {
			if ((name == string.Empty)) {
				name = this.cur_anim_name;
			}
			GJIsoObject old_co = this.cur_co;
			this.cur_anim_name = name;
			// cur_co is virtual; if an override makes it depend on the new name, the sprite is
			// rebuilt for the new object.
			if ((this.cur_co != old_co)) {
				this.UpdateSprite();
			}
			this.playing_changing_animation = (!(name.IndexOf(('-')) == -1));
			GJIsoObjectAnimation new_anim = this.current_rt.GetAnimationByName(name);
			if ((new_anim == null)) {
				UnityEngine.Debug.LogError((((((((("PlayAnimation: couldn't find animation '" + name) + "' in object id #") + this.cur_co.id) + ", name: ") + this.cur_co.name)))));
				result = false;
			} else {
				this.cur_anim = new_anim;
				this.anim.Init(this.cur_anim);
				this.anim.playing = true;
				this.ResetAnimation();
				this.OnAnimationChanged();
				result = true;
			}
		}
		return result;
	}

	// The one-argument form starts the new animation's particle effects; without particle_effects they are removed again.
	public virtual bool PlayAnimation(string name, bool particle_effects)
	{
		bool result = this.PlayAnimation(name);
		if (result && !particle_effects) this.KillParticleEffects();
		return result;
	}

	/// <summary>
	/// Restarts the current animation from its start frames.
	/// </summary>
	public virtual void PlayAnimation()
	{
		this.PlayAnimation(string.Empty);
		return;
	}

	/// <summary>
	/// Tries a transition animation named "from-to", for example "a-b", and falls back to playing
	/// phase_to directly.
	/// </summary>
	public virtual void PlayPhaseChangeAnimation(string phase_from, string phase_to)
	{
		string anim_name = (((phase_from + "-") + phase_to));
		UnityEngine.Debug.Log((("PlayPhaseChangeAnimation: " + anim_name)));
		GJIsoObjectAnimation phase_change_anim = this.current_rt.GetAnimationByName(anim_name);
		if ((phase_change_anim == null)) {
			this.PlayAnimation(phase_to);
		} else {
			this.PlayAnimation(anim_name);
		}
		return;
	}

	/// <summary>
	/// The result is cached once found; a missing layer is not cached, so it is looked up and
	/// logged again on each read.
	/// </summary>
	public virtual GJIsoLayerDescription layer { get{
		GJIsoLayerDescription result;
		if ((this._layer != null)) {
			result = this._layer;
		} else if ((this.co == null)) {
			UnityEngine.Debug.LogError(("CO is null at GJIsoCityObject id " + this.id));
			result = null;
		} else {
			this._layer = GJIsoEngine.GetLayerDescriptionByID(this.co.layer);
			if ((this._layer == null)) {
				UnityEngine.Debug.LogError((((("No layer at GJIsoCityObject id " + this.id) + ", name: ") + this.co.name)));
			}
			result = this._layer;
		}
		return result;
	} }

	protected virtual GJIsoObject cur_co { get{
		return this.co;
	} }

	public virtual UnityEngine.Vector2 GetGraphicCoords()
	{
		return GJIsoEngine.GetMe().GetIsoCoords(this.x, this.y);
	}

	/// <summary>
	/// A mirrored object takes only 0 and 1, and other objects take 0..Count-1; anything above
	/// wraps to 0, so 4 of 4 rotations becomes 0. Then the sprite is rebuilt, the current animation
	/// is replayed and the frames are refreshed.
	/// </summary>
	public override int rotation { 
		set
		{
			this._rotation = value;
			if ((this.cur_co == null || Boo.Lang.Runtime.RuntimeServices.EqualityOperator(this.cur_co.rotations, null))) {
				return;
			}
			if (this.co.mirrored_rotations) {
				if ((value >= 2)) {
					this._rotation = 0;
				}
			} else {
				if ((value >= this.cur_co.rotations.Count)) {
					this._rotation = 0;
				}
			}
			this.UpdateSprite();
			this.PlayAnimation();
			this.UpdateAnimationFrames();
		}
	}

	/// <summary>
	/// With no hit polygons, every point of the object counts as clickable.
	/// </summary>
	public virtual bool IsClickablePoint(int x, int y)
	{
		if ((this.current_rt.hitzone_polygons.Count == 0)) {
			return true;
		}
		foreach (GJPolygon poly in this.current_rt.hitzone_polygons) {
			if (poly.IsPointInside(x, y)) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Channels of 1.5 brighten the sprites; white restores the normal colour.
	/// </summary>
	public virtual void SetTendingMode(bool is_tending)
	{
		this.tint = (is_tending) ? (new UnityEngine.Color(1.5f, 1.5f, 1.5f, 1)) : (UnityEngine.Color.white);
		return;
	}

	/// <summary>
	/// Update runs the bounce from this start time.
	/// </summary>
	public virtual void DoClickBounce()
	{
		this.playing_fx = GJIsoCityObject.FX_CLICK_BOUNCE;
		this.playing_fx_time_start = GJCommon.GetTicksInSeconds();
		return;
	}

	public virtual float x_offset { 
		get
		{
			return this._x_offset;
		}
		set
		{
			foreach (exSprite spr in this.spr) {
				float newX = (spr.transform.position.x + (value - this._x_offset));
				Vector3 v3 = spr.transform.position;
				v3.x = newX;
				spr.transform.position = v3;
			}
			this._x_offset = value;
		}
	}

	public virtual float y_offset { 
		get
		{
			return this._y_offset;
		}
		set
		{
			foreach (exSprite spr in this.spr) {
				float newY = (spr.transform.position.y + (value - this._y_offset));
				Vector3 v3 = spr.transform.position;
				v3.y = newY;
				spr.transform.position = v3;
			}
			this._y_offset = value;
		}
	}

	/// <summary>
	/// The getters read layer 0, so with no layers they throw.
	/// </summary>
	public virtual float scale_x { 
		get
		{
			return this.spr[0].scale.x;
		}
		set
		{
			foreach (exSprite spr in this.spr) {
				Vector2 v2 = spr.scale;
				v2.x = value;
				spr.scale = v2;
			}
		}
	}

	public virtual float scale_y { 
		get
		{
			return this.spr[0].scale.y;
		}
		set
		{
			foreach (exSprite spr in this.spr) {
				Vector2 v2 = spr.scale;
				v2.y = value;
				spr.scale = v2;
			}
		}
	}

	/// <summary>
	/// Bubbles are scaled by the zoom factor on both axes; objects without a bubble are skipped.
	/// </summary>
	public static void UpdateAllBubbledObjects()
	{
		Vector2 v2 = new Vector2(GJIsoEngine.GetZoomFactor(), GJIsoEngine.GetZoomFactor());
		foreach (GJIsoCityObject bubbled_co in GJIsoCityObject.bubbled_objects) {
			if (!(bubbled_co.bubble_go_present)) {
				continue;
			}
			bubbled_co.bubble_spr.scale = v2;
		}
		return;
	}

	/// <summary>
	/// Converts any numeric value to float and applies it times each layer's current frame alpha.
	/// </summary>
	public virtual object alpha { 
		set
		{
			this.cur_alpha = System.Convert.ToSingle(value);
			int i = 0;
			foreach (exSprite spr in this.spr) {
				GJIsoObjectFrame f = this.anim.anim_link.layers[i].frames[this.anim.layer_frame[i]];
				spr.color = new UnityEngine.Color(spr.color.r, spr.color.g, spr.color.b, (f.GetAlpha() * this.cur_alpha));
				i ++;
			}
		}
	}

	/// <summary>
	/// Turns each layer's renderer on or off.
	/// </summary>
	public override bool visible { 
		set
		{
			base.visible = value;
			foreach (exSprite spr in this.spr) {
				spr.renderer.enabled = value;
			}
		}
	}

	/// <summary>
	/// Update drives the tween from the current tick time.
	/// </summary>
	public virtual void StartAlphaAnimation(float from, float to, float seconds)
	{
		this.animating_alpha = true;
		this.animating_alpha_from = from;
		this.animating_alpha_to = to;
		this.animating_alpha_time_start = GJCommon.ticks_in_seconds;
		this.animating_alpha_time_len = seconds;
		return;
	}

	/// <summary>
	/// Gives the same rotation as current_rot but indexes with the _rotation field.
	/// </summary>
	public virtual GJIsoObjectRotation GetCurrentRealRotation()
	{
		return (this.co.mirrored_rotations) ? (this.co.rotations[0]) : (this.co.rotations[this._rotation]);
	}

	/// <summary>
	/// Moves the camera to layer 0's position, truncated to whole units; the listener can be null.
	/// </summary>
	public virtual void ScrollMapToMe(Boo.Lang.ICallable on_scroll_done_listener)
	{
		GJIsoMouseInput.CameraAutoMove((int)this.spr[0].transform.position.x, (int)this.spr[0].transform.position.y, on_scroll_done_listener);
		return;
	}

	public virtual void ScrollMapToMe()
	{
		this.ScrollMapToMe(null);
		return;
	}

	/// <summary>
	/// Only an object that was clicked un-clicks and hides its tutorial arrow.
	/// </summary>
	public override void UnClick()
	{
		if ((this._is_clicked)) {
			base.UnClick();
			this.HideTutorialArrow();
		}
		return;
	}

	/// <summary>
	/// The list is copied first because HideTutorialArrow removes objects from cur_tutorial_arrow,
	/// and removing while iterating that list would break the enumerator.
	/// </summary>
	public static void HideCurrentTutorialArrow()
	{
		if ((GJIsoCityObject.cur_tutorial_arrow.Count != 0)) {
			List<GJIsoCityObject> arrowed = new System.Collections.Generic.List<GJIsoCityObject>();
			foreach (GJIsoCityObject co in GJIsoCityObject.cur_tutorial_arrow) {
				arrowed.Add(co);
			}
			foreach (GJIsoCityObject co in arrowed) {
				co.HideTutorialArrow();
			}
			GJIsoCityObject.cur_tutorial_arrow.Clear();
		}
		return;
	}

	/// <summary>
	/// Clearing the bubble removes the arrow and any other bubble sprite.
	/// </summary>
	public virtual void HideTutorialArrow()
	{
		if ((!(this.showing_tutorial_arrow))) {
			return;
		}
		this.SetBubble(string.Empty);
		this.showing_tutorial_arrow = false;
		GJIsoCityObject.cur_tutorial_arrow.Remove(this);
		Fairy.Hide();
		return;
	}

	public virtual void ShowTutorialArrow()
	{
		this.ShowTutorialArrow(true);
		return;
	}

	/// <summary>
	/// With hide_previous false, several objects can show arrows at once. do_not_change_bubble is
	/// cleared so that SetBubble shows the arrow.
	/// </summary>
	public virtual void ShowTutorialArrow(bool hide_previous)
	{
		if ((this.showing_tutorial_arrow)) {
			return;
		}
		if (hide_previous) {
			GJIsoCityObject.HideCurrentTutorialArrow();
		}
		this.showing_tutorial_arrow = true;
		GJIsoCityObject.cur_tutorial_arrow.Add(this);
		this.do_not_change_bubble = false;
		this.SetBubble(GJIsoCityObject.TUTORIAL_ARROW_NAME);
		Fairy.OrbitAround(this);
		return;
	}

	public override string ToString()
	{
		return (((((("[GJIsoCityObject id=" + this.id) + ", xy: ") + this._x) + ", ") + this._y) + "]");
	}

	public virtual GJIsoObjectRotation current_rot { get{
		return (!(this.co.mirrored_rotations)) ? (this.co.rotations[this.rotation]) : (this.co.rotations[0]);
	} }

	/// <summary>
	/// Orders by y, then by x, while x stays in 0..499999: y 3 and x 7 give 1500007.
	/// </summary>
	public virtual int quick_sort_value { get{
		return (int)((this.y * 500000) + this.x);
	} }

	public virtual exAtlas atlas { get{
		return this.cur_co.atlas;
	} }

	public virtual UnityEngine.Texture texture { get{
		return this.current_rt.texture;
	} }

	public virtual float GetZ()
	{
		return this.my_z;
	}

}
