using UnityEngine;
using System;
using System.Collections.Generic;

#region class GJGUIScene
[System.Serializable]
public class GJGUIScene : ScriptableObject
{
	public List<GJGUIElement> elements = new List<GJGUIElement> ();
	public List<GJGUIAnimation> animations = new List<GJGUIAnimation> ();
	
	/// <summary>
	/// Name and id lookups are rebuilt from the lists by CreateElementsCache; they are filled
	/// lazily on first lookup, so edits to the lists after that are not seen until the cache is
	/// rebuilt.
	/// </summary>
	Dictionary<string, GJGUIElement> elements_names = new Dictionary<string, GJGUIElement>();
	Dictionary<int, GJGUIElement> elements_ids = new Dictionary<int, GJGUIElement>();
	
	Dictionary<string, GJGUIAnimation> animations_names = new Dictionary<string, GJGUIAnimation>();
	Dictionary<int, GJGUIAnimation> animations_ids = new Dictionary<int, GJGUIAnimation>();
	
	/// <summary>
	/// Marks whether the lookup dictionaries match the lists; every lookup method builds the cache
	/// first when this is false.
	/// </summary>
	[NonSerialized] public bool cache_created = false;
	
	public string scene_name = "";
	public float scene_z_offset = 0f; // меняем только здесь, потом в элементах

	protected long last_time;
	protected float time_elapsed;

	// GUIScene params (when scene is loaded into runtime)
	[NonSerialized] public static GameObject prefab = null;
	[NonSerialized] protected bool is_on_screen = false;
	[NonSerialized] public int draw_offset_x = 0;
	[NonSerialized] public int draw_offset_y = 0;
	[NonSerialized] public int draw_offset_z = 0;
	protected bool listen_for_click = false;
	protected Boo.Lang.ICallable on_anim_end_listener = null;

	protected bool _visible = true;
	
	[NonSerialized] public int temp_id = 0;
	
	protected bool _is_playing = false;
	public virtual bool is_playing {
		get { return _is_playing; }
	}
	
	public bool has_custom_offset = false;
	protected float stop_time = 0.0f;
	[NonSerialized] protected GJGUIAnimation cur_animation;

	private bool _is_moving = false;
	
	[NonSerialized] public float coord_dx = 0f, coord_dy = 0f;
	[NonSerialized] public float coord_zoom = 1f;

	// for animations FX
	[NonSerialized] protected int  playing_fx = FX_NONE;
	[NonSerialized] protected float playing_fx_time = 0.0f;
	[NonSerialized] protected int   playing_fx_timer_start = 0;
	[NonSerialized] protected int   scene_anim_s_x = 0;
	[NonSerialized] protected int   scene_anim_s_y = 0;
	[NonSerialized] protected float scene_anim_s_scale = 1.0f;
	[NonSerialized] protected float scene_anim_s_rotation = 0.0f;
	[NonSerialized] protected int   scene_anim_e_x = 0;
	[NonSerialized] protected int   scene_anim_e_y = 0;
	[NonSerialized] protected float scene_anim_e_scale = 1.0f;
	[NonSerialized] protected float scene_anim_e_rotation = 0.0f;
	[NonSerialized] protected Boo.Lang.ICallable scene_anim_listener = null;
	[NonSerialized] protected Boo.Lang.ICallable every_frame_listener = null; // не сбрасывается в ноль
	[NonSerialized] protected Boo.Lang.ICallable scene_on_pos_changed = null; // не сбрасывается в ноль
	
	[NonSerialized] protected int _layer;
	
	[NonSerialized] public int scene_anim_x = 0;
	[NonSerialized] public int scene_anim_y = 0;
	[NonSerialized] public float scene_anim_scale = 1.0f;
	[NonSerialized] public float scene_anim_rotation = 0.0f;
	
	[NonSerialized] protected int scene_anim_tween;
	[NonSerialized] protected float scene_anim_tween_param = 2; // exponent(степень)

	[NonSerialized] protected bool is_pressed = false; // for 'unglow' fx in button
	[NonSerialized] public GJGUICamera camera = null;

	[NonSerialized] public bool is_moving_gui = false;
	 
	[NonSerialized] public static int FX_NONE = 0;
	[NonSerialized] public static int FX_APPEAR_FROM_TOP = 1;
	[NonSerialized] public static int FX_DISSAPPEAR_TO_BOT = 2;
	[NonSerialized] public static int FX_ZOOM_IN = 3;
	[NonSerialized] public static int FX_ZOOM_OUT = 4;

	[NonSerialized] public Vector2 last_under_object_shift = new Vector2(0f, 0f);
	
	[NonSerialized] public static string ASSETS_PATH = "Assets/GJ_GUI_Scenes/Resources";
	
	[NonSerialized] protected List<GJGUIScene> linked_scenes = new List<GJGUIScene>();
	[NonSerialized] protected GJGUIScene linked_to_scene = null;
	
	[NonSerialized] protected GameObject dim_square_go = null;
	[NonSerialized] protected exSprite dim_square_spr = null;
	[NonSerialized] protected bool dim_square = false; // square is enabled
	[NonSerialized] protected bool dim_square_enabled = false; // square is visible now
	
	[NonSerialized] protected float _scale = 1.0f; // dynamic scene scale(gui_camera)
	[NonSerialized] protected float _alpha = 1.0f; // alpha

	/// <summary>
	/// Each element drawn is placed this much further along z than the one before it, so draw order
	/// follows list order.
	/// </summary>
	[NonSerialized] static float Z_STEP = 0.001f; // изменит это значение - получите ошибку "Перекрывающиеся нескольк.."
	
	[NonSerialized] public static float FINAL_DIM_ALPHA = 0.5f;
	[NonSerialized] public static float GLOW_EFFECT_END_COLOR = 0.7f;
	[NonSerialized] public static float GLOW_EFFECT_DURATION = 0.12f;
	[NonSerialized] public static float UNGLOW_EFFECT_DURATION = 0.1f;
	[NonSerialized] static float BLINKING_SPEED = 6.0f;
	[NonSerialized] static float BLINKING_AMPLITUDE = 0.45f;
	
	// optimization variables
	[NonSerialized] bool use_reusable = true; // если объекты из сцены не повторяются, то передаем false и переиспользования не будет
	
