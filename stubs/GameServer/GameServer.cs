// Stand-in for the game's servers (the shop's price list, the asset versions list and the stats
// collector) on 127.0.0.1, on a free port; WWW sends every request here when GAME_SERVER_URL
// names it. Any other path answers 404.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public static class GameServer
{
	// The price list in the DonatePrices GJCode format: "#android#amazon", each market a list of
	// type:count:bonus:prod_id:modifing joined by '|' (type 1 crystals, 0 gold), the four packs of each that the bank shows.
	const string Market = "1:100:0:cri_100:0|1:250:25:cri_250:0|1:600:100:cri_600:0|1:1500:300:cri_1500:0"
		+ "|0:1000:0:gold_1000:0|0:2500:250:gold_2500:0|0:6000:1000:gold_6000:0|0:15000:3000:gold_15000:0";
	const string Products = "#" + Market + "#" + Market;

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
		string answer = "";
		switch (ctx.Request.HttpMethod + " " + path.TrimEnd('/'))
		{
			case "GET /products.txt": answer = Products; break;
			case "GET /versions.txt": answer = ""; break; // no asset bundles
			case "POST /batch": Console.WriteLine("stats: " + body); break;
			default: status = 404; answer = "not found"; break;
		}
		byte[] data = Encoding.UTF8.GetBytes(answer);
		ctx.Response.StatusCode = status;
		ctx.Response.ContentLength64 = data.Length;
		ctx.Response.OutputStream.Write(data, 0, data.Length);
		ctx.Response.Close();
	}
}
