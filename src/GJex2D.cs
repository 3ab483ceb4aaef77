using UnityEngine;

/// <summary>ex2D helpers.</summary>
public static class GJex2D
{
	/// <summary>
	/// A new GameObject with an empty exSprite, used as a template that callers clone with
	/// Instantiate at their own position; the template itself stays far outside every view.
	/// </summary>
	public static GameObject CreateEx2DSprite(string name)
	{
		GameObject go = new GameObject(name);
		go.transform.position = new Vector3(100000f, 100000f, 0f);
		go.AddComponent<exSprite>();
		return go;
	}
}
