// Stand-in for UnityEngine.GameObject: a named container of components (always one Transform),
// in the scene (EngineLoop.LiveObjects) unless it is a prefab loaded by Resources.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();

		public GameObject(string name) : this(name, true) => AddComponent(typeof(Transform));

		internal GameObject(string name, bool live)
		{
			this.name = name;
			inScene = live;
			if (live) EngineLoop.live.Add(this);
		}

		internal bool inScene;

		public Transform transform { get; internal set; }
		public int layer { get; set; }
		public bool active { get; set; } = true;
		public Renderer renderer => GetComponent<Renderer>();
		public Camera camera => GetComponent<Camera>();
		public ParticleEmitter particleEmitter => GetComponent<ParticleEmitter>();

		public Component AddComponent(Type t)
		{
			var c = (Component)Activator.CreateInstance(t, true);
			c.gameObject = this;
			components.Add(c);
			if (c is Transform tr) transform = tr;
			if (c is MonoBehaviour && inScene) EngineLoop.Send(c, "Awake");
			return c;
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		// A name no loaded assembly defines as a component (the phone SDK listeners) adds nothing.
		public Component AddComponent(string type)
		{
			var t = Resources.FindType(type);
			return t != null && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract ? AddComponent(t) : null;
		}

		public Component GetComponent(Type t) => components.FirstOrDefault(t.IsInstanceOfType);

		public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));

		public Component GetComponent(string type)
		{
			var t = Resources.FindType(type);
			return t == null ? null : GetComponent(t);
		}

		// Nothing in the game has children: the object's own components.
		public Component[] GetComponentsInChildren(Type t) => components.Where(t.IsInstanceOfType).ToArray();

		public static GameObject Find(string name) => EngineLoop.live.FirstOrDefault(g => g.active && g.name == name);
	}
}
