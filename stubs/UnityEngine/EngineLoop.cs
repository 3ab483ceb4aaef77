// Host-facing frame loop (not Unity's API): the live scene objects and the engine messages
// (Awake, Start/Main, Update, OnEnable, OnApplicationQuit), found by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineLoop
	{
		internal static readonly List<GameObject> live = new List<GameObject>();
		internal static readonly List<Object> destroyed = new List<Object>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		public static IEnumerable<GameObject> LiveObjects => live.ToArray();

		// Set by Application.Quit: the host should call Quit() and stop.
		public static bool QuitRequested { get; internal set; }

		public static void Frame()
		{
			var all = Behaviours();
			foreach (var b in all)
				if (!b.started && Runs(b)) { b.started = true; Send(b, "Start"); Send(b, "Main"); }
			foreach (var b in all)
				if (b.started && Runs(b)) Send(b, "Update");
			foreach (var o in destroyed.ToArray()) Object.DestroyNow(o);
			destroyed.Clear();
			Input.EndFrame();
		}

		public static void Quit() => Broadcast("OnApplicationQuit");

		static void Broadcast(string message)
		{
			foreach (var b in Behaviours()) if (Runs(b)) Send(b, message);
		}

		static List<MonoBehaviour> Behaviours() => live.SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();

		static bool Runs(MonoBehaviour b) => b && b.enabled && b.gameObject.active && b.gameObject.inScene;

		// Calls the message if the object's type declares it (any visibility, as Unity does); an
		// IEnumerator result is run to its end; an exception is logged, as Unity does.
		internal static void Send(object target, string message)
		{
			var key = (target.GetType(), message);
			if (!methods.TryGetValue(key, out var m))
			{
				for (var t = target.GetType(); t != null && m == null; t = t.BaseType)
					m = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
						.FirstOrDefault(x => x.Name == message && x.GetParameters().Length == 0 && !x.IsGenericMethodDefinition);
				methods[key] = m;
			}
			if (m == null) return;
			try
			{
				if (m.Invoke(target, null) is IEnumerator e)
					while (e.MoveNext()) { }
			}
			catch (Exception e) { Debug.LogError(e is TargetInvocationException t ? t.InnerException : e); }
		}
	}
}