	// пока что интерфейс останавливает обработку таповать на сцене, если один из элементов этой сцены кнопка
	// позволяет активировать только нажатие на элемент с этим именем (обязательно указывать текст, т.к. сеттер
	// принимает его же). Пример - фото, нижняя панель, слайдер, кнопка "установить". Сделаем на нижней панели
	// и на сингл-интерактив на слайдре - и оставшиеся две кнопки будут автоматически накладываться на слайдер
	[NonSerialized] string single_interaction_element = "";

	[NonSerialized] protected Boo.Lang.ICallable leftover_listener = null; // срабатывает, если нажали мимо интерактивного объекта
	/// <summary>
	/// A value of -1 means the dim square alpha follows the scene transition; AnimateFX and
	/// DrawOnScreen reset it to -1, so a fixed alpha must be set after those calls.
	/// </summary>
	[NonSerialized] public float constant_animate_dim_alpha = -1f; // значения [0..1] - тогда анимация не воздействует на альфу, во всех остальных случаях сама ее устанавливает
	/// <summary>
	/// Shared by every scene, so only one scene at a time turns on its dim square; it is cleared
	/// again only by the scene whose square was enabled.
	/// </summary>
	[NonSerialized] public static bool global_dim_square = false;
	
	public virtual void Init ()
	{
	}
	
	public virtual void OnEnable ()
	{
		foreach (GJGUIElement e in elements)
		{
			e.SetParentScene (this);
		}

		foreach (GJGUIAnimation a in animations)
		{
			a.SetParentScene(this);
		}
	}
	
	public static GJGUIScene Create(string name)
	{
		GJGUIScene s = ScriptableObject.CreateInstance( typeof(GJGUIScene) ) as GJGUIScene;

		s.Init ();
		s.scene_name = name;
		
		return s;
	}
	
	public virtual string filename
	{
		get { return ASSETS_PATH + "/" + scene_name + ".asset"; }
	}
	
	public virtual int elements_num
	{
		get { return elements.Count; }
	}
	
	/// <summary>
	/// Resolves the atlas and sprite index for an element and caches them in atlas_idx and
	/// overload_atlas, so later calls skip the name lookup while atlas_idx is not -1.
	/// </summary>
	static void UpdateSpriteForElement(GJGUIElement e)
	{
		bool use_overload = e.overload_atlas == null ? false : true;
		bool use_texture = e.overload_texture == null ? false : true;

		int index = 0;
		exAtlas current_atlas = null;

		// look/save sprite inside atlas - by index or look by name

		if (e.atlas_idx != -1) {
			// With a cached index the atlas comes from overload_atlas, so both fields must be set
			// together or reset together.
			current_atlas = e.overload_atlas;
			index = e.atlas_idx;
		}
		else {

			GJAtlasDictItem atlas_info = GJGUIEngine.atlas_dict.GetSprite (e.texture_name);

			if (atlas_info == null) {

				Debug.LogError ("AtlasInfo is null in GJGUIElement '" + e.name + "', texture = '" + e.texture_name + "'");
				return;
			}

			current_atlas = use_overload ? e.overload_atlas : atlas_info.atlas;

			if (current_atlas == null) {

				Debug.LogError ("Atlas is null in GJGUIElement '" + e.name + "', texture = '" + e.texture_name + "'");
				return;
			}

			if (use_texture)
				index = current_atlas.GetIndexByName (e.overload_texture);
			else
				index = atlas_info.index;

			// A name not found in the atlas falls back to sprite 0 and is not cached, so the
			// lookup is repeated next time.
			if (index == -1)
				index = 0;
			else {
				e.atlas_idx = index;
				e.overload_atlas = current_atlas;
			}
		}

		// set sprite
		
		e.spr.SetSprite (current_atlas, index, false);

		// Text fields and retina sprites keep their own scale; all other sprites are scaled by the
		// engine multiplier.
		if (!e.is_text_field && !e.has_retina)
			e.spr.scale = new Vector2 (GJGUIEngine.multiplier, GJGUIEngine.multiplier);
	}
	
	/// <summary>
	/// Comparison for sorting scenes by scene_z_offset; a lower offset sorts first, and equal
	/// offsets return 0.
	/// </summary>
	public static int CompareScenes(GJGUIScene s1, GJGUIScene s2)
	{
		if (s1.scene_z_offset != s2.scene_z_offset)
		{
			if (s1.scene_z_offset <= s2.scene_z_offset)
				return -1; // s1 должен быть под s2
			return 1; // s1 должен быть над s2
		}
		return 0;
	}
	
	public virtual void ChangeTextureOfElement(string element_name, string texture_name)
	{
		GJGUIElement e = GetElementByName (element_name);
		// GetElementByName returns null for an unknown name, so this line requires the element to
		// exist.
		e.overload_texture = texture_name;
		// The cached index is of the old texture, so the new one is looked up by name.
		e.atlas_idx = -1;
		UpdateSpriteForElement(e);
	}
	
	public virtual void ChangeTextureOfElement(string element_name, exAtlas atlas, string texture_name)
	{
		if (atlas == null)
		{
			Debug.LogError ("ChangeTextureOfElement error: atlas is null, element_name = " + element_name + ", texture_name = " + texture_name);
			return;
		}

		GJGUIElement e = GetElementByName (element_name);

		e.overload_texture = texture_name;
		e.overload_atlas = atlas;
		e.atlas_idx = atlas.GetIndexByName (texture_name);

		UpdateSpriteForElement(e);
	}
	
	// использует элементы
	public virtual GJGUIElement GetElementUnderXY(int x, int y, bool ignore_null_hitzones, bool use_camera_offset)
	{
		return GetElementUnderXY (x, y, ignore_null_hitzones, use_camera_offset, false, true);
	}
	
