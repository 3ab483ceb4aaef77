/*
 * Describes a pack of iso objects plus a comma-separated list of sprite atlas names, and loads
 * those atlases into GJIsoEngine's shared state. Each loaded atlas is appended to two parallel
 * lists, one of atlases and one of their names, and each sprite name is mapped to its atlas in
 * atlas_dict, where the first atlas to register a name keeps it. Unloading relies on the two lists
 * staying index-aligned.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]
public class GJIsoPack : ScriptableObject
{
	[NonSerialized]
	public static string RESOURCES_PATH = "GJ_Iso_Packs";
	[NonSerialized]
	public static string ASSETS_PATH = "Assets/Resources/" + RESOURCES_PATH;

	public GJIsoPack()
	{
		pack_name = string.Empty;
		objects = new List< GJIsoObject >();
		atlas_res_name =  string.Empty;
	}

	public string pack_name;

	public List< GJIsoObject > objects;

	public string atlas_res_name;

	public virtual void Init()
	{
		// An empty field splits into one empty name, which InitSpriteAtlas skips by returning
		// null.
		string[] atlases = atlas_res_name.Split( ',' );

		foreach( string cur_atlas_name in atlases )
		{
			InitSpriteAtlas( cur_atlas_name, this );
		}
	}

	[NonSerialized]
	private static Boo.Lang.ICallable dynamic_atlas_listener;
	public static void SetDynamicAtlasListener( Boo.Lang.ICallable listener )
	{
		dynamic_atlas_listener = listener;
	}

	public virtual void UnloadSpriteAtlas( string atlas_name )
	{
		int i = 0;
		// i tracks the position in the names list so the atlas at the same index can be unloaded
		// and removed.
		foreach( string name in GJIsoEngine.loaded_spr_atlases_names )
		{
			if( name == atlas_name )
			{
				Resources.UnloadAsset( GJIsoEngine.loaded_spr_atlases[ i ] );
				GJIsoEngine.loaded_spr_atlases_names.Remove( name );
				GJIsoEngine.loaded_spr_atlases.RemoveAt( i );
				break;
			}
			++i;
		}
	}

	public static exAtlas InitSpriteAtlas( string atlas_name, GJIsoPack pack )
	{
		if( atlas_name == string.Empty )
			return null;

		// A name of DYNAMIC is replaced by the string the registered listener returns for it and
		// the pack; with no listener it is loaded under that name as is.
		if ( atlas_name == "DYNAMIC" && dynamic_atlas_listener != null )
			atlas_name = (string)dynamic_atlas_listener.Call( new object[]{ atlas_name, pack } );


		string atlas_path = "SpriteAtlases/" + atlas_name;
		exAtlas atlas = GJCommon.LoadAtlasResource( atlas_path );
		
		if( atlas == null )
		{
			Debug.LogError( "GJIsoPack.Init(): Load atlas asset \"" + atlas_path + "\" failed" );
			return null;
		}

		InitSpriteAtlas( atlas_name, atlas );

		return atlas;
	}
	
	public static void InitSpriteAtlas( string atlas_name, exAtlas atlas )
	{
		if( atlas == null )
			return;

		if( GJIsoEngine.atlas_dict == null )
		{
			Debug.LogError( "GJIsoEngine.atlas_dict is null!" );
			return;
		}

		GJIsoEngine.loaded_spr_atlases.Add( atlas );
		GJIsoEngine.loaded_spr_atlases_names.Add( atlas_name );

		// fill dict //
		foreach( exAtlas.Element el in atlas.elements )
		{
			if( el == null )
			{
				Debug.LogError( "sprite element is null!" );
				continue;
			}

			if( GJIsoEngine.atlas_dict.ContainsKey( el.name ) )
			{
				Debug.LogError( el.name + " sprite is duplicate!" );
				continue;
			}

			try
			{
				GJIsoEngine.atlas_dict.Add( el.name, atlas );
			}
			catch( Exception )
			{
				Debug.LogError( "Error adding item \"" + el.name + "\" to atlas dictionary!\n" );
			}
		}
	}

	public static GJIsoPack Create( string name )
	{
		GJIsoPack pack = ScriptableObject.CreateInstance( typeof( GJIsoPack ) ) as GJIsoPack;
		// Init runs before pack_name is set, while atlas_res_name still holds the empty value from
		// the constructor.
		pack.Init();
		pack.pack_name = name;
        return pack;
    }

	public virtual string filename
	{
		get
		{
			return ASSETS_PATH +  "/" + pack_name + ".asset";
		}
	}

	/// <summary>
	/// Returns -1 when objects is empty.
	/// </summary>
	public virtual int GetObjectMaxId()
	{
		int maxId = -1;
		foreach( GJIsoObject o in objects )
		{
			if( o.id > maxId )
				maxId = o.id;
		}
		return maxId;
	}
}
