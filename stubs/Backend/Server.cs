// Stand-in for the game's server: the endpoints the game calls, on the framework's HTTP listener,
// bound to localhost:8080 under /rest. State is kept in memory; request bodies are read with the
// project's own EncryptionUtil. A body that does not decrypt gets 400.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace Backend
{
	public class Server : IDisposable
	{
		public const string Prefix = "http://localhost:8080/rest/";
		public const int PageSize = 10;

		class User { public int Id; public string Name, Mode, Alias; }
		class Score { public int UserId, Points; public DateTime Day; }

		readonly HttpListener listener = new HttpListener();
		readonly List<User> users = new List<User>();
		readonly List<Score> scores = new List<Score>();
		readonly Dictionary<int, Dictionary<string, int>> cards = new Dictionary<int, Dictionary<string, int>>();
		readonly object gate = new object();
		Thread loop;

		public void Start()
		{
			listener.Prefixes.Add(Prefix);
			listener.Start();
			loop = new Thread(Serve) { IsBackground = true };
			loop.Start();
		}

		public void Dispose()
		{
			if (listener.IsListening) listener.Stop();
			listener.Close();
		}

		void Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext ctx;
				try { ctx = listener.GetContext(); }
				catch (Exception) { return; }
				try { Handle(ctx); }
				catch (Exception e) { Reply(ctx, 500, new JsonObject { ["error"] = e.Message }); }
			}
		}

		static string Body(HttpListenerRequest req)
		{
			using (var r = new StreamReader(req.InputStream, Encoding.UTF8)) return r.ReadToEnd();
		}

		static void Reply(HttpListenerContext ctx, int status, JsonNode body)
		{
			byte[] data = Encoding.UTF8.GetBytes(body.ToJsonString());
			ctx.Response.StatusCode = status;
			ctx.Response.ContentType = "application/json";
			ctx.Response.OutputStream.Write(data, 0, data.Length);
			ctx.Response.Close();
		}

		/// <summary>The encrypted JSON body, or null when it does not decrypt or parse.</summary>
		static JsonNode Decrypted(HttpListenerRequest req)
		{
			try { return JsonNode.Parse(EncryptionUtil.Decrypt(Body(req))); }
			catch (Exception) { return null; }
		}

		static string Text(JsonNode n) { return n == null ? null : n.GetValueKind() == JsonValueKind.String ? n.GetValue<string>() : n.ToJsonString(); }
		static int Number(JsonNode n) { int v; return int.TryParse(Text(n), out v) ? v : 0; }

		public static string SeedOf(DateTime day)
		{
			uint h = 2166136261;
			foreach (char c in day.ToString("yyyy-MM-dd")) h = (h ^ c) * 16777619;
			return (h & 0x7FFFFFF).ToString("x");
		}

		void Handle(HttpListenerContext ctx)
		{
			var req = ctx.Request;
			string[] path = req.Url.AbsolutePath.Substring("/rest".Length).Split('/', StringSplitOptions.RemoveEmptyEntries);
			string route = req.HttpMethod + " " + (path.Length > 0 ? path[0] : "");
			Console.WriteLine("[backend] " + req.HttpMethod + " " + req.Url.PathAndQuery);
			lock (gate)
			{
				switch (route)
				{
					case "GET ":
					case "GET health":
						Reply(ctx, 200, new JsonObject { ["status"] = "ok" });
						return;
					case "POST user":
					{
						var body = Decrypted(req);
						if (body == null) { Reply(ctx, 400, new JsonObject { ["error"] = "bad request" }); return; }
						string name = Text(body["userName"]), mode = Text(body["loginMode"]);
						var known = users.FirstOrDefault(u => u.Name == name && u.Mode == mode);
						if (known != null) { Reply(ctx, 200, new JsonObject { ["userId"] = known.Id, ["error"] = "1" }); return; }
						var user = new User { Id = users.Count + 1, Name = name, Mode = mode, Alias = Text(body["alias"]) };
						users.Add(user);
						Reply(ctx, 200, new JsonObject { ["userId"] = user.Id, ["error"] = "" });
						return;
					}
					case "GET user":
						Reply(ctx, 200, new JsonObject { ["available"] = !users.Any(u => u.Name == req.QueryString["userName"] && u.Mode == req.QueryString["loginMode"]) });
						return;
					case "GET seed":
						Reply(ctx, 200, new JsonObject { ["seed"] = SeedOf(DateTime.UtcNow.Date) });
						return;
					case "POST highscore":
					{
						var body = Decrypted(req);
						if (body == null) { Reply(ctx, 400, new JsonObject { ["error"] = "bad request" }); return; }
						scores.Add(new Score { UserId = Number(body["userId"]), Points = Number(body["points"]), Day = DateTime.UtcNow.Date });
						Reply(ctx, 200, new JsonObject());
						return;
					}
					case "GET highscore":
					{
						int page;
						if (path.Length < 3 || (path[1] != "general" && path[1] != "daily") || !int.TryParse(path[2], out page) || page < 1)
						{
							Reply(ctx, 404, new JsonObject { ["error"] = "not found" });
							return;
						}
						var list = scores.Where(s => path[1] == "general" || s.Day == DateTime.UtcNow.Date).OrderByDescending(s => s.Points).Skip((page - 1) * PageSize).Take(PageSize);
						var array = new JsonArray();
						foreach (var s in list)
							array.Add(new JsonObject { ["userID"] = s.UserId, ["alias"] = users.Where(u => u.Id == s.UserId).Select(u => u.Alias).FirstOrDefault() ?? "", ["points"] = s.Points });
						Reply(ctx, 200, new JsonObject { ["scores"] = array });
						return;
					}
					case "GET cards":
					case "POST cards":
					{
						int userId;
						if (path.Length < 2 || !int.TryParse(path[1], out userId)) { Reply(ctx, 404, new JsonObject { ["error"] = "not found" }); return; }
						Dictionary<string, int> own;
						if (!cards.TryGetValue(userId, out own)) cards[userId] = own = new Dictionary<string, int>();
						if (req.HttpMethod == "POST")
						{
							var body = Decrypted(req);
							if (body == null || !(body["cards"] is JsonArray)) { Reply(ctx, 400, new JsonObject { ["error"] = "bad request" }); return; }
							foreach (var c in (JsonArray)body["cards"]) own[Text(c["cardId"])] = Number(c["foundCount"]);
						}
						var array = new JsonArray();
						foreach (var c in own) array.Add(new JsonObject { ["cardId"] = c.Key, ["foundCount"] = c.Value });
						Reply(ctx, 200, new JsonObject { ["cards"] = array });
						return;
					}
				}
			}
			Reply(ctx, 404, new JsonObject { ["error"] = "not found" });
		}

		public static void Main(string[] args)
		{
			using (var server = new Server())
			{
				server.Start();
				Console.WriteLine("Backend stand-in listening on " + Prefix + " (Ctrl+C stops it)");
				Thread.Sleep(Timeout.Infinite);
			}
		}
	}
}
