// Stand-in for UnityEngine.Screen: the screen size and dpi.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width = 1024, height = 768;
		public static float dpi = 160;
		public static int sleepTimeout;
	}
}
