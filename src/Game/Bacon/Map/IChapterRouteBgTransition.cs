/*
 * Timed background transitions for a chapter route: neutral, focus, blur, show and hide.
 */
using UnityEngine;

namespace Game.Bacon.Map
{
	public interface IChapterRouteBgTransition
	{
		void NewtralTransition(float duration);
		void FocusTransition(float duration);
		void BlurTransition(float duration);
		void ShowTransition(float duration);
		void HideTransition(float duration);
	}
}
