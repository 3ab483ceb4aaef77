// Stand-in for UnityEngine.Transform: flat placement (the game never parents objects).
namespace UnityEngine
{
	public sealed class Transform : Component
	{
		Vector3 euler;

		public Vector3 position { get; set; }
		public Vector3 localPosition { get => position; set => position = value; }
		public Vector3 localScale { get; set; } = Vector3.one;
		public Quaternion rotation { get; set; } = Quaternion.Euler(0, 0, 0);

		public Vector3 eulerAngles
		{
			get => euler;
			set { euler = value; rotation = Quaternion.Euler(value); }
		}

		public void Rotate(Vector3 eulerAngles) => this.eulerAngles = euler + eulerAngles;
	}
}
