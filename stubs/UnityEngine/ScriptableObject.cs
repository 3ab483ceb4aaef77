// Stand-in for UnityEngine.ScriptableObject: a data asset; OnEnable is sent on creation.
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type t)
		{
			var o = (ScriptableObject)Activator.CreateInstance(t, true);
			EngineLoop.Send(o, "OnEnable");
			return o;
		}
	}
}
