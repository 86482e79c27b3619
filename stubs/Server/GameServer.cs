// Stand-in for the game's server and asset server (neither is available here): an HTTP server on
// 127.0.0.1 at a free port. It answers the api paths of src/Resources/Config/ModelSuite.json in the
// shape ModelSuite reads ({"status", "content", "user", "message"} with the X_RESOURCE_VERSION and
// X_MASTER_VERSION headers, SET-COOKIE on login) and serves the asset folders, all by the routing
// table and the data files of Routes.cs. It keeps no game rules beyond what lets the client's code
// run: users (by uuid, kept in a file when one is given) and sessions, and the data files.
// Hook for tests: AnswerNext makes the next answer to a path a given status or a time-out.
// The users' own state (counters, stock, presents, story progress, the story in reading) lives in their
// records (see Routes.cs); each api answer with a user counts its stamina first and saves the users after.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Web;

namespace StandIn.Server
{
	public sealed class GameServer : IDisposable
	{
		/// <summary>Given to AnswerNext: the next request to the path gets no answer, so the client times out.</summary>
		public const int TimeOut = 0;

		/// <summary>"http://127.0.0.1:PORT/": the asset URL; the api lies under "api/".</summary>
		public readonly string baseUrl;
		public string masterVersion = "1";
		public string resourceVersion = "1";
		/// <summary>One line a request so far: method, path with query, and the decoded form body.</summary>
		public string[] log { get { lock (_lock) return _log.ToArray(); } }

		internal static readonly string dataPath = Path.Combine(AppContext.BaseDirectory, "ServerData");

		readonly HttpListener _listener;
		readonly string _usersFile;
		readonly JsonObject _users;                                   // uuid -> user
		readonly Dictionary<string, string> _sessions = new Dictionary<string, string>();  // sid -> uuid
		readonly Dictionary<string, string> _tokens = new Dictionary<string, string>();    // uuid -> one-time token
		readonly HashSet<string> _asked = new HashSet<string>();                            // sid + path
		readonly Dictionary<string, KeyValuePair<int, string>> _next = new Dictionary<string, KeyValuePair<int, string>>();
		readonly List<HttpListenerContext> _held = new List<HttpListenerContext>();
		readonly List<string> _log = new List<string>();
		readonly object _lock = new object();

		/// <summary>Starts listening. usersFile keeps the users between runs (null: in memory only).</summary>
		public GameServer(string usersFile = null)
		{
			_usersFile = usersFile;
			_users = usersFile != null && File.Exists(usersFile) ? JsonNode.Parse(File.ReadAllText(usersFile)).AsObject() : new JsonObject();
			for (int attempt = 0; ; attempt++)
			{
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				int port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
				_listener = new HttpListener();
				_listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
				try { _listener.Start(); }
				catch (HttpListenerException) when (attempt < 10) { continue; }
				baseUrl = "http://127.0.0.1:" + port + "/";
				break;
			}
			var thread = new Thread(Listen) { IsBackground = true, Name = "GameServer" };
			thread.Start();
		}

		/// <summary>The next request to path ("api/home/index") is answered with status and message instead (a
		/// success status 1xxxx keeps the usual content), or not at all for TimeOut.</summary>
		public void AnswerNext(string path, int status, string message = null)
		{
			lock (_lock) _next[path] = new KeyValuePair<int, string>(status, message);
		}

		public void Dispose()
		{
			try { _listener.Stop(); } catch (ObjectDisposedException) { }
			lock (_lock) foreach (var held in _held) held.Response.Abort();
		}

		void Listen()
		{
			while (true)
			{
				HttpListenerContext context;
				try { context = _listener.GetContext(); }
				catch (Exception) { return; }
				ThreadPool.QueueUserWorkItem(_ => Handle(context));
			}
		}

		void Handle(HttpListenerContext context)
		{
			var response = context.Response;
			try
			{
				var request = Read(context.Request);
				KeyValuePair<int, string> forced;
				bool isForced;
				lock (_lock)
				{
					_log.Add(request.method + " " + context.Request.Url.PathAndQuery + (request.form == null ? "" : " " + request.form));
					isForced = _next.TryGetValue(request.path, out forced);
					if (isForced) _next.Remove(request.path);
					if (isForced && forced.Key == TimeOut) { _held.Add(context); return; }
				}
				Route route = Routes.Find(request);
				if (route == null) { Send(response, 404, "text/plain", new byte[0]); return; }
				if (route.method != null && route.method != request.method) { Send(response, 405, "text/plain", new byte[0]); return; }
				if (!route.api) { var file = route.handler(request); Send(response, file.http, "application/octet-stream", file.body); return; }
				Reply reply;
				var json = new JsonObject();
				lock (_lock)
				{
					if (request.user != null) Routes.CountStamina(request.user);
					reply = isForced && forced.Key / 10000 != 1 ? Reply.Status(forced.Key, forced.Value)
						: route.needsUser && request.user == null ? Reply.Status(40000, "ログインしていません。")
						: route.handler(request);
					if (request.user != null) { Routes.CountStamina(request.user); Save(); }
					json["user"] = request.user == null ? null : UserModel(request.user);
				}
				if (isForced) reply.status = forced.Key;

				response.Headers["X_RESOURCE_VERSION"] = resourceVersion;
				response.Headers["X_MASTER_VERSION"] = masterVersion;
				if (reply.session != null) response.Headers["Set-Cookie"] = "sid=" + reply.session + "; Path=/; HttpOnly";
				json["status"] = reply.status;
				json["content"] = reply.content ?? new JsonObject();
				if (reply.message != null) json["message"] = reply.message;
				Send(response, 200, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(json.ToJsonString()));
			}
			catch (Exception e)
			{
				Console.WriteLine("[server] " + e);
				try { Send(response, 500, "text/plain", Encoding.UTF8.GetBytes(e.Message)); } catch (Exception) { }
			}
		}

