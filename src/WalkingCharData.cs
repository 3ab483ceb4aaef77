using System;

/// <summary>
/// A walker kind of the balance data: CharWonderer looks its speed up by id.
/// </summary>
[Serializable]
public class WalkingCharData
{
	public int id;
	public float speed;
}
