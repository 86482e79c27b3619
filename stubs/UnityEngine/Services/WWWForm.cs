// Stand-in for UnityEngine's WWWForm (Unity is not available here): fields sent as an
// application/x-www-form-urlencoded body (UTF-8), with the header that says so.
using System.Collections.Generic;
using System.Net;
using System.Text;

namespace UnityEngine
{
	public class WWWForm
	{
		readonly StringBuilder _body = new StringBuilder();

		public void AddField(string fieldName, string value)
		{
			if (_body.Length > 0) _body.Append('&');
			_body.Append(WebUtility.UrlEncode(fieldName ?? string.Empty));
			_body.Append('=');
			_body.Append(WebUtility.UrlEncode(value ?? string.Empty));
		}

		/// <summary>A fresh dictionary each time, holding the Content-Type of the body.</summary>
		public Dictionary<string, string> headers
		{
			get
			{
				var h = new Dictionary<string, string>();
				h["Content-Type"] = "application/x-www-form-urlencoded";
				return h;
			}
		}

		/// <summary>The url-encoded body.</summary>
		public byte[] data
		{
			get { return Encoding.UTF8.GetBytes(_body.ToString()); }
		}
	}
}