	public virtual GJGUIElement GetElementUnderXY(int x, int y, bool ignore_null_hitzones, bool use_camera_offset, bool is_editor, bool ignore_text)
	{
		// With a single interaction element set, only the element with that exact name can be hit.
		bool single_mode = single_interaction_element != "";

		Vector2 p = ConvertCoordinatesFromScreen (x, y);
		last_under_object_shift = new Vector2 (0f, 0f);

		// Elements are walked from the end of the list, so the last one drawn, the one on top,
		// wins when zones overlap.
		for (int i = elements.Count - 1; i >= 0; i--)
		{
			GJGUIElement e = elements[i];
			
			// Hitzone types: 0 uses the image size, 1 a rectangle, 2 a circle, 3 no zone. When
			// ignore_null_hitzones is true, type 3 is treated as type 0.
			int h_type = e.hitzone_type;
			if (ignore_null_hitzones && h_type == 3)
				h_type = 0;
			
			if (h_type == 3)
				continue;
			
			if (!e.visible && !is_editor)
				continue;

			if (is_editor && !e._visible_in_editor)
				continue;

			if (single_mode && e.name != single_interaction_element)
				continue;

			if (e.is_text_field && ignore_text == true)
				continue;

			int element_x = (int) (e.x + e._GetAnimDiffDX ());
			int element_y = (int) (e.y + e._GetAnimDiffDY ());
			
			// это нужно, чтобы учитывать смещение камеры
			if (use_camera_offset && !is_moving_gui)
			{
				// X and y are corrected with opposite signs because screen y is flipped in
				// ConvertCoordinatesFromScreen.
				element_x = (int) (element_x - Camera.main.transform.position.x);
				element_y = (int) (element_y + Camera.main.transform.position.y);
			}
			
			// если объект круглый
			if (e.hitzone_type == 2)
			{
				// A circle zone uses hitzone_h as its radius and is not scaled by the multiplier;
				// for example dx 3 and dy 4 give a distance of 5, which hits when hitzone_h is 5
				// or more.
				int dx = (int) (element_x + e.hitzone_x - p.x);
				int dy = (int) (element_y + e.hitzone_y - p.y);
				float dist = Mathf.Sqrt (dx * dx + dy * dy);
				
				if (dist <= e.hitzone_h)
				{
					// Keeps the offset of the touch from the zone origin, so callers can read
					// where inside the element it landed.
					last_under_object_shift = new Vector2(dx, dy);
					return e;
				}
			}
			else
			{
				// хитзоны от 0-3
				// у каждого хитзоны  - тип, x, y, width и height. Если тип none, то данные о высоте и ширине берутся от картинки
				
				Rect r = new Rect();
				
				// ------- зона = 0 - не используем хитзону, берем размеры изображения как зону касания
				if (h_type == 0)
				{
					r = new Rect (element_x, element_y, e.width, e.height);
				}
				else
				// если type = 1 - используем для хитзоны прямоугольник
				if (h_type == 1)
				{
					// Width and height are scaled by the multiplier but the x and y offsets are
					// not.
					r = new Rect (element_x + e.hitzone_x, element_y + e.hitzone_y, e.hitzone_w * GJGUIEngine.multiplier, e.hitzone_h * GJGUIEngine.multiplier);
				}

				// бывает еще тип 3 - никакой хитзоны, а бывает type = 2 - круглая - она обрабатывается отдельно
				
				if (r.Contains (p))
				{
					last_under_object_shift = new Vector2 (p.x - r.x, p.y - r.y);
					return e;
				}
			}
		}
		
		return null;
	}
	
	// вернет элемент, если он под точкой x, y
	// ignore_null_hitzones = true - элементы, имеющие хитзону в виде пустоты будут проигнорированы
	// с is_editor = true показывает элементы, чья видимость отключена
	public virtual GJGUIElement GetElementUnderXY(int x, int y)
	{
		return GetElementUnderXY(x, y, false, true);
	}
	
	public virtual GJGUIElement GetElementUnderXY(int x, int y, bool ignore_null_hitzones)
	{
		return GetElementUnderXY(x, y, ignore_null_hitzones, true);
	}
	
	public virtual void CreateElementsCache()
	{
		elements_names = new Dictionary<string, GJGUIElement>();
		elements_ids = new Dictionary<int, GJGUIElement>();
	
		animations_names = new Dictionary<string, GJGUIAnimation>();
		animations_ids = new Dictionary<int, GJGUIAnimation>();
		
		foreach (GJGUIElement e in elements)
		{
			try
			{
				// A duplicate name throws here; the element is then renamed with a random suffix
				// and added again. The rename changes e.name, and the retry can still collide.
				elements_names.Add (e.name, e);
			}
			catch
			{
				e.name += "_" +  UnityEngine.Random.Range (0, 1000000);
				elements_names.Add (e.name, e);
			}
			// Ids and animation names are not checked for duplicates, so a repeated one throws out
			// of the cache build.
			elements_ids.Add (e.id, e);
		}
		
		foreach (GJGUIAnimation a in animations)
		{
			animations_names.Add (a.name, a);
			animations_ids.Add (a.id, a);
		}
		
		cache_created = true;
	}
	
	public virtual bool IsElementPresent(string name)
	{		
		if (!cache_created)
			CreateElementsCache();
			
		return elements_names.ContainsKey (name);
	}
	
	
	// -------------------------------------
	// show/hide element by name
	public virtual void SetElementVisible(string name, bool vis)
	{
		GJGUIElement e = GetElementByName (name);
		if (e == null)
			return;
            
   		e.visible = vis;
	}
	
	
	// -------------------------------------
	// returns element by its name
	public virtual GJGUIElement GetElementByName(string name)
	{	
		
		if (!cache_created)
			CreateElementsCache();
			
			// A missing key throws KeyNotFoundException; it is caught here and null is returned
			// with a warning.
			try {
					return elements_names[name];
			}
			catch {
				Debug.LogWarning ("GUIScene.GetElementByName('" + name + "') - object not found!");
				return null;
			}
	}
	
	// returns element by its id
	// предпочтителен метод GetElementByName
	public virtual GJGUIElement GetElementByID(int id)
	{
		if (!cache_created)
			CreateElementsCache();
			
			try {
				return elements_ids[id];
			}
			catch {
				return null;
			}
	}
	
	// предпочтителен метод GetAnimationByName - если вы не меняете их названия в GJGUIScene
	public virtual GJGUIAnimation GetAnimationByID(int id)
	{
		if (!cache_created)
			CreateElementsCache();
			
			try {
				return animations_ids[id];
			}
			catch {
				Debug.LogWarning ("GUIScene.GetAnimationByID(" + id + ") - object not found!");
				return null;
			}
	}
	
	// рекомендуется использовать вместо GetAnimationByID
	public virtual GJGUIAnimation GetAnimationByName(string name)
	{
		if (!cache_created)
			CreateElementsCache();
			
			try {
				return animations_names[name];
			}
			catch {
				Debug.LogWarning ("GUIScene.GetAnimationByName('" + name + "') - object not found!");
				return null;
			}
	}
	// -----------------------------------------------------------------------
	
