// Stand-in for the game's servers on 127.0.0.1, on a free port; WWW sends every request here when
// GAME_SERVER_URL names it. It serves the shop's price list, the asset versions list, the stats
// collector, the referral server that RefFactory speaks (players, codes, ref types, special
// offers, bank presets) and the offers' pictures. Any other path answers 404.
// Referral answers are computed from the requests and kept while the server runs: a player's code
// is made from its userId; one friend, whose code is FRIEND, is there from the start.
// Settings (environment variables, read at each request): GAME_SERVER_LAST_BUILD = the newest
// build that versions.txt names (none when unset); GAME_SERVER_OFFERS = 1 to list a special offer
// and a live x3 bank preset (none when unset).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;

public static class GameServer
{
	// The price list in the DonatePrices GJCode format: "#android#amazon", each market a list of
	// type:count:bonus:prod_id:modifing joined by '|' (type 1 crystals, 0 gold; modifing packs are
	// multiplied by a live x3 preset), the four packs of each that the bank shows, then the
	// special offers' products (a lone prod_id).
	const string Market = "1:100:0:cri_100:1|1:250:25:cri_250:1|1:600:100:cri_600:1|1:1500:300:cri_1500:1"
		+ "|0:1000:0:gold_1000:0|0:2500:250:gold_2500:0|0:6000:1000:gold_6000:0|0:15000:3000:gold_15000:0|offer_pack_1";
	const string Products = "#" + Market + "#" + Market;

	// The ref type of every code: texts, and attributes giving what the user of a code
	// (visitorDrop*) and its owner (ownerDrop*) get.
	static readonly object RefTypes = new[] { new {
		id = "friend",
		localizedStrings = new { title = "A friend's gift", description = "Your friend's code brings you 5 crystals and 100 coins." },
		attributes = new Dictionary<string, string> { ["visitorDropCrystals"] = "5", ["visitorDropCoins"] = "100", ["ownerDropCrystals"] = "5" },
	} };

	// A blank 96x96 PNG, the picture of every offer.
	static readonly byte[] Picture = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAGAAAABgCAYAAADimHc4AAAAmUlEQVR42u3RAQ0AAAzCMPybBhlPnk7Cmuq0WAAAgAAAEAAAAgBAAAAIAAABACAAAAQAgAAAEAAAAgBAAAAIAAABACAAAAQAgAAAEAAAAgBAAAAIAAABACAAAAQAgAAAEAAAAgBAAAAIAAABACAAAAAIAAABACAAAAQAgAAAEAAAAgBAAAAIAAABACAAAAQAgAAAEAAAAvChAWfceGKdsAK/AAAAAElFTkSuQmCC");

	class User { public string pass, token, code, used; public List<string> incomes = new List<string>(); }

	static readonly Dictionary<string, User> users = new Dictionary<string, User> { ["friend"] = new User { code = "FRIEND" } };

	static string url;

	// Starts the server once per process and returns its base URL, e.g. "http://127.0.0.1:PORT".
	public static string Start()
	{
		lock (typeof(GameServer))
		{
			if (url != null) return url;
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			var listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			new Thread(() => { while (true) try { Serve(listener.GetContext()); } catch (Exception) { } }) { IsBackground = true }.Start();
			return url = "http://127.0.0.1:" + port;
		}
	}

	static void Serve(HttpListenerContext ctx)
	{
		string path = "/" + ctx.Request.Url.AbsolutePath.TrimStart('/');
		string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
		int status = 200;
		byte[] data = null;
		string answer = "";
		string last_build = Environment.GetEnvironmentVariable("GAME_SERVER_LAST_BUILD");
		switch (ctx.Request.HttpMethod + " " + path.TrimEnd('/'))
		{
			case "GET /products.txt": answer = Products; break;
			// No asset bundles; the newest build and where to get it, when set.
			case "GET /versions.txt": answer = string.IsNullOrEmpty(last_build) ? "" : "|||" + last_build + "|" + url + "/builds/" + last_build; break;
			case "POST /batch": Console.WriteLine("stats: " + body); break;
			default:
				if (ctx.Request.HttpMethod == "GET" && path.StartsWith("/images/")) data = Picture;
				else if (ctx.Request.HttpMethod == "POST") lock (users) answer = JsonSerializer.Serialize(RefServer(path, body));
				else { status = 404; answer = "not found"; }
				break;
		}
		data ??= Encoding.UTF8.GetBytes(answer);
		ctx.Response.StatusCode = status;
		ctx.Response.ContentLength64 = data.Length;
		ctx.Response.OutputStream.Write(data, 0, data.Length);
		ctx.Response.Close();
	}

