// Stand-in for UnityEngine.Transform: flat placement (the game never parents objects).
namespace UnityEngine
{
	public sealed class Transform : Component
	{
		public Vector3 position { get; set; }
		public Vector3 localScale { get; set; } = Vector3.one;
		public Quaternion rotation { get; set; } = Quaternion.Euler(0, 0, 0);

		public void Rotate(Vector3 eulerAngles) => rotation = Quaternion.Euler(rotation.eulerAngles + eulerAngles);
	}
}
