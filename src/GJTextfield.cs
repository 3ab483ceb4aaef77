/*
 * Creates and drives an on-screen text label for a GUI element. The constructor gives the element
 * a fresh global id, instantiates general_prefab through GJReusableGameObjects, fetches its
 * exSpriteFont and applies the element's font properties, alignment and anchor. The setters then
 * forward color, outline, rotation and text to the sprite. Text goes through WrapText first, which
 * also records the widest line in text_width.
 */
using System;

using Boo.Lang;
using Boo.Lang.Runtime;
using UnityScript.Lang;

[System.Serializable]
public partial class GJTextField : object {
	[System.NonSerialized]
	public UnityEngine.GameObject go;
	
	[System.NonSerialized]
	public exSpriteFont spr;
	
	private string txt = "Dummy text";
	
	[System.NonSerialized]
	public int text_width;
	
	private GJGUIElement el;
	
	[System.NonSerialized]
	public static UnityEngine.GameObject general_prefab;
	
	public GJTextField(GJGUIElement gui_element, UnityEngine.Vector3 pos, float rotation) {
		this.el = gui_element;
		// Without text properties the constructor logs and returns, leaving go and spr unassigned
		// and no id consumed.
		if (this.el.txt_properties == null) {
			UnityEngine.Debug.LogError("Error instantiating GJTextField \"" + gui_element.name + "\" - text txt_properties is null!");
			return;
		}
		// Reading and then incrementing the shared counter gives each text field its own id.
		gui_element.global_id = GJReusableGameObjects.global_id_counter;
		GJReusableGameObjects.global_id_counter++;
		this.go = GJReusableGameObjects.Instantiate(GJTextField.general_prefab, pos, new UnityEngine.Vector3(0, 0, rotation), gui_element.global_id);
		// The same early return happens if the instantiated object lacks the sprite font
		// component.
		this.spr = this.go.GetComponent("exSpriteFont") as exSpriteFont;
		if (this.spr == null) {
			UnityEngine.Debug.LogError("Error instantiating GJTextField \"" + gui_element.name + "\" - exSpriteFont component is null!");
			return;
		}
		this.el.txt_properties.SetToSpriteFont(this.spr);
		// The ones digit of txt_align is cast straight to the sprite's TextAlign; the full value
		// then picks the anchor below.
		this.spr.textAlign = ((exSpriteFont.TextAlign)(el.txt_align % 10));
		int align = gui_element.txt_align;
		// Each horizontal and vertical pair picks an anchor. Top rows keep the given y, middle
		// rows move down by half the text height and bottom rows by the full height, scaled by
		// GJGUIEngine.multiplier. With height 20 and multiplier 2, middle moves 20 and bottom 40.
		// Halving uses integer division, so a height of 21 halves to 10. Any other value keeps the
		// prefab's anchor.
		if (align == GJGUIElement.TXT_ALIGN_LEFT + GJGUIElement.TXT_VALIGN_TOP) this.spr.anchor = exPlane.Anchor.TopLeft; else if (align == GJGUIElement.TXT_ALIGN_RIGHT + GJGUIElement.TXT_VALIGN_TOP) this.spr.anchor = exPlane.Anchor.TopRight; else if (align == GJGUIElement.TXT_ALIGN_CENTER + GJGUIElement.TXT_VALIGN_TOP) this.spr.anchor = exPlane.Anchor.TopCenter; else if (align == GJGUIElement.TXT_ALIGN_LEFT + GJGUIElement.TXT_VALIGN_MIDDLE) {
			this.spr.anchor = exPlane.Anchor.MidLeft;
			float new_y = pos.y - UnityEngine.Mathf.Round(gui_element.text_height / 2 * GJGUIEngine.multiplier);
			UnityEngine.Vector3 text_pos = this.spr.transform.position;
			text_pos.y = new_y;
			this.spr.transform.position = text_pos;
		} else if (align == GJGUIElement.TXT_ALIGN_RIGHT + GJGUIElement.TXT_VALIGN_MIDDLE) {
			this.spr.anchor = exPlane.Anchor.MidRight;
			float new_y = pos.y - UnityEngine.Mathf.Round(gui_element.text_height / 2 * GJGUIEngine.multiplier);
			UnityEngine.Vector3 text_pos = this.spr.transform.position;
			text_pos.y = new_y;
			this.spr.transform.position = text_pos;
		} else if (align == GJGUIElement.TXT_ALIGN_CENTER + GJGUIElement.TXT_VALIGN_MIDDLE) {
			this.spr.anchor = exPlane.Anchor.MidCenter;
			float new_y = pos.y - UnityEngine.Mathf.Round(gui_element.text_height / 2 * GJGUIEngine.multiplier);
			UnityEngine.Vector3 text_pos = this.spr.transform.position;
			text_pos.y = new_y;
			this.spr.transform.position = text_pos;
		} else if (align == GJGUIElement.TXT_ALIGN_LEFT + GJGUIElement.TXT_VALIGN_BOTTOM) {
			this.spr.anchor = exPlane.Anchor.BotLeft;
			float new_y = pos.y - (float)gui_element.text_height * GJGUIEngine.multiplier;
			UnityEngine.Vector3 text_pos = this.spr.transform.position;
			text_pos.y = new_y;
			this.spr.transform.position = text_pos;
		} else if (align == GJGUIElement.TXT_ALIGN_RIGHT + GJGUIElement.TXT_VALIGN_BOTTOM) {
			this.spr.anchor = exPlane.Anchor.BotRight;
			float new_y = pos.y - (float)gui_element.text_height * GJGUIEngine.multiplier;
			UnityEngine.Vector3 text_pos = this.spr.transform.position;
			text_pos.y = new_y;
			this.spr.transform.position = text_pos;
		} else if (align == GJGUIElement.TXT_ALIGN_CENTER + GJGUIElement.TXT_VALIGN_BOTTOM) {
			this.spr.anchor = exPlane.Anchor.BotCenter;
			float new_y = pos.y - (float)gui_element.text_height * GJGUIEngine.multiplier;
			UnityEngine.Vector3 text_pos = this.spr.transform.position;
			text_pos.y = new_y;
			this.spr.transform.position = text_pos;
		}
	}
	
