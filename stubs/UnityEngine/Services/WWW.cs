// Stand-in for UnityEngine's WWW (Unity is not available here): a real download. http(s) URLs go
// through one shared HttpClient (POST when post data is given, GET otherwise, with the given
// headers); file:// URLs and plain paths are read from disk. The work runs on the thread pool from
// the constructor; isDone turns true only after every result field is filled. A coroutine that
// yields a WWW waits until it is done (keepWaiting). Errors read as on the device: "404 Not Found"
// for an HTTP status of 400 or more, "couldn't connect to host" when the server cannot be reached.
// responseHeaders has upper-case keys plus "STATUS" ("HTTP/1.1 200 OK"); a header sent twice keeps
// its last value. There is no bundle cache: LoadFromCacheOrDownload always downloads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient s_client = new HttpClient(new SocketsHttpHandler
		{
			UseCookies = false,          // the game sends its own COOKIE header
			AllowAutoRedirect = true,
			AutomaticDecompression = DecompressionMethods.All,
		})
		{
			Timeout = Timeout.InfiniteTimeSpan,   // the game times out itself (and calls Dispose)
		};

		readonly string _url;
		readonly CancellationTokenSource _cancel = new CancellationTokenSource();
		readonly object _lock = new object();

		volatile bool _isDone;
		volatile float _progress;
		int _finished;     // 1 once the result is set (Interlocked)
		string _error;
		byte[] _bytes = new byte[0];
		Dictionary<string, string> _responseHeaders = new Dictionary<string, string>();
		string _text;
		AssetBundle _assetBundle;
		Texture2D _texture;

		public WWW(string url) : this(url, null, null) { }

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			_url = url;
			var sendHeaders = headers == null ? null : new Dictionary<string, string>(headers);
			var token = _cancel.Token;
			Task.Run(() => Run(postData, sendHeaders, token));
		}

		public static WWW LoadFromCacheOrDownload(string url, Hash128 hash)
		{
			return new WWW(url);
		}

		/// <summary>Form-encodes text for a URL (UTF-8, space as '+').</summary>
		public static string EscapeURL(string s)
		{
			return s == null ? null : WebUtility.UrlEncode(s);
		}

		public override bool keepWaiting { get { return !_isDone; } }

		public bool isDone { get { return _isDone; } }
		public float progress { get { return _isDone ? 1f : _progress; } }
		public string url { get { return _url; } }

		/// <summary>Null while loading and on success.</summary>
		public string error { get { return _isDone ? _error : null; } }

		public byte[] bytes { get { return _isDone ? _bytes : new byte[0]; } }

		/// <summary>The body as UTF-8 text (without a byte order mark); empty while loading.</summary>
		public string text
		{
			get
			{
				if (!_isDone) return string.Empty;
				lock (_lock)
				{
					if (_text == null)
					{
						int skip = _bytes.Length >= 3 && _bytes[0] == 0xEF && _bytes[1] == 0xBB && _bytes[2] == 0xBF ? 3 : 0;
						_text = Encoding.UTF8.GetString(_bytes, skip, _bytes.Length - skip);
					}
					return _text;
				}
			}
		}

		public Dictionary<string, string> responseHeaders
		{
			get { return _isDone ? _responseHeaders : new Dictionary<string, string>(); }
		}

		/// <summary>Images are not decoded here: a blank texture named after the URL's file.</summary>
		public Texture2D texture
		{
			get
			{
				if (_texture == null)
				{
					_texture = (Texture2D)BlankAssets.Make(typeof(Texture2D), BlankAssets.FileName(_url, true));
				}
				return _texture;
			}
		}

		/// <summary>Sound is not decoded here: a blank clip named after the URL's file.</summary>
		public AudioClip GetAudioClip(bool threeD, bool stream)
		{
			return (AudioClip)BlankAssets.Make(typeof(AudioClip), BlankAssets.FileName(_url, true));
		}

		/// <summary>The bundle made of the downloaded bytes; null while loading or after an error.</summary>
		public AssetBundle assetBundle
		{
			get
			{
				if (!_isDone || _error != null) return null;
				if (_assetBundle == null) _assetBundle = new AssetBundle(_url, _bytes);
				return _assetBundle;
			}
		}

		/// <summary>Stops a download still running (it then ends with an error) and frees it.</summary>
		public void Dispose()
		{
			if (_isDone) return;
			_cancel.Cancel();
			Finish("request aborted", null, null);
		}

		// ---- the download (thread pool) ----

		void Finish(string error, byte[] body, Dictionary<string, string> headers)
		{
			if (Interlocked.Exchange(ref _finished, 1) != 0) return;
			_error = error;
			if (body != null) _bytes = body;
			if (headers != null) _responseHeaders = headers;
			_progress = 1f;
			_isDone = true;
		}

		async Task Run(byte[] postData, Dictionary<string, string> headers, CancellationToken token)
		{
			try
			{
				string path = LocalPath(_url);
				if (path != null)
				{
					ReadFile(path);
					return;
				}
				await Download(postData, headers, token).ConfigureAwait(false);
			}
			catch (OperationCanceledException)
			{
				Finish("request aborted", null, null);
			}
			catch (Exception e)
			{
				Finish(e.Message, null, null);
			}
		}

		/// <summary>The disk path of a file:// URL or a plain path; null for a network URL.</summary>
		static string LocalPath(string url)
		{
			if (url == null) return null;
			if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				string rest = url.Substring("file://".Length);
				int q = rest.IndexOf('?');
				if (q >= 0) rest = rest.Substring(0, q);
				return Uri.UnescapeDataString(rest);
			}
			int colon = url.IndexOf("://", StringComparison.Ordinal);
			return colon < 0 ? url : null;
		}

		void ReadFile(string path)
		{
			if (!File.Exists(path))
			{
				Finish("couldn't open file " + path, null, null);
				return;
			}
			Finish(null, File.ReadAllBytes(path), null);
		}

		async Task Download(byte[] postData, Dictionary<string, string> headers, CancellationToken token)
		{
			using (var request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, _url))
			{
				if (postData != null)
				{
					request.Content = new ByteArrayContent(postData);
					request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
				}
				if (headers != null)
				{
					foreach (var h in headers)
					{
						if (h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
						{
							if (request.Content == null || h.Key.Equals("Content-Length", StringComparison.OrdinalIgnoreCase)) continue;
							request.Content.Headers.Remove(h.Key);
							request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
						else
						{
							request.Headers.Remove(h.Key);
							request.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
					}
				}

				HttpResponseMessage response;
				try
				{
					response = await s_client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, token).ConfigureAwait(false);
				}
				catch (HttpRequestException e)
				{
					Finish("couldn't connect to host (" + e.Message + ")", null, null);
					return;
				}

				using (response)
				{
					var received = new Dictionary<string, string>();
					int code = (int)response.StatusCode;
					received["STATUS"] = "HTTP/" + response.Version.Major + "." + response.Version.Minor + " " + code + " " + response.ReasonPhrase;
					foreach (var h in response.Headers) received[h.Key.ToUpperInvariant()] = Last(h.Value);
					foreach (var h in response.Content.Headers) received[h.Key.ToUpperInvariant()] = Last(h.Value);

					long? length = response.Content.Headers.ContentLength;
					var body = new MemoryStream();
					using (var stream = await response.Content.ReadAsStreamAsync(token).ConfigureAwait(false))
					{
						var buffer = new byte[16384];
						int n;
						while ((n = await stream.ReadAsync(buffer, 0, buffer.Length, token).ConfigureAwait(false)) > 0)
						{
							body.Write(buffer, 0, n);
							_progress = length.HasValue && length.Value > 0
								? Math.Min(0.99f, (float)body.Length / length.Value)
								: 0.99f * body.Length / (body.Length + 65536f);
						}
					}
					string error = code >= 400 ? code + " " + response.ReasonPhrase : null;
					Finish(error, body.ToArray(), received);
				}
			}
		}

		static string Last(IEnumerable<string> values)
		{
			string last = string.Empty;
			foreach (var v in values) last = v;
			return last;
		}
	}
}
