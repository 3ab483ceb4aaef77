// Stand-in for UnityEngine.Resources: loads the assets of the Resources folder (GAME_RESOURCES):
// .json serialized assets (ScriptableObjects, prefab GameObjects), .txt/.bytes TextAssets,
// .png/.jpg Texture2D (or TextAsset of the bytes). Assets are cached by path.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine
{
	public static class Resources
	{
		const BindingFlags All = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

		static string Root => Environment.GetEnvironmentVariable("GAME_RESOURCES") is string r && r != ""
			? r : Path.Combine(AppContext.BaseDirectory, "Resources");

		public static Object Load(string path) => Load(path, typeof(Object));

		public static Object Load(string path, Type type)
		{
			bool asText = type == typeof(TextAsset);
			string key = path + (asText ? "|text" : "");
			if (!cache.TryGetValue(key, out var o) || o == null)
			{
				o = Read(path, type, asText);
				if (o == null) return null;
				cache[key] = o;
			}
			if (o is GameObject g && typeof(Component).IsAssignableFrom(type)) return g.GetComponent(type);
			return type.IsInstanceOfType(o) ? o : null;
		}

		/// <summary>
		/// Does nothing in this stub, unlike Unity, which frees the asset from memory. The asset
		/// also stays in the stub's cache, so a later Load of the same path gives the same object.
		/// </summary>
		public static void UnloadAsset(Object o) { }

		/// <summary>
		/// Does nothing and returns nothing here, unlike Unity, which returns an AsyncOperation
		/// while it unloads the assets nothing refers to any more.
		/// </summary>
		public static void UnloadUnusedAssets() { }

		static Object Read(string path, Type type, bool asText)
		{
			string full = Path.Combine(Root, path), dir = Path.GetDirectoryName(full), name = Path.GetFileName(full);
			if (!Directory.Exists(dir)) return null;
			var files = Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == name).ToList();
			string[] order = asText ? new[] { ".txt", ".bytes", ".png", ".jpg", ".json" }
				: typeof(Texture).IsAssignableFrom(type) ? new[] { ".png", ".jpg", ".json" } : new[] { ".json", ".png", ".jpg", ".txt", ".bytes" };
			string file = order.Select(e => files.FirstOrDefault(f => Path.GetExtension(f).ToLowerInvariant() == e)).FirstOrDefault(f => f != null);
			if (file == null) return null;
			string ext = Path.GetExtension(file).ToLowerInvariant();
			byte[] bytes = File.ReadAllBytes(file);
			Object o;
			if (asText || ext == ".txt" || ext == ".bytes") o = new TextAsset(bytes);
			else if (ext == ".json")
			{
				using var doc = JsonDocument.Parse(bytes, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
				o = Value(doc.RootElement, type) as Object;
			}
			else
			{
				var tex = new Texture2D(2, 2);
				tex.LoadImage(bytes);
				o = tex;
			}
			if (o != null && !(o is GameObject && o.name != null)) o.name = name;
			return o;
		}

		// A type by its name (or full name) in any loaded assembly; null when none defines it.
		internal static Type FindType(string name)
		{
			if (types.TryGetValue(name, out var t)) return t;
			var all = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null); } });
			t = all.FirstOrDefault(x => x.FullName?.Replace('+', '.') == name)
				?? all.FirstOrDefault(x => x.Name == name && !x.Assembly.GetName().Name.StartsWith("System") && !x.Assembly.GetName().Name.StartsWith("Microsoft"));
			return types[name] = t;
		}

		static object Value(JsonElement v, Type t)
		{
			if (v.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
			if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
			if (t.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString(), true) : Enum.ToObject(t, v.GetInt64());
			if (t == typeof(bool)) return v.ValueKind == JsonValueKind.Number ? v.GetDouble() != 0 : v.GetBoolean();
			if (t.IsPrimitive) return Convert.ChangeType(t == typeof(float) || t == typeof(double) ? v.GetDouble() : v.GetDecimal(), t);
			if (t == typeof(object)) return v.ValueKind switch { JsonValueKind.String => v.GetString(), JsonValueKind.Number => v.GetDouble(), JsonValueKind.True => true, JsonValueKind.False => false, _ => null };
			if (t.IsArray)
			{
				var items = v.EnumerateArray().ToList();
				var a = Array.CreateInstance(t.GetElementType(), items.Count);
				for (int i = 0; i < items.Count; i++) a.SetValue(Value(items[i], t.GetElementType()), i);
				return a;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var l = (IList)Activator.CreateInstance(t);
				foreach (var x in v.EnumerateArray()) l.Add(Value(x, t.GetGenericArguments()[0]));
				return l;
			}
			if (typeof(IDictionary).IsAssignableFrom(t)) return JsonSerializer.Deserialize(v.GetRawText(), t);
			if (v.TryGetProperty("$ref", out var r)) return Load(r.GetString(), t);
			if (v.TryGetProperty("$type", out var tn))
				t = FindType(tn.GetString()) ?? throw new InvalidDataException("Resources: unknown type " + tn.GetString());
			object o;
			if (t == typeof(GameObject))
			{
				var go = new GameObject(null, false);
				go.AddComponent(typeof(Transform));
				if (v.TryGetProperty("components", out var cs))
					foreach (var c in cs.EnumerateArray())
					{
						var ct = FindType(c.GetProperty("$type").GetString()) ?? throw new InvalidDataException("Resources: unknown component " + c.GetProperty("$type").GetString());
						Fill(ct == typeof(Transform) ? go.transform : go.AddComponent(ct), c);
					}
				o = go;
			}
			else
			{
				try { o = Activator.CreateInstance(t, true); }
				catch (MissingMethodException) { o = RuntimeHelpers.GetUninitializedObject(t); }
			}
			Fill(o, v);
			if (o is ScriptableObject) EngineLoop.Send(o, "OnEnable");
			return o;
		}

		// Sets the fields (or settable properties) named by the keys; missing keys keep their values.
		static void Fill(object o, JsonElement v)
		{
			foreach (var p in v.EnumerateObject())
			{
				if (p.Name.StartsWith("$") || o is GameObject && p.Name == "components") continue;
				bool done = false;
				for (var t = o.GetType(); t != null && !done; t = t.BaseType)
				{
					if (t.GetField(p.Name, All) is FieldInfo f) { f.SetValue(o, Value(p.Value, f.FieldType)); done = true; }
					else if (t.GetProperty(p.Name, All) is PropertyInfo pi && pi.CanWrite) { pi.SetValue(o, Value(p.Value, pi.PropertyType)); done = true; }
				}
				if (!done) Debug.LogWarning("Resources: " + o.GetType().Name + " has no field " + p.Name);
			}
		}
	}
}