	public virtual object color {
		set {
			// Both gradient ends get the same color, so the text is one flat color; a value that
			// is not a Color fails the cast.
			this.spr.topColor = this.spr.botColor = ((UnityEngine.Color)value);
		}
		
	}
	
	public virtual void SetOutline(UnityEngine.Color c, float width) {
		// A zero width turns the outline off and leaves the previous color and width in place.
		this.spr.useOutline = !(width == 0);
		if (this.spr.useOutline) {
			this.spr.outlineColor = c;
			this.spr.outlineWidth = width;
		}
	}
	
	public virtual object rotation {
		set {
			// Unboxes a float and rotates about z only, replacing any x and y rotation.
			this.go.transform.rotation = UnityEngine.Quaternion.Euler(0, 0, RuntimeServices.UnboxSingle(value));
		}
		
	}
	
	public virtual string text {
		get {
			return this.txt;
		}
		
		set {
			// The sprite shows the wrapped string, while the getter returns the text as given.
			this.spr.text = this.WrapText(value);
			this.txt = value;
		}
		
	}
	
	/// <summary>
	/// Breaks lines at spaces so that none is wider than the element's text_width, keeping the
	/// explicit newlines; single-line fields are not broken. text_width becomes the widest line.
	/// The font gives no glyph metrics, so a character counts half the font size, which ends its
	/// name ("Arial - 24": 12 units), or half the element's text height without one.
	/// </summary>
	public virtual string WrapText(string s) {
		string font = this.el.txt_properties.font_name ?? string.Empty;
		int size;
		// With no space in the font name, LastIndexOf gives -1, so the whole name is tried as a
		// number.
		if (!int.TryParse(font.Substring(font.LastIndexOf(' ') + 1), out size)) size = this.el.text_height;
		float char_w = size / 2f;
		string result = string.Empty;
		int widest = 0;
		foreach (string para in (s ?? string.Empty).Split('\n')) {
			string line = string.Empty;
			// Repeated spaces yield empty words, each of which still adds a space.
			foreach (string word in para.Split(' ')) {
				string next = (line.Length == 0) ? word : line + " " + word;
				// The line.Length check lets a single word wider than the limit stand alone on an
				// unbroken line. With a character width of 12 and text_width 100, "hello world"
				// would be 132 wide, so it splits into two lines and widest becomes 60.
				if (this.spr.useMultiline && line.Length != 0 && next.Length * char_w > this.el.text_width) {
					widest = UnityEngine.Mathf.Max(widest, (int)(line.Length * char_w));
					result += line + "\n";
					line = word;
				} else line = next;
			}
			widest = UnityEngine.Mathf.Max(widest, (int)(line.Length * char_w));
			result += line + "\n";
		}
		this.text_width = widest;
		// Each paragraph added a trailing newline; dropping the last one turns null or empty input
		// into an empty string.
		return result.Substring(0, result.Length - 1);
	}
}
