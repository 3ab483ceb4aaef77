using System;
using UnityEngine;

/// <summary>
/// A temporary orthographic camera with its own GameObject and a layer of its own, made while a
/// GJGUIScene zooms: the scene moves to that layer, and the camera's size follows scale around
/// the GUI Camera's size. Destroy frees the object and the layer.
/// </summary>
public class GJGUICamera
{
	public Camera camera;
	public GameObject go;
	public int layer;

	[NonSerialized] public static int FIRST_LAYER = 20;
	[NonSerialized] public static int LAST_LAYER = 31;
	[NonSerialized] static bool[] used_layers = new bool[32];

	protected float base_size;
	protected float _scale = 1f;

	public GJGUICamera()
	{
		layer = FIRST_LAYER;
		while (layer < LAST_LAYER && used_layers[layer])
			layer++;
		used_layers[layer] = true;

		go = new GameObject("GJGUICamera " + layer);
		go.layer = layer;
		camera = go.AddComponent(typeof(Camera)) as Camera;

		GameObject gui = GameObject.Find("GUI Camera");
		Camera gui_camera = gui != null ? gui.camera : null;
		base_size = gui_camera != null ? gui_camera.orthographicSize : GJGUIEngine.screen_height / 2f;
		camera.orthographicSize = base_size;
		if (gui_camera != null)
			camera.transform.position = gui_camera.transform.position;
	}

	public virtual int z
	{
		get { return (int)camera.transform.position.z; }
		set
		{
			Vector3 pos = camera.transform.position;
			pos.z = value;
			camera.transform.position = pos;
		}
	}

	/// <summary>
	/// Scene scale: 0.5 shows the scene at half size (twice the GUI Camera's orthographic size).
	/// </summary>
	public virtual float scale
	{
		get { return _scale; }
		set
		{
			_scale = value;
			camera.orthographicSize = base_size / (value > 0.001f ? value : 0.001f);
		}
	}

	public virtual void Destroy()
	{
		used_layers[layer] = false;
		UnityEngine.Object.Destroy(go);
		camera = null;
	}
}
