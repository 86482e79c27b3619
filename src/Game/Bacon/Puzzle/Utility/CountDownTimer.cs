/*
 * Counts down whole seconds on top of Timer. Each second of Time.deltaTime lowers the count and
 * reports it through countDown, and reaching zero stops the timer and calls countDownEnd.
 */
using UnityEngine;

namespace Game.Bacon.Puzzle.Utility
{
	public class CountDownTimer : Timer
	{
		public System.Action<int> countDownStart;
		public System.Action<int> countDown;
		public System.Action countDownEnd;

		int _currentCount;
		float _countStep = 1f;

		public CountDownTimer(float countDownTime) : base()
		{
			// Fractional seconds are dropped, so 5.9 counts down from 5.
			_currentCount = (int)countDownTime;
			_endTime = countDownTime;
		}

		public override void StartTimer ()
		{
			base.StartTimer ();

			if(this.countDownStart != null)
			{
				this.countDownStart(_currentCount);
			}
		}

		protected override void UpdateTimer ()
		{
			_startTime += Time.deltaTime;

			if(_startTime >= _countStep)
			{
				_currentCount--;
				_startTime = 0f;
				if(this.countDown != null)
				{
					this.countDown(_currentCount);
				}
			}

			if(_currentCount <= 0)
			{
				this.EndTimer();

				if(this.countDownEnd != null)
				{
					this.countDownEnd();
				}
			}
		}
	}
}
