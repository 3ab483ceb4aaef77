// Stand-in for UnityEngine.WWW, WWWForm and AssetBundle: real HTTP in the background, polled with
// isDone; error is non-null when the request failed. GAME_SERVER_URL, when set, replaces the
// scheme://host:port of every URL. No response is read as an asset bundle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW
	{
		static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
		volatile bool done;
		string err, body = "";
		byte[] data = new byte[0];

		public WWW(string url) : this(url, null, null) { }

		public WWW(string url, byte[] postData, Hashtable headers)
		{
			this.url = url;
			Task.Run(async () =>
			{
				try
				{
					var req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, Rewrite(url));
					if (postData != null) req.Content = new ByteArrayContent(postData);
					if (headers != null)
						foreach (DictionaryEntry h in headers)
							if (!req.Headers.TryAddWithoutValidation(h.Key.ToString(), h.Value?.ToString()))
								req.Content?.Headers.TryAddWithoutValidation(h.Key.ToString(), h.Value?.ToString());
					using var resp = await http.SendAsync(req);
					data = await resp.Content.ReadAsByteArrayAsync();
					body = System.Text.Encoding.UTF8.GetString(data);
					if (!resp.IsSuccessStatusCode) err = (int)resp.StatusCode + " " + resp.ReasonPhrase;
				}
				catch (Exception e) { err = e.Message; }
				done = true;
			});
		}

		/// <summary>
		/// Ignores version and keeps no cache, so every call starts a new request. Unity instead
		/// reuses a cached download of the same version.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version) => new WWW(url);

		public string url { get; }
		public bool isDone => done;
		public string error => done ? err : null;
		public string text => done ? body : "";
		public byte[] bytes => done ? data : new byte[0];
		public AssetBundle assetBundle => null;

		static string Rewrite(string url)
		{
			string server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
			int scheme = url.IndexOf("://");
			if (string.IsNullOrEmpty(server) || scheme < 0) return url;
			int path = url.IndexOfAny(new[] { '/', '?', '#' }, scheme + 3);
			return server.TrimEnd('/') + (path < 0 ? "" : url.Substring(path));
		}
	}

	public class WWWForm
	{
		public Hashtable headers => new Hashtable { ["Content-Type"] = "application/x-www-form-urlencoded" };

		/// <summary>
		/// Ignores both arguments, so the form carries no fields, unlike Unity, which adds the
		/// field to the form's data.
		/// </summary>
		public void AddField(string fieldName, string value) { }
	}

	public class AssetBundle : Object
	{
		readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

		public Object Load(string name) => assets.TryGetValue(name, out var o) ? o : null;

		public Object Load(string name, Type type) => Load(name) is Object o && type.IsInstanceOfType(o) ? o : null;

		public bool Contains(string name) => assets.ContainsKey(name);
	}
}
