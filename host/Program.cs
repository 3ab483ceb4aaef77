// The host: does the engine's part and no more. It starts the stand-in of the game's servers,
// builds the scene the engine would load (the cameras, the black planes, the
// objects carrying MainGame, MouseInput, BuildGrid and BonusGrid), then runs frames at about 30 a
// second in real time while it reads commands from standard input, one a line:
//   wait SECONDS | click X Y | drag X1 Y1 X2 Y2 | wheel DELTA | key escape | type TEXT | screen | quit
// Points are screen pixels with the origin at the bottom left, as Input.mousePosition.
// `screen` stands in for the renderer: a line per visible sprite or text, at its centre.
// End of input quits as `quit` does. The game is only reached through the engine stand-in.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;

public static class Program
{
	const double FrameTime = 1.0 / 30;
	static readonly Stopwatch clock = Stopwatch.StartNew();
	static double next_frame;

	public static void Main(string[] args)
	{
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SERVER_URL")))
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", GameServer.Start());
		BuildScene();

		var lines = new BlockingCollection<string>();
		new Thread(() =>
		{
			string line;
			while ((line = Console.ReadLine()) != null) lines.Add(line);
			lines.CompleteAdding();
		}) { IsBackground = true }.Start();
		while (true)
		{
			Frame();
			if (lines.TryTake(out string line)) Run(line.Trim());
			else if (lines.IsCompleted) Quit();
		}
	}

	// The scene as the engine would load it. Layers: 0 map (Main Camera), 10 GUI and 9 collected
	// drops (GUI Camera), 11 drops and bars on the map (Movable Items Camera), 12 GUI particles,
	// 13 weather.
	static void BuildScene()
	{
		Camera.main = AddCamera("Main Camera", 0);
		AddCamera("Movable Items Camera", 11);
		AddCamera("GUI Camera", 10);
		AddCamera("GUI Particles Camera (no retina scale)", 12);
		AddCamera("Weather Camera", 13);
		foreach (string name in new[] { "Black Plane", "Black Plane 2", "Black Plane Build Dimmer" })
			new GameObject(name).AddComponent<Renderer>();
		new GameObject("Main Game").AddComponent<MainGame>();
		new GameObject("Mouse Input").AddComponent<MouseInput>();
		var grid = new GameObject("Build Grid");
		grid.AddComponent<Renderer>();
		grid.AddComponent<BuildGrid>();
		grid = new GameObject("Bonus Grid");
		grid.AddComponent<Renderer>();
		grid.AddComponent<BonusGrid>();
	}

	static Camera AddCamera(string name, int layer)
	{
		var go = new GameObject(name) { layer = layer };
		go.transform.position = new Vector3(0, 0, -100);
		var cam = go.AddComponent<Camera>();
		cam.orthographicSize = Screen.height / 2f;
		return cam;
	}

	// One engine frame, then a sleep until the next frame is due.
	static void Frame()
	{
		EngineLoop.Frame();
		if (EngineLoop.QuitRequested) Quit();
		next_frame = Math.Max(next_frame + FrameTime, clock.Elapsed.TotalSeconds - FrameTime);
		double wait = next_frame - clock.Elapsed.TotalSeconds;
		if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
	}

	static void Frames(int n)
	{
		for (int i = 0; i < n; i++) Frame();
	}

	static void Quit()
	{
		EngineLoop.Quit();
		Environment.Exit(0);
	}

	static void Run(string line)
	{
		if (line.Length == 0) return;
		Console.WriteLine("> " + line);
		string[] a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		float F(int i) => float.Parse(a[i], CultureInfo.InvariantCulture);
		switch (a[0])
		{
			case "wait":
				double end = clock.Elapsed.TotalSeconds + F(1);
				while (clock.Elapsed.TotalSeconds < end) Frame();
				break;
			case "click":
				Input.SetMousePosition(new Vector3(F(1), F(2), 0));
				Frame();
				Input.SetButton("Fire1", true);
				Frames(3);
				Input.SetButton("Fire1", false);
				Frames(3);
				break;
			case "drag":
				var from = new Vector3(F(1), F(2), 0);
				var to = new Vector3(F(3), F(4), 0);
				Input.SetMousePosition(from);
				Frame();
				Input.SetButton("Fire1", true);
				Frame();
				for (int i = 1; i <= 10; i++)
				{
					Input.SetMousePosition(from + (to - from) * (i / 10f));
					Frame();
				}
				Input.SetButton("Fire1", false);
				Frames(3);
				break;
			case "key" when a.Length > 1 && a[1] == "escape":
				Input.SetKeyDown(KeyCode.Escape);
				Frame();
				break;
			case "type": // into the on-screen keyboard that is open
				if (!TouchScreenKeyboard.Type(line.Substring(4).Trim())) Console.WriteLine("no keyboard open");
				Frame();
				break;
			case "wheel":
				Input.SetAxis("Mouse ScrollWheel", F(1));
				Frame();
				break;
			case "screen":
				PrintScreen();
				break;
			case "quit":
				Quit();
				break;
			default:
				Console.WriteLine("unknown command: " + line);
				break;
		}
	}

