/*
 * Groups GUI scenes under one rectangular clipper, copies text style settings to and from sprite
 * fonts, and holds game object position, visibility and a text encoding of it. GJGUIScenesGroup
 * registers the non-null element planes of its scenes with an exClipping component once
 * SetClipRect has run. It also keeps those planes in its own list so Destroy can unregister them.
 * GJGameObject reports position changes to the shared GJGameEngine instance, passing the previous
 * coordinates. It also joins or leaves the engine's update list when need_update_call changes.
 */
using System;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class GJGUIScenesGroup {
	protected List<GJGUIScene> items;
	protected List<exPlane> planes;
	protected Rect _cliprect;
	protected bool _clipping;
	protected exClipping exclipping;
	protected GameObject go;
	public GJGUIScenesGroup() {
		items = new List<GJGUIScene>();
		planes = new List<exPlane>();
	}
	public virtual void Add(GJGUIScene item) {
		// Removing first moves a repeated scene to the end of items and unregisters its planes, so
		// AddSceneToClipping does not register them twice.
		if (items.Contains(item)) Remove(item);
		items.Add(item);
		if (_clipping) AddSceneToClipping(item);
	}
	public virtual void Remove(GJGUIScene item) {
		items.Remove(item);
		// Its planes leave the clipper with it, so a re-added scene registers them only once.
		if (_clipping && planes != null) foreach (GJGUIElement element in item.elements){
			if ((element == null) || (element.plane == null)) continue;
			exclipping.RemovePlane(element.plane);
			planes.Remove(element.plane);
		}
	}
	public virtual void SetClipRect(Rect cliprect) {
		_clipping = true;
		_cliprect = cliprect;
		// The clipper lives on its own GameObject, which Destroy later removes.
		go = new GameObject("Clipping object");
		exclipping = go.AddComponent("exClipping") as exClipping;
		if ((exclipping == null)) Debug.LogError("GJGUIScenesGroup.SetClipRect error: exclipping is null (couldn't fint com" +
				"ponent?)");
		else {
			// With a top-left anchor, the rect's x and y mark the clipper's top-left corner at the
			// object's position.
			exclipping.anchor = exPlane.Anchor.TopLeft;
			foreach (GJGUIScene scene in items){
				AddSceneToClipping(scene);
			}
			exclipping.width = cliprect.width;
			exclipping.height = cliprect.height;
			// Vector3 is a struct, so the position is copied, changed and written back, once for x
			// and once for y; z is kept.
			Vector3 pos = go.transform.position;
			pos.x = cliprect.x;
			go.transform.position = pos;
			pos = go.transform.position;
			pos.y = cliprect.y;
			go.transform.position = pos;
		}
	}
	public virtual void ChangeClipRect(Rect cliprect) {
		_cliprect = cliprect;
		// exclipping is used before the go check, so SetClipRect must have run first.
		exclipping.width = cliprect.width;
		exclipping.height = cliprect.height;
		if ((go == null)) return;
		Vector3 pos = go.transform.position;
		pos.x = cliprect.x;
		go.transform.position = pos;
		pos = go.transform.position;
		pos.y = cliprect.y;
		go.transform.position = pos;
	}
	public virtual void Destroy() {
		// A second Destroy finds planes null (as UnityScript, iterating null does nothing).
		if (planes != null) foreach (exPlane plane in planes){
			exclipping.RemovePlane(plane);
		}
		// When SetClipRect never ran, go is null and the return leaves items and planes untouched.
		if ((go == null)) return;
		exclipping.Clear();
		planes = null;
		items.Clear();
		UnityEngine.Object.Destroy(go);
		go = null;
	}
	public virtual void SetLayer(int layer_n) {
		foreach (GJGUIScene scene in items){
			scene.SetLayer(layer_n);
		}
	}
	public virtual void RemoveSpriteFromClipping(exSprite spr) {
		// Only unregisters the sprite from the clipper; the planes list still holds it.
		exclipping.RemovePlane(spr);
	}
	public virtual void AddSpriteToClipping(exSprite spr) {
		if (!(_clipping)) return;
		if ((exclipping == null)) Debug.LogError("GJGUIScenesGroup.AddSpriteToClipping error: exclipping is null (strange)");
		else {
			exclipping.AddPlane(spr);
			planes.Add(spr);
		}
	}
	protected virtual void AddSceneToClipping(GJGUIScene scene) {
		if (!(_clipping)) return;
		if ((exclipping == null)) Debug.LogError("GJGUIScenesGroup.AddSceneToClipping error: exclipping is null (strange)")
				;
		else {
			foreach (GJGUIElement element in scene.elements){
				// planes is null after Destroy, so it is rebuilt here before the first plane is
				// stored.
				if (planes == null) planes = new List<exPlane>();
				if ((element == null) || (element.plane == null)) continue;
				else {
					exclipping.AddPlane(element.plane);
					planes.Add(element.plane);
				}
			}
		}
	}
}
[Serializable]
public class GJTextFieldProperties : ScriptableObject {
	public Color color_top;
	public Color color_bot;
	public string font_name;
	public bool outline;
	public float outline_width;
	public Color outline_color;
	public bool shadow;
	public Vector2 shadow_bias;
	public Color shadow_color;
	public bool kerning;
	public float tracking;
	public float line_spacing;
	public bool multiline;
	public GJTextFieldProperties() {
		kerning = true;
		multiline = true;
	}
	public virtual void FromSpriteFont(exSpriteFont f) {
		shadow = f.useShadow;
		shadow_bias = f.shadowBias;
		shadow_color = f.shadowColor;
		outline = f.useOutline;
		outline_width = f.outlineWidth;
		outline_color = f.outlineColor;
		kerning = f.useKerning;
		tracking = f.tracking;
		multiline = f.useMultiline;
		color_top = f.topColor;
		color_bot = f.botColor;
		font_name = f.fontInfo.name;
		line_spacing = f.lineSpacing;
	}
	public virtual void SetToSpriteFont(exSpriteFont f) {
		f.useShadow = shadow;
		f.shadowBias = shadow_bias;
		f.shadowColor = shadow_color;
		f.useOutline = outline;
		f.outlineWidth = outline_width;
		f.outlineColor = outline_color;
		f.useKerning = kerning;
		f.tracking = tracking;
		f.useMultiline = multiline;
		f.topColor = color_top;
		f.botColor = color_bot;
		// The stored spacing is scaled on the way out, e.g. 4 with a retina factor of 2 becomes 8.
		f.lineSpacing = line_spacing * MainGame.prefs.retina_factor;
		bool is_retina = MainGame.prefs.retina_factor > 1;
		// For font_name "Title - 32", retina gives "SpriteAtlases/retina/Title_retina - 32" and
		// otherwise "SpriteAtlases/Title - 32".
		string res_path = "SpriteAtlases/" + (!(is_retina) ? string.Empty : "retina/") + ((is_retina) ? font_name.Replace(" - ", "_retina - ") : font_name);
		f.fontInfo = (exBitmapFont) RuntimeServices.Coerce(GJCommon.LoadResource(res_path), typeof(exBitmapFont));
	}
}
[Serializable]
public class GJGameObject {
	public int id;
	[SerializeField]
	public float _x;
	[SerializeField]
	public float _y;
	[SerializeField]
	protected bool _visible;
	[SerializeField]
	protected int _rotation;
	public float size_x;
	public float size_y;
	public List<int> types;
	protected bool _is_clicked;
	public bool ignore_rules;
	/// <summary>
	/// Writing this field directly skips the update-list bookkeeping done by need_update_call.
	/// </summary>
	public bool _need_update_call;
	[NonSerialized]
	public Vector3 _screen_coords;
	public GJGameObject() {
		_visible = true;
		size_x = 1;
		size_y = 1;
		types = new List<int>();
		// The constructor sets this to true without touching GJGameEngine.object_need_update, so a
		// later need_update_call = true is stopped by the equality guard.
		_need_update_call = true;
		_screen_coords = new Vector3(0, 0, 0);
	}
	public virtual float x {
		get {
			return _x;
		} 
		set {
			float old_x = _x;
			_x = value;
			// The engine gets the previous position, e.g. from (3,5), x = 7 reports old
			// coordinates 3 and 5.
			GJGameEngine._me.OnGameObjectMoved(this, old_x, _y);
		} 
	}
	public virtual float y {
		get {
			return _y;
		} 
		set {
			float old_y = _y;
			_y = value;
			GJGameEngine._me.OnGameObjectMoved(this, _x, old_y);
		} 
	}
	public virtual bool visible {
		get {
			return _visible;
		} 
		set {
			_visible = value;
		} 
	}
	public virtual int rotation {
		get {
			return _rotation;
		} 
		set {
			_rotation = value;
		} 
	}
	public virtual bool need_update_call {
		get {
			return _need_update_call;
		} 
		set {
			if (_need_update_call == value) return;
			_need_update_call = value;
			if (_need_update_call) GJGameEngine.object_need_update.AddLast(this);
			else GJGameEngine.object_need_update.Remove(this);
		} 
	}
	public virtual void IncrementX() {
		// Increments and the easy_ setters bypass the engine notification; Redraw reports the
		// current position later.
		_x++;
	}
	public virtual void IncrementY() {
		_y++;
	}
	public virtual float easy_x {
		get {
			return _x;
		} 
		set {
			_x = value;
		} 
	}
	public virtual float easy_y {
		get {
			return _y;
		} 
		set {
			_y = value;
		} 
	}
	public virtual string ToGJCode() {
		// Object 4 at (1.5, 2), visible, rotated 90, size 1 by 1 encodes as "4:1.5:2:1:90:1:1:",
		// with a trailing colon.
		return "" + id + ":" + _x + ":" + _y + ":" + ((!_visible) ? "0" : "1") + ":" + _rotation + ":" + size_x + ":" + size_y + ":";
	}
	public virtual void FromGJCode(string s) {
		// The trailing colon yields an eighth, empty field that is ignored. Fewer than seven
		// fields or an unparsable number throws, and no move is reported to the engine.
		string[] fields = s.Split(new char[]{':'});
		id = System.Int32.Parse(fields[0]);
		_x = System.Single.Parse(fields[1]);
		_y = System.Single.Parse(fields[2]);
		// Only "1" counts as visible; any other text hides the object.
		_visible = fields[3] == "1";
		_rotation = System.Int32.Parse(fields[4]);
		size_x = System.Single.Parse(fields[5]);
		size_y = System.Single.Parse(fields[6]);
	}
	public virtual void Redraw() {
		GJGameEngine._me.OnGameObjectMoved(this, _x, _y);
	}
	public virtual void RoundCoordinates() {
		// Mathf.Round sends halves to the even number, so 2.5 becomes 2 and 3.5 becomes 4.
		MoveTo(Mathf.Round(_x), Mathf.Round(_y));
	}
	public virtual void MoveTo(float x, float y) {
		float old_x = _x;
		float old_y = _y;
		_x = x;
		_y = y;
		GJGameEngine._me.OnGameObjectMoved(this, old_x, old_y);
	}
	public virtual void MoveBy(float dx, float dy) {
		float old_x = _x;
		float old_y = _y;
		_x += dx;
		_y += dy;
		GJGameEngine._me.OnGameObjectMoved(this, old_x, old_y);
	}
	/// <summary>
	/// Rotation goes through the virtual property, while x and y are written directly without
	/// notifying the engine.
	/// </summary>
	public virtual void InitStartValues(int id, int x, int y, int rotation) {
		_x = x;
		_y = y;
		this.id = id;
		this.rotation = rotation;
	}
	public virtual void InitGETypes(List<int> ttypes) {
		// The caller's list itself is stored, so later changes to it show up in types.
		types = ttypes;
	}
	public virtual bool is_clicked {
		get {
			return _is_clicked;
		} 
	}
	public virtual void UnClick() {
		_is_clicked = false;
	}
	public virtual void Click() {
		_is_clicked = true;
	}
	public virtual void Update() {
	}
}
