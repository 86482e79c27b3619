// Stand-in for the game's server (see GameServer.cs): the routing table. An api path answers the content
// of its data file Data/api/NAME.json (fields the request carries take its values); login and user
// creation keep the users and sessions. Asset paths are served from the folders under Data/: Scenario/
// files (404 when missing), Bundle/ and Raw/ files (a blank body when missing: art is a blank
// placeholder; a sound bundle, by the name patterns of Bundle/blank_types.txt, a NUL and its type name) and exclude/list_dir.php (the scenario folders, or with ?dir= the files of one, a line each).
// To add an endpoint's answer, edit or add its data file and its line in the table.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Text.Json.Nodes;

namespace StandIn.Server
{
	internal sealed class Route
	{
		public string method;             // null: any
		public string[] segments;         // "{name}" matches one segment; a trailing "*" matches the rest
		public bool api;
		public bool needsUser;
		public Func<Request, Reply> handler;
	}

	internal static class Routes
	{
		static readonly Route[] table =
		{
			Api("POST", "api/login", Login, false),
			Api("POST", "api/user/create", UserCreate, false),
			Api("POST", "api/user/stamina", Data("user_stamina")),
			Api("POST", "api/user/ticket", Data("user_ticket")),
			Api("POST", "api/dev/add_ticket", Data("dev_add_ticket")),
			Api("POST", "api/transfer/check", Data("transfer_check")),
			Api("POST", "api/transfer/execute", Data("transfer_execute")),
			Api("GET", "api/master", Data("master")),
			Api("GET", "api/home/index", HomeIndex),
			Api("GET", "api/extra/index", Data("extra_index")),
			Api("GET", "api/information/index", Data("information_index")),
			Api("GET", "api/present/index", Data("present_index")),
			Api("POST", "api/present/receive", Data("present_receive")),
			Api("POST", "api/login_bonus", Data("login_bonus")),
			Api("POST", "api/daily_bonus", Data("daily_bonus")),
			Api("GET", "api/shop/info", Data("shop_info")),
			Api("POST", "api/shop/buy_diamond", Data("shop_buy_diamond")),
			Api("POST", "api/shop/boost_item", Data("shop_boost_item")),
			Api("GET", "api/item_shop/index", Data("item_shop_index")),
			Api("POST", "api/item_shop/purchase", Data("item_shop_purchase")),
			Api("POST", "api/character/select", Data("character_select")),
			Api("POST", "api/story/start", Data("story_start")),
			Api("POST", "api/story/suspend", Data("story_suspend")),
			Api("GET", "api/story/resume", Data("story_resume")),
			Api("POST", "api/story/result", Data("story_result")),
			Api("POST", "api/story/unlock", Data("story_unlock")),
			Api("POST", "api/story/update_like", Data("story_update_like")),
			Api("POST", "api/puzzle/start", Data("puzzle_start")),
			Api("POST", "api/puzzle/end", Data("puzzle_end")),
			Api("POST", "api/puzzle/extend", Data("puzzle_extend")),
			Api("GET", "api/event/{eventType}/{eventId}/index", Data("event_index")),
			Api("POST", "api/event/single/{eventId}/character/select", Data("character_select")),
			Api("POST", "api/event/single/{eventId}/story/start", Data("story_start")),
			Api("POST", "api/event/single/{eventId}/story/suspend", Data("story_suspend")),
			Api("GET", "api/event/single/{eventId}/story/resume", Data("story_resume")),
			Api("POST", "api/event/single/{eventId}/story/result", Data("story_result")),
			Api("POST", "api/event/single/{eventId}/story/unlock", Data("story_unlock")),
			Api("POST", "api/event/single/{eventId}/story/update_like", Data("story_update_like")),
			Api("POST", "api/event/single/{eventId}/puzzle/start", Data("puzzle_start")),
			Api("POST", "api/event/single/{eventId}/puzzle/end", Data("puzzle_end")),
			Api("POST", "api/event/single/{eventId}/puzzle/extend", Data("puzzle_extend")),
			Asset("Scenario/*", r => File(r, false)),
			Asset("Bundle/*", r => File(r, true)),
			Asset("Raw/*", r => File(r, true)),
			Asset("exclude/list_dir.php", ListDir),
		};

