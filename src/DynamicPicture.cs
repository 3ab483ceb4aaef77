/*
 * Shows one picture as a scaled sprite and lets callers move, tint, fade, mirror, rescale and
 * finally release it. Every constructor goes through Init, which clones a prefab loaded once and
 * shared by all instances. Init then loads either a texture resource or encoded image bytes with
 * an optional separate alpha image, and builds a material whose shader depends on that choice. The
 * move, tint and mirror methods return early once Destroy clears active, and Destroy nulls the
 * clone that the properties read, so it must be the last call.
 */
using UnityEngine;
using System;


[Serializable]
public class DynamicPicture{


	/// <summary>
	/// Clone made by Init; every method reaches the transform and renderer through it.
	/// </summary>
	GameObject go = null;
	/// <summary>
	/// Loaded by the first Init and reused by all later instances.
	/// </summary>
	[NonSerialized]
	static GameObject prefab = null;
	Mesh mesh = null;
	/// <summary>
	/// Set only on the resource path, which lets Destroy tell an unloadable asset from a texture
	/// built from bytes.
	/// </summary>
	Texture loaded_res = null;
	
	bool active = false;
	
	[NonSerialized]
	static string DEFAULT_SHADER = "Particles/Alpha Blended";
	bool alpha_layered = false;
	/// <summary>
	/// Shared placeholder that Destroy puts into the material slots before the material is
	/// destroyed.
	/// </summary>
	[NonSerialized]
	static Texture2D empty_texture = new Texture2D(2, 2); 
	/// <summary>
	/// Alpha image from the binary path, kept so Destroy can free it apart from the main texture.
	/// </summary>
	Texture second_texture = null;
	
	bool bg = false;
	
	/*
	 * common drawing function
	 */
	private void Init(String picture_name, String shader_name, bool is_binary, Vector2 resolution){
		
		if(shader_name == "")
			shader_name = DEFAULT_SHADER;

		active = true;

		// If the prefab cannot be loaded, Init returns before go exists.
		if(prefab == null)
		{
			prefab = GJCommon.LoadResource("simple_sprite_prefab") as GameObject;
			if(prefab == null)
			{
				Debug.LogError("Error loading simple_sprite_prefab prefab!");
				return;
			}
		}
		second_texture = null;
		
		// Each picture gets its own clone, placed at z = -10 with a fixed rotation.
		go = (GameObject)MonoBehaviour.Instantiate(prefab, new Vector3(0,0,-10), Quaternion.Euler(new Vector3(90f, -180f, 0f)) );
		
		mesh = (go.GetComponent("MeshFilter") as MeshFilter).mesh;
		go.name = "DynamicPicture Sprite";
		go.layer = GJGUIScene.prefab.layer;
		
		Texture img = null;
		Texture img_alpha = null;
		// Binary path: the resource is a TextAsset of encoded image bytes, and an asset named
		// picture_name + "_alpha", if present, carries the alpha image.
		if(is_binary){
			TextAsset b = GJCommon.LoadResource(picture_name, typeof(TextAsset)) as TextAsset;
			if(b!=null){
				// LoadImage resizes the texture to the decoded image, so resolution only gives the
				// starting size.
				Texture2D tex = new Texture2D( (int)resolution.x, (int)resolution.y, TextureFormat.ARGB32, false);
				tex.LoadImage(b.bytes);
				Resources.UnloadAsset(b);
				img = tex;
				
				//check if there is alpha layer
				TextAsset a = GJCommon.LoadResource(picture_name+"_alpha", typeof(TextAsset)) as TextAsset;
				if(a != null){
					alpha_layered = true;
					Texture2D tex_alpha = new Texture2D( (int)resolution.x, (int)resolution.y, TextureFormat.ARGB32, false);
					tex_alpha.LoadImage(a.bytes);
					Resources.UnloadAsset(a);
					img_alpha = tex_alpha;
					
					// Whenever the alpha asset exists, this shader replaces whatever shader_name
					// the caller passed.
					shader_name = "ex2D/Alpha Blended ETC NotDouble";
					
				}
			}
		}else{
			loaded_res = GJCommon.LoadResource(picture_name) as Texture;
			img = loaded_res;
		}//if is_binary
		
		// On this early return go is kept and active stays true, so the setters still move the
		// clone.
		if(img == null){
			Debug.Log("Error loading picture esource " + picture_name);
			return;
		}
		
		Debug.Log("Loaded texture '"+picture_name+"', size: " + img.width + " x " + img.height);
		
		Shader shader = Shader.Find(shader_name);
		if(shader==null){
			Debug.LogError("Shader '" + shader_name + "' not found!");
			shader = Shader.Find(DEFAULT_SHADER);
		}
		// When Shader.Find fails, the error above is logged and the default shader is used.
		Material mat = new Material(shader);
		
		mat.SetTexture("_MainTex", img);
		if(img_alpha != null){
			mat.SetTexture("_MainTex2", img_alpha);
			second_texture = img_alpha;
		}
		
		mat.mainTexture = img;
		
		// Scale is a tenth of the pixel size on x and z: a 512 x 256 image gives (51.2, 1, 25.6).
		go.transform.localScale = new Vector3(img.width*1.0f/10, 1, img.height*1.0f/10);
		go.renderer.material = mat;
		
	}//Init
	
