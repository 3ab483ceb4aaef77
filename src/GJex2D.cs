using UnityEngine;

/// <summary>ex2D helpers.</summary>
public static class GJex2D
{
	/// <summary>A new GameObject with an empty exSprite, used as a template that callers clone with Instantiate.</summary>
	public static GameObject CreateEx2DSprite(string name)
	{
		GameObject go = new GameObject(name);
		go.AddComponent<exSprite>();
		return go;
	}
}
