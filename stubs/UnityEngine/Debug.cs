// Stand-in for UnityEngine.Debug: each message is one line on standard output.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static bool isDebugBuild => false;

		public static void Log(object message) => Write("", message);
		public static void LogWarning(object message) => Write("Warning: ", message);
		public static void LogError(object message) => Write("Error: ", message);

		static void Write(string prefix, object message) =>
			Console.WriteLine(prefix + (message?.ToString() ?? "Null").Replace("\r\n", "\\n").Replace("\n", "\\n").Replace("\r", "\\n"));
	}
}
