// Stand-in for the game's server (see GameServer.cs): the routing table. An api path answers the content
// of its data file Data/api/NAME.json (fields the request carries take its values); login and user
// creation keep the users and sessions; the user's counters, present box, item packs bought and data
// transfer are kept in the user record; story start, suspend and result keep the story a user is
// reading (the home index and the resume answer it). Asset paths are served from the folders under Data/: Scenario/
// files (404 when missing), Bundle/ and Raw/ files (a blank body when missing: art is a blank
// placeholder; a sound bundle, by the name patterns of Bundle/blank_bodies.txt, a silent WAV) and exclude/list_dir.php (the scenario folders, or with ?dir= the files of one, a line each).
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
			Api("POST", "api/user/stamina", UserStamina),
			Api("POST", "api/user/ticket", UserTicket),
			Api("POST", "api/dev/add_ticket", Data("dev_add_ticket")),
			Api("POST", "api/transfer/check", TransferCheck),
			Api("POST", "api/transfer/execute", TransferExecute),
			Api("GET", "api/master", Data("master")),
			Api("GET", "api/home/index", HomeIndex),
			Api("GET", "api/extra/index", Data("extra_index")),
			Api("GET", "api/information/index", Data("information_index")),
			Api("GET", "api/present/index", r => new Reply { content = new JsonObject { ["present"] = Presents(r).DeepClone() } }),
			Api("POST", "api/present/receive", PresentReceive),
			Api("POST", "api/login_bonus", r => { r.param.Remove("stampCount"); return Data("login_bonus")(r); }),   // the server's count, not the request's
			Api("POST", "api/daily_bonus", Data("daily_bonus")),
			Api("GET", "api/shop/info", Data("shop_info")),
			Api("POST", "api/shop/buy_diamond", BuyDiamond),
			Api("POST", "api/shop/boost_item", Data("shop_boost_item")),
			Api("GET", "api/item_shop/index", ItemShopIndex),
			Api("POST", "api/item_shop/purchase", ItemShopPurchase),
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
			reply.content["presentCount"] = Presents(r).Count;
			var reading = r.server.Reading(r.uuid);
			reply.content["reading"] = reading != null && reading["taps"] != null;
			return reply;
		}

		// ---- the user's own state, kept in the user record: counters, presents, item packs bought ----

		static int Get(JsonObject o, string key)
		{
			return o == null || o[key] == null ? 0 : o[key].GetValue<int>();
		}

		static Reply Saved(Request r, Reply reply)
		{
			r.server.Save();
			return reply;
		}

		/// <summary>Stamina refilled to its max for use_diamond.</summary>
		static Reply UserStamina(Request r)
		{
			r.user["currentStamina"] = Get(r.user, "maxStamina");
			r.user["diamond"] = Get(r.user, "diamond") - Get(r.param, "use_diamond");
			return Saved(r, Data("user_stamina")(r));
		}

		/// <summary>count tickets more, use_diamond each.</summary>
		static Reply UserTicket(Request r)
		{
			int count = Get(r.param, "count");
			r.user["currentTicket"] = Get(r.user, "currentTicket") + count;
			r.user["diamond"] = Get(r.user, "diamond") - count * Get(r.param, "use_diamond");
			return Saved(r, Data("user_ticket")(r));
		}

		/// <summary>The user's present box: the presents of present_index.json, then what the user bought, less what was received.</summary>
		static JsonArray Presents(Request r)
		{
			if (r.user["presents"] == null) r.user["presents"] = GameServer.ReadData("present_index")["present"].DeepClone();
			return r.user["presents"].AsArray();
		}

		/// <summary>The presents named in "receive" leave the box; the answer counts them and gives the items held.</summary>
		static Reply PresentReceive(Request r)
		{
			var ids = r.param["receive"].AsArray().Select(n => (string)n).ToList();
			var box = Presents(r);
			var kept = new JsonArray(box.Where(p => !ids.Contains((string)p["id"])).Select(p => p.DeepClone()).ToArray());
			var reply = Data("present_receive")(r);
			reply.content["received"] = box.Count - kept.Count;
			reply.content["present"] = kept.DeepClone();
			var home = GameServer.ReadData("home_index");
			reply.content["boostItem"] = home["boostItem"].DeepClone();
			reply.content["releaseItem"] = home["releaseItem"].DeepClone();
			r.user["presents"] = kept;
			return Saved(r, reply);
		}

		/// <summary>The packs of item_shop_index.json, limit.bought counting the user's purchases.</summary>
		static JsonNode Packs(Request r)
		{
			var packs = GameServer.ReadData("item_shop_index")["itemPackList"].DeepClone();
			foreach (var pack in packs.AsArray())
				if (pack["limit"] != null) pack["limit"]["bought"] = Get(r.user["bought"] as JsonObject, pack["packageId"].ToString());
			return packs;
		}

		static Reply ItemShopIndex(Request r)
		{
			var reply = Data("item_shop_index")(r);
			reply.content["itemPackList"] = Packs(r);
			return reply;
		}

		/// <summary>The pack is paid in diamonds and its items go to the present box.</summary>
		static Reply ItemShopPurchase(Request r)
		{
			string id = r.param["packageId"].ToString();
			var pack = Packs(r).AsArray().FirstOrDefault(p => p["packageId"].ToString() == id);
			if (pack == null) return Reply.Status(40000, null);
			if (r.user["bought"] == null) r.user["bought"] = new JsonObject();
			r.user["bought"][id] = Get(r.user["bought"].AsObject(), id) + 1;
			r.user["diamond"] = Get(r.user, "diamond") - Get(pack.AsObject(), "price");
			foreach (var item in pack["items"].AsArray())
			{
				var present = item.DeepClone();
				present["id"] = Guid.NewGuid().ToString("N");
				Presents(r).Add(present);
			}
			var reply = Data("item_shop_purchase")(r);
			reply.content["itemPackList"] = Packs(r);
			reply.content["presentCount"] = Presents(r).Count;
			r.param.Remove("presentCount");
			return Saved(r, reply);
		}

		/// <summary>A purchase the store reported adds the product's count of diamonds (shop_info.json).</summary>
		static Reply BuyDiamond(Request r)
		{
			var product = GameServer.ReadData("shop_info")["products"].AsArray().FirstOrDefault(p => (string)p["product_id"] == (string)r.param["product_id"]);
			if (product == null) return Reply.Status(40000, null);
			r.user["diamond"] = Get(r.user, "diamond") + Get(product.AsObject(), "count");
			var reply = Data("shop_buy_diamond")(r);
			reply.content["balance"]["totalCount"] = Get(r.user, "diamond");
			return Saved(r, reply);
		}

		// ---- data transfer ----

		/// <summary>The user of the transfer code, with a hash for the execute step.</summary>
		static Reply TransferCheck(Request r)
		{
			string uuid = r.server.FindUser(u => (string)u["transferCode"] == (string)r.param["transferCode"]);
			if (uuid == null) return Reply.Status(40000, "引き継ぎコードが正しくありません。");
			var user = r.server.User(uuid);
			user["atomicHash"] = Guid.NewGuid().ToString("N");
			var reply = Data("transfer_check")(r);
			reply.content["userCode"] = user["userCode"].DeepClone();
			reply.content["atomicHash"] = user["atomicHash"].DeepClone();
			return reply;
		}

		/// <summary>The user of the hash becomes the user of this device's uuid.</summary>
		static Reply TransferExecute(Request r)
		{
			string from = r.server.FindUser(u => (string)u["atomicHash"] == (string)r.param["atomicHash"]);
			if (from == null) return Reply.Status(40000, null);
			r.server.MoveUser(from, r.uuid);
			return Data("transfer_execute")(r);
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
			// A bundle of a name Bundle/blank_bodies.txt matches (sounds) gets the blank body it names (a silent WAV).
			string name = Path.GetFileName(r.path);
			foreach (var line in System.IO.File.ReadAllLines(Path.Combine(GameServer.dataPath, "Bundle", "blank_bodies.txt")))
			{
				string[] rule = line.Split(' ');
				if (r.path.StartsWith("Bundle/", StringComparison.Ordinal) && Regex.IsMatch(name, "^" + rule[0] + "$"))
					return new Reply { body = System.IO.File.ReadAllBytes(Path.Combine(GameServer.dataPath, "Bundle", rule[1])) };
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
