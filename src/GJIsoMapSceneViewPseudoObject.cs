/*
 * Component holding a map, a game object and a map-visibility flag that defaults to true.
 */
using UnityEngine;

[System.Serializable]
public class GJIsoMapSceneViewPseudoObject : MonoBehaviour
{
	public GJIsoMap map;
	public GameObject go;
	public bool show_map;

	public GJIsoMapSceneViewPseudoObject()
	{
		show_map = true;
	}
}
