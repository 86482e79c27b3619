/*
 * Types text into the UILabel one character at a time and shows a few random characters ahead of
 * the typed part. Set restarts the effect, Update advances _progress by time, and Apply rebuilds
 * the label from it. OnDisable shows the full text if typing stops partway.
 */
namespace Engine.Platform.Unity.NGUI {
	using System.Text;
	using UnityEngine;

	/// <summary>
	/// 同じ GameObject の UILabel に文字を先頭から一文字ずつ打ち出す。
	/// 打ち出し位置の先の数文字はランダムな文字で埋め、確定すると本来の文字に置き換わる。
	/// </summary>
	public class RandomTyping : MonoBehaviour {
		/// <summary>
		/// 一秒あたりに確定する文字数
		/// </summary>
		public float charactersPerSecond = 40.0f;

		/// <summary>
		/// 確定前にランダムな文字で見せる文字数
		/// </summary>
		public int randomLength = 3;

		/// <summary>
		/// ランダム表示に使う文字
		/// </summary>
		public string randomCharacters = "アイウエオカキクケコサシスセソタチツテトナニヌネノABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";

		private UILabel _label;
		private string _text = string.Empty;
		private float _progress;
		private bool _typing;

		/// <summary>
		/// text の打ち出しを最初から始める。動いていない（非アクティブの）ときはそのまま全文を表示する。
		/// </summary>
		public void Set(string text) {
			_label = GetComponent<UILabel>();
			_text = text ?? string.Empty;
			_progress = 0.0f;
			// An inactive or disabled component gets no Update, so the whole text is shown at
			// once.
			_typing = enabled && gameObject.activeInHierarchy;
			if (!_typing) {
				_progress = _text.Length;
			}
			Apply();
		}

		void OnDisable() {
			// 途中で止まったら全文を出しておく
			if (_typing) {
				_progress = _text.Length;
				Apply();
			}
		}

		void Update() {
			if (!_typing) {
				return;
			}
			_progress += Time.deltaTime * charactersPerSecond;
			Apply();
		}

		private void Apply() {
			if (null == _label) {
				// Without a label, typing stops so that Update does no further work.
				_typing = false;
				return;
			}

			// At 40 characters per second, 0.1 s gives _progress 4, so four characters are fixed.
			int fixedCount = Mathf.Min(_text.Length, Mathf.FloorToInt(_progress));
			if (_text.Length <= fixedCount) {
				_label.text = _text;
				_typing = false;
				return;
			}

			// The builder starts with the first fixedCount characters of _text.
			var builder = new StringBuilder(_text, 0, fixedCount, _text.Length);
			// For a text of length 10 with 8 characters fixed and randomLength 3, end is 10, so
			// only 2 random characters are shown.
			int end = Mathf.Min(_text.Length, fixedCount + randomLength);
			for (int i = fixedCount; i < end; ++i) {
				char c = _text[i];
				// 改行と空白はそのまま残して行の形を崩さない
				if (char.IsWhiteSpace(c) || 0 == randomCharacters.Length) {
					builder.Append(c);
				} else {
					builder.Append(randomCharacters[Random.Range(0, randomCharacters.Length)]);
				}
			}
			_label.text = builder.ToString();
		}
	}
}