	// The referral server. A request is {"userId", "signature" = MD5(userId + time + token) once
	// logged in, "time", "payload"}; an answer is {"code": 0 ok, 31 already registered, 7 unknown
	// user, 2 wrong password, 4 not logged in or bad signature, 21 no such code, 22 own code,
	// 23 a code already used, 404 unknown request, ...}.
	static object RefServer(string path, string body)
	{
		JsonElement req, payload = default;
		try
		{
			req = JsonDocument.Parse(body).RootElement;
			req.TryGetProperty("payload", out payload);
		}
		catch (JsonException) { return new { code = 400 }; }
		string Get(JsonElement e, string key) => e.ValueKind == JsonValueKind.Object && e.TryGetProperty(key, out var v) ? v.ToString() : "";
		string id = Get(req, "userId");
		users.TryGetValue(id, out User user);
		if (path == "/register")
		{
			if (user != null) return new { code = 31 };
			users[id] = new User { pass = Get(payload, "pass") };
			return new { code = 0 };
		}
		if (user == null) return new { code = 7 };
		if (path == "/login")
		{
			if (user.pass != Get(payload, "pass")) return new { code = 2 };
			user.token = Guid.NewGuid().ToString("N");
			return new { code = 0, token = user.token };
		}
		string sign = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(id + Get(req, "time") + user.token))).ToLowerInvariant();
		if (user.token == null || Get(req, "signature") != sign) return new { code = 4 };
		long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		bool offers = Environment.GetEnvironmentVariable("GAME_SERVER_OFFERS") == "1";
		switch (path)
		{
			case "/ping": return new { code = 0 };
			case "/ref-code/create": return new { code = 0, refcode = CodeOf(id, user) };
			case "/profile/get":
				return new { code = 0, inviteRefcode = CodeOf(id, user),
					referralIncomes = user.incomes.GroupBy(t => t).ToDictionary(g => g.Key, g => Enumerable.Range(1, g.Count())) };
			case "/ref-code/accept": user.incomes.Clear(); return new { code = 0 };
			case "/ref-code/use":
				string code = Get(payload, "refcode").Trim().ToUpperInvariant();
				var owner = users.FirstOrDefault(u => u.Value.code == code);
				if (owner.Value == null) return new { code = 21 };
				if (owner.Value == user) return new { code = 22 };
				if (user.used != null) return new { code = 23 };
				user.used = code;
				owner.Value.incomes.Add("friend");
				return new { code = 0, reftype = "friend" };
			case "/reftype/list": return new { code = 0, payload = new { reftypes = RefTypes } };
			// An offer and an x3 preset that started a minute ago and last a day.
			case "/exclusive/list":
				return new { code = 0, payload = new { offers = !offers ? new object[0] : new[] { new {
					id = "offer_1", startDate = now - 60, endDate = now + 86400, image = "offer_1.png",
					products = new[] { new { productId = "offer_pack_1", reward = "500}0}0}0}0}50}0}" } } } } } };
			case "/preset/list":
				return new { code = 0, payload = new { presets = !offers ? new object[0] : new[] { new { id = 1, startDate = now - 60, endDate = now + 86400, modifier = "x3" } } } };
			default: return new { code = 404 };
		}
	}

	// A player's code: six letters and digits made from its userId, kept from its first use.
	static string CodeOf(string id, User user) =>
		user.code ??= Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(id))).Substring(0, 6);
}