	// The renderer stand-in: every visible named sprite and non-empty text, at the screen point
	// of its centre (of its part inside its clipping rect), top to bottom, left to right.
	static void PrintScreen()
	{
		var objects = EngineLoop.LiveObjects.Where(g => g && g.active).ToList();
		var clips = new Dictionary<exPlane, exClipping>();
		foreach (var g in objects)
			if (g.GetComponent<exClipping>() is exClipping c && c)
				foreach (var p in c.planes) if ((object)p != null) clips[p] = c;
		var shown = new List<(float x, float y, string text)>();
		foreach (var g in objects)
		{
			if (g.renderer != null && !g.renderer.enabled) continue;
			string what = null;
			if (g.GetComponent<exSprite>() is exSprite s && s && s.color.a > 0 && s.atlas != null && s.index >= 0 && s.index < s.atlas.elements.Length)
				what = "sprite " + s.atlas.elements[s.index].name;
			else if (g.GetComponent<exSpriteFont>() is exSpriteFont f && f && f.topColor.a > 0 && !string.IsNullOrEmpty(f.text))
				what = "text \"" + f.text.Replace("\n", "\\n") + "\"";
			if (what == null) continue;
			var plane = g.GetComponent<exPlane>();
			var r = WorldRect(plane);
			if (clips.TryGetValue(plane, out var clip))
			{
				var cr = WorldRect(clip);
				r = (Math.Max(r.x0, cr.x0), Math.Max(r.y0, cr.y0), Math.Min(r.x1, cr.x1), Math.Min(r.y1, cr.y1));
				if (r.x0 > r.x1 || r.y0 > r.y1) continue;
			}
			Camera cam = CameraFor(g.layer);
			Vector3 lo = cam.WorldToScreenPoint(new Vector3(r.x0, r.y0, 0));
			Vector3 hi = cam.WorldToScreenPoint(new Vector3(r.x1, r.y1, 0));
			if (hi.x < 0 || hi.y < 0 || lo.x > Screen.width || lo.y > Screen.height) continue;
			shown.Add((Mathf.Round((lo.x + hi.x) / 2), Mathf.Round((lo.y + hi.y) / 2), what));
		}
		foreach (var (x, y, what) in shown.OrderByDescending(e => e.y).ThenBy(e => e.x))
			Console.WriteLine(what + " " + x.ToString(CultureInfo.InvariantCulture) + " " + y.ToString(CultureInfo.InvariantCulture));
	}

	// Where a plane is drawn: its position is its anchor point; a sprite's size is scaled.
	static (float x0, float y0, float x1, float y1) WorldRect(exPlane p)
	{
		float w = p.width, h = p.height;
		if (p is exSpriteBase s) { w *= Math.Abs(s.scale.x); h *= Math.Abs(s.scale.y); }
		int a = (int)p.anchor;
		Vector3 pos = p.transform.position;
		float left = pos.x + p.offset.x - w * (a % 3) / 2f;
		float top = pos.y + p.offset.y + h * (a / 3) / 2f;
		return (left, top - h, left + w, top);
	}

	// The camera that draws a layer: the GUI Camera for collected drops (9), else the live camera
	// on that layer (the scene's and the game's own zoom cameras), else the map camera.
	static Camera CameraFor(int layer)
	{
		if (layer == 9) layer = 10;
		return Camera.allCameras.FirstOrDefault(c => c.gameObject.layer == layer) ?? Camera.main;
	}
}
