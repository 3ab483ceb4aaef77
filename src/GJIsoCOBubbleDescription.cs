using UnityEngine;

/// <summary>
/// A kind of bubble shown over a city object, listed in the engine setup and found by id.
/// </summary>
[System.Serializable]
public class GJIsoCOBubbleDescription
{
	public int id;
}
