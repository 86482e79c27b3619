/*
 * Counts elapsed seconds from Time.deltaTime while running, and on reaching _endTime stops and
 * calls endTimer. Despite its name, _startTime holds the elapsed time. Subclasses replace
 * UpdateTimer and call EndTimer to stop.
 */
using UnityEngine;

namespace Game.Bacon.Puzzle.Utility
{
	public class Timer
	{
		public System.Action startTimer;
		public System.Action endTimer;
	
		protected float _endTime = 60f;
		protected bool _isRunning = false;
		protected float _startTime;

		public Timer()
		{
		}

		public Timer(float endTime)
		{
			_endTime = endTime;
		}

		public float currentTime
		{
			get
			{
				return _startTime;
			}
		}

		public float endTime
		{
			get
			{
				return _endTime;
			}
			set
			{
				_endTime = value;
			}
		}

		public bool isRunning
		{
			get
			{
				return _isRunning;
			}
		}

		/// <summary>
		/// Stopping only clears the running flag; endTimer is not called.
		/// </summary>
		public virtual void StopTimer ()
		{
			this.EndTimer ();
		}

		public void PauseTimer ()
		{
			_isRunning = false;
		}

		/// <summary>
		/// Only sets the flag, so a timer that was never started begins ticking from its current
		/// elapsed time.
		/// </summary>
		public void ResumeTimer ()
		{
			_isRunning = true;
		}

		public virtual void Update ()
		{
			if(isRunning)
			{
                this.UpdateTimer();
            }
		}

		public virtual void StartTimer ()
		{
			_startTime = 0f;

			_isRunning = true;

            if (this.startTimer != null)
            {
                this.startTimer();
            }
        }
		
		protected virtual void UpdateTimer ()
		{
			_startTime += Time.deltaTime;

			if(_startTime >= _endTime)
			{
				this.EndTimer();

				if(this.endTimer != null)
				{
					this.endTimer();
				}
			}
		}
		
		protected void EndTimer ()
		{
			_isRunning = false;
		}
	}
}
