// Stand-in for UnityEngine.Object: identity, Unity's destroyed-equals-null comparison, Destroy and
// Instantiate (a GameObject clone gets its own Transform and copies of its components).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		internal int id = ++nextId;
		internal bool dead;
		string objName = "";

		public virtual string name { get => objName; set => objName = value; }

		public int GetInstanceID() => id;

		public override string ToString() => name + " (" + GetType().FullName + ")";

		public override bool Equals(object other) => (other == null || other is Object) && this == (Object)other;

		public override int GetHashCode() => id;

		static bool Alive(Object o) => (object)o != null && !o.dead;

		public static bool operator ==(Object a, Object b)
		{
			if ((object)a == null || (object)b == null) return !Alive(a) && !Alive(b);
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) => !(a == b);

		public static implicit operator bool(Object o) => Alive(o);

		// As the engine: the object goes at the end of the frame, after its updates; until then it
		// and its components compare as alive.
		public static void Destroy(Object obj)
		{
			if (Alive(obj)) EngineLoop.destroyed.Add(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (!Alive(obj)) return;
			obj.dead = true;
			if (obj is GameObject g)
			{
				foreach (var c in g.components) c.dead = true;
				g.inScene = false;
				EngineLoop.live.Remove(g);
			}
			else if (obj is Component c) c.gameObject?.components.Remove(c);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			var o = Clone(original);
			if (o is GameObject g) { g.transform.position = position; g.transform.rotation = rotation; }
			else if (o is Component c) { c.transform.position = position; c.transform.rotation = rotation; }
			return o;
		}

		static Object Clone(Object original)
		{
			if (original is Component oc)
			{
				var g = (GameObject)Clone(oc.gameObject);
				return g.components[oc.gameObject.components.IndexOf(oc)];
			}
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			if (original is GameObject og)
			{
				var go = new GameObject(og.name + "(Clone)", true) { layer = og.layer, active = og.active };
				map[og] = go;
				foreach (var c in og.components)
				{
					var cc = (Component)c.Copy();
					map[c] = cc;
					go.components.Add(cc);
					if (cc is Transform t) go.transform = t;
					if (cc is MonoBehaviour mb) mb.started = false;
				}
				foreach (var cc in go.components) CopyFields(cc, map);
				// Awake is sent to each MonoBehaviour of the clone even when the object is
				// inactive, unlike Unity, which sends it only to an active object.
				foreach (var cc in go.components.ToArray())
					if (cc is MonoBehaviour) EngineLoop.Send(cc, "Awake");
				return go;
			}
			var o = original.Copy();
			o.name = original.name + "(Clone)";
			CopyFields(o, map);
			if (o is ScriptableObject) EngineLoop.Send(o, "OnEnable");
			return o;
		}

		internal Object Copy()
		{
			// Every instance field is copied as it stands, private ones without SerializeField
			// too, and instances of plain serializable classes stay shared; Unity's Instantiate
			// copies only serialized fields and gives such instances their own copies.
			var o = (Object)MemberwiseClone();
			o.id = ++nextId;
			o.dead = false;
			return o;
		}

		// Lists and arrays are copied, not shared; references to the original object or its own
		// components are pointed at the clone's, as Unity does.
		static void CopyFields(object o, Dictionary<Object, Object> map)
		{
			for (var t = o.GetType(); t != typeof(Object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					var v = f.GetValue(o);
					if (v is Object u && map.TryGetValue(u, out var m)) f.SetValue(o, m);
					else if (v is Array a) f.SetValue(o, a.Clone());
					else if (v is IList && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
						f.SetValue(o, Activator.CreateInstance(v.GetType(), v));
				}
		}
	}
}
