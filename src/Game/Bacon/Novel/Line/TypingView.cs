/*
 * Types out a message into a label, one character every charSec, reading inline tokens as it goes.
 * When typing ends, it lights the send button and listens for its own tap. Send passes the typed
 * text to the callback stored by Typing, clears the label and disables sending again. Instant
 * skips the typing and calls the callback at once.
 */
using UnityEngine;
using System.Collections;
using Engine.Platform.Unity.NGUI;
using DG.Tweening;
using Engine.Platform.Unity;

namespace Game.Bacon.Novel.Line
{
	public class TypingView : InteractionView
	{
		[SerializeField]private UILabel typingLabel;
		[SerializeField]private UISprite button;
		[SerializeField]private float waitSec;
		[SerializeField]private float charSec;

		private bool _sendEnable = false;

		public void Typing(string message, System.Action<string> onsend)
		{
			StartCoroutine(TypingRoutine(message));
			_onSend = onsend;
		}

		public void Instant(string message, System.Action<string> onsend)
		{
			typingLabel.text = string.Empty;
			onsend(message);
		}

		private IEnumerator TypingRoutine(string message)
		{
			string buff = string.Empty;
			while (0 < message.Length)
			{
				var ch = message[0];
				message = message.Substring(1);
				// "$w" pauses for waitSec and "$b" drops the last two buffered characters. Any
				// other letter after "$", or a "$" at the end, throws.
				if (ch == '$')
				{
					if (0 < message.Length)
					{
						ch = message[0];
						message = message.Substring(1);
						if ('w' == ch)
						{
							yield return new WaitForSeconds(waitSec);
						}
						else if ('b' == ch)
						{
							buff = buff.Substring(0, buff.Length - 2);
						}
						else
						{
							throw new UnityException("invalid token $");
						}
					}
					else
					{
						throw new UnityException("invalid token $");
					}
				}
				else
				{
					buff += ch;
				}
				typingLabel.text = buff;
				if (0.0f < charSec)
				{
					yield return new WaitForSeconds(charSec);
				}
			}

			button.color = Color.white;
			_sendEnable = true;

			// Taps are accepted only from here on; Send unsubscribes, so each typed message is
			// sent once.
			tappedAction += Send;
		}

		/// <summary>
		/// Calls made before typing ends, such as the forwarded whole-screen tap, return without
		/// doing anything.
		/// </summary>
		public void Send(Object obj)
		{
			if (!_sendEnable)
			{
				return;
			}
			tappedAction -= Send;
			
			_sendEnable = false;
			button.color = Color.gray;
			_onSend(typingLabel.text);
			typingLabel.text = string.Empty;
		}

		System.Action<string> _onSend;
	}
}