	public DynamicPicture(string picture_name){
		if(!bg){
			active = true;
			bg = true;
		}
		Init(picture_name, "", false, new Vector2(0,0));
	}
	
	public DynamicPicture(string picture_name, string shader_name){
		if(!bg){
			active = true;
			bg = true;
		}
		Init(picture_name, shader_name, false, new Vector2(0,0));
	}
	
	public DynamicPicture(string picture_name, string shader_name, bool is_binary, Vector2 resolution){
		
		if(!bg){
			active = true;
			bg = true;
		}
		
		Init(picture_name, shader_name, is_binary, resolution);
		
	}
	
	public virtual Material material {
		get {
			return go.renderer.material;
		}
	}
	
	public virtual void SetZ(float z){
		if(!active)
			return;
		Vector3 pos = go.transform.position;
		pos.z = z;
		go.transform.position = pos;
	}//SetZ
	
	public virtual void SetXY(float x, float y){
		if(!active)
			return;
		Vector3 pos = go.transform.position;
		pos.x = x;
		go.transform.position = pos;
		pos = go.transform.position;
		pos.y = y;
		go.transform.position = pos;
	}
	
	public virtual void SetX(float x){
		if(!active)
			return;
		Vector3 pos = go.transform.position;
		pos.x = x;
		go.transform.position = pos;
	}
	
	public virtual void SetY(float y){
		if(!active)
			return;
		Vector3 pos = go.transform.position;
		pos.y = y;
		go.transform.position = pos;
	}
	
	public virtual Vector3 position {
		get {
			return go.transform.position;
		}
	}
	
	public virtual void SetTint(Color c){
		if(!active)
			return;
		go.renderer.material.SetColor("_TintColor", c);
	}
	
	public virtual void SetAlpha(float a){
		// Grey 0.5 with half the requested alpha: a = 1 gives (0.5, 0.5, 0.5, 0.5), a = 0 gives
		// alpha 0.
		SetTint(new Color(0.5f,0.5f,0.5f,(a/2)));
	}
	
	public virtual void OnFadeIn(float percent){
		
		SetAlpha(percent);
	}
	
	public virtual void OnFadeOut(float percent){

		// Reverses the percentage: percent 0.25 gives SetAlpha(0.75), a tint alpha of 0.375.
		SetAlpha(1-percent);
	}//OnFadeOut
	
	public virtual void Mirror(){
		if(!active)
			return;
		Vector3 scl = go.transform.localScale;
		// Negating x means two calls restore the original, and a later scale set keeps the sign.
		scl.x = -go.transform.localScale.x;
		go.transform.localScale = scl;
	}
	
	public virtual object scale {
		set {
			// Takes anything Convert.ToSingle accepts and multiplies all three axes, so setting 2
			// twice gives four times the size.
			go.transform.localScale *= Convert.ToSingle(value);
		}
	}
	
	public virtual int height {
		get {
			// Pixel size of the material's main texture, not the scaled sprite size.
			return go.renderer.material.mainTexture.height;
		}
	}
	
	public virtual int width {
		get {
			return go.renderer.material.mainTexture.width;
		}
	}
	
	public virtual void Destroy(){
		
		// Unity destroys the object only at the end of the frame, so go can still be used below to
		// free its textures and material and swap in the empty one.
		MonoBehaviour.Destroy(go);
		active = false;
		
		if(go!=null && go.renderer!=null && go.renderer.material != null){
			// Unloading errors are dropped so that the cleanup below still runs. Textures made from
			// bytes are no assets: they are destroyed, not unloaded.
			try{
				if(loaded_res == null)
					MonoBehaviour.Destroy( go.renderer.material.mainTexture );
				else
					Resources.UnloadAsset( go.renderer.material.mainTexture );
				if(second_texture != null)
					MonoBehaviour.Destroy( second_texture );
			}catch(Exception){
				
			}
			
			// second_texture is cleared here because its texture was already destroyed above.
			go.renderer.material.SetTexture("_MainTex", empty_texture);
			go.renderer.material.mainTexture = empty_texture;
			if(second_texture != null){
				go.renderer.material.SetTexture("_MainTex2", empty_texture);
				second_texture = null;
			}
			MonoBehaviour.Destroy( go.renderer.material );
		}

		go = null;
		loaded_res = null;
		mesh = null;
		
		System.GC.Collect();
		
	}//Destroy
}//DynamicPicture
