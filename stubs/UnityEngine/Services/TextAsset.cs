// Stand-in for UnityEngine's TextAsset (Unity is not available here): the bytes of a text file that
// Resources.Load or an asset bundle gives, readable as UTF-8 text.
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] _bytes;
		string _text;

		public TextAsset(string name, byte[] bytes)
		{
			this.name = name;
			_bytes = bytes ?? new byte[0];
		}

		public byte[] bytes { get { return _bytes; } }

		/// <summary>The bytes as UTF-8, without a leading byte order mark.</summary>
		public string text
		{
			get
			{
				if (_text == null)
				{
					int skip = _bytes.Length >= 3 && _bytes[0] == 0xEF && _bytes[1] == 0xBB && _bytes[2] == 0xBF ? 3 : 0;
					_text = Encoding.UTF8.GetString(_bytes, skip, _bytes.Length - skip);
				}
				return _text;
			}
		}

		public override string ToString() { return text; }
	}
}
