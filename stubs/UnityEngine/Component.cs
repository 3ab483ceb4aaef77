// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: a part of a GameObject; the
// engine messages of MonoBehaviours are sent by EngineLoop.
namespace UnityEngine
{
	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject?.transform;
		public Renderer renderer => gameObject?.renderer;

		public override string name
		{
			get => gameObject?.name;
			set { if ((object)gameObject != null) gameObject.name = value; }
		}

		public Component GetComponent(string type) => gameObject?.GetComponent(type);
	}

	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;
	}
}
