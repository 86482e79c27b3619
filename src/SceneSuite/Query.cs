/*
 * Parses an ampersand-separated key=value string into a dictionary and carries an optional extra
 * object alongside it. Equality and cloning work on the parsed pairs, not on the raw text.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace SceneSuite
{
	public class Query
	{
		private string _rawData;
		private Dictionary<string, string> _keyValues;
		private object _extraObject;

		public Query (string rawData, object extraObject = null)
		{
			this._rawData = rawData;
			string[] keyValueRawData = rawData.Split ('&');
			this._keyValues = new Dictionary<string, string> ();
			foreach (string keyValueRawDatum in keyValueRawData) {
				if (string.Empty == keyValueRawDatum) continue;
				// Pairs that do not split into exactly two parts are dropped, so "a" and "a=b=c"
				// are ignored; a repeated key makes Add throw.
				string[] keyValueData = keyValueRawDatum.Split ('=');
				if (keyValueData.Length == 2) {
					this._keyValues.Add (keyValueData [0], keyValueData [1]);
				}
			}

			this._extraObject = extraObject;
		}

		public string rawData {
			get { return this._rawData; }
		}

		public Dictionary<string, string> keyValues {
			get { return this._keyValues; }
		}

		public object extraObject {
			get { return this._extraObject; }
		}

		public void SetExtraObject (object value)
		{
			this._extraObject = value;
		}
		public string GetValue (string key)
		{
			if (!this._keyValues.ContainsKey (key)) {
				return null;
			} else {
				return this._keyValues [key];
			}
		}

		/// <summary>
		/// Compares only the key/value pairs, ignoring their order, the raw text and the extra
		/// object.
		/// </summary>
		public bool Equals (Query query)
		{
			if (this._keyValues.Count == 0 && query._keyValues.Count == 0) {
				return true;
			} else {
				if (this._keyValues.Count != query._keyValues.Count) {
					return false;
				}
				foreach (KeyValuePair<string, string> pair in this._keyValues) {
					string value;
					if (!query._keyValues.TryGetValue (pair.Key, out value) || value != pair.Value) {
						return false;
					}
				}
				return true;
			}
		}

		public Query Clone ()
		{
			// The clone's raw text is the rebuilt string, and the clone holds the same extra
			// object reference.
			Query q = new Query (this.ToString (), this._extraObject);
			return q;
		}

		public override string ToString ()
		{
			string queryString = string.Empty;
			foreach (string key in this.keyValues.Keys) {
				queryString += "&" + key + "=" + this.keyValues [key];
			} 
			// Drops the leading "&", turning "&x=1&y=2" into "x=1&y=2"; pair order follows
			// dictionary enumeration.
			if (queryString.Length > 0) {
				queryString = queryString.Substring (1);
			}

			return queryString;
		}
	}
}
