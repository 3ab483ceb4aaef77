global using static RunReaders;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json;

// Runs the host program as a player would: a process of its own with a command script on its
// standard input and a PlayerPrefs file of its own; gives back what it printed and what it saved.
public class HostRun
{
	public string Output;
	public Dictionary<string, string> Prefs;

	public static HostRun Start(string script, string prefs_file = null)
	{
		prefs_file ??= Path.Combine(Path.GetTempPath(), "prefs_" + Guid.NewGuid().ToString("N") + ".json");
		var psi = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Host.dll"))
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			UseShellExecute = false,
			WorkingDirectory = AppContext.BaseDirectory,
		};
		psi.Environment["PLAYERPREFS_FILE"] = prefs_file;
		psi.Environment.Remove("GAME_SERVER_URL");
		using var p = Process.Start(psi);
		var output = p.StandardOutput.ReadToEndAsync();
		p.StandardInput.Write(script);
		p.StandardInput.Close();
		if (!p.WaitForExit(180000)) p.Kill(true);
		var run = new HostRun { Output = output.Result, PrefsFile = prefs_file };
		run.Prefs = File.Exists(prefs_file)
			? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(prefs_file))
			: new Dictionary<string, string>();
		return run;
	}

	public string PrefsFile;
}

// One line of `screen`: a sprite or a text at the screen point of its centre.
public record Shown(string Kind, string Name, float X, float Y)
{
	public static List<List<Shown>> Screens(string output)
	{
		var screens = new List<List<Shown>>();
		foreach (var line in output.Split('\n'))
		{
			if (line.StartsWith("> screen")) { screens.Add(new List<Shown>()); continue; }
			if (line.StartsWith("> ") || screens.Count == 0) continue;
			var m = System.Text.RegularExpressions.Regex.Match(line, "^(sprite|text) (\"(.*)\"|\\S+) (-?[0-9.]+) (-?[0-9.]+)$");
			if (m.Success)
				screens[^1].Add(new Shown(m.Groups[1].Value, m.Groups[3].Success && m.Groups[3].Length > 0 ? m.Groups[3].Value : m.Groups[2].Value,
					float.Parse(m.Groups[4].Value, System.Globalization.CultureInfo.InvariantCulture),
					float.Parse(m.Groups[5].Value, System.Globalization.CultureInfo.InvariantCulture)));
		}
		return screens;
	}
}

// What the tests read of a run: its saved player, split in its parts, and whether a screen shows a
// sprite or text by that name (at that point).
public static class RunReaders
{
	public static string[] Save(HostRun run) => run.Prefs["player_save"].Split('\n');

	public static bool Has(List<Shown> screen, string name) => screen.Any(s => s.Name == name);

	public static bool Has(List<Shown> screen, string name, float x, float y) => screen.Any(s => s.Name == name && s.X == x && s.Y == y);
}
