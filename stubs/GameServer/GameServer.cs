// Stand-in for the game's server (DingoMgr's BASE_URL and the URLs it hands out, and AuthenticationTest's auth server): an HTTP server on 127.0.0.1 that keeps sessions, cloud saves, friends, the newsfeed, timed events, event scores and the asset bundle list in memory, and serves the bundles and songs it lists.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

public sealed class GameServer : IDisposable {
	// The result codes, as DingoMgr's DingoReturnCode names them.
	public const int R_SUCCESS = 0, R_PARSE_ERR = -2, R_OAUTH_FAIL = -3, R_BAD_REQUEST = -4;
	// AuthenticationTest's ReturnCodes, for its auth server's paths.
	const int A_SUCCESS = 1, A_INVALID_REQUEST = -4, A_ACCOUNT_EXISTS = -6, A_BAD_PASSWORD = -7, A_BAD_USERNAME = -8;

	// The bundles the client asks for by these keys (assetbundles' "assets"), and the languages of the text fields.
	public static readonly string[] BundleKeys = { "furniture", "accessories", "bodyparts", "food", "audio", "mine", "scenes" };
	static readonly string[] languages = { "eng", "fre", "ita", "deu", "esl", "rus", "ptb" };

	public class NewsfeedCard {
		public int Id;
		public string Title = string.Empty, Body = string.Empty, UrlText = string.Empty, Url = string.Empty, TitlePicUrl = string.Empty, BodyPicUrl = string.Empty;
		public DateTime Starts = DateTime.UtcNow;
	}

	// A timed event: Type "beat_high_score" or "leaderboard_rush"; RewardType "xp", "bn" or "bb"; one reward tier (RewardValue, ToRank).
	public class Event {
		public int Id;
		public string Type = "beat_high_score", Minigame = string.Empty, RewardType = "bn", Title = string.Empty;
		public int RewardValue = 100, ToRank;
		public DateTime Starts = DateTime.UtcNow, Ends = DateTime.UtcNow.AddDays(1);
	}

	public class LoggedRequest {
		public string Method, Path, Body;
		public override string ToString() { return Method + " " + Path + " " + Body; }
	}

	class Player {
		public string Id, PublicId, PrivateSave, PublicSave, FacebookId;
		public List<string> ReportedFriends = new List<string>();
	}

	class Bundle {
		public int Version;
		public string[] Assets;
	}

	readonly HttpListener listener;
	readonly object gate = new object();
	readonly Dictionary<string, Player> players = new Dictionary<string, Player>();
	readonly Dictionary<string, string> sessions = new Dictionary<string, string>();
	readonly List<string> friends = new List<string>();
	readonly Dictionary<string, Bundle> bundles = new Dictionary<string, Bundle>();
	readonly List<(string id, string file, float seconds)> songs = new List<(string, string, float)>();
	readonly Dictionary<string, byte[]> images = new Dictionary<string, byte[]>();
	readonly List<NewsfeedCard> newsfeed = new List<NewsfeedCard>();
	readonly List<Event> events = new List<Event>();
	readonly Dictionary<int, Dictionary<string, int>> eventScores = new Dictionary<int, Dictionary<string, int>>();
	readonly Dictionary<string, int> failNext = new Dictionary<string, int>();
	readonly Dictionary<string, string> accounts = new Dictionary<string, string>();
	readonly List<LoggedRequest> requests = new List<LoggedRequest>();
	static readonly JsonSerializerOptions json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

	public string Url { get; }
	// The server config patch that assetbundles hands out (DataMgr.ModifyDataFile's text).
	public string Config = string.Empty;
	bool offline;

	// While true, the server takes no connections (the network is down).
	public bool Offline {
		get { lock (gate) return offline; }
		set {
			lock (gate) {
				if (value == offline) return;
				offline = value;
				if (value) listener.Stop();
				else {
					listener.Start();
					Task.Run(Serve);
				}
			}
		}
	}
	public string LastPrivateSave { get; private set; }
	public string LastPublicSave { get; private set; }
	public int PutCount { get; private set; }

