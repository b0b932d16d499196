// Stand-in server for the game's web hosts: its account server (localhost login.php/register.php),
// its online leaderboard (leaderboard.example/unboxer/...) and the market's price service
// (steamcommunity.com/market/priceoverview/). The game reaches it through http_proxy, so requests
// arrive in proxy (absolute-URI) form; routing is on the path only.
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

public static class WebServer
{
	static readonly string[] Stats = { "unusuals", "contracts", "money", "elite" };

	class Player
	{
		public string Nick;
		public string Avatar;
		public Dictionary<string, int> Stats = new Dictionary<string, int>();
	}

	class Account
	{
		public string Hash;
		public int Money;
	}

	public static void Main(string[] args) => Create(args).Run();

	public static WebApplication Create(string[] args)
	{
		var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
		builder.Logging.SetMinimumLevel(LogLevel.Warning);
		var app = builder.Build();

		// Per-app state, guarded by one lock.
		var gate = new object();
		var accounts = new Dictionary<string, Account>();
		var players = new Dictionary<string, Player>();
		var prices = new Dictionary<string, JsonElement>();
		string dataDir = AppContext.BaseDirectory;
		using (var doc = JsonDocument.Parse(File.ReadAllText(Path.Combine(dataDir, "data.json"))))
		{
			foreach (var p in doc.RootElement.GetProperty("players").EnumerateArray())
			{
				var player = new Player { Nick = p.GetProperty("nick").GetString(), Avatar = p.GetProperty("avatar").GetString() };
				foreach (var s in Stats)
					player.Stats[s] = 0;
				players[p.GetProperty("steamid").GetString()] = player;
			}
			foreach (var p in doc.RootElement.GetProperty("prices").EnumerateArray())
				prices[p.GetProperty("name").GetString()] = p.Clone();
		}
		byte[] avatar = File.ReadAllBytes(Path.Combine(dataDir, "avatar.png"));

		// Account server (localhost).
		app.MapGet("/register.php", (HttpRequest req) =>
		{
			string user = req.Query["user"].ToString(), pass = req.Query["pass"].ToString();
			if (user == "" || pass == "")
				return Results.Json(new { state = "Error", message = "Missing e-mail or password", body = "" });
			lock (gate)
			{
				if (accounts.ContainsKey(user))
					return Results.Json(new { state = "Error", message = "E-mail already registered", body = "" });
				accounts[user] = new Account { Hash = Sha256(pass), Money = 0 };
			}
			return Results.Json(new { state = "Success", message = "Account created", body = "" });
		});

		app.MapGet("/login.php", (HttpRequest req) =>
		{
			string user = req.Query["user"].ToString(), pass = req.Query["pass"].ToString();
			lock (gate)
			{
				if (!accounts.TryGetValue(user, out var account))
					return Results.Json(new { email = "Error", password = "Unknown e-mail" });
				if (account.Hash != Sha256(pass))
					return Results.Json(new { email = "Error", password = "Wrong password" });
				return Results.Json(new { email = user, password = account.Hash, money = account.Money, moneyHash = Sha256(user + ":" + account.Money), dlc = "" });
			}
		});

		// Leaderboard (leaderboard.example).
		app.MapMethods("/unboxer/check.php", new[] { "GET", "POST" }, async (HttpRequest req) =>
		{
			var form = req.HasFormContentType ? await req.ReadFormAsync() : null;
			lock (gate)
			{
				if (!players.TryGetValue(req.Query["s"].ToString(), out var player))
					return Results.Text("0");
				foreach (var s in Stats)
					if (form != null && int.TryParse(form[s].ToString(), out int value))
						player.Stats[s] = value;
				return Results.Text("1");
			}
		});

		app.MapPost("/unboxer/update.php", async (HttpRequest req) =>
		{
			var form = req.HasFormContentType ? await req.ReadFormAsync() : null;
			if (form == null)
				return Results.Text("0");
			string action = form["action"].ToString();
			string stat = action.Length == 3 ? Stats.FirstOrDefault(s => s.EndsWith(action, StringComparison.Ordinal)) : null;
			if (stat == null || !int.TryParse(form["nt"].ToString(), out int value))
				return Results.Text("0");
			lock (gate)
			{
				if (!players.TryGetValue(form["s"].ToString(), out var player))
					return Results.Text("0");
				player.Stats[stat] = value;
				return Results.Text("1");
			}
		});

		app.MapGet("/unboxer/fetch.php", (HttpRequest req) =>
		{
			string stat = Stats.Contains(req.Query["action"].ToString()) ? req.Query["action"].ToString() : "unusuals";
			if (!int.TryParse(req.Query["page"].ToString(), out int page) || page < 1)
				page = 1;
			lock (gate)
			{
				var list = players.Values
					.OrderByDescending(p => p.Stats[stat]).ThenBy(p => p.Nick, StringComparer.Ordinal)
					.Skip((page - 1) * 10).Take(10)
					.Select(p => new { nick = p.Nick, avatar = p.Avatar, unusuals = p.Stats["unusuals"], contracts = p.Stats["contracts"], money = p.Stats["money"], elite = p.Stats["elite"] })
					.ToList();
				return Results.Json(list);
			}
		});

		app.MapGet("/unboxer/avatars/{name}.png", (string name) => Results.Bytes(avatar, "image/png"));

		app.MapGet("/unboxer", () => Results.Content(
			"<!DOCTYPE html><html><head><title>Leaderboard</title></head><body><h1>Leaderboard</h1>"
			+ "<p>Registration is closed on this stand-in server; the known players are preset.</p></body></html>", "text/html"));

		// Market price service (steamcommunity.com).
		app.MapGet("/market/priceoverview/", (HttpRequest req) =>
		{
			// Only market_hash_name is read; the public market service also takes an appid and a
			// currency and prices an item per game and currency.
			if (!prices.TryGetValue(req.Query["market_hash_name"].ToString(), out var p))
				return Results.Json(new { success = false });
			return Results.Json(new
			{
				success = true,
				lowest_price = p.GetProperty("lowest_price").GetString(),
				volume = p.GetProperty("volume").GetString(),
				median_price = p.GetProperty("median_price").GetString()
			});
		});

		return app;
	}

	static string Sha256(string text) => Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(text)));
}
