// Stand-in for Prime31's Utils.logObject: writes an object to the log, a collection item by item.
using System.Collections;
using System.Text;
using UnityEngine;

namespace Prime31
{
	/// <summary>
	/// Logs an object as one line, nesting dictionaries as {key: value} and other non-string
	/// collections as [a, b].
	/// </summary>
	public static class Utils
	{
		public static void logObject(object obj)
		{
			Debug.Log(Describe(obj));
		}

		private static string Describe(object obj)
		{
			if (obj == null) return "null";
			if (obj is string) return (string)obj;
			var dict = obj as IDictionary;
			if (dict != null)
			{
				var sb = new StringBuilder("{");
				bool first = true;
				foreach (DictionaryEntry e in dict)
				{
					if (!first) sb.Append(", ");
					first = false;
					sb.Append(Describe(e.Key)).Append(": ").Append(Describe(e.Value));
				}
				return sb.Append("}").ToString();
			}
			var list = obj as IEnumerable;
			if (list != null)
			{
				var sb = new StringBuilder("[");
				bool first = true;
				foreach (object o in list)
				{
					if (!first) sb.Append(", ");
					first = false;
					sb.Append(Describe(o));
				}
				return sb.Append("]").ToString();
			}
			return obj.ToString();
		}
	}
}
