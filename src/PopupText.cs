/*
 * Shows floating text that rises and fades over LIFE_FRAMES updates, for example the coins
 * credited by a sale. Each instance clones a prefab that is loaded on first use and registers
 * itself in the static objs list. The static Update advances all instances, and each one removes
 * itself when its life runs out.
 */
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityEngine;

[System.Serializable]
public class PopupText
{
	[System.NonSerialized]
	public static GameObject prefab;
	private GameObject go;
	
	private exSpriteFont fnt;
	
	private int life;
	
	[System.NonSerialized]
	private static List<PopupText> objs = new List<PopupText>();
	
	[System.NonSerialized]
	private static int LIFE_FRAMES = 85;
	
	[System.NonSerialized]
	private static float DEFAULT_Z;
	
	[System.NonSerialized]
	private static float SPEED = 0.6f;
	
	[System.NonSerialized]
	public static float POPUP_DELAY = 1.3f;
	
	public PopupText(string txt, float x, float y)
	{
		Init(txt, x, y, true);
	}
	
	public PopupText(string txt, float x, float y, bool is_income)
	{
		Init(txt, x, y, is_income);
	}
	
	public static PopupText DrawPopUp(string txt, float x, float y, bool is_income)
	{
		return new PopupText(txt, x, y, is_income);
	}
	
	public static void InitPrefab()
	{
		if (prefab != null)
		{
			return;
		}
		prefab = GJCommon.LoadResource(MainGame.prefs.popup_prefab_name) as GameObject;
		MainGame.FixTextPrefab(prefab);
	}
	
	private void Init(string txt, float x, float y, bool is_income)
	{
		UnityEngine.Debug.Log("DrawPopUp: " + txt + " at (" + x + "," + y + "), is_income = " + is_income);
		if (prefab == null)
		{
			InitPrefab();
		}
		// The position is rounded to whole units. z gets a random offset from 0 to 0.0999, so
		// overlapping popups are unlikely to share a depth.
		go = (GameObject)UnityEngine.Object.Instantiate(prefab, new Vector3(Mathf.Round(x), Mathf.Round(y), DEFAULT_Z + (float)UnityEngine.Random.Range(0, 1000) / 10000f), Quaternion.Euler(new Vector3(0f, 0f, 0f)));
		fnt = go.GetComponent("exSpriteFont") as exSpriteFont;
		fnt.botColor = ((!is_income) ? new Color(0f, 0.5f, 1f, 1f) : new Color(1f, 0.74509805f, 0f, 1f));
		life = LIFE_FRAMES;
		this.text = txt;
		objs.Add(this);
	}
	
	public static void Update()
	{
		// Iterates backwards because OnUpdate may call Destroy, which removes the entry from objs.
		// Walking downwards keeps the remaining indexes valid.
		for (int i = objs.Count - 1; i >= 0; i--)
		{
			objs[i].OnUpdate();
		}
	}
	
	public virtual void Destroy()
	{
		UnityEngine.Object.Destroy(go);
		objs.Remove(this);
	}
	
	protected virtual void OnUpdate()
	{
		// life is checked before the decrement. Starting at 85, the text moves and fades on 85
		// calls and is destroyed on the 86th.
		int life_before = life;
		life = life_before - 1;
		if (life_before <= 0)
		{
			Destroy();
			return;
		}
		float y = go.transform.position.y + SPEED * MainGame.prefs.retina_factor;
		var position = go.transform.position;
		position.y = y;
		go.transform.position = position;
		// The ease parameter is life / LIFE_FRAMES, which falls from 84/85 towards 0.
		float alpha = GJTween.GetEasedParameter(GJTween.TWEEN_EASE_OUT, 0.4f, 0f, 1f, ((float)0 + (float)life) / (float)LIFE_FRAMES);
		Color botColor = fnt.botColor;
		botColor.a = alpha;
		fnt.botColor = botColor;
		Color topColor = fnt.topColor;
		topColor.a = alpha;
		fnt.topColor = topColor;
		// Outline and shadow use the squared alpha, so they fade faster: at alpha 0.5 they are at
		// 0.25.
		float edge_alpha = fnt.topColor.a * fnt.topColor.a;
		Color outlineColor = fnt.outlineColor;
		outlineColor.a = edge_alpha;
		fnt.outlineColor = outlineColor;
		Color shadowColor = fnt.shadowColor;
		shadowColor.a = edge_alpha;
		fnt.shadowColor = shadowColor;
	}
	
	public virtual object z
	{
		set
		{
			var position = go.transform.position;
			// The boxed value is unboxed as a float through the Boo runtime.
			position.z = RuntimeServices.UnboxSingle(value);
			go.transform.position = position;
		}
	}
	
	public virtual object text
	{
		set
		{
			object obj = value;
			// Non-string values are coerced to string before they reach the font.
			if (!(value is string))
			{
				obj = RuntimeServices.Coerce(obj, typeof(string));
			}
			fnt.text = (string)obj;
		}
	}
}
