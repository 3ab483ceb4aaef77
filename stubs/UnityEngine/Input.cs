// Stand-in for UnityEngine.Input (mouse, buttons, keys, axes; no touches), plus the host's API
// that sets the state: SetMousePosition, SetButton, SetKeyDown, SetAxis, EndFrame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { Escape = 27 }

	public enum TouchPhase { Moved }

	public struct Touch
	{
		public Vector2 position, deltaPosition;
		public TouchPhase phase;
	}

	public static class Input
	{
		static readonly HashSet<string> buttons = new HashSet<string>();
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

		// Pixels, origin at the bottom left.
		public static Vector3 mousePosition { get; private set; }
		public static int touchCount => 0;

		public static Touch GetTouch(int i) => default;
		public static bool GetButton(string name) => buttons.Contains(name);
		public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
		public static float GetAxis(string name) => axes.TryGetValue(name, out var v) ? v : 0;

		// Host API (not Unity's). Buttons and the mouse keep their state; key-downs and axes last
		// until EndFrame, which EngineLoop.Frame calls after the frame's Updates.
		public static void SetMousePosition(Vector3 p) => mousePosition = p;
		public static void SetButton(string name, bool down) { if (down) buttons.Add(name); else buttons.Remove(name); }
		public static void SetKeyDown(KeyCode key) => keysDown.Add(key);
		public static void SetAxis(string name, float value) => axes[name] = value;
		public static void EndFrame() { keysDown.Clear(); axes.Clear(); }
	}
}
