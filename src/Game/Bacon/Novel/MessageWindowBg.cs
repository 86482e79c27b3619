/*
 * Makes child sprites twinkle. All start invisible and tween once up to alpha 0.5. Each frame
 * there is a 20% chance to restart one randomly chosen tween, but only if it is at zero.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Game.Bacon.Novel
{
	public class MessageWindowBg : MonoBehaviour
	{
		List<TweenAlpha> _tw;
		void Awake()
		{
			_tw = new List<TweenAlpha>(GetComponentsInChildren<TweenAlpha>());
			for(int i=0; i<_tw.Count; ++i)
			{
				_tw[i].GetComponent<UISprite>().alpha = 0.0f;
				_tw[i].style = UITweener.Style.Once;
				_tw[i].to = 0.5f;
			}
		}

		void Update()
		{
			if(Random.Range(0f, 1f)<0.2f)
			{
				int index = Random.Range(0, _tw.Count);
				if(_tw[index].value<=0f)
				{
					_tw[index].ResetToBeginning();
					_tw[index].PlayForward();
					_tw[index].duration=Random.Range(1f, 2f);
				}
			}
		}
	}
}