	GameServer(HttpListener listener, int port) {
		this.listener = listener;
		Url = "http://127.0.0.1:" + port + "/";
		foreach (string key in BundleKeys) bundles[key] = new Bundle { Version = 1, Assets = new[] { "*" } };
		// The audio bundle's clips with their lengths in seconds (the intro cutscene, the scenes' music and ambience); any other clip is empty.
		bundles["audio"].Assets = new[] { "*", "Intro_Cutscene\t8", "city_bgm\t120", "city_winter_bgm\t120", "city_ambient\t30", "coffee_shop_bgm\t120", "coffee_shop_ambient\t30", "food_store_bgm\t120" };
		AddGameSongs();
		// One event, begun an hour before the server started, so a new player has one to take part in and a later start
		// finds it running as it was; a Hot Diggity score beats it, and a newsfeed card links to its board (tests add their own).
		events.Add(new Event { Id = 1, Minigame = "hotdiggity", Title = "Top dog", Starts = DateTime.UtcNow.AddHours(-1) });
		newsfeed.Add(new NewsfeedCard { Id = 1, Title = "Top dog", Body = "Top the Hot Diggity board today.", UrlText = "Play", Url = "event://hotdiggity/1" });
		Task.Run(Serve);
	}

	// Port 0 takes a free loopback port.
	public static GameServer Start(int port = 0) {
		for (int attempt = 0; ; attempt++) {
			int p = port != 0 ? port : FreePort();
			var listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + p + "/");
			try {
				listener.Start();
				return new GameServer(listener, p);
			}
			catch (HttpListenerException) when (port == 0 && attempt < 10) {
				listener.Close();
			}
		}
	}

	static int FreePort() {
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int p = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return p;
	}

	public void Dispose() {
		try { listener.Close(); } catch (ObjectDisposedException) { }
	}

	// --- state for tests ---------------------------------------------------------------------

	// The next request to this endpoint ("auth", "assetbundles", "getconfig", "fetchpublicdata", "events", "score", "rank", or "*" for any) answers this result code.
	public void FailNext(string endpoint, int result) { lock (gate) failNext[endpoint ?? "*"] = result; }

	// Every session ends: the next session call answers R_OAUTH_FAIL.
	public void ExpireSessions() { lock (gate) sessions.Clear(); }
	public int SessionCount { get { lock (gate) return sessions.Count; } }
	public List<string> PlayerIds { get { lock (gate) return players.Keys.ToList(); } }
	public List<LoggedRequest> Requests { get { lock (gate) return requests.ToList(); } }

	// A friend of every player, with this public save (SaveData's base64 text).
	public void AddFriend(string friendId, string publicSaveData) {
		lock (gate) {
			GetPlayer(friendId).PublicSave = SaveBody(publicSaveData);
			if (!friends.Contains(friendId)) friends.Add(friendId);
		}
	}

	// A player's cloud save (saveData), private or public; null when there is none.
	public string GetSave(string playerId, bool isPublic = false) {
		lock (gate) return players.TryGetValue(playerId, out Player p) ? SaveData(isPublic ? p.PublicSave : p.PrivateSave) : null;
	}
	public void SetSave(string playerId, string saveData, bool isPublic = false) {
		lock (gate) {
			Player p = GetPlayer(playerId);
			if (isPublic) p.PublicSave = SaveBody(saveData);
			else p.PrivateSave = SaveBody(saveData);
		}
	}

	public void AddNewsfeedCard(NewsfeedCard card) { lock (gate) { newsfeed.RemoveAll(c => c.Id == card.Id); newsfeed.Add(card); } }
	public void RemoveNewsfeedCard(int id) { lock (gate) newsfeed.RemoveAll(c => c.Id == id); }
	public void AddEvent(Event e) { lock (gate) { events.RemoveAll(o => o.Id == e.Id); events.Add(e); } }
	public void RemoveEvent(int id) { lock (gate) events.RemoveAll(e => e.Id == id); }

	// A player's score in an event's leaderboard (kept if higher; POST <session>/events/<id>/score/), and the rank there (1 is first; 0 is not placed; GET <session>/events/<id>/rank/).
	public void AddEventScore(int eventId, string playerId, int score) { lock (gate) PostEventScore(eventId, playerId, score); }
	public int GetEventRank(int eventId, string playerId) { lock (gate) return Rank(eventId, playerId); }

	// A bundle's version and the assets it names (lines of the bundle file: "name" or "name<TAB>seconds"; "*" names any asset).
	public void SetBundle(string key, int version, params string[] assets) { lock (gate) bundles[key] = new Bundle { Version = version, Assets = assets }; }
	public int GetBundleVersion(string key) { lock (gate) return bundles.TryGetValue(key, out Bundle b) ? b.Version : -1; }
	// A song of the "songs" data (its id), served as a silent WAV file of that length.
	public void AddSong(string id, string file, float seconds = 30f) { lock (gate) { songs.RemoveAll(s => s.id == id); songs.Add((id, file, seconds)); } }
	public void RemoveSong(string id) { lock (gate) songs.RemoveAll(s => s.id == id); }
	// An image file (PNG or JPEG bytes) served at Url + "images/" + name, as from the game's content host.
	public void AddImage(string name, byte[] data) { lock (gate) images[name] = data; }

	// The game's own songs, as the real server lists them: each entry of the game's "songs" data,
	// (<id> ... (path <file>) ... (duration <seconds>)), is served as a silent WAV file of that length.
	void AddGameSongs() {
		string file = Path.Combine(UnityEngine.Resources.Folder, "Data", "songs.dta");
		if (!File.Exists(file)) return;
		string text = Regex.Replace(File.ReadAllText(file), "\"[^\"]*\"|;[^\n]*", m => m.Value[0] == ';' ? "" : m.Value);
		int depth = 0, start = 0;
		for (int i = 0; i < text.Length; i++) {
			if (text[i] == '"') {
				i = text.IndexOf('"', i + 1);
				if (i < 0) break;
			}
			else if (text[i] == '(' && depth++ == 0) start = i;
			else if (text[i] == ')' && --depth == 0) {
				string entry = text.Substring(start + 1, i - start - 1);
				Match id = Regex.Match(entry, "^\\s*\"?([^\\s()\"]+)"), path = Regex.Match(entry, "\\(path\\s+\"?([^\"()]+?)\"?\\s*\\)");
				Match seconds = Regex.Match(entry, "\\(duration\\s+([0-9.]+)\\s*\\)");
				if (id.Success && path.Success)
					AddSong(id.Groups[1].Value, path.Groups[1].Value, seconds.Success ? float.Parse(seconds.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture) : 30f);
			}
		}
	}

	// --- HTTP ---------------------------------------------------------------------------------

	async Task Serve() {
		while (true) {
			HttpListenerContext ctx;
			try { ctx = await listener.GetContextAsync(); }
			catch (Exception) { return; }
			_ = Task.Run(() => Handle(ctx));
		}
	}

	void Handle(HttpListenerContext ctx) {
		try {
			string body;
			using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
			int status;
			string type;
			byte[] reply;
			lock (gate) {
				requests.Add(new LoggedRequest { Method = ctx.Request.HttpMethod, Path = ctx.Request.Url.PathAndQuery, Body = body });
				reply = Route(ctx.Request.HttpMethod, ctx.Request.Url.AbsolutePath, body, out status, out type);
			}
			ctx.Response.StatusCode = status;
			ctx.Response.ContentType = type;
			ctx.Response.ContentLength64 = reply.Length;
			ctx.Response.OutputStream.Write(reply, 0, reply.Length);
			ctx.Response.Close();
		}
		catch (Exception) {
			try { ctx.Response.Abort(); } catch (Exception) { }
		}
	}

	byte[] Route(string method, string path, string body, out int status, out string type) {
		status = 200;
		type = "application/json";
		string[] seg = path.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
		if (seg.Length >= 3 && int.TryParse(seg[0], out _)) return Api(seg[1], seg.Skip(2).ToArray(), body);
		if (seg.Length == 3 && seg[0] == "cloud" && (seg[2] == "private" || seg[2] == "public")) return Cloud(method, seg[1], seg[2] == "public", body, out status);
		type = "application/octet-stream";
		if (seg.Length == 2 && seg[0] == "bundles" && seg[1].EndsWith(".unity3d")) {
			string key = seg[1].Substring(0, seg[1].Length - ".unity3d".Length);
			if (bundles.TryGetValue(key, out Bundle b)) return Encoding.UTF8.GetBytes(UnityEngine.AssetBundle.Header + " " + key + "\n" + string.Join("\n", b.Assets) + "\n");
		}
		if (seg.Length == 2 && seg[0] == "images" && images.TryGetValue(seg[1], out byte[] image)) {
			type = "image/png";
			return image;
		}
		if (seg.Length == 2 && seg[0] == "songs") {
			var song = songs.FirstOrDefault(s => s.file == seg[1]);
			if (song.file != null) {
				type = "audio/wav";
				return Wav(song.seconds);
			}
		}
		status = 404;
		type = "text/plain";
		return Encoding.UTF8.GetBytes("Not found");
	}

	// Paths under BASE_URL ("<version>/<platform>/..."): sign-in and bundles without a session, the rest after a session id.
	byte[] Api(string platform, string[] rest, string body) {
		if (rest[0] == "auth" && rest.Length > 1 && rest[1] != "authenticate_by_oauth_access_token") return TestAuth(rest[1], body);
		string endpoint = rest[0] == "auth" || rest[0] == "assetbundles" ? rest[0] : rest.Length > 1 ? rest[rest.Length - 1] : "?";
		if (TakeFailure(endpoint, out int failure)) return Reply(failure, null);
		JsonElement args;
		try {
			using (JsonDocument doc = JsonDocument.Parse(string.IsNullOrWhiteSpace(body) ? "{}" : body)) args = doc.RootElement.Clone();
		}
		catch (JsonException) {
			return Reply(R_PARSE_ERR, null);
		}
		if (endpoint == "auth") return Authenticate(args);
		if (endpoint == "assetbundles") return Reply(R_SUCCESS, new Dictionary<string, object> { ["config"] = Config, ["assets"] = Assets() });
		if (!sessions.TryGetValue(rest[0], out string playerId)) return Reply(R_OAUTH_FAIL, null);
		Player player = players[playerId];
		if (rest.Length == 3 && rest[1] == "remoteconfig" && rest[2] == "getconfig") return GetConfig(player, args);
		if (rest.Length == 3 && rest[1] == "remoteconfig" && rest[2] == "fetchpublicdata") return FetchPublicData(player, args);
		if (rest.Length == 2 && rest[1] == "events") return Reply(R_SUCCESS, new Dictionary<string, object> { ["events"] = events.Select(EventJson).ToList() });
		if (rest.Length == 4 && rest[1] == "events" && int.TryParse(rest[2], out int eventId)) {
			if (rest[3] == "score") {
				PostEventScore(eventId, player.Id, Int(args, "score", 0));
				return Reply(R_SUCCESS, null);
			}
			if (rest[3] == "rank") return Reply(R_SUCCESS, new Dictionary<string, object> { ["rank"] = Rank(eventId, player.Id) });
		}
		return Reply(R_BAD_REQUEST, null);
	}

	bool TakeFailure(string endpoint, out int result) {
		result = 0;
		string key = failNext.ContainsKey(endpoint) ? endpoint : failNext.ContainsKey("*") ? "*" : null;
		if (key == null) return false;
		result = failNext[key];
		failNext.Remove(key);
		return true;
	}

	// DingoMgr's sign-in: a Google Play auth code and the player's Google+ id give a new session.
	byte[] Authenticate(JsonElement args) {
		string token = Str(args, "accessToken"), plusId = Str(args, "gPlusId");
		if (string.IsNullOrEmpty(token) || string.IsNullOrEmpty(plusId)) return Reply(R_OAUTH_FAIL, null);
		Player player = GetPlayer(plusId);
		string session = Guid.NewGuid().ToString("N");
		sessions[session] = player.Id;
		return Reply(R_SUCCESS, new Dictionary<string, object> { ["session_id"] = session, ["public_id"] = player.PublicId });
	}

	byte[] GetConfig(Player player, JsonElement args) {
		player.ReportedFriends = StrList(args, "friendGuids").Concat(StrList(args, "fbFriendGuids")).Distinct().ToList();
		player.FacebookId = Str(args, "facebook_user_id") ?? player.FacebookId;
		return Reply(R_SUCCESS, new Dictionary<string, object> {
			["public_save_data_put_url"] = SaveUrl(player.Id, true),
			["private_save_data_put_url"] = SaveUrl(player.Id, false),
			["private_save_data_get_url"] = SaveUrl(player.Id, false),
			["newsfeed"] = new Dictionary<string, object> { ["events"] = newsfeed.OrderBy(c => c.Id).Select(CardJson).ToList() },
		});
	}

	// Friends (the server's and those the client reported) that have a public save, up to numToFetch.
	byte[] FetchPublicData(Player player, JsonElement args) {
		var found = friends.Concat(player.ReportedFriends).Distinct()
			.Where(id => id != player.Id && players.TryGetValue(id, out Player f) && f.PublicSave != null)
			.Take(Math.Max(0, Int(args, "numToFetch", 10)))
			.Select(id => new Dictionary<string, object> { ["public_save_data_get_url"] = SaveUrl(id, true) }).ToList();
		return Reply(R_SUCCESS, found);
	}

	void PostEventScore(int eventId, string playerId, int score) {
		if (!eventScores.TryGetValue(eventId, out var scores)) eventScores[eventId] = scores = new Dictionary<string, int>();
		if (!scores.TryGetValue(playerId, out int old) || score > old) scores[playerId] = score;
	}

	int Rank(int eventId, string playerId) {
		if (!eventScores.TryGetValue(eventId, out var scores) || !scores.TryGetValue(playerId, out int mine)) return 0;
		return 1 + scores.Values.Count(s => s > mine);
	}

	// The cloud save URLs: PUT stores the body ({version, saveData}); GET answers it, or 404 when there is none.
	byte[] Cloud(string method, string playerId, bool isPublic, string body, out int status) {
		status = 200;
		if (method == "PUT" || method == "POST") {
			Player player = GetPlayer(playerId);
			string data = SaveData(body);
			if (data == null) {
				status = 400;
				return new byte[0];
			}
			if (isPublic) { player.PublicSave = body; LastPublicSave = data; }
			else { player.PrivateSave = body; LastPrivateSave = data; }
			PutCount++;
			return new byte[0];
		}
		string stored = !players.TryGetValue(playerId, out Player owner) ? null : isPublic ? owner.PublicSave : owner.PrivateSave;
		if (stored == null) status = 404;
		return Encoding.UTF8.GetBytes(stored ?? string.Empty);
	}

	// AuthenticationTest's calls: accounts by user name and password, and Game Center sign-in.
	byte[] TestAuth(string call, string body) {
		Dictionary<string, string> form = Form(body);
		form.TryGetValue("username", out string user);
		form.TryGetValue("password", out string password);
		switch (call) {
			case "create":
				if (string.IsNullOrEmpty(user) || string.IsNullOrEmpty(password)) return Reply(A_INVALID_REQUEST, null);
				if (accounts.ContainsKey(user)) return Reply(A_ACCOUNT_EXISTS, null);
				accounts[user] = password;
				return Reply(A_SUCCESS, new Dictionary<string, object> { ["username"] = user });
			case "authenticate_by_password":
				if (string.IsNullOrEmpty(user) || !accounts.ContainsKey(user)) return Reply(A_BAD_USERNAME, null);
				if (accounts[user] != password) return Reply(A_BAD_PASSWORD, null);
				return Reply(A_SUCCESS, new Dictionary<string, object> { ["session_id"] = Guid.NewGuid().ToString("N") });
			case "authenticate_by_gamecenter":
				if (!WebUtility.UrlDecode(body).Contains("playerID")) return Reply(A_INVALID_REQUEST, null);
				return Reply(A_SUCCESS, new Dictionary<string, object> { ["session_id"] = Guid.NewGuid().ToString("N") });
		}
		return Reply(A_INVALID_REQUEST, null);
	}

	// --- JSON shapes ---------------------------------------------------------------------------

	static byte[] Reply(int result, object response) {
		var reply = new Dictionary<string, object> { ["result"] = result };
		if (response != null) reply["response"] = response;
		return JsonSerializer.SerializeToUtf8Bytes(reply, json);
	}

	Dictionary<string, object> Assets() {
		var assets = new Dictionary<string, object>();
		foreach (var b in bundles)
			assets[b.Key] = new Dictionary<string, object> { ["s3_url"] = Url + "bundles/" + Uri.EscapeDataString(b.Key) + ".unity3d?v=" + b.Value.Version, ["version"] = b.Value.Version };
		assets["songs"] = songs.Select(s => new Dictionary<string, object> { ["title"] = s.id, ["s3_url"] = Url + "songs/" + Uri.EscapeDataString(s.file) }).ToList();
		return assets;
	}

	static Dictionary<string, object> CardJson(NewsfeedCard c) {
		var card = new Dictionary<string, object> {
			["id"] = c.Id, ["url"] = c.Url ?? string.Empty, ["starts"] = c.Starts.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ"),
			["title_pic_url"] = c.TitlePicUrl ?? string.Empty, ["body_pic_url"] = c.BodyPicUrl ?? string.Empty,
		};
		foreach (string lang in languages) {
			card["title_" + lang] = c.Title;
			card["body_" + lang] = c.Body;
			card["url_text_" + lang] = c.UrlText;
		}
		return card;
	}

	static Dictionary<string, object> EventJson(Event e) {
		DateTime now = DateTime.UtcNow;
		var ev = new Dictionary<string, object> {
			["id"] = e.Id, ["type"] = e.Type, ["minigame"] = e.Minigame,
			["seconds_to_start"] = (int)Math.Round((e.Starts - now).TotalSeconds), ["seconds_to_end"] = (int)Math.Round((e.Ends - now).TotalSeconds),
			["rewards"] = new Dictionary<string, object> {
				["reward_type"] = e.RewardType,
				["tiers"] = new List<object> { new Dictionary<string, object> { ["value"] = e.RewardValue, ["to_rank"] = e.ToRank } },
			},
		};
		foreach (string lang in languages) ev["title_" + lang] = e.Title;
		return ev;
	}

	string SaveUrl(string playerId, bool isPublic) { return Url + "cloud/" + Uri.EscapeDataString(playerId) + (isPublic ? "/public" : "/private"); }

	static string SaveBody(string saveData) {
		return saveData == null ? null : JsonSerializer.Serialize(new Dictionary<string, object> { ["version"] = 0, ["saveData"] = saveData }, json);
	}

	// The saveData of a cloud save body; null when it has none.
	static string SaveData(string body) {
		if (string.IsNullOrEmpty(body)) return null;
		try {
			using (JsonDocument doc = JsonDocument.Parse(body))
				return doc.RootElement.ValueKind == JsonValueKind.Object ? Str(doc.RootElement, "saveData") : null;
		}
		catch (JsonException) { return null; }
	}

	Player GetPlayer(string id) {
		if (!players.TryGetValue(id, out Player p)) players[id] = p = new Player { Id = id, PublicId = "p" + (players.Count + 1) };
		return p;
	}

	// DingoJSONBuilder sends strings URI-escaped and numbers as strings.
	static string Str(JsonElement obj, string name) {
		if (obj.ValueKind != JsonValueKind.Object || !obj.TryGetProperty(name, out JsonElement v)) return null;
		return v.ValueKind == JsonValueKind.String ? Uri.UnescapeDataString(v.GetString()) : v.ValueKind == JsonValueKind.Number ? v.GetRawText() : null;
	}

	static int Int(JsonElement obj, string name, int fallback) { return int.TryParse(Str(obj, name), out int i) ? i : fallback; }

	static List<string> StrList(JsonElement obj, string name) {
		if (obj.ValueKind != JsonValueKind.Object || !obj.TryGetProperty(name, out JsonElement v) || v.ValueKind != JsonValueKind.Array) return new List<string>();
		return v.EnumerateArray().Where(e => e.ValueKind == JsonValueKind.String).Select(e => e.GetString()).ToList();
	}

	static Dictionary<string, string> Form(string body) {
		var form = new Dictionary<string, string>();
		foreach (string pair in (body ?? string.Empty).Split('&')) {
			int eq = pair.IndexOf('=');
			if (eq > 0) form[WebUtility.UrlDecode(pair.Substring(0, eq))] = WebUtility.UrlDecode(pair.Substring(eq + 1));
		}
		return form;
	}

	// A silent WAV file (8 kHz, 8-bit, mono) of this length.
	static byte[] Wav(float seconds) {
		int samples = (int)(Math.Max(0f, seconds) * 8000);
		using (var ms = new MemoryStream())
		using (var w = new BinaryWriter(ms)) {
			w.Write(Encoding.ASCII.GetBytes("RIFF")); w.Write(36 + samples); w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
			w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(8000); w.Write((short)1); w.Write((short)8);
			w.Write(Encoding.ASCII.GetBytes("data")); w.Write(samples);
			for (int i = 0; i < samples; i++) w.Write((byte)128);
			w.Flush();
			return ms.ToArray();
		}
	}
}