	// слушатель срабатывает по окончании проигрывания анимации
	// у сцены хранится только один такой слушатель - последний установленный
	public virtual void AddAnimationEndListener(Boo.Lang.ICallable listener)
	{
		// Only one end listener is kept; a new call replaces the previous one, and it is cleared
		// when it runs.
		on_anim_end_listener = listener;
	}
		
	public virtual void StopAnimation()
	{
		// если мы не сбросим playing в false - игра перебросит нас обратно в анимацию
		_is_playing = false;
		
		// ------------ после остановки проигрывания - сохраняем текущие смещения анимации у каждого объекта
		// (before the listener, which may start the next animation)
		foreach (GJGUIAnimationElement ae in cur_animation.objects)
		{
			ae.element._StoreAnimDiffs ();	
		}
		
		if (on_anim_end_listener != null)
		{
			// Cleared before the call, so a listener that starts the next animation keeps its own.
			Boo.Lang.ICallable listener = on_anim_end_listener;
			on_anim_end_listener = null;
			listener.Call (new object[0]);
		}
	}
	
	static float GetBlinkingPhase()
	{
		// Oscillates between 1 - 0.45 = 0.55 and 1 + 0.45 = 1.45, with an angular speed of 6
		// radians per second.
		return Mathf.Cos (GJCommon.ticks_in_seconds * BLINKING_SPEED) * BLINKING_AMPLITUDE + 1.0f;
	}
	
	public virtual void Update ()
	{
		Color c = new Color(0f, 0f, 0f, 0f);
		
		// ------------ раздел изменения цвета - мигание, подсвечивание
		
		// нам нужно проходить по всем объектам только если сцена не играет анимацию
		
		if (playing_fx == FX_NONE)
		{
			int i = 0;
			for (i = 0; i < elements.Count; i++)
			{
				GJGUIElement e = elements[i];
				
				if (e.additional_fx_playing == 0 && is_pressed == false)
				{
					if (e.blinking)
					{
						float blink = GetBlinkingPhase ();
						c = new Color (blink, blink, blink, 1.0f);
						e.spr.color = c;
					}
				}
				else
				{
					// Progress runs from 0 to 1 over additional_fx_total_time; it can go past 1
					// until the final frame clamps the colour.
					float f = (GJCommon.ticks_in_seconds - e.additional_fx_start_time) / e.additional_fx_total_time;
					
					int afx = e.additional_fx_playing;
					
					// AFX_GLOW
					if (afx == GJGUIElement.AFX_GLOW)
					{
						// A quarter sine wave takes the colour from 1 down to
						// GLOW_EFFECT_END_COLOR; for example f = 1 gives 0.7.
						float ff = Mathf.Sin (f * 0.5f * Mathf.PI) * (GLOW_EFFECT_END_COLOR - 1) + 1;
							
						c = new Color (ff, ff, ff, 1f);
						
						if (f >= 1f)
						{
							c = new Color (GLOW_EFFECT_END_COLOR, GLOW_EFFECT_END_COLOR, GLOW_EFFECT_END_COLOR, 1.0f);
							e.additional_fx_playing = 0;
							
							// Once the glow finishes, is_pressed holds the element dimmed and
							// stops blinking on every element until an unglow starts.
							is_pressed = true;
						}
						
						// здесь вычисляется значение f от 0 до 1
						// для glow берется первая четверть синусоиды, для unglow - вторая
						
						e.spr.color = c;
					}
					// AFX_UNGLOW
					else
					if (afx == GJGUIElement.AFX_UNGLOW)
					{
						is_pressed = false; 
						// The second quarter of the sine wave takes the colour from 0.7 back up to
						// 1.
						float ff = Mathf.Sin ((f * 0.5f + 0.5f) * Mathf.PI) * (GLOW_EFFECT_END_COLOR - 1) + 1;
							
						c = new Color (ff, ff, ff, 1f);

						if (f >= 1f)
						{
							c = new Color (1f, 1f, 1f, 1f);
							e.additional_fx_playing = 0;
						}
						
						e.spr.color = c;
					}
				}
			}
		}

		// ------------ конец раздела изменения цвета --------------
		
		// ------------ FX - выполняем анимации - сперва затемнение, сдвиг сцены если есть
		
		bool fx_ran = false;
		
		if (playing_fx != FX_NONE)
		{
			fx_ran = true;
			
			// determine current animation timeslice 't' between 0.0 and 1.0
			int  timer_current = (int) DateTime.Now.Ticks;
			// The value t is not clamped; it can pass 1 on the final frame, and the tween
			// functions receive that value.
			float t = ((timer_current - playing_fx_timer_start) / 10000000.0f) / playing_fx_time;
			
			float prev_x = scene_anim_x;
			float prev_y = scene_anim_y;
			
			// update scene_offsets according to current animation
			
			int  fx = playing_fx;
			if (fx == FX_ZOOM_IN)
				scene_anim_scale = GJTween.GetZoomInBounceParameter(t);
			else
			{
				scene_anim_x = (int)GJTween.GetEasedParameter(scene_anim_tween, scene_anim_tween_param, scene_anim_s_x, scene_anim_e_x, t);
				scene_anim_y = (int)GJTween.GetEasedParameter(scene_anim_tween, scene_anim_tween_param, scene_anim_s_y, scene_anim_e_y, t);
				scene_anim_scale = GJTween.GetEasedParameter(scene_anim_tween, scene_anim_tween_param, scene_anim_s_scale, scene_anim_e_scale, t);
			}
			
			// для счетов, метки босса и т.д. - обьекты, которые нужно расположить на позиции GUIScene
			if (scene_on_pos_changed != null)
			{
				scene_on_pos_changed.Call (new object[0]);
			}
			
			GJGUIScene sc = null;
			
			// устанавливаем последующим сценам координаты этой сцены
			
			float dx = scene_anim_x - prev_x,
			 dy = scene_anim_y - prev_y;
			
			// Linked scenes follow only the change in position since the last frame, so they keep
			// their own offset.
			if (dx != 0 || dy != 0)
			{
				foreach (System.Object o in linked_scenes)
				{
					sc = (GJGUIScene) o;
			
			        sc.MoveBy ((int) dx, (int) dy);
				}
			}
			
			
			// смена затемнения
			
			float alpha = 0f;
			
			if (fx == FX_ZOOM_IN)
			{
				if (camera != null)
					camera.scale = scene_anim_scale;
				
				// The camera is destroyed on the frame the zoom reaches its end.
				if (t >= 1f)
					KillCamera ();
					
				alpha = GJTween.GetEasedParameter (GJTween.TWEEN_EASE_OUT, scene_anim_tween_param, 0f, FINAL_DIM_ALPHA, t);
			}
			else
			if (fx == FX_ZOOM_OUT)
			{
				if (camera != null)
					camera.scale = scene_anim_scale;
					
				if (t >= 1f)
					KillCamera ();
					
				alpha = GJTween.GetEasedParameter (GJTween.TWEEN_EASE_IN, scene_anim_tween_param, FINAL_DIM_ALPHA, 0f, t);
			}
			else
			if (fx == FX_APPEAR_FROM_TOP)
				alpha = GJTween.GetEasedParameter (GJTween.TWEEN_EASE_OUT, scene_anim_tween_param, 0f, FINAL_DIM_ALPHA, t);
			else
			if (fx == FX_DISSAPPEAR_TO_BOT)
				alpha = GJTween.GetEasedParameter (GJTween.TWEEN_EASE_IN, scene_anim_tween_param, FINAL_DIM_ALPHA, 0f, t);
	
			// ------------- зум камеры
			
			if (playing_fx == FX_ZOOM_IN || playing_fx == FX_ZOOM_OUT)
			{
				// при zoom сдвигаем камеру в сторону сцены - имитация зума камерой
			
				if (t < 1f)
				{
					if (camera != null)
					{
						// Moves the camera toward the scene so the zoom appears centred on it; for
						// example a scale of 0.5 gives a param of -1.
						float param = 1 - 1f / scene_anim_scale;
						Vector3 cam_pos = camera.camera.transform.position;
						cam_pos.x = draw_offset_x * param;
						cam_pos.y = -draw_offset_y * param;
						camera.camera.transform.position = cam_pos;
					}
				}
			}
			
			// The FX is cleared before the end listener runs, so the listener can start a new FX.
			if (t >= 1f)
			{
				playing_fx = FX_NONE;
				
				if (scene_anim_listener != null)
				{
					scene_anim_listener.Call (new object[0]);
				}
			}
			
			// затемнение
			
			if (dim_square_enabled)
			{
				alpha = constant_animate_dim_alpha == -1 ? alpha : constant_animate_dim_alpha;
			
				Color black_c = dim_square_spr.color;
				black_c.a = alpha;
				dim_square_spr.color = black_c;
			}
			
		} // FX_NONE if
		
		// Without an element animation, positions are refreshed only on frames where an FX ran.
		if (cur_animation == null || is_playing == false)
		{
			if (fx_ran)
				UpdatePosition ();
			
			// в конце коллбэк плейтайм
			if (playing_fx != FX_NONE && every_frame_listener != null)
			{
				every_frame_listener.Call (new object[0]);
			}
		}
		else
		{
			time_elapsed = (DateTime.Now.Ticks - last_time) / 10000000.0f;
	
			// расставим все объекты в анимации в соответстствии с их временем	
			foreach (GJGUIAnimationElement ao in cur_animation.objects)
			{
				// Each animated object has its own progress; the value is negative before its
				// delay has passed and above 1 after it ends.
				float prm = (time_elapsed - ao.delay) / ao.time;

				ao.element._SetAnimDiff (	GJTween.GetEasedParameter (ao.tween, ao.tween_param, ao.dx0, ao.dx, prm),
			                        		GJTween.GetEasedParameter (ao.tween, ao.tween_param, ao.dy0, ao.dy, prm));

				if (ao.alpha_fade == 1)
				{
					ao.element._SetAnimAlpha (GJTween.GetEasedParameter (0, 1f, 0f, 1f, prm));
				}
				else
				if (ao.alpha_fade == 2)
				{
					ao.element._SetAnimAlpha (GJTween.GetEasedParameter (0, 1f, 1f, 0f, prm));
				}
				
				if (is_on_screen && ao.element.spr != null)
				{
					Vector3 element_pos = ao.element.transform.position;
					element_pos.x = draw_offset_x + ao.element.x;
					element_pos.y = draw_offset_y + ao.element.y;
					ao.element.transform.position = element_pos;
				}
			}
		
			UpdatePosition ();
			
			// The animation stops only after the longest delay plus time has passed, as computed
			// in PlayAnimation.
			if (time_elapsed > stop_time)
				StopAnimation ();
			
			// в конце коллбэк плейтайм
			if (playing_fx != FX_NONE && every_frame_listener != null)
			{
				every_frame_listener.Call (new object[0]);
			}
			
		}
	}
	
