// Stand-in for UnityEngine.TouchScreenKeyboard: the phone's on-screen keyboard. The host types
// into the keyboard that is open (Type, not Unity's API), which then reports done.
namespace UnityEngine
{
	public class TouchScreenKeyboard
	{
		static TouchScreenKeyboard open;

		public string text;
		public bool done;

		public static TouchScreenKeyboard Open(string text) => open = new TouchScreenKeyboard { text = text };

		public static bool Type(string text)
		{
			if (open == null) return false;
			open.text = text;
			open.done = true;
			open = null;
			return true;
		}
	}
}