		static Route Api(string method, string path, Func<Request, Reply> handler, bool needsUser = true)
		{
			return new Route { method = method, segments = path.Split('/'), api = true, needsUser = needsUser, handler = handler };
		}

		static Route Asset(string path, Func<Request, Reply> handler)
		{
			return new Route { segments = path.Split('/'), handler = handler };
		}

		static Func<Request, Reply> Data(string name)
		{
			return r => new Reply { content = GameServer.ReadData(name) };
		}

		/// <summary>The route of the request's path; its {placeholders} go into the request's param.</summary>
		public static Route Find(Request request)
		{
			var parts = request.path.Split('/');
			foreach (var route in table)
			{
				var s = route.segments;
				bool rest = s[s.Length - 1] == "*";
				if (rest ? parts.Length < s.Length : parts.Length != s.Length) continue;
				int i = 0;
				while (i < s.Length && (s[i] == parts[i] || s[i].StartsWith("{", StringComparison.Ordinal) || (rest && i == s.Length - 1))) i++;
				if (i < s.Length) continue;
				for (i = 0; i < s.Length; i++)
					if (s[i].StartsWith("{", StringComparison.Ordinal)) request.param[s[i].Trim('{', '}')] = parts[i];
				return route;
			}
			return null;
		}

		/// <summary>The promotions go with the first home index of a login session only.</summary>
		static Reply HomeIndex(Request r)
		{
			var reply = Data("home_index")(r);
			if (!r.server.FirstOfSession(r.session, r.path)) reply.content["promotion"] = new JsonObject();
			return reply;
		}

		// ---- login ----

		/// <summary>A known uuid gets a session; an unknown one 40006 with a one-time token for user/create.</summary>
		static Reply Login(Request r)
		{
			string uuid = (string)r.param["uuid"];
			if (uuid == null) return Reply.Status(40000, null);
			r.user = r.server.User(uuid);
			if (r.user == null)
				return new Reply { status = 40006, content = new JsonObject { ["uuid"] = uuid, ["oneTimeToken"] = r.server.IssueToken(uuid) } };
			return new Reply { content = new JsonObject { ["uuid"] = uuid }, session = r.server.OpenSession(uuid) };
		}

		static Reply UserCreate(Request r)
		{
			string uuid = (string)r.param["uuid"];
			if (uuid != null && r.server.User(uuid) != null) return Reply.Status(40005, null);
			r.user = r.server.CreateUser(uuid, (string)r.param["oneTimeToken"]);
			if (r.user == null) return Reply.Status(40000, null);
			return new Reply { content = new JsonObject { ["uuid"] = uuid }, session = r.server.OpenSession(uuid) };
		}

		// ---- assets ----

		static Reply File(Request r, bool blankWhenMissing)
		{
			string path = Path.Combine(GameServer.dataPath, r.path);
			if (System.IO.File.Exists(path)) return new Reply { body = System.IO.File.ReadAllBytes(path) };
			if (!blankWhenMissing) return new Reply { http = 404 };
			// A blank bundle of a name Bundle/blank_types.txt gives a type (sounds) holds a blank asset of that type.
			string name = Path.GetFileName(r.path);
			foreach (var line in System.IO.File.ReadAllLines(Path.Combine(GameServer.dataPath, "Bundle", "blank_types.txt")))
			{
				string[] rule = line.Split(' ');
				if (r.path.StartsWith("Bundle/", StringComparison.Ordinal) && Regex.IsMatch(name, "^" + rule[0] + "$"))
					return new Reply { body = Encoding.ASCII.GetBytes("\0" + rule[1]) };
			}
			return new Reply();
		}

		static Reply ListDir(Request r)
		{
			string scenario = Path.Combine(GameServer.dataPath, "Scenario");
			string dir = r.query["dir"];
			var names = dir == null
				? Directory.GetDirectories(scenario).Select(Path.GetFileName)
				: Directory.GetFiles(Path.Combine(scenario, dir)).Select(Path.GetFileName);
			return new Reply { body = Encoding.UTF8.GetBytes(string.Join("\n", names.OrderBy(n => n, StringComparer.Ordinal))) };
		}
	}
}