	// -------- двигает сцену (все её объекты)
	public virtual void MoveTo(int x, int y)
	{
		draw_offset_x = x;
		draw_offset_y = y;
		
		UpdatePosition ();
	}
	
	// -------- смещает все объекты сцены на заданное смещение
	public virtual void MoveBy(int dx, int dy)
	{
		draw_offset_x += dx;
		draw_offset_y += dy;
		
		foreach (GJGUIElement e in elements)
		{
			e.MoveBy (dx, dy);
		}
		
		if (scene_on_pos_changed != null)
			scene_on_pos_changed.Call (new object[0]);
	}
	
	// пересчитывает все offset'ы в элементах - вызывает их функции пересчета сцепления
	public virtual void UpdatePosition()
	{
		foreach (GJGUIElement e in elements)
		{
			e._UpdatePosition ();
		}
		
		if (scene_on_pos_changed != null)
			scene_on_pos_changed.Call (new object[0]);
	}
	
	public virtual void PlayAnimationByName(string name, Boo.Lang.ICallable listener)
	{
		PlayAnimationByName (name);
		AddAnimationEndListener (listener);		
	}
	
	// вызывает анимацию по имени
	public virtual void PlayAnimationByName(string name)
	{
		PlayAnimation (GetAnimationByName (name));
	}
	
	
	// вызывает анимацию по id
	public virtual void PlayAnimationByID(int id)
	{
		PlayAnimation (GetAnimationByID (id));
	}
	
	// вызывает заданную анимацию
	public virtual void PlayAnimation(GJGUIAnimation animation)
	{
		last_time = DateTime.Now.Ticks;
		time_elapsed = 0.0f;
		
		_is_playing = true;
		cur_animation = animation;
		stop_time = 0;
		
		// ------------- установка альфы у всех элементов сцены к единице
		
		foreach (GJGUIElement el in elements)
		{
			// Resets every element to full alpha, so fades left over from a previous animation do
			// not carry over.
			el._SetAnimAlpha (1f);
		}
		
		
		// проверим время каждого анимационного объекта - и запишем время проигрывания анимации
		
		foreach (GJGUIAnimationElement ao in cur_animation.objects)
		{
			if (ao.time + ao.delay > stop_time)
				stop_time = ao.time + ao.delay;
			
			ao.SetParentScene (this);
		}
		
		// Runs one frame at once, so the animation's starting positions are applied before the
		// next draw.
		Update ();
	}



