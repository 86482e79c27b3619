// Stand-in for the game's server (see GameServer.cs): the routing table. An api path answers the content
// of its data file Data/api/NAME.json (fields the request carries take its values); login and user
// creation keep the users and sessions; story start, suspend and result keep the story a user is
// reading (the home index and the resume answer it). Asset paths are served from the folders under Data/: Scenario/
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
			Api("POST", "api/story/start", StoryStart),
			Api("POST", "api/story/suspend", StorySuspend),
			Api("GET", "api/story/resume", StoryResume),
			Api("POST", "api/story/result", StoryResult),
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

		/// <summary>The promotions go with the first home index of a login session only; reading tells of a suspended story.</summary>
		static Reply HomeIndex(Request r)
		{
			var reply = Data("home_index")(r);
			if (!r.server.FirstOfSession(r.session, r.path)) reply.content["promotion"] = new JsonObject();
			var reading = r.server.Reading(r.uuid);
			reply.content["reading"] = reading != null && reading["taps"] != null;
			return reply;
		}

		// ---- story ----

		/// <summary>A start opens the user's reading of the episode.</summary>
		static Reply StoryStart(Request r)
		{
			r.server.SetReading(r.uuid, new JsonObject { ["episodeId"] = r.param["episodeId"]?.ToString(), ["episodeGroup"] = (string)r.param["episodeGroup"] });
			return Data("story_start")(r);
		}

		/// <summary>A suspend keeps the tap and the choices of the reading: the home index reports it and a resume answers it.</summary>
		static Reply StorySuspend(Request r)
		{
			var reading = r.server.Reading(r.uuid);
			if (reading != null)
				foreach (var field in new[] { "taps", "choiceIndexs" }) reading[field] = r.param[field]?.DeepClone();
			return Data("story_suspend")(r);
		}

		/// <summary>The suspended reading: its episode (with the chapter and character of the master), tap and choices.</summary>
		static Reply StoryResume(Request r)
		{
			var reply = Data("story_resume")(r);
			var reading = r.server.Reading(r.uuid);
			if (reading == null) return reply;
			foreach (var field in reading) reply.content[field.Key] = field.Value?.DeepClone();
			var master = GameServer.ReadData("master");
			string chapter = (string)master["episode"][(string)reading["episodeGroup"]][(string)reading["episodeId"]]["chapterId"];
			reply.content["chapterId"] = chapter;
			reply.content["characterId"] = (string)master["chapter"][chapter]["charaId"];
			return reply;
		}

		/// <summary>A result closes the reading; its figures (love, like, unlocks) are the server's, none echoed from the request.</summary>
		static Reply StoryResult(Request r)
		{
			r.server.SetReading(r.uuid, null);
			r.param.Clear();
			return Data("story_result")(r);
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
