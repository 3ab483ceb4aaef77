/*
 * Static holders for the GUI, icon and drop-item texture atlases and for the lists of atlases and
 * iso packs. Reset nulls only the single atlas fields and leaves the lists untouched.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ExternalGFX
{   
    [NonSerialized]
    static public exAtlas gui_atlas_2;
	[NonSerialized]
    static public exAtlas gui_atlas_3;  
	[NonSerialized]
    static public exAtlas gui_atlas_hq;
	[NonSerialized]
	static public exAtlas icons_gui;
	[NonSerialized]
	static public exAtlas shopicons;
	[NonSerialized]
	static public exAtlas dropitem_atlas;

    /// <summary>
    /// These lists and iso_objs_names are not cleared by Reset.
    /// </summary>
    [NonSerialized]
    static public List<exAtlas> cobjs = new List<exAtlas>();
    [NonSerialized]
    static public List<exAtlas> gui = new List<exAtlas>();
    [NonSerialized]
    static public List<GJIsoPack> iso_objs = new List<GJIsoPack>(); 
    [NonSerialized]
    static public List<String> iso_objs_names = new List<String>(); 


	[NonSerialized]
    static public exAtlas gui_atlas_retina_2;
	
	/// <summary>
	/// Clears every single atlas reference, including the retina one.
	/// </summary>
	public static void Reset()
	{
        ExternalGFX.dropitem_atlas = null;
		ExternalGFX.gui_atlas_2 = ExternalGFX.gui_atlas_3 = ExternalGFX.gui_atlas_hq = ExternalGFX.gui_atlas_retina_2 = ExternalGFX.icons_gui = ExternalGFX.shopicons = null;
	}
}