	public virtual float x
    {
        get { return draw_offset_x + 0f; }
        // The value is cut to int, so a fractional part is dropped.
        set { draw_offset_x = (int) value; MoveTo (draw_offset_x, draw_offset_y); }
    }
    
    public virtual float y
    {
        get { return draw_offset_y + 0f; }
        set { draw_offset_y = (int) value; MoveTo (draw_offset_x, draw_offset_y); }
    }
    
    // нужно быстро передвинуть
    public virtual void FastMoveTo(float x, float y)
    {
    	float dx = x - draw_offset_x;
    	float dy = y - draw_offset_y;
    	
    	// The step is cut to int; for example a move from 10 to 12.7 moves by 2.
    	MoveBy ((int) dx, (int) dy);
    }

	public virtual void ResetAnimationFXOffsets ()
	{
		scene_anim_x = scene_anim_y = scene_anim_s_x = scene_anim_s_y = scene_anim_e_x = scene_anim_e_y = 0;
		scene_anim_rotation = scene_anim_s_rotation = scene_anim_e_rotation = 0;
		scene_anim_scale = scene_anim_s_scale = scene_anim_e_scale = 1f;
	}
	
	public virtual bool is_animating_window
	{
		get { return (playing_fx == FX_NONE ? false : true); }
	}
	
	/// <summary>
	/// Starts a whole-scene transition. Any start and end values not set below come from the reset
	/// to zero offset and scale 1.
	/// </summary>
	public virtual void AnimateFX(int fx_id, float seconds, Boo.Lang.ICallable on_end_listener, bool disable_gj_particles, Boo.Lang.ICallable on_every_frame_listener)
	{
		scene_anim_listener = on_end_listener;
		every_frame_listener = on_every_frame_listener;
		constant_animate_dim_alpha = -1f;
		
		playing_fx = fx_id;
		playing_fx_time = seconds;
		playing_fx_timer_start = (int)DateTime.Now.Ticks;
		
		ResetAnimationFXOffsets ();
		
		// сбрасываем их до того как установить start, end
		foreach (System.Object o in linked_scenes)
		{
			GJGUIScene s = (GJGUIScene) o;
			
			s.ResetAnimationFXOffsets ();
			s.UpdatePosition ();
		}

		Rect bounds = GetBounds();
		// Any camera already here is killed; the zoom effects then create a new one.
		KillCamera ();
		
		int fx = fx_id;
		
		if (fx == FX_APPEAR_FROM_TOP)
		{
			// Starts one scene height away and eases back to 0.
			scene_anim_s_y = (int) bounds.height;
			scene_anim_tween = GJTween.TWEEN_EASE_OUT;
			scene_anim_tween_param = 2;
			
			if (disable_gj_particles)
			{
				GJParticleSystem.FadeOutAllParticleSystems ();
				// For transitions that appear, particles fade out and the game engine is paused;
				// for those that disappear, both are restored.
				GJGameEngine.is_enabled = false;
			}
		}
		else
		if (fx == FX_DISSAPPEAR_TO_BOT)
		{
			// Clicks stay off after the transition ends; AddListener or AddLeftoverListener turns
			// them back on.
			listen_for_click = false; // во время анимации исчезновения нельзя кликать
			scene_anim_e_y = (int) -bounds.height;
			scene_anim_tween = GJTween.TWEEN_EASE_IN;
			scene_anim_tween_param = 2;
			
			if (disable_gj_particles)
			{
				GJParticleSystem.FadeInAllParticleSystems ();
				GJGameEngine.is_enabled = true;
			}
		}
		else
		if (fx == FX_ZOOM_IN)
		{
			CreateCamera ();
			
			scene_anim_s_scale = 0.4f;
			scene_anim_tween_param = 2;
			scene_anim_tween = GJTween.TWEEN_EASE_OUT;
			
			if (disable_gj_particles)
			{
				GJParticleSystem.FadeOutAllParticleSystems ();
				GJGameEngine.is_enabled = false;
			}
		}
		else
		if (fx == FX_ZOOM_OUT)
		{
			listen_for_click = false; // во время анимации исчезновения нельзя кликать
			CreateCamera ();
			
			scene_anim_e_scale = 0.3f;
			scene_anim_tween_param = 1.5f;
			scene_anim_tween = GJTween.TWEEN_EASE_IN;
			
			if (disable_gj_particles)
			{
				GJParticleSystem.FadeInAllParticleSystems ();
				GJGameEngine.is_enabled = true;
			}
		}
		
		// затемнение - квадрат
		// если не был еще затемнен за предыдущие FX
		if (!global_dim_square && dim_square)
		{
			dim_square_go.renderer.enabled = true;
			dim_square_enabled = true;
			global_dim_square = true;
		}
		
		Update();
	}

	public virtual void AnimateFX(int fx_id, float seconds, Boo.Lang.ICallable on_end_listener, bool disable_gj_particles)
	{
		AnimateFX (fx_id, seconds, on_end_listener, disable_gj_particles, null);
	}
	
	public virtual void AnimateFX(int fx_id, float seconds, Boo.Lang.ICallable on_end_listener)
	{
		AnimateFX (fx_id, seconds, on_end_listener, true);
	}

	public virtual void AnimateFX(int fx_id, float seconds)
	{
		AnimateFX (fx_id, seconds, null);
	}
	
	// вызывается при удалении сцены из draw_list - сцена больше не функционирует
	public virtual void OnRemovedFromScreen ()
	{
		// Stops any running animation, so Update no longer moves elements after the scene is
		// removed.
		_is_playing = false; // защита от настойчивости анимации, проигрывается даже после удаления сцены
	
		if (elements != null)
		{
			foreach (GJGUIElement e in elements)
			{
				GJGUIEngine.elements_on_screen.Remove (e);
				e.blinking = false;
				
				// put in string pool
				GJReusableGameObjects.Destroy (e.go, (use_reusable && e.reuse) ? e.global_id : -1);
			}
		}

		if (linked_to_scene != null)
		{
			linked_to_scene.UnlinkScene (this);
		}
		
		KillCamera ();
		// The shared dim flag is cleared here only when this scene was the one dimming.
		_OnDestroy ();
	}
	