		static void Send(HttpListenerResponse response, int code, string type, byte[] body)
		{
			response.StatusCode = code;
			response.ContentType = type;
			response.ContentLength64 = body.Length;
			response.OutputStream.Write(body, 0, body.Length);
			response.Close();
		}

		/// <summary>Path, query, the POST form's "request" JSON as param, and the session's user.</summary>
		Request Read(HttpListenerRequest http)
		{
			var request = new Request { server = this, method = http.HttpMethod, path = http.Url.AbsolutePath.TrimStart('/') };
			request.query = HttpUtility.ParseQueryString(http.Url.Query);
			if (http.HasEntityBody)
			{
				string body;
				using (var reader = new StreamReader(http.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
				request.form = HttpUtility.UrlDecode(body);
				string json = HttpUtility.ParseQueryString(body)["request"];
				if (json != null) request.param = JsonNode.Parse(json) as JsonObject;
			}
			if (request.param == null) request.param = new JsonObject();
			string cookie = http.Headers["Cookie"];
			if (cookie != null)
				foreach (var part in cookie.Split(';'))
				{
					var pair = part.Trim();
					if (pair.StartsWith("sid=", StringComparison.Ordinal))
						lock (_lock) if (_sessions.TryGetValue(pair.Substring(4), out request.uuid)) request.session = pair.Substring(4);
				}
			if (request.uuid != null) request.user = User(request.uuid);
			return request;
		}

		/// <summary>The fields of the user record that Data/api/user.json names (the client's UserModel).</summary>
		static JsonObject UserModel(JsonObject user)
		{
			var model = new JsonObject();
			foreach (var field in ReadData("user").AsObject()) model[field.Key] = user[field.Key]?.DeepClone();
			return model;
		}

		// ---- users and sessions ----

		internal JsonObject User(string uuid)
		{
			lock (_lock) return _users[uuid] as JsonObject;
		}

		/// <summary>The uuid of the first user the test accepts, or null.</summary>
		internal string FindUser(Func<JsonObject, bool> test)
		{
			lock (_lock)
				foreach (var pair in _users)
					if (test(pair.Value.AsObject())) return pair.Key;
			return null;
		}

		/// <summary>The user of uuid `from` becomes the user of uuid `to` (a data transfer).</summary>
		internal void MoveUser(string from, string to)
		{
			lock (_lock)
			{
				var user = _users[from];
				_users.Remove(from);
				_users[to] = user;
			}
			Save();
		}

		/// <summary>Writes the users to the file (when one is given).</summary>
		internal void Save()
		{
			lock (_lock) if (_usersFile != null) File.WriteAllText(_usersFile, _users.ToJsonString());
		}

		/// <summary>A new session for the user; its id goes into the SET-COOKIE header.</summary>
		internal string OpenSession(string uuid)
		{
			string sid = Guid.NewGuid().ToString("N");
			lock (_lock) _sessions[sid] = uuid;
			return sid;
		}

		/// <summary>True the first time the session asks for the path.</summary>
		internal bool FirstOfSession(string session, string path)
		{
			lock (_lock) return _asked.Add(session + " " + path);
		}

		internal string IssueToken(string uuid)
		{
			string token = Guid.NewGuid().ToString("N");
			lock (_lock) _tokens[uuid] = token;
			return token;
		}

		/// <summary>Creates the user from Data/user.json when the token is the one issued to the uuid (used once).</summary>
		internal JsonObject CreateUser(string uuid, string token)
		{
			lock (_lock)
			{
				string issued;
				if (uuid == null || !_tokens.TryGetValue(uuid, out issued) || issued != token) return null;
				_tokens.Remove(uuid);
				var user = ReadData("user").AsObject();
				user["id"] = (1000 + _users.Count + 1).ToString();
				user["userCode"] = Math.Abs(uuid.GetHashCode() % 100000000).ToString("00000000");
				user["transferCode"] = Guid.NewGuid().ToString("N").Substring(0, 10);
				_users[uuid] = user;
				if (_usersFile != null) File.WriteAllText(_usersFile, _users.ToJsonString());
				return user;
			}
		}

		internal static JsonNode ReadData(string name)
		{
			return JsonNode.Parse(File.ReadAllText(Path.Combine(dataPath, "api", name + ".json")));
		}
	}

	/// <summary>What the server read from one request.</summary>
	internal sealed class Request
	{
		public GameServer server;
		public string method, path, form;
		public NameValueCollection query;
		public JsonObject param;          // the POST "request" JSON and the path's {placeholders}
		public string session, uuid;      // of the request's cookie; uuid also set by login
		public JsonObject user;
	}

	/// <summary>An api answer (status, content, message, a new session) or a file (http code, body).</summary>
	internal sealed class Reply
	{
		public int status = 10000;
		public JsonNode content;
		public string message;
		public string session;
		public int http = 200;
		public byte[] body = new byte[0];

		public static Reply Status(int status, string message)
		{
			return new Reply { status = status, message = message ?? (status == 20000 ? "ただいまメンテナンス中です。" : "エラーが発生しました。") };
		}
	}
}
