// Stand-in for UnityEngine.Camera: an orthographic camera looking along +z that fills the screen;
// Camera.main (settable by the host) and allCameras (live enabled cameras of the scene).
using System.Linq;

namespace UnityEngine
{
	public enum TransparencySortMode { Orthographic }

	public class Camera : Behaviour
	{
		static Camera mainCamera;

		public float orthographicSize = 5;
		public TransparencySortMode transparencySortMode;

		public static Camera main
		{
			get => mainCamera ? mainCamera : allCameras.FirstOrDefault();
			set => mainCamera = value;
		}

		public static Camera[] allCameras => EngineLoop.live.Where(g => g.active)
			.SelectMany(g => g.components).OfType<Camera>().Where(c => c && c.enabled).ToArray();

		// World units per screen pixel.
		float Scale => 2 * orthographicSize / Screen.height;

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width / 2f) * Scale, c.y + (p.y - Screen.height / 2f) * Scale, c.z + p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3((p.x - c.x) / Scale + Screen.width / 2f, (p.y - c.y) / Scale + Screen.height / 2f, p.z - c.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / Screen.width, p.y / Screen.height, p.z);
	}
}
