/*
 * A static GUI engine that holds the loaded scenes, the scenes drawn on screen, and the text
 * elements refreshed every frame. Scenes are loaded as resources and found by name. Drawing a
 * scene marks its elements visible and keeps the on-screen list sorted. Removing it drops its
 * auto-updates. Mouse input comes in as screen fractions, is scaled to pixels, and is offered to
 * the visible on-screen scenes in sorted order until one handles it. Update ticks each on-screen
 * scene and then refreshes the auto-update texts, and Init sets the screen size that input scaling
 * relies on.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]
public class GJGUIEngine
{	
    [System.NonSerialized]
	protected static List<GJGUIScene> scenes = new List<GJGUIScene>();
    
    [System.NonSerialized]
    public static List<GJGUIElement> elements_on_screen = new List<GJGUIElement>();

    [System.NonSerialized]
    protected static List<GJGUIScene> scenes_on_screen = new List<GJGUIScene>();

    [System.NonSerialized]
    protected static List<GJGUIAutoUpdateElement> autoupdate = new List<GJGUIAutoUpdateElement>();
    
    [System.NonSerialized]
    public static int screen_width = 200;
    
    [System.NonSerialized]
    public static int screen_height = 200;
    
    [System.NonSerialized]
    public static float multiplier = 1f;
    
    [System.NonSerialized]
    public static GJAtlasDictionary atlas_dict = new GJAtlasDictionary();

    public static void LoadScene(string res_name)
	{
		// If the resource is missing or not a GJGUIScene, the cast gives null, an error is logged
		// and nothing is added.
		var scene = GJCommon.LoadResource(res_name,typeof(GJGUIScene)) as GJGUIScene;
		if(scene == null) Debug.LogError("LoadScene('"+res_name+"'): Resource not found!");
		else scenes.Add(scene);
	}	

	public static GJGUIScene GetSceneByName(string scene_name)
	{
		// This is a linear search, so when names repeat, the first loaded scene wins.
		foreach(GJGUIScene scene in scenes)
		{
			if(scene.scene_name == scene_name)
				return scene;
		}
		return null;
	}

	public static void RemoveScene(GJGUIScene scene)
	{
		if(scene == null) Debug.LogWarning("GJGUIEngine.RemoveScene(null)");
		else
		{
			// Matches are collected first because removing from a list while a foreach runs over
			// it throws.
			List<GJGUIAutoUpdateElement> autoupdates_to_remove = new List<GJGUIAutoUpdateElement>();
			foreach(GJGUIAutoUpdateElement auto in autoupdate)
			{
				if(auto.el.GetParentScene() == scene)
				{
					autoupdates_to_remove.Add(auto);
				}
			}
			foreach(GJGUIAutoUpdateElement auto in autoupdates_to_remove)
			{
				autoupdate.Remove(auto);
			}

			scene.OnRemovedFromScreen();
			scenes_on_screen.Remove(scene);
		}
	}

	public static GJGUIScene DrawScene(GJGUIScene scene, float x, float y, float z, bool reuse)
	{
		scene.DrawOnScreen(x,y,z,reuse);

		// Drawing the same scene twice adds it and its elements to the on-screen lists twice.
		foreach(GJGUIElement el in scene.elements)
		{
			el.visible = true; 
			elements_on_screen.Add(el);	
		}

		scenes_on_screen.Add(scene);
		scenes_on_screen.Sort(GJGUIScene.CompareScenes);
		return scene;
	}
	public static GJGUIScene DrawScene(GJGUIScene scene, float x, float y, float z)
	{
		// The three-coordinate overloads always pass reuse as true.
		return DrawScene(scene,x,y,z,true);
	}

	public static GJGUIScene DrawScene(string scene_name, float x, float y, float z)
	{
		var scene = GetSceneByName(scene_name);
		if(scene == null)
		{
			Debug.LogError("DrawScene('"+scene_name+"'): Scene not found!");
			// Returns null when no loaded scene has that name.
			return null;
		}
		return DrawScene(scene, x,y,z);
	}

    static bool ProcessClickObjects(float x, float y, bool do_click)
    {
		// Only a full click clears glows, not a press.
		if(do_click) UnGlowAllElements();
        // x and y are screen fractions: with a width of 200, x = 0.5 gives sx = 100, and a camera
        // at x = 30 gives lx = 70. Moving scenes get the raw pixels and the others get
        // camera-relative ones.
        int sx = (int)(x * screen_width);
        int sy = (int)(y * screen_height);  
        int lx = (int)(sx - UnityEngine.Camera.main.transform.position.x);
        int ly = (int)(sy - UnityEngine.Camera.main.transform.position.y);

        bool click = false;
        for (int n = 0; n < scenes_on_screen.Count; n++)
		{
			var scene = scenes_on_screen[n];
			if(scene == null)
				Debug.LogError("Null scene on the screen! WTF?");
			
			if(!scene.visible) continue;
		
            if (!click)
				
			if(scene.is_moving)
                    click = do_click ? scene.OnMouseClick(sx, sy) : scene.OnMouseDown(sx, sy);
            else
                    click = do_click ? scene.OnMouseClick(lx, ly) : scene.OnMouseDown(lx, ly);

            // The first scene that handles the event stops the loop, so scenes later in the sorted
            // order never see it.
            if (click)
            {
                click = true;
                break;
            }
        }
		
		return click;
    }
	
	public static void UnGlowAllElements()
	{
		if(GJGUIElement.glown_elemets.Count > 0)
		{
			// Every glowing element plays its un-glow effect before the shared list is cleared.
			foreach(GJGUIElement el in GJGUIElement.glown_elemets)
			{
				el.PlayUnGlowEffect();
			}
			GJGUIElement.glown_elemets.Clear();
		}
	}

    public static bool OnMouseDown(float x, float y)
    {
        return ProcessClickObjects(x,y,false);
    }
    public static bool OnMouseClick(float x, float y)
    {
       return ProcessClickObjects(x,y,true);
    }

    public static void Update()
    {
        for (int n = 0; n < scenes_on_screen.Count; n++)
        {
        	var scene = scenes_on_screen[n];
            scene.Update();
        }

        for (int n = 0; n < autoupdate.Count; n++)
        {
            var auto = autoupdate[n];
            // Only text fields are refreshed. The listener is called with no arguments, and a
            // result that is not a string sets null text.
            if (auto.el.is_text_field)
                auto.el.SetText(auto.listener.Call(new object[0]) as string);
        }
    }

    static GJGUIAutoUpdateElement FindAutoupdate(GJGUIElement el)
    {
        foreach (GJGUIAutoUpdateElement res in autoupdate)
        {
            if (res.el == el)
                return res;
        }
        return null;
    }

    public static void RemoveAutoupdate(GJGUIElement el)
    {
        GJGUIAutoUpdateElement res = FindAutoupdate(el);
        if (res != null) autoupdate.Remove(res);
    }

    public static void AddAutoupdate(GJGUIElement el, Boo.Lang.ICallable listener)
    {
        autoupdate.Add(new GJGUIAutoUpdateElement(el, listener));
        // Calling Update fills the new text at once, but it also ticks every on-screen scene one
        // extra time.
        Update();
    }

    [System.NonSerialized]
    private static Boo.Lang.ICallable modal_close_function;

    public static void SetModal(Boo.Lang.ICallable close_function)
    {
        // Any modal that is already open is closed first through its own close function, so only
        // one close function is held at a time.
        CheckModal();
        modal_close_function = close_function;
    }

    public static void UnsetModal()
    {
        modal_close_function = null;
    }

    public static bool IsModal()
    {
        return modal_close_function != null;
    }

    public static void CheckModal()
    {
        if(modal_close_function == null) return;
        modal_close_function.Call(new object[0]);
        // It is cleared after the call, so a second CheckModal does nothing.
        modal_close_function = null;
    }

    public static Vector2 MousePos()
    {
        // Unity measures the mouse from the bottom-left corner, so y is flipped against
        // screen_height after dividing by the camera divider.
        return new Vector2(Input.mousePosition.x / MainGame.prefs.cam_size_divider, screen_height - Input.mousePosition.y / MainGame.prefs.cam_size_divider);
    }

    /// ---------------------- Atlas Dictionary Wrappers

    /// <summary>
    /// Loads an atlas by name into the global dictionary. 
    /// </summary>
    public static void LoadAtlas(string name)
    {
        atlas_dict.LoadAtlas(name);
    }

    /// <summary>
    /// Same as LoadAtlas, but for exAtlas script.
    /// </summary>
    public static void LoadAtlas(exAtlas atlas)
    {
        atlas_dict.LoadAtlas(atlas);
    }

    /// <summary>
    /// Initializes the GUIEngine: default atlas dict, gui_element_prefab, screen width and screen_height
    /// </summary>
    public static void Init(GJAtlasDictionary atlases_dict, GameObject gui_element_prefab, int screen_width, int screen_height)
    {
        // A null dictionary keeps the current one.
        if (atlases_dict != null) atlas_dict = atlases_dict;
        // With a null prefab, the screen size is also left unchanged.
        if (gui_element_prefab == null) Debug.LogError("Init GUI Engine: prefab is null!");
        else
        {
            GJGUIScene.prefab = gui_element_prefab;
            GJGUIEngine.screen_height = screen_height;
            GJGUIEngine.screen_width = screen_width;
        }
    }

}
