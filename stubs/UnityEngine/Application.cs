// Stand-in for UnityEngine.Application, RuntimePlatform, DeviceType, SystemInfo and AndroidJNI:
// a desktop player (no phone SDK paths, no PowerVR, no Direct3D offset).
using System;

namespace UnityEngine
{
	public enum RuntimePlatform { Android = 11, LinuxPlayer = 13 }

	public enum DeviceType { Desktop }

	public static class Application
	{
		public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
		public static int targetFrameRate { get; set; } = -1;

		public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);

		public static void Quit() => EngineLoop.QuitRequested = true;
	}

	public static class SystemInfo
	{
		public static DeviceType deviceType => DeviceType.Desktop;
		public static string deviceModel => "Desktop stand-in";
		public static string graphicsDeviceName => "Stand-in renderer";
		public static string graphicsDeviceVersion => "OpenGL 2.0";
	}

	public static class AndroidJNI
	{
		public static int AttachCurrentThread() => 0;
	}
}
