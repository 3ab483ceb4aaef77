/*
 * Describes one GUI item in a scene, either a textured sprite or a text field. Serialized fields
 * hold layout: alignment, spacing, texture or text size, hit zone and text settings. Runtime
 * fields hold the live game object, sprite, animation offsets and listeners. GetX and GetY place
 * the item in top-left screen pixels relative to its parent or the screen, scaling design units by
 * GJGUIEngine.multiplier. _CalculateDefOffsets turns that into screen-centred world coordinates in
 * def_x/def_y, and MoveToDefPos applies them. The parent is looked up by id through the scene and
 * cached until ChangeParent.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Random=UnityEngine.Random;
using Boo.Lang.Runtime;
using Boo.Lang;
using Type=System.Type;

[Serializable]
public class GJGUIElement
{
	/// <summary>
	/// Horizontal codes are added to the vertical codes below to form txt_align, so txt_align % 10
	/// recovers the horizontal part: right plus bottom gives 202, and 202 % 10 is 2.
	/// </summary>
	public static int TXT_ALIGN_LEFT = 0;
	public static int TXT_ALIGN_CENTER = 1;
	public static int TXT_ALIGN_RIGHT = 2;
		
	public static int TXT_VALIGN_TOP = 0;
	public static int TXT_VALIGN_MIDDLE = 100;
	public static int TXT_VALIGN_BOTTOM = 200;
	
	/// <summary>
	/// In GetX/GetY, 1 centres and 2 places right or below; any other value places the item left or
	/// above. For a child, 2 and the other values put it outside the parent's edge, and 1 centres
	/// it inside.
	/// </summary>
	public int align_hor, align_vert;
	public float spacing_hor, spacing_vert;
	
	
	
	[NonSerialized] private Texture _texture;
	/// <summary>
	/// Each setter also writes into spr.scale, so spr must be assigned before either scale is set.
	/// </summary>
	[NonSerialized] private float _scale_x = 1, _scale_y = 1;
	[NonSerialized] private GJGUIElement _parent;
	[NonSerialized] private bool _visible = true;              // property visible
	[NonSerialized] public bool blinking = false;              // if blinking is enabled 
	
	
	
	
	public bool _visible_in_editor = true;     // only editor property
	public virtual string texture_name 
	{ 
		get { return _texture_name; }
		protected set { _texture_name = value; }
	}
	public virtual string texture_path
	{
		get { return _texture_path; }
		set { _texture_path = value; }
	}
	public virtual Texture texture 
	{ 
		get { return _texture; }
		set
		{
			_texture = value;
			// A null texture clears the name, so width and height fall back to their 30-pixel
			// placeholder.
			_texture_name = ( value != null ? value.name : string.Empty );
			if ( value != null ) 
			{
				// Sizes are kept in design units: with has_retina set, a 256-pixel texture and
				// multiplier 2 store 128, and width multiplies it back.
				texture_height = ( int )( has_retina == false ? value.height : value.height / GJGUIEngine.multiplier );
				texture_width = ( int )( has_retina == false ? value.width : value.width / GJGUIEngine.multiplier );
			}
		}
	}
	public float rotation = 0;
	public virtual float scale_x 
	{ 
		get { return _scale_x; }
		set
		{
			_scale_x = value;
			Vector2 spr_scale = spr.scale;
			spr_scale.x = _scale_x;
			spr.scale = spr_scale;
		}
	}
	public virtual float scale_y 
	{ 
		get { return _scale_y; }
		set
		{
			_scale_y = value;
			Vector2 spr_scale = spr.scale;
			spr_scale.y = _scale_y;
			spr.scale = spr_scale;
		}
	}
	
	public float scale = 1;
	
	/// <summary>
	/// World y points up because _CalculateDefOffsets negates y, so the centre is half a height
	/// below the transform's position.
	/// </summary>
	public virtual Vector2 GetCenterPoint()
	{
		return transform.position + ( Vector3 )new Vector2( width / 2, -height / 2 );
	}
	/// <summary>
	/// Copies layout and identity fields only; go, spr, txt, listeners, animation offsets and the
	/// cached parent start empty. The id is copied as well, so the clone shares the original's id.
	/// The texture setter runs while the clone still has the default has_retina, and the explicit
	/// texture_width/texture_height copies then overwrite what it computed.
	/// </summary>
	public virtual GJGUIElement Clone()
	{
		GJGUIElement new_element = new GJGUIElement();
		new_element.align_hor = align_hor;
		new_element.align_vert = align_vert;
		new_element.spacing_hor = spacing_hor;
		new_element.spacing_vert = spacing_vert;
		new_element.texture = texture;
		new_element.rotation = rotation;
		new_element.scale = scale;
		new_element.type = type;
		new_element.parent_id = parent_id;
		new_element.name = name;
		new_element.id = id;
		new_element.scene = scene;
		new_element.z_offset = z_offset;
		new_element.atlas_idx = atlas_idx;
		new_element.hitzone_type = hitzone_type;
		new_element.hitzone_x = hitzone_x;
		new_element.hitzone_h = hitzone_h;
		new_element.hitzone_y = hitzone_y;
		new_element.hitzone_w = hitzone_w;
		new_element.is_text_field = is_text_field;
		new_element.txt_prefab = txt_prefab;
		new_element.txt_prefab_name = txt_prefab_name;
		new_element.txt_properties = txt_properties;
		new_element.txt_align = txt_align;
		new_element.hightlight_when_clicked = hightlight_when_clicked;
		new_element.texture_name = _texture_name;
		new_element.texture_path = _texture_path;
		new_element.texture_height = texture_height;
		new_element.texture_width = texture_width;
		new_element.text_height = text_height;
		new_element.text_width = text_width;
		new_element.has_retina = has_retina;
		
		return new_element;
	}
	
	protected virtual void GenerateRandomID() 
	{
		// The integer overload of Random.Range excludes its upper bound, so ids run from 0 to
		// 99999998.
		id = Random.Range( 0, 99999999 );
	}
	
	public static GJGUIElement Create( GJGUIScene scene ) 
	{
		GJGUIElement element = new GJGUIElement();
		// The scene has to be set first, because the following loop asks it for clashes and
		// redraws the id until no element in the scene uses it.
		element.SetParentScene( scene );
		while ( scene.GetElementByID( element.id ) != null ) element.GenerateRandomID();
		
		return element;
	}
	public virtual void SetParentScene( GJGUIScene scene )
	{
		this.scene = scene;
	}
	
	
	public virtual float x { get { return GetX(); } }
	public virtual float y { get { return GetY(); } }
	
	/// <summary>
	/// Returns where a child aligned with the given code attaches along this element: 1 gives the
	/// middle and 2 gives the right edge. For example, x 100, width 40 and align 1 give 120.
	/// </summary>
	public virtual float GetLinkX( GJGUIElement child )
	{
		float link_x = x;
		int child_align_hor = child.align_hor;
		if ( child_align_hor == 1 ) link_x += width / 2;
		else if ( child_align_hor == 2 ) link_x += width;
		
		return link_x;
	}
	
	public virtual float GetLinkY( GJGUIElement child )
	{
		float link_y = y;
		int child_align_vert = child.align_vert;
		if ( child_align_vert == 1 ) link_y += height / 2;
		else if ( child_align_vert == 2 ) link_y += height;
		
		return link_y;
	}
	
	protected virtual float GetX()
	{
		// Animation and user offsets are in design units; they are scaled and truncated, so dx 1.6
		// with multiplier 2 becomes 3.
		int anim_x = ( int )( ( GetAnimDX() + user_dx ) * GJGUIEngine.multiplier );
		int sp_x = ( int )( spacing_hor * GJGUIEngine.multiplier );
		
		
		if ( this.parent == null )
		{
			// Without a parent the screen is the reference. Alignment 2 measures the spacing
			// inward from the right edge.
			if ( align_hor == 0 ) return sp_x + anim_x;
			else if ( align_hor != 2 ) return Mathf.Round( ( GJGUIEngine.screen_width - width ) / 2 ) + sp_x + anim_x;
			else return ( GJGUIEngine.screen_width - sp_x - width ) + anim_x;
		}
		
		int myWidth = width;
		
		// A parent at x 200 with spacing 10 puts a 50-wide child at 140, so its right edge sits 10
		// pixels left of the parent.
		if ( align_hor != 1 && align_hor != 2 )
		{
			return parent.x - sp_x - myWidth + anim_x;
		}
		else if ( align_hor == 1 )
		{
			// The width difference is an int division. For example, parent width 100 and child
			// width 41 give 29.
			return parent.x + Mathf.Round( ( parent.width - myWidth ) / 2 ) + sp_x + anim_x;
		}
		else
		{
			return parent.x + parent.width + sp_x + anim_x;
		}
	}
	
	/// <summary>
	/// Mirrors GetX on the vertical axis, with y growing downward in these screen pixels.
	/// </summary>
	public virtual float GetY()
	{
		int anim_y = ( int )( ( GetAnimDY() + user_dy ) * GJGUIEngine.multiplier );
		int sp_y = ( int )( spacing_vert * GJGUIEngine.multiplier );
		
		if ( this.parent == null )
		{
			if ( align_vert == 0 ) return sp_y + anim_y;
			else if ( align_vert != 2 ) return Mathf.Round( ( GJGUIEngine.screen_height - height ) / 2 ) + sp_y + anim_y;
			else return ( GJGUIEngine.screen_height - sp_y - height ) + anim_y;
		}
		
		// Any value other than 1 or 2 puts the element above the parent, with its bottom edge sp_y
		// above the parent's top.
		if ( align_vert != 1 && align_vert != 2 )
		{
			return parent.y - sp_y - height + anim_y;
		}
		else if ( align_vert == 1 )
		{
			return parent.y + Mathf.Round( ( parent.height - height ) / 2 ) + sp_y + anim_y;
		}
		else
		{
			return parent.y + parent.height + sp_y + anim_y;
		}
	}
	
	
	
	/// <summary>
	/// Outside play mode the alpha is always 1. While playing, a root returns its animated alpha,
	/// and a child multiplies its own by its parent's recursively: 0.8 under 0.5 gives 0.4.
	/// </summary>
	public virtual float alpha { 
		get { 
			if ( scene.is_playing == false ) return 1;
			if ( this.parent == null ) return _anim_alpha;
			return GetAlpha();
		}
	}
	
	protected virtual float GetAlpha()
	{
		return _anim_alpha * this.parent.alpha;
	}
	
	/// <summary>
	/// Live animation state, written through _SetAnimDiff and _SetAnimAlpha.
	/// </summary>
	[NonSerialized] protected float _anim_dx = 0.0f;
	[NonSerialized] protected float _anim_dy = 0;
	[NonSerialized] protected float _anim_alpha = 1;

	public virtual float GetAnimDX() 
	{
		// When the scene is neither playing nor has a custom offset, the snapshot taken by
		// _StoreAnimDiffs is used instead of the live offset.
		if ( scene.is_playing == true || scene.has_custom_offset == true ) return _anim_dx;
		
		return _anim_stopped_dx;
	}
	public virtual float GetAnimDY() 
	{ 
		if ( scene.is_playing == true || scene.has_custom_offset == true ) return _anim_dy; 
		
		return _anim_stopped_dy;
	}
	
	[NonSerialized] private float _anim_stopped_dx = 0.0f;
	[NonSerialized] private float _anim_stopped_dy = 0;
	
	public virtual float _GetAnimDiffDX() { return _anim_dx; }
	public virtual float _GetAnimDiffDY() { return _anim_dy; }
	public virtual void _SetAnimDiff( float dx, float dy ) 
	{ 
		// Animation offsets are stored in design units; GetX and GetY scale them by the multiplier.
		_anim_dx = dx; 
		_anim_dy = dy;
	}
	public virtual void _SetAnimAlpha( float alpha ) 
	{ 
		_anim_alpha = alpha; 
	}
	
	/// <summary>
	/// Takes a boxed float, unboxed through the Boo runtime, and sets both axes; each axis setter
	/// updates spr.scale.
	/// </summary>
	public virtual object scale_xy
	{
		set
		{
			scale_x = scale_y = RuntimeServices.UnboxSingle(value);
		}
	}
	
	public virtual int width
	{
		get
		{
			if ( is_text_field == false )
			{
				// Result is in screen pixels: texture_width 128, scale_x 1.5 and multiplier 2 give
				// 384. An empty texture name yields a 30-pixel placeholder.
				return ( int )( _texture_name != string.Empty ? texture_width * scale_x * GJGUIEngine.multiplier : 30 );
			}
			
			return ( int )( text_width * scale_x * GJGUIEngine.multiplier );
		}
	}
	
	public virtual int height
	{
		get
		{
			if ( is_text_field == false )
			{
				return ( int )( _texture_name != string.Empty ? texture_height * scale_y * GJGUIEngine.multiplier : 30 );
			}
			
			return ( int )( text_height * scale_y * GJGUIEngine.multiplier );
		}
	}
	
	public virtual Vector2 spacing_vector
	{
		get { return new Vector2( spacing_hor, spacing_vert ); }
		set { spacing_hor = value.x; spacing_vert = value.y; }
	}
	
	public virtual string parent_name { 
		get {
			// A parent_id of -1 means the element hangs off the screen itself.
			if ( parent_id == -1 ) return "[screen]";
			
			GJGUIElement el = scene.GetElementByID( parent_id );
			
			return el != null ? el.name : "[not found]";
		}
	}
	
	public virtual GJGUIElement parent 
	{ 
		get { 
			// A successful lookup is cached in _parent. A failed one returns null uncached, so the
			// next read asks the scene again.
			if ( parent_id == -1 ) return null;
			if ( _parent != null ) return _parent;
			_parent = scene.GetElementByID( parent_id );
			return _parent; 
		}
	}
	
	public virtual void _CalculateDefOffsets()
	{
		// Converts top-left screen pixels to world coordinates centred on the screen with y up. On
		// a 1024x768 screen with zero offsets, x 100 and y 50 give def_x -412 and def_y 334.
		def_x = ( int )( scene.draw_offset_x + x - GJGUIEngine.screen_width / 2 + scene.scene_anim_x );
		def_y = ( int )( -( scene.draw_offset_y + y ) + GJGUIEngine.screen_height / 2 + scene.scene_anim_y );
		
		if ( is_text_field == true ) 
		{
			// A text field is anchored by its alignment, so the anchor point moves to the
			// element's horizontal centre or right edge to match.
			int align = txt_align % 10;
			if ( align == TXT_ALIGN_CENTER ) def_x += ( int )( Mathf.Round( width / 2 ) ); 
			else if ( align == TXT_ALIGN_RIGHT ) def_x += ( int )( Mathf.Round( width ) );
			
		} 
	}
	
	/// <summary>
	/// Shifts the stored position without recomputing the layout; the next _UpdatePosition
	/// overwrites the shift.
	/// </summary>
	public virtual void MoveBy( int dx, int dy )
	{
		this.def_x += dx;
		this.def_y += dy;
		MoveToDefPos();
	}
	
	/// <summary>
	/// Moves game object to def pos, be sure to call _CalculateDefOffsets() before calling
	/// </summary>
	private void MoveToDefPos()
	{
		if ( is_text_field == true )
		{
			if ( go != null ) 
			{
				Vector3 pos = go.transform.position;
				pos.x = def_x;
				// Adds the y that InstantiateTextField recorded from the created text object.
				pos.y = def_y + txt_initial_dy;
				go.transform.position = pos;
			}
		}
		else
		{
			if ( spr != null )
			{
				// Moves the transform field, which may be shared with another object when reuse is
				// set.
				Vector3 pos = transform.position;
				pos.x = def_x;
				pos.y = def_y;
				transform.position = pos;
			}
		}
		
		// cur_x and cur_y record the applied position even when neither object is present to move.
		this.cur_x = def_x;
		this.cur_y = def_y;
	}
	
	public virtual void _UpdatePosition()
	{
		// Recalculation must come first, because MoveToDefPos only applies what def_x and def_y
		// already hold.
		_CalculateDefOffsets();
		MoveToDefPos();
	}
	
	
	public virtual void InstantiateTextField( float z )
	{
		// def_x and def_y must already be calculated, since the text object is created at their
		// rounded values.
		txt = new GJTextField( this, new Vector3( Mathf.Round( def_x ), Mathf.Round( def_y ), z ), rotation );
		go = txt.go; // game object
		txt_initial_dy = go.transform.position.y;
		
		// cur_x and cur_y are reset here rather than set to the new position.
		cur_x = cur_y = 0;
		
	}
	
	public virtual void SetSprite( string sprite_name, exAtlas atlas )
	{
		if ( spr == null ) { Debug.LogError( "ERROR at GJGUIElement '" + this.name + "', (scene '" + this.scene.filename + "'): spr is null" ); return; }	
		
		// A null atlas falls back to the sprite's current atlas. An unknown name logs a warning
		// and leaves the sprite unchanged.
		if ( atlas == null ) atlas = spr.atlas;
		
		int idx = atlas.GetIndexByName( sprite_name );
		
		if ( idx == -1 ) { Debug.LogWarning( "GJGUIElement.SetSprite('" + sprite_name + "') error. Sprite not found in atlas '" + atlas.texture.name + "'" ); return; }
		
		// Failures inside the sprite swap are logged instead of propagated.
		try
		{
			spr.SetSprite( atlas, idx );
		}
		catch ( Exception ex )
		{
			Debug.LogError( "ERROR at GJGUIElement '" + this.name + "', (scene '" + this.scene.filename + "'): \n" + ex );
		}
	}
	
	public virtual void SetSprite( string sprite_name, GJAtlasDictionary icons_dict )
	{
		if ( spr == null ) { Debug.LogError( "ERROR at GJGUIElement '" + this.name + "', (scene '" + this.scene.filename + "'): spr is null" ); return; }	
		
		// The element's own atlas is searched first; only when that fails is the dictionary asked
		// which atlas holds the sprite.
		if ( icons_dict == null ) icons_dict = GJGUIEngine.atlas_dict;
		
		exAtlas atlas = spr.atlas;
		int idx = atlas != null ? atlas.GetIndexByName( sprite_name ) : -1;
		
		if ( idx == -1 ) // no atlas or sprite in atlas
		{
			atlas = icons_dict.GetAtlasForSprite( sprite_name ); // try select proper atlas
			
			if ( atlas == null ) { Debug.LogWarning( "GJGUIElement.SetSprite('" + sprite_name + "') error. Atlas for sprite was not found." ); return; }
			
			idx = atlas.GetIndexByName( sprite_name );
		}
		
		try
		{
			spr.SetSprite( atlas, idx );
		}
		catch ( Exception ex )
		{
			Debug.LogError( "ERROR at GJGUIElement '" + this.name + "', (scene '" + this.scene.filename + "'): \n" + ex );
		}
	}
	public virtual void SetSpriteFromAtlas( GJAtlasFromWWW atlas )
	{
		// Always takes entry 0 of the downloaded atlas and adopts the atlas's scale.
		spr.SetSprite( atlas.atlas, 0 );
		spr.scale = atlas.scale;
	}
	
	public virtual void SetSprite( string sprite_name ) 
	{
		// The null cast selects the dictionary overload, which then falls back to
		// GJGUIEngine.atlas_dict.
		this.SetSprite( sprite_name, null as GJAtlasDictionary );
	}
	
	public virtual void SetText( string s )
	{
		// Calls on elements that are not text fields are ignored silently.
		if ( is_text_field == false ) { return; }
		
		try
		{
			if ( txt == null ) Debug.LogError( "SetText error. Field: "+name+", txt is null, txt prefab: " + this.txt_prefab );
			else			   txt.text = s;
		}
		catch ( Exception ex )
		{
			Debug.LogError( "SetText error. Field: " + name + ", txt prefab: " + this.txt_prefab + "\n" + ex );
		}
	}
	
	public virtual GJGUIScene GetParentScene() { return scene; }
	
	
	public virtual int layer
	{ 
		get { 
			// The getter refreshes the cached value from go when one exists, so the cache can lag
			// only while go is absent.
			if ( go != null ) _layer = go.layer; 
			return _layer; 
		}
		set { _layer = value; if ( go != null ) go.layer = value; }
	}
	
	public virtual int txt_align_as_anchor
	{
		get
		{
			// Maps the combined code to a 3x3 grid index, read row by row from the top-left. For
			// example, centre plus middle (101) gives 4; unlisted codes give -1.
			int anchor = -1;
			int txt_align = this.txt_align;
			// top alignment
			if ( txt_align == TXT_ALIGN_LEFT + TXT_VALIGN_TOP ) anchor = 0;
			else if ( txt_align == TXT_ALIGN_CENTER + TXT_VALIGN_TOP ) anchor = 1;
			else if ( txt_align == TXT_ALIGN_RIGHT + TXT_VALIGN_TOP ) anchor = 2;
			//bottom alignment
			else if ( txt_align == TXT_ALIGN_LEFT + TXT_VALIGN_BOTTOM ) anchor = 6;
			else if ( txt_align == TXT_ALIGN_CENTER + TXT_VALIGN_BOTTOM ) anchor = 7;
			else if ( txt_align == TXT_ALIGN_RIGHT + TXT_VALIGN_BOTTOM ) anchor = 8;
			//centered vertically		
			else if ( txt_align == TXT_ALIGN_LEFT + TXT_VALIGN_MIDDLE ) anchor = 3;
			else if ( txt_align == TXT_ALIGN_CENTER + TXT_VALIGN_MIDDLE ) anchor = 4;
			else if ( txt_align == TXT_ALIGN_RIGHT + TXT_VALIGN_MIDDLE ) anchor = 5;
			
			return anchor;
		}
			
	}
	
	public virtual bool visible
	{
		get { 
			return _visible;
		}
		set {
			// The flag is kept even without a game object, but the renderer is only toggled when
			// go exists.
			_visible = value; 
			if ( go != null ) go.renderer.enabled = value;
    	}
	}
	
	public virtual void ChangeParent( int new_parent_id )
	{
		this.parent_id = new_parent_id;
		// Clearing the cache makes the parent getter resolve the new id on its next read.
		this._parent = null;
	}
	
	public virtual exPlane plane 
	{
		// A text field answers with its text object's plane, so txt must exist.
		get { if ( is_text_field == false ) return spr; else return txt.spr; }
	}
	
	public virtual void SetListener( ICallable listener )
	{
		listener_click = listener;
		// listener_only_once separates a permanent click listener from a one-shot one that shares
		// the same slot.
		listener_only_once = false;
	}

	public virtual void SetOneTimeListener( ICallable listener )
	{
		listener_click = listener;
		listener_only_once = true;
	}

	public virtual void SetListenerMouseDown( ICallable listener )
	{
		listener_mouse_down = listener;
	}
	
	public virtual void PlayGlowEffect()
	{
		// Records effect type, start time and duration. Each call appends to the shared static
		// list, so repeated calls list the element more than once.
		additional_fx_playing = AFX_GLOW;
		additional_fx_start_time = GJCommon.ticks_in_seconds;
		additional_fx_total_time = GJGUIScene.GLOW_EFFECT_DURATION;
		GJGUIElement.glown_elemets.Add( this );
		
		Sound.Play( Sound.SND_CLICK );
	}
	
	public virtual void PlayUnGlowEffect()
	{
		// Unlike the glow, this does not add to glown_elemets or play a sound.
		additional_fx_playing = AFX_UNGLOW;
		additional_fx_start_time = GJCommon.ticks_in_seconds;
		additional_fx_total_time = GJGUIScene.UNGLOW_EFFECT_DURATION;
	}
	
	public virtual void _StoreAnimDiffs()
	{
		// The snapshot is what GetAnimDX and GetAnimDY return once the scene stops playing.
		_anim_stopped_dx = _anim_dx;
		_anim_stopped_dy = _anim_dy;
	}
	
	public override string ToString()
	{
		return "[GJGUIElement id=" + id + ", name: " + name + "]";
	}
	
	public virtual void SetShader( Shader shader )
	{
		spr.renderer.material.shader = shader;
	}
	
	public virtual void SetBlinkingOff()
	{
		blinking = false;
		// Resets the tint to opaque white.
		spr.color = new Color( 1, 1, 1, 1 );
	}
	
	
	// Common Properties
	public int type;  
		
	public GJGUIElement() 
	{
		type = 1;
		// Ids start random; Create then redraws them until they are unique in the scene.
		GenerateRandomID();
	}
	public int parent_id = -1;
	public string name = string.Empty;
	public int id;
	
	/// <summary>
	/// Set only through SetParentScene; alpha, parent and the animation getters dereference it, so
	/// it must be set before they are read.
	/// </summary>
	GJGUIScene scene;
	
	// Button & Container properties
	public int hitzone_type = 0;  	// used by button, hitzone
	public int hitzone_x = 0;		// --
	public int hitzone_y = 0;		// --
	public int hitzone_w = 64;		// --
	public int hitzone_h = 64;		// --

	// used by text fields
	public int text_width = 120;
	public int text_height = 30;

	public bool is_text_field = false;
	/// <summary>
	/// Default equals centre plus top (1).
	/// </summary>
	public int txt_align = TXT_ALIGN_CENTER;

	public GameObject txt_prefab;
	public string txt_prefab_name = string.Empty;
	public GJTextFieldProperties txt_properties;
	
	
	[SerializeField] private string _texture_name;
	[SerializeField] private string _texture_path;
	/// <summary>
	/// Design-unit size, already divided by the multiplier for retina textures.
	/// </summary>
	public int texture_width, texture_height;
	
	public float z_offset = 0;
	
	public bool hightlight_when_clicked = false;
	
	public bool has_retina = true;
	
	
	[NonSerialized] public string overload_texture;
	[NonSerialized] public exAtlas overload_atlas;

    [NonSerialized]
    public GameObject go;
    [NonSerialized]
    public exSprite spr;
    [NonSerialized]
	public Transform transform;

	
	[NonSerialized] public GJTextField txt;


	/// <summary>
	///  Store default coordinates here, to speed up drawing
	/// </summary>
	[NonSerialized] public int def_x;
	[NonSerialized] public int def_y;
	
	[NonSerialized] public ICallable listener_click;
	[NonSerialized] public bool listener_only_once;
	
	[NonSerialized] public ICallable listener_mouse_down;
	
	
	[NonSerialized] private int _layer;
	
	/// <summary>
	/// Last position applied by MoveToDefPos, in world coordinates.
	/// </summary>
	[NonSerialized] public int cur_x;
	[NonSerialized] public int cur_y;
	
	[NonSerialized] public float txt_initial_dy;
	
	/// <summary>
	/// Added to the animation offset before scaling in GetX/GetY.
	/// </summary>
	[NonSerialized] public int user_dx;
	[NonSerialized] public int user_dy;
	
	[NonSerialized] public int global_id;
	
	
	/// <summary>
	///  Glow effect, 0 - not playing, 1 - playing GLOW effect, 2 - playing UNGLOW effect
	/// </summary>
	[NonSerialized] public int additional_fx_playing = 0;
	[NonSerialized] public float additional_fx_total_time = 0;
	[NonSerialized] public float additional_fx_start_time = 0;
	
	
	/// <summary>
	/// Shared by every element; PlayGlowEffect appends to it.
	/// </summary>
	[NonSerialized] public static List<GJGUIElement> glown_elemets = new List<GJGUIElement>();
	/// <summary>
	/// Values stored in additional_fx_playing.
	/// </summary>
	public static int AFX_GLOW = 1;
	public static int AFX_UNGLOW = 2;
	
	[NonSerialized] public int atlas_idx = -1;
	
	/// <summary>
	/// Stores if element's transform is shared with another object
	/// </summary>
	[NonSerialized] public bool reuse = true;
}

[Serializable]
public class GJGUIElementAligns
{
	
}