	// отображает все элементы на сцене в заданном смещении (пока что без выравнивания)
	public virtual void DrawOnScreen (float x, float y, float z, bool use_reusable)
	{
		this.use_reusable = use_reusable;
		constant_animate_dim_alpha = -1f;
		ResetAnimationFXOffsets ();

		draw_offset_x = (int) x;
		draw_offset_y = (int) y;
		draw_offset_z = (int) z;
		
		float z_offset = scene_z_offset;

		foreach (GJGUIElement e in elements)
		{
			// сбросим индекс спрайта в атласе
			e.atlas_idx = -1;
			e.overload_atlas = null;
			
			// all current animation diffs by default are zero
			e._SetAnimDiff (0, 0);
			e._CalculateDefOffsets ();
			// Every drawn element gets a new id from the global counter; the pool uses it as the
			// key for reuse.
			e.global_id = GJReusableGameObjects.global_id_counter; // prepare global id unique for all running objects for object reusing into vars
			GJReusableGameObjects.global_id_counter++; // increase counter
			
			// text field procession
			if (e.is_text_field)
			{
				if (e.txt_prefab == null)
				{
					Debug.LogError ("Text prefab is null!");
				}
				else
				{
					e.def_x = e.def_y = 0;
					e.InstantiateTextField (z + z_offset + e.z_offset);
					 
					e.txt.rotation = -e.rotation;
				}
			}
			// no texture - skip setup routine - no sprite reason
			else if (e.texture_name == "")
			{
				e.go = null;
				e.spr = null;
			}
			else
			{
				// Positions are rounded to whole pixels, and z is stepped for each element by
				// Z_STEP.
				Vector3 Position = new Vector3 (Mathf.Round (e.def_x), Mathf.Round (e.def_y), z + z_offset + e.z_offset);

				e.go = GJReusableGameObjects.Instantiate (prefab, Position, new Vector3 (0, 0, e.rotation), use_reusable ? e.global_id : -1);
				e.spr = e.go.GetComponent ("exSprite") as exSprite;
				
				e.transform = e.spr.transform;
				
				// clear scale from editor
				e.transform.localScale = Vector3.one;
				
				// direct scale
				e.scale_xy = e.scale;

				UpdateSpriteForElement (e);
			}

			z_offset -= Z_STEP;
		}
		
		is_on_screen = true;
		// Gives elements and animations their parent scene after their objects exist.
		OnEnable ();

		// create black square (dim) object
		dim_square_go = (GameObject)Instantiate (prefab, new Vector3 (-GJGUIEngine.screen_width / 2 - 20, GJGUIEngine.screen_height / 2 + 20, z + scene_z_offset + 0.01f), Quaternion.Euler (new Vector3 (0, 0, 0)));
		dim_square_spr = dim_square_go.GetComponent ("exSprite") as exSprite;
		
		if (dim_square_spr == null)
			Debug.LogError ("dim_square_spr is null!");
		
		if (dim_square_spr.atlas == null)
			Debug.LogError ("dim_square_spr.atlas is null!");
		
		exAtlas a = GJGUIEngine.atlas_dict.GetAtlasForSprite ("black_square");
		
		if (a == null)
			Debug.LogError ("black_square sprite not found");
		else dim_square_spr.SetSprite (a, a.GetIndexByName ("black_square"), false);
		
		dim_square_go.renderer.enabled = false;
		
		// The square is scaled to cover the screen plus a 20-unit margin on each side; the width
		// also gets an extra 10 percent.
		dim_square_spr.scale = new Vector2 ((GJGUIEngine.screen_width + 40) / dim_square_spr.width * 1.1f, (GJGUIEngine.screen_height + 40) / dim_square_spr.height);
		
		dim_square = true;
	}
	
	public virtual void DrawOnScreen (float x, float y, float z)
	{
		DrawOnScreen (x, y, z, true);
	}
	
	protected virtual void _OnDestroy ()
	{
		Destroy (dim_square_go);
		
		if (dim_square_enabled)
			dim_square_enabled = global_dim_square = false;
		
		dim_square = false;
		playing_fx = FX_NONE;
	}
	
	public virtual void SetMovingMode ()
	{
		_is_moving = true;
	}
	
	public virtual bool is_moving
	{
		get { return _is_moving; }
	}
	
	public virtual Vector2 ConvertCoordinatesFromScreen (int x, int y)
	{
		// чтобы найти, в какую точку GUISCene нажали, нужно просто вычесть начало координат
		
				return new Vector2(x - draw_offset_x, GJGUIEngine.screen_height - y - draw_offset_y);
	}
	
	public virtual void AddLeftoverListener(Boo.Lang.ICallable listener)
	{
		listen_for_click = true;
		leftover_listener = listener;
	}
	
	public virtual void AddListener (string element_name, Boo.Lang.ICallable listener, bool only_one_time)
	{
		listen_for_click = true;
		GJGUIElement element = GetElementByName (element_name);
		
		if (element == null)
			Debug.LogError ("AddListener on element '" + element_name + "' error - element not found in scene '" + filename + "'!");
		else
		{
			if (only_one_time)
				element.SetOneTimeListener (listener);
			else
				element.SetListener (listener);
		}
	
	}
	
	public virtual void AddListener(string element_name, Boo.Lang.ICallable listener)
	{
		AddListener (element_name, listener, false);
	}
	


	public virtual void AddListenerMouseDown(string element_name, Boo.Lang.ICallable listener)
	{
		listen_for_click = true;
		GJGUIElement element = GetElementByName (element_name);
		
		if (element == null)
			Debug.LogError ("AddListener on element '" + element_name + "' error - element not found in scene '" + filename + "'!");
		else
			element.SetListenerMouseDown (listener);
	}
	
	/// <summary>
	/// Returns true when the press was taken by an element or by the leftover listener, and false
	/// when the scene does not listen or nothing was hit.
	/// </summary>
	public virtual bool OnMouseDown (int x, int y)
	{
		// don't listen if cant
		if (listen_for_click == false)
			return false;

		GJGUIElement e = GetElementUnderXY (x, y);
			
			if (e == null)
			{
				if (leftover_listener != null)
				{
					leftover_listener.Call (new object[0]);
					return true;
				}
				return false;
			}
		
			// если у элемента есть слушатель нажатия - вызываем его
			if (e.listener_mouse_down != null)
			{
				e.listener_mouse_down.Call (new object[0]);
			}
		
		// use GLOW fx if needed
		if (e.hightlight_when_clicked)
			e.PlayGlowEffect ();
			
			return true;
	}
	
