// Stands in for ex2D v1 (the 2D sprite library): planes, sprites, bitmap-font texts, clipping and
// atlases hold the state the game sets and reads back; nothing is drawn. Art is a blank
// placeholder: an atlas element is a name and a size, and a sprite has the size of its element.
using System;
using System.Collections.Generic;
using UnityEngine;

// Three files name the namespace of later ex2D versions; nothing in it is used.
namespace ex2D
{
	internal static class NamespaceMarker { }
}

public class exPlane : MonoBehaviour
{
	public enum Anchor { TopLeft, TopCenter, TopRight, MidLeft, MidCenter, MidRight, BotLeft, BotCenter, BotRight }

	public Anchor anchor = Anchor.MidCenter;
	public Vector2 offset;
	[SerializeField] private float planeWidth, planeHeight;

	// Unscaled size; a sprite is drawn width * scale.x by height * scale.y.
	public virtual float width { get => planeWidth; set => planeWidth = value; }
	public virtual float height { get => planeHeight; set => planeHeight = value; }
}

public class exSpriteBase : exPlane
{
	public Vector2 scale = Vector2.one;
	[SerializeField] private bool hFlipped;

	public bool isHFlipped => hFlipped;
	public bool isVisible => gameObject != null && gameObject.active;

	public void HFlip() => hFlipped = !hFlipped;

	// The game reads spr.renderer, so a sprite makes sure its object has one.
	public virtual void Awake()
	{
		if (gameObject.renderer == null) gameObject.AddComponent<Renderer>();
	}
}

public class exSprite : exSpriteBase
{
	public exAtlas atlas;
	public int index = -1;
	public bool useTextureOffset = true;
	public Color color = Color.white;

	private exAtlas.Element element => atlas != null && index >= 0 && index < atlas.elements.Length ? atlas.elements[index] : null;

	// The size of the atlas element shown; without one, the size last set.
	public override float width { get => element?.width ?? base.width; set => base.width = value; }
	public override float height { get => element?.height ?? base.height; set => base.height = value; }

	public void SetSprite(exAtlas atlas, int index) => SetSprite(atlas, index, useTextureOffset);

	// An index outside the atlas throws, before anything changes.
	public void SetSprite(exAtlas atlas, int index, bool useTextureOffset)
	{
		if (atlas != null) _ = atlas.elements[index];
		this.atlas = atlas;
		this.index = index;
		this.useTextureOffset = useTextureOffset;
		ResetSprite();
	}

	public override void Awake()
	{
		base.Awake();
		ResetSprite();
	}

	// Draws with the atlas's material again.
	public void ResetSprite()
	{
		if (atlas != null && renderer != null) renderer.material = atlas.material;
	}

	public void Clear()
	{
		atlas = null;
		index = -1;
	}
}

public class exSpriteFont : exSpriteBase
{
	public enum TextAlign { }

	public string text = "";
	public exBitmapFont fontInfo;
	public TextAlign textAlign;
	public Color topColor = Color.white, botColor = Color.white;
	public bool useOutline, useShadow, useKerning = true, useMultiline = true;
	public float outlineWidth, tracking, lineSpacing;
	public Color outlineColor = new Color(0, 0, 0, 1), shadowColor = new Color(0, 0, 0, 1);
	public Vector2 shadowBias;
}

// Clips the planes given to it to its own rect (its position, width and height).
public class exClipping : exPlane
{
	public List<exPlane> planes = new List<exPlane>();

	public void AddPlane(exPlane p)
	{
		if (!planes.Contains(p)) planes.Add(p);
	}

	public void RemovePlane(exPlane p) => planes.Remove(p);
	public void Clear() => planes.Clear();
}

public class exAtlas : ScriptableObject
{
	[Serializable]
	public class Element
	{
		public string name;
		public int width, height;

		// The whole element is used (nothing trimmed) and its texture coordinates are not kept.
		public Rect trimRect => new Rect(0, 0, width, height);
		public Rect coords => new Rect(0, 0, 1, 1);
	}

	public Element[] elements = new Element[0];

	private Texture2D tex;
	private Material mat;

	// A blank texture named after the atlas, as large as its largest element, unless one is given.
	public Texture2D texture
	{
		get
		{
			if (tex != null) return tex;
			int w = 1, h = 1;
			foreach (Element e in elements) { w = Math.Max(w, e.width); h = Math.Max(h, e.height); }
			return tex = new Texture2D(w, h) { name = name };
		}
		set => tex = value;
	}

	public Material material => mat != null ? mat : (mat = new Material(Shader.Find("ex2D/Alpha Blended")) { mainTexture = texture });

	public int GetIndexByName(string name) => Array.FindIndex(elements, e => e.name == name);
}

public class exBitmapFont : ScriptableObject { }
