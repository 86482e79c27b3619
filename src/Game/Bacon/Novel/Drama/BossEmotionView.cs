/*
 * An IEmotionView component that returns a name set in the Inspector and its own GameObject. Its
 * eye and mouth calls have no effect. Clone copies an actor's emotion by reading EmotionName from
 * views like this one.
 */
using System;
using Engine.Platform.Unity.NGUI;
using UnityEngine;

namespace Game.Bacon.Novel.Drama
{
	public class BossEmotionView : MonoBehaviour , IEmotionView
	{
		/// <summary>
		/// The name that the EmotionName property returns, set in the Inspector.
		/// </summary>
		[SerializeField] private string _emotionName;

		public void Init()
		{
			throw new NotImplementedException();
		}
		
		public void EyeOpen()
		{
		}

		public void EyeMiddle()
		{
		}

		public void EyeClose()
		{
		}

		public void EyeRandom()
		{
		}

		public void Eye( string eye )
		{
		}

		public void MouseOpen()
		{
		}

		public void MouseMiddle()
		{
		}

		public void MouseClose()
		{
		}

		public void MouseRandom()
		{
		}

		public void Mouse( string mouse )
		{
		}

		public string type
		{
			get
			{
				throw new NotImplementedException();
			}
		}

		public Color color
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public string currentEye
		{
			get
			{
				throw new NotImplementedException();
			}
		}

		public string currentMouse
		{
			get
			{
				throw new NotImplementedException();
			}
		}

		public string EmotionName
		{
			get
			{
				return _emotionName;
			}
		}

		/// <summary>
		/// The explicit interface implementation exposes the component's own GameObject through
		/// IEmotionView.
		/// </summary>
		GameObject IEmotionView.gameObject
		{
			get
			{
				return this.gameObject;
			}
		}
	}
}