	/// <summary>
	/// Returns true whenever an element is hit, even one without a click listener, so the tap stops
	/// there.
	/// </summary>
	public virtual bool OnMouseClick (int x, int y)
	{
		// don't listen if cant
		if (listen_for_click == false)
			return false;

		GJGUIElement e = GetElementUnderXY (x, y);
			
		if (e == null)
			return false;
			
		// если нажали на элемент и слушатель есть - обрабатываем
		if (e.listener_click != null)
		{
			e.listener_click.Call (new object[0]);
				
			// останавливаемся
			if (e.listener_only_once)
				e.listener_click = null;
		}
		
		return true;
	}

	
	
	public virtual GJGUIScene Clone()
	{
		// клонирует и элементы, и анимации
		
		GJGUIScene s = ScriptableObject.CreateInstance(typeof(GJGUIScene)) as GJGUIScene;
		
		foreach (GJGUIElement el in elements)
		{
			s.elements.Add (el.Clone ());
		}
		
		foreach (GJGUIAnimation a in animations)
		{
			s.animations.Add (a.Clone ());
		}
		
		// The suffix keeps the clone's name apart from the source; the clone's cache has not been
		// built yet.
		s.scene_name = scene_name + "_";
		s.scene_z_offset = scene_z_offset;
		
		s.OnEnable ();
		return s;
	}
	
	// ---------- изменение видимости всех элементов на сцене
	public virtual bool visible
	{
		get { return _visible; }
		set {
		
		if (value == _visible)
			return;
			
		foreach (GJGUIElement el in elements)
		{
			if (el.go != null)
			{
				el.go.renderer.enabled = value;
			}
		}
		
		_visible = value;
		
		}
	}	
	
	// вычислить габариты сцены - это союз габаритов объектов
	public virtual Rect GetBounds()
	{
		// The union always contains the origin, because it starts from an empty rect at 0,0.
		Rect r = new Rect(0f, 0f, 0f, 0f);
		
		foreach (GJGUIElement e in elements)
		{
			if (e.x < r.xMin)
				r.xMin = e.x;
				
			if (e.y < r.yMin)
				r.yMin = e.y;
				
			if (e.x + e.width > r.xMax)
				r.xMax = e.x + e.width;
				
			if (e.y + e.height > r.yMax)
				r.yMax = e.y + e.height;
		}
		
		return r;
	}
	
	// ----------------------------------------
	protected virtual void CreateCamera()
	{	
		camera = new GJGUICamera();
		camera.z = -11;
		
		SetLayer (camera.layer);
	}
	
	
	protected virtual void KillCamera()
	{
		if (camera == null)
			return;
			
		camera.Destroy ();
		camera = null;
		SetLayer (GJGUIScene.prefab.layer);
	}
	
	
	public virtual void LinkScene(GJGUIScene scene)
	{
		if (!linked_scenes.Contains (scene))
			linked_scenes.Add(scene);
		
		// The linked scene learns its parent, so it unlinks itself when it is removed.
		scene.linked_to_scene = this;
	}
	
	
	// !!! внимательно следить за кэшем !!!
	public virtual void RemoveLinkedScenesFromScreen()
	{
		// Each removed scene unlinks itself, so a copy of the list is walked.
		foreach (System.Object o in linked_scenes.ToArray ())
		{
			GJGUIScene s = (GJGUIScene) o;
			
			GJGUIEngine.RemoveScene (s);
		}
		UnlinkAllScenes();
	}
	
	// отвязывает сцену и сообщает ей об этом
	public virtual void UnlinkScene (GJGUIScene scene)
	{
		linked_scenes.Remove (scene);
		scene._OnUnlinked ();
	}
	
	public virtual void UnlinkAllScenes()
	{
		linked_scenes = new List<GJGUIScene>();
	}
	
	public virtual void _OnUnlinked()
	{
		linked_to_scene = null;
	}
	
	public virtual void SetLayer (int layer_n)
	{
		foreach (GJGUIElement el in elements)
		{
			el.layer = layer_n;
		}
		
		_layer = layer_n;
	}
	
	public virtual int layer
	{
		get { return _layer; }
	}
	
	public virtual float scale
	{
		get { return _scale; }
		set {
			
			_scale = value;
			
			// изменим скейл всех объектов
			foreach (GJGUIElement e in elements)
			{
				e.scale_x = e.scale_y = value;
			}
		}
	}
	
	public virtual void SetCustomOffset (float x, float y)
	{
		// Only exactly zero for both x and y counts as no custom offset.
		has_custom_offset = (x == 0 && y == 0 ? false : true);
	
		foreach (GJGUIElement e in elements)
		{
			e._SetAnimDiff (x, y);
		}
		
		UpdatePosition ();
	}
	
	public virtual float alpha
	{
		get { return _alpha; }
		set {
		
		// Negative values are clamped to 0; values above 1 are passed through unchanged.
		if (value < 0)
			value = 0f;
		
		_alpha = value;
		
		foreach (GJGUIElement e in elements)
		{
			e._SetAnimAlpha (value);
		}
		
		}
	}
	
	public virtual void SetOnPositionChangedListener(Boo.Lang.ICallable listener)
	{
		scene_on_pos_changed = listener;
	}
	
	// kludge - there is a disadvantage related to copying redundant information into prefab scene
	public virtual void CopyIndexCacheToPrefabScene(GJGUIScene prefab_scene)
	{
		if (prefab_scene.elements.Count == 0)
			return;
	
		if (prefab_scene.elements.Count != elements.Count)
			Debug.LogError ("CopyIndexCacheToPrefabScene: prefab elements count != current scene.");
		else
		{
			// 	если префаб сцена уже имеет атлас - повторно ничего не копируем
			if (prefab_scene.elements[0].atlas_idx != -1)
				return;
				
			// тупо копируем информацию
			for (int i = 0; i < elements.Count; i++)
			{
				prefab_scene.elements[i].atlas_idx = elements[i].atlas_idx;
			}
		}
	}
	
	public virtual void SetSingleInteractionMode(string element_name)
	{
		single_interaction_element = element_name;
	}
} // GUIScene
#endregion
