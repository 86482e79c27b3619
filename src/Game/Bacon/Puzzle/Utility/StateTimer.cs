/*
 * Steps through a list of stage states in order, firing stateStart for the first, stateChange at
 * each boundary and stateEnd after the last. _stateTime holds the cumulative end of the current
 * state, while _startTime holds total elapsed time. So states of 30 and 20 seconds change at 30
 * and end at 50.
 */
using UnityEngine;
using System.Collections.Generic;
using Game.Bacon.Puzzle.Model;

namespace Game.Bacon.Puzzle.Utility
{
	public class StateTimer : Timer
	{
		List<StageStateModel> _stateList;
		int _currentIndex;

		float _stateTime;

		public System.Action<StageStateModel> stateStart;
		public System.Action<StageStateModel> stateChange;
		public System.Action stateEnd;

		public StateTimer(List<StageStateModel> stateList) : base()
		{
			_stateList = stateList;
		}

		public override void StartTimer ()
		{
			_startTime = 0f;
			_stateTime = 0;
			_currentIndex = 0;

			_isRunning = true;

			StageStateModel state = this.CurrentState ();
			if (state != null) {
				// An empty list leaves _stateTime at zero, so the first Update ends the timer, and
				// stateStart still receives null.
				_stateTime += state.second;
			} else {
				Debug.LogWarning ("No State.");
			}
			if (this.stateStart != null) {
				this.stateStart (state);
			}
		}

		protected override void UpdateTimer ()
		{
			_startTime += Time.deltaTime;

			// At most one state boundary is handled per frame, even if a long frame passes
			// several.
			if (_startTime >= _stateTime) {
				_currentIndex++;

				var state = this.CurrentState();

				if (state == null) {
					EndState ();
				} else {
					ChangeState (state);

					if (this.stateChange != null) {
						this.stateChange (this.CurrentState ());
					}
				}
			}
		}

		private void ChangeState (StageStateModel state)
		{
			if (state == null)
			{
				return;
			}

			_stateTime += state.second;
		}

		private void EndState ()
		{
			this.EndTimer ();

			_currentIndex = 0;

			if(this.stateEnd != null)
			{
				this.stateEnd();
			}
		}

		public void AddState(StageStateModel state)
		{
			if(!_stateList.Contains(state))
			{
				_stateList.Add(state);
			}
		}

		public StageStateModel GetState(int index)
		{
			if(index < 0 || index >= _stateList.Count)
			{
				return null;
			}

			return _stateList[index];
		}

		public StageStateModel NextState()
		{
			int index = _currentIndex + 1;
			return this.GetState(index);
		}

		public StageStateModel CurrentState()
		{
			return this.GetState(_currentIndex);
		}
	}
}
