// Stand-in for the game's server (see GameServer.cs): the routing table. An api path answers the content
// of its data file Data/api/NAME.json, a field taking the request's value only where the route names it
// (ids, the score, the like: what the server records of the request); login and user creation keep the
// users and sessions. Each user record keeps what a game server keeps of its user and the answers are
// computed from it and the request: diamonds, tickets, stamina (counted from the time passed), the stock of
// boost and release items, the present box, item packs bought, level and exp, high score, target, story
// progress (status and like of each episode, love of each route, chapters opened) of the main story and of
// each event, the story in reading (a suspended one is offered again after a restart), the login bonus
// stamps and the day of the last one. The data files give a new user's state; the user's record lies over them.
// Asset paths are served from the folders under Data/: Scenario/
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
			Api("POST", "api/dev/add_ticket", Data("dev_add_ticket", "userId", "num")),
			Api("POST", "api/transfer/check", TransferCheck),
			Api("POST", "api/transfer/execute", TransferExecute),
			Api("GET", "api/master", Data("master")),
			Api("GET", "api/home/index", HomeIndex),
			Api("GET", "api/extra/index", Data("extra_index")),
			Api("GET", "api/information/index", Data("information_index")),
			Api("GET", "api/present/index", r => new Reply { content = new JsonObject { ["present"] = Presents(r).DeepClone() } }),
			Api("POST", "api/present/receive", PresentReceive),
			Api("POST", "api/login_bonus", LoginBonus),
			Api("POST", "api/daily_bonus", Data("daily_bonus")),
			Api("GET", "api/shop/info", Data("shop_info")),
			Api("POST", "api/shop/buy_diamond", BuyDiamond),
			Api("POST", "api/shop/boost_item", ShopBoostItem),
			Api("GET", "api/item_shop/index", ItemShopIndex),
			Api("POST", "api/item_shop/purchase", ItemShopPurchase),
			Api("POST", "api/character/select", CharacterSelect),
			Api("POST", "api/story/start", StoryStart),
			Api("POST", "api/story/suspend", StorySuspend),
			Api("GET", "api/story/resume", StoryResume),
			Api("POST", "api/story/result", StoryResult),
			Api("POST", "api/story/unlock", StoryUnlock),
			Api("POST", "api/story/update_like", StoryUpdateLike),
			Api("POST", "api/puzzle/start", PuzzleStart),
			Api("POST", "api/puzzle/end", PuzzleEnd),
			Api("POST", "api/puzzle/extend", PuzzleExtend),
			Api("GET", "api/event/{eventType}/{eventId}/index", EventIndex),
			Api("POST", "api/event/single/{eventId}/character/select", CharacterSelect),
			Api("POST", "api/event/single/{eventId}/story/start", StoryStart),
			Api("POST", "api/event/single/{eventId}/story/suspend", StorySuspend),
			Api("GET", "api/event/single/{eventId}/story/resume", StoryResume),
			Api("POST", "api/event/single/{eventId}/story/result", StoryResult),
			Api("POST", "api/event/single/{eventId}/story/unlock", StoryUnlock),
			Api("POST", "api/event/single/{eventId}/story/update_like", StoryUpdateLike),
			Api("POST", "api/event/single/{eventId}/puzzle/start", PuzzleStart),
			Api("POST", "api/event/single/{eventId}/puzzle/end", PuzzleEnd),
			Api("POST", "api/event/single/{eventId}/puzzle/extend", PuzzleExtend),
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

		/// <summary>The data file's content; the fields named take the request's value (non-null, of the same JSON kind).</summary>
		static Func<Request, Reply> Data(string name, params string[] echoed)
		{
			return r =>
			{
				var content = GameServer.ReadData(name).AsObject();
				foreach (var key in echoed)
				{
					JsonNode mine, theirs = r.param[key];
					if (theirs != null && content.TryGetPropertyValue(key, out mine) && mine != null && mine.GetValueKind() == theirs.GetValueKind())
						content[key] = theirs.DeepClone();
				}
				return new Reply { content = content };
			};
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

		// ---- the user's own state, kept in the user record ----

		static int Get(JsonNode o, string key)
		{
			return o == null || o[key] == null ? 0 : o[key].GetValue<int>();
		}

		/// <summary>The user's own copy of a part of a data file, taken at its first use (a new user's state).</summary>
		static JsonNode Own(JsonObject user, string key, string file, string field)
		{
			if (user[key] == null) user[key] = GameServer.ReadData(file)[field].DeepClone();
			return user[key];
		}

		/// <summary>count (less than 0: taken) of a "diamond", a "ticket", a "boost_item" or a "release_item" itemId to the user.</summary>
		static void Give(JsonObject user, string type, string itemId, int count)
		{
			if (type == "diamond") user["diamond"] = Get(user, "diamond") + count;
			else if (type == "ticket") user["currentTicket"] = Get(user, "currentTicket") + count;
			else if (type == "boost_item" || type == "release_item")
			{
				var stock = Own(user, type == "boost_item" ? "boostItem" : "releaseItem", "home_index", type == "boost_item" ? "boostItem" : "releaseItem");
				if (stock[itemId] == null) stock[itemId] = new JsonObject { ["id"] = itemId, ["num"] = 0 };
				stock[itemId]["num"] = Get(stock[itemId], "num") + count;
			}
		}

		/// <summary>Stamina recovered since it was last counted, one each staminaRestoreSeconds up to the max:
		/// timeTillStaminaUpdate is the time to the next one (a whole interval at the max).</summary>
		internal static void CountStamina(JsonObject user)
		{
			long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			long passed = user["staminaCountedAt"] == null ? 0 : now - user["staminaCountedAt"].GetValue<long>();
			int stamina = Get(user, "currentStamina"), max = Get(user, "maxStamina"), interval = Get(user, "staminaRestoreSeconds");
			int left = Get(user, "timeTillStaminaUpdate");
			for (; stamina < max && passed >= left; left = interval) { passed -= left; stamina++; }
			user["currentStamina"] = stamina;
			user["timeTillStaminaUpdate"] = stamina < max ? left - (int)passed : interval;
			user["staminaCountedAt"] = now;
		}

		/// <summary>Stamina refilled to its max for use_diamond.</summary>
		static Reply UserStamina(Request r)
		{
			r.user["currentStamina"] = Get(r.user, "maxStamina");
			r.user["diamond"] = Get(r.user, "diamond") - Get(r.param, "use_diamond");
			return Data("user_stamina", "use_diamond")(r);
		}

		/// <summary>count tickets more, use_diamond each.</summary>
		static Reply UserTicket(Request r)
		{
			int count = Get(r.param, "count");
			r.user["currentTicket"] = Get(r.user, "currentTicket") + count;
			r.user["diamond"] = Get(r.user, "diamond") - count * Get(r.param, "use_diamond");
			return Data("user_ticket", "count", "use_diamond")(r);
		}

		/// <summary>The first home index of a day stamps the login bonus (10100: the client shows it) and gives its reward:
		/// the sheet's reward of the stamp, past the sheet the surplus one.</summary>
		static Reply HomeIndex(Request r)
		{
			var reply = new Reply { content = Index(r, "main") };
			if (!r.server.FirstOfSession(r.session, r.path)) reply.content["promotion"] = new JsonObject();
			reply.content["presentCount"] = Presents(r).Count;
			foreach (var key in new[] { "boostItem", "releaseItem", "character" }) reply.content[key] = Own(r.user, key, "home_index", key).DeepClone();
			string today = DateTime.Now.ToString("yyyy-MM-dd");
			if ((string)r.user["bonusDay"] != today)
			{
				int stamp = Get(r.user, "stampCount") + 1;
				var bonus = GameServer.ReadData("login_bonus");
				var reward = stamp <= bonus["bonus"].AsArray().Count ? bonus["bonus"][stamp - 1] : bonus["surplusBonus"];
				Give(r.user, (string)reward["type"], (string)reward["itemId"], Get(reward, "count"));
				r.user["stampCount"] = stamp;
				r.user["bonusDay"] = today;
				reply.status = 10100;
			}
			return reply;
		}

		/// <summary>The login bonus sheet with the user's own stamp count.</summary>
		static Reply LoginBonus(Request r)
		{
			var reply = Data("login_bonus")(r);
			reply.content["stampCount"] = Get(r.user, "stampCount");
			return reply;
		}

		/// <summary>The user's present box: the presents of present_index.json, then what the user bought, less what was received.</summary>
		static JsonArray Presents(Request r)
		{
			return Own(r.user, "presents", "present_index", "present").AsArray();
		}

		/// <summary>The presents named in "receive" leave the box and reach the user (each names its item by type and
		/// itemId); the answer counts them and gives the items held.</summary>
		static Reply PresentReceive(Request r)
		{
			var ids = r.param["receive"].AsArray().Select(n => (string)n).ToList();
			var box = Presents(r);
			foreach (var present in box.Where(p => ids.Contains((string)p["id"])))
				Give(r.user, (string)present["type"], (string)present["itemId"], Get(present, "count"));
			var kept = new JsonArray(box.Where(p => !ids.Contains((string)p["id"])).Select(p => p.DeepClone()).ToArray());
			var reply = Data("present_receive", "receive")(r);
			reply.content["received"] = box.Count - kept.Count;
			reply.content["present"] = kept.DeepClone();
			reply.content["boostItem"] = Own(r.user, "boostItem", "home_index", "boostItem").DeepClone();
			reply.content["releaseItem"] = Own(r.user, "releaseItem", "home_index", "releaseItem").DeepClone();
			r.user["presents"] = kept;
			return reply;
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
			var reply = Data("item_shop_purchase", "packageId")(r);
			reply.content["itemPackList"] = Packs(r);
			reply.content["presentCount"] = Presents(r).Count;
			return reply;
		}

		/// <summary>A purchase the store reported adds the product's count of diamonds (shop_info.json).</summary>
		static Reply BuyDiamond(Request r)
		{
			var product = GameServer.ReadData("shop_info")["products"].AsArray().FirstOrDefault(p => (string)p["product_id"] == (string)r.param["product_id"]);
			if (product == null) return Reply.Status(40000, null);
			r.user["diamond"] = Get(r.user, "diamond") + Get(product.AsObject(), "count");
			var reply = Data("shop_buy_diamond", "order_id", "product_id", "receipt", "payment_date")(r);
			reply.content["balance"]["totalCount"] = Get(r.user, "diamond");
			return reply;
		}

		/// <summary>Boost items bought at the master's price in diamonds; the answer lists the items with the user's stock.</summary>
		static Reply ShopBoostItem(Request r)
		{
			var master = GameServer.ReadData("master")["puzzleBoostItem"];
			foreach (var item in r.param["buyItems"].AsArray())
			{
				string id = (string)item["id"];
				Give(r.user, "diamond", null, -Get(item, "count") * Get(master[id], "exchangeNum"));
				Give(r.user, "boost_item", id, Get(item, "count"));
			}
			var reply = Data("shop_boost_item")(r);
			foreach (var item in reply.content["boostItems"].AsArray())
				item["num"] = Get(Own(r.user, "boostItem", "home_index", "boostItem")[(string)item["id"]], "num");
			return reply;
		}

		// ---- data transfer ----

		/// <summary>The user of the transfer code, with a hash for the execute step.</summary>
		static Reply TransferCheck(Request r)
		{
			string uuid = r.server.FindUser(u => (string)u["transferCode"] == (string)r.param["transferCode"]);
			if (uuid == null) return Reply.Status(40000, "引き継ぎコードが正しくありません。");
			var user = r.server.User(uuid);
			user["atomicHash"] = Guid.NewGuid().ToString("N");
			var reply = Data("transfer_check", "transferCode")(r);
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
			return Data("transfer_execute", "atomicHash")(r);
		}

		// ---- story: the main one ("main") and each event's ("single/1"), laid over home_index.json and event_index.json ----

		/// <summary>"main", or "TYPE/ID" for a path under api/event/TYPE/ID/.</summary>
		static string Scope(Request r)
		{
			var parts = r.path.Split('/');
			return parts[1] == "event" ? parts[2] + "/" + parts[3] : "main";
		}

		/// <summary>The master's chapters and episodes of the scope: the main ones or those of the event's type.</summary>
		static JsonNode Master(string scope)
		{
			var master = GameServer.ReadData("master");
			return scope == "main" ? master : master["eventInfo"][scope.Split('/')[0]];
		}

		/// <summary>The user's progress in the scope: "episodes" ("GROUP/ID": status, lastLike), "love" (of each route),
		/// "opened" (chapters), and an event's "target".</summary>
		static JsonObject Story(Request r, string scope)
		{
			if (r.user["story"] == null) r.user["story"] = new JsonObject();
			if (r.user["story"][scope] == null)
				r.user["story"][scope] = new JsonObject { ["episodes"] = new JsonObject(), ["love"] = new JsonObject(), ["opened"] = new JsonObject() };
			return r.user["story"][scope].AsObject();
		}

		static void SetEpisode(Request r, string scope, string group, string id, string field, JsonNode value)
		{
			var episodes = Story(r, scope)["episodes"];
			if (episodes[group + "/" + id] == null) episodes[group + "/" + id] = new JsonObject();
			episodes[group + "/" + id][field] = value;
		}

		/// <summary>The chapter node of the index (made when the data file has none) in the route of its character.</summary>
		static JsonNode ChapterNode(JsonObject index, JsonNode master, string chapterId)
		{
			var chapters = index["route"][(string)master["chapter"][chapterId]["charaId"]]["chapters"];
			if (chapters[chapterId] == null) chapters[chapterId] = new JsonObject { ["chapterId"] = chapterId, ["progress"] = 0, ["episodes"] = new JsonObject() };
			return chapters[chapterId];
		}

		static JsonNode EpisodeNode(JsonObject index, string group, string id)
		{
			foreach (var route in index["route"].AsObject())
				foreach (var chapter in route.Value["chapters"].AsObject())
					if (chapter.Value["episodes"][group]?[id] != null) return chapter.Value["episodes"][group][id];
			return null;
		}

		static string Status(JsonObject index, string group, string id)
		{
			return (string)EpisodeNode(index, group, id)?["status"] ?? "";
		}

		/// <summary>The home index (or event index) with the user's progress laid over it: each episode's status and like,
		/// each route's love, the chapters' percent of main episodes clear (-1: not open yet), the target and the
		/// current episode (the target's first main episode not clear, else its last).</summary>
		static JsonObject Index(Request r, string scope)
		{
			var index = GameServer.ReadData(scope == "main" ? "home_index" : "event_index").AsObject();
			var master = Master(scope);
			var story = Story(r, scope);
			foreach (var pair in story["episodes"].AsObject())
			{
				string group = pair.Key.Split('/')[0], id = pair.Key.Split('/')[1];
				var episodes = ChapterNode(index, master, (string)master["episode"][group][id]["chapterId"])["episodes"];
				if (episodes[group] == null) episodes[group] = new JsonObject();
				if (episodes[group][id] == null) episodes[group][id] = new JsonObject { ["episodeId"] = id, ["episodeGroup"] = group, ["status"] = "", ["lastLike"] = 0 };
				foreach (var field in pair.Value.AsObject()) episodes[group][id][field.Key] = field.Value.DeepClone();
			}
			foreach (var opened in story["opened"].AsObject()) ChapterNode(index, master, opened.Key);
			var mains = master["episode"]["main"].AsObject().Select(e => e.Value).ToList();
			foreach (var route in index["route"].AsObject())
			{
				if (story["love"][route.Key] != null) route.Value["love"] = story["love"][route.Key].DeepClone();
				foreach (var chapter in route.Value["chapters"].AsObject())
				{
					if (Get(chapter.Value, "progress") < 0 && story["opened"][chapter.Key] == null) continue;
					var own = mains.Where(e => (string)e["chapterId"] == chapter.Key).ToList();
					chapter.Value["progress"] = own.Count == 0 ? 0 : 100 * own.Count(e => Status(index, "main", (string)e["episodeId"]) == "clear") / own.Count;
				}
			}
			string target = scope == "main" ? (string)r.user["targetCharaId"] : (string)story["target"] ?? (string)index["targetCharacter"];
			index["targetCharacter"] = target;
			var line = mains.Where(e => (string)master["chapter"][(string)e["chapterId"]]["charaId"] == target && EpisodeNode(index, "main", (string)e["episodeId"]) != null)
				.OrderBy(e => Get(master["chapter"][(string)e["chapterId"]], "chapterNo")).ThenBy(e => Get(e, "episodeNo")).ToList();
			var current = line.FirstOrDefault(e => Status(index, "main", (string)e["episodeId"]) != "clear") ?? line.LastOrDefault();
			if (current != null)
				index["current"] = new JsonObject { ["chapterId"] = int.Parse((string)current["chapterId"]), ["charaId"] = int.Parse(target),
					["episodeId"] = int.Parse((string)current["episodeId"]), ["episodeGroup"] = "main",
					["eventType"] = scope == "main" ? "" : scope.Split('/')[0], ["eventId"] = scope == "main" ? "" : scope.Split('/')[1] };
			var reading = r.user["reading"];
			index["reading"] = reading != null && (string)reading["scope"] == scope && reading["taps"] != null;
			return index;
		}

		/// <summary>An event's index: its data file with the user's progress and boost items.</summary>
		static Reply EventIndex(Request r)
		{
			var reply = new Reply { content = Index(r, Scope(r)) };
			reply.content["eventType"] = (string)r.param["eventType"];
			reply.content["eventId"] = (string)r.param["eventId"];
			reply.content["boostItem"] = Own(r.user, "boostItem", "home_index", "boostItem").DeepClone();
			return reply;
		}

		/// <summary>The target of the main story (the user's) or of the event; the story in reading there closes (as the client drops it).</summary>
		static Reply CharacterSelect(Request r)
		{
			string scope = Scope(r);
			if (scope == "main") r.user["targetCharaId"] = r.param["charaId"]?.ToString();
			else Story(r, scope)["target"] = r.param["charaId"]?.ToString();
			if ((string)r.user["reading"]?["scope"] == scope) r.user.Remove("reading");
			return Data("character_select", "charaId")(r);
		}

		/// <summary>The chosen condition group is paid (diamonds or release items) and the episode is unlocked.</summary>
		static Reply StoryUnlock(Request r)
		{
			string scope = Scope(r), group = (string)r.param["episodeGroup"], id = r.param["episodeId"]?.ToString();
			var chosen = Master(scope)["episode"][group][id]["unlockConditions"].AsArray().FirstOrDefault(g => (string)g["id"] == r.param["unlockGroup"]?.ToString());
			if (chosen != null)
				foreach (var condition in chosen["conditions"].AsArray()) Give(r.user, (string)condition["type"], (string)condition["itemId"], -Get(condition, "num"));
			SetEpisode(r, scope, group, id, "status", "unlock");
			return Data("story_unlock", "episodeId", "unlockGroup", "episodeGroup")(r);
		}

		/// <summary>A start takes the episode's tickets (the replay cost once it is clear) and opens the user's reading of it.</summary>
		static Reply StoryStart(Request r)
		{
			string scope = Scope(r), group = (string)r.param["episodeGroup"], id = r.param["episodeId"]?.ToString();
			var episode = Master(scope)["episode"][group][id];
			bool clear = Status(Index(r, scope), group, id) == "clear";
			Give(r.user, "ticket", null, -Get(episode, clear ? "nextTimeTicketCost" : "firstTimeTicketCost"));
			r.user["sessions"] = Get(r.user, "sessions") + 1;
			string session = "s" + Get(r.user, "sessions");
			r.user["reading"] = new JsonObject { ["scope"] = scope, ["episodeId"] = id, ["episodeGroup"] = group, ["sessionId"] = session };
			var reply = Data("story_start", "episodeId", "episodeGroup")(r);
			reply.content["episodeSessionId"] = session;
			return reply;
		}

		/// <summary>A suspend keeps the tap and the choices of the reading: the home index reports it and a resume answers it.</summary>
		static Reply StorySuspend(Request r)
		{
			var reading = r.user["reading"];
			if (reading != null)
				foreach (var field in new[] { "taps", "choiceIndexs" }) reading[field] = r.param[field]?.DeepClone();
			return Data("story_suspend", "taps", "episodeSessionId", "choiceIndexs")(r);
		}

		/// <summary>The suspended reading: its episode (with the chapter and character of the master), tap and choices.</summary>
		static Reply StoryResume(Request r)
		{
			var reply = Data("story_resume")(r);
			var reading = r.user["reading"];
			if (reading == null) return reply;
			foreach (var field in new[] { "episodeId", "episodeGroup", "sessionId", "taps", "choiceIndexs" }) reply.content[field] = reading[field]?.DeepClone();
			var master = Master((string)reading["scope"]);
			string chapter = (string)master["episode"][(string)reading["episodeGroup"]][(string)reading["episodeId"]]["chapterId"];
			reply.content["chapterId"] = chapter;
			reply.content["characterId"] = (string)master["chapter"][chapter]["charaId"];
			return reply;
		}

		/// <summary>Opens an episode not open yet ("lock" when it has unlock conditions); true if it was not open.</summary>
		static bool Open(Request r, string scope, JsonObject index, JsonNode episode)
		{
			string group = (string)episode["episodeGroup"], id = (string)episode["episodeId"];
			if (!new[] { "", "disable" }.Contains(Status(index, group, id))) return false;
			SetEpisode(r, scope, group, id, "status", episode["unlockConditions"].AsArray().Count > 0 ? "lock" : "unlock");
			return true;
		}

		/// <summary>A result marks the reading's episode clear and opens the next one (or the next chapter of the route,
		/// with its first episode) and the mini episodes that follow it; the route's love grows with a cleared
		/// scenario or a successful choice. The reading stays for the like but is no longer offered to resume.</summary>
		static Reply StoryResult(Request r)
		{
			var reply = Data("story_result", "episodeSessionId")(r);
			var reading = r.user["reading"];
			if (reading == null) return reply;
			reading.AsObject().Remove("taps");
			reading.AsObject().Remove("choiceIndexs");
			string scope = (string)reading["scope"], group = (string)reading["episodeGroup"], id = (string)reading["episodeId"];
			var master = Master(scope);
			var episode = master["episode"][group][id];
			string chapterId = (string)episode["chapterId"], charaId = (string)master["chapter"][chapterId]["charaId"];
			var index = Index(r, scope);
			var route = index["route"][charaId];
			int before = Get(route, "love"), max = Get(route, "loveMax");
			int after = Math.Min(max, before + (Get(r.param, "choiceIndex") < 0 || (bool?)r.param["choiceSusccess"] == true ? 5 : 0));
			Story(r, scope)["love"][charaId] = after;
			SetEpisode(r, scope, group, id, "status", "clear");
			var c = reply.content;
			foreach (var name in new[] { "unlockChapterId", "unlockEpisodeId", "unlockMiniEpisodeId" }) c[name] = new JsonArray();
			var mains = master["episode"]["main"].AsObject().Select(e => e.Value).ToList();
			var next = group != "main" ? null : mains.FirstOrDefault(e => (string)e["chapterId"] == chapterId && Get(e, "episodeNo") == Get(episode, "episodeNo") + 1);
			if (next != null && Open(r, scope, index, next)) c["unlockEpisodeId"].AsArray().Add(int.Parse((string)next["episodeId"]));
			if (next == null && group == "main")
			{
				var chapter = master["chapter"].AsObject().FirstOrDefault(ch => (string)ch.Value["charaId"] == charaId && Get(ch.Value, "chapterNo") == Get(master["chapter"][chapterId], "chapterNo") + 1);
				if (chapter.Value != null && Get(index["route"][charaId]["chapters"][chapter.Key], "progress") < 0)
				{
					Story(r, scope)["opened"][chapter.Key] = true;
					c["unlockChapterId"].AsArray().Add(int.Parse(chapter.Key));
					foreach (var first in mains.Where(e => (string)e["chapterId"] == chapter.Key && Get(e, "episodeNo") == 1)) Open(r, scope, index, first);
				}
			}
			foreach (var mini in master["episode"]["mini"]?.AsObject().Select(e => e.Value).Where(e => (string)e["mini"]["mainEpisodeId"] == id && group == "main") ?? new JsonNode[0])
				if (Open(r, scope, index, mini)) c["unlockMiniEpisodeId"].AsArray().Add(int.Parse((string)mini["episodeId"]));
			c["episodeId"] = id;
			c["charaId"] = charaId;
			c["chapterId"] = chapterId;
			c["beforeLove"] = before;
			c["afterLove"] = after;
			foreach (var name in new[] { "loveNormalThreshold", "loveHappyThreshold", "loveMax" }) c[name] = Get(route, name);
			c["currentLike"] = Get(EpisodeNode(index, group, id), "lastLike");
			c["chapterProgress"] = Get(Index(r, scope)["route"][charaId]["chapters"][chapterId], "progress");
			return reply;
		}

		/// <summary>The like given to the episode of the reading.</summary>
		static Reply StoryUpdateLike(Request r)
		{
			var reading = r.user["reading"];
			if (reading != null) SetEpisode(r, (string)reading["scope"], (string)reading["episodeGroup"], (string)reading["episodeId"], "lastLike", Get(r.param, "currentLike"));
			return Data("story_update_like", "episodeSessionId", "currentLike")(r);
		}

		// ---- work ----

		/// <summary>A stage takes one stamina (the client refuses to start with none) and the boost items used.</summary>
		static Reply PuzzleStart(Request r)
		{
			r.user["currentStamina"] = Get(r.user, "currentStamina") - 1;
			foreach (var id in r.param["boostItems"]?.AsArray() ?? new JsonArray()) Give(r.user, "boost_item", (string)id, -1);
			r.user["puzzles"] = Get(r.user, "puzzles") + 1;
			var reply = Data("puzzle_start", "boostItems")(r);
			reply.content["puzzleSessionId"] = "p" + Get(r.user, "puzzles");
			return reply;
		}

		/// <summary>An extension takes the rule's extendCost in diamonds.</summary>
		static Reply PuzzleExtend(Request r)
		{
			Give(r.user, "diamond", null, -Get(GameServer.ReadData("puzzle_start")["puzzleRule"], "extendCost"));
			return Data("puzzle_extend", "puzzleSessionId")(r);
		}

		/// <summary>The end answers the high score before this one (and keeps the higher), the rank of the rule's rank
		/// table the score reaches and its exp for the target (a level up at each needExp of the exp table), the
		/// release items held before, and adds the got items to the stock.</summary>
		static Reply PuzzleEnd(Request r)
		{
			var reply = Data("puzzle_end", "puzzleSessionId", "totalScore")(r);
			var c = reply.content;
			int score = Get(r.param, "totalScore");
			if (r.user["hiScore"] != null) c["hiScore"] = Get(r.user, "hiScore");
			r.user["hiScore"] = Math.Max(Get(c, "hiScore"), score);
			var ranks = GameServer.ReadData("puzzle_start")["puzzleRule"]["rankTable"].AsArray();
			var rank = ranks.LastOrDefault(t => Get(t, "score") <= score) ?? ranks[0];
			c["rank"] = (string)rank["rank"];
			var characters = Own(r.user, "character", "home_index", "character");
			string target = (string)r.user["targetCharaId"];
			var character = characters[target] ?? characters.AsObject().First().Value;
			var table = GameServer.ReadData("master")["exp"].AsArray().First(e => (string)e["expId"] == (string)character["expTableId"])["table"].AsArray();
			int exp = Get(character, "currentExp") + Get(rank, "gainExp");
			c["beforeExp"] = Get(character, "currentExp");
			c["afterExp"] = exp;
			c["expMaster"] = new JsonArray(table.Select(t => (JsonNode)new JsonObject { ["level"] = Get(t, "level"), ["exp"] = Get(t, "needExp") }).ToArray());
			character["currentExp"] = exp;
			character["puzzleLv"] = table.Where(t => Get(t, "needExp") <= exp).Max(t => Get(t, "level"));
			character["nextExp"] = table.Where(t => Get(t, "needExp") > exp).Select(t => Get(t, "needExp")).FirstOrDefault();
			c["beforeReleaseItems"] = new JsonArray(Own(r.user, "releaseItem", "home_index", "releaseItem").AsObject().Select(s => s.Value.DeepClone()).ToArray());
			foreach (var item in c["gotItems"].AsArray()) Give(r.user, Get(item, "type") == 1 ? "release_item" : "boost_item", (string)item["id"], Get(item, "num"));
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
