/*
 * Coordinates every timer of a puzzle round and turns their callbacks into one Event stream
 * delivered through timerAction. Create copies the rule settings, and Init builds the sub-timers
 * and wires each callback to a handler here that updates local state and raises the matching
 * Event. The owner must call Update each frame. Update ticks the sub-timers only while the round
 * runs, and starts the closing countdown once the remaining non-extension time falls to the
 * countdown length. Combo updates drive fever: enough combos since the last fever end or combo end
 * start the fever timer.
 */
using UnityEngine;
using System.Collections.Generic;
using Game.Bacon.Puzzle.Model;

namespace Game.Bacon.Puzzle.Utility
{
	public class PuzzleTimer
	{
        /// <summary>
        /// Events passed to timerAction; ExtraState raises StateChange directly, without any state
        /// moving.
        /// </summary>
        public enum Event
        {
			PuzzleStart,
            PuzzleEnd,
            FeverStart,
            FeverEnd,
            HintStart,
            HintEnd,
			ComboStart,
			ComboUpdate,
            ComboEnd,
			StateStart,
			StateChange,
            StateExtend,
			StateEnd,
            DrinkUpdate,
            DrinkFull,
            CountDownStart,
            CountDown,
            CountDownEnd,
        }	

		Timer _puzzleTimer;
		Timer _feverTimer;
		Timer _hintTimer;

		StateTimer _stateTimer;
		ComboTimer _comboTimer;
		CountDownTimer _countDownTimer;

		EnergyDrink _energyDrink;
		List<StageStateModel> _stateList;

		StageStateModel _currentState;

		/// <summary>
		/// Defaults that hold only until Create runs. Init then replaces _puzzleTime with the sum
		/// of the state durations, and _hintTime is never taken from the rule.
		/// </summary>
		float _puzzleTime = 60f;
		float _comboTime = 2f;
		float _countDownTime = 5f;
		float _feverTime = 5f;
		float _hintTime = 3f;
		/// <summary>
		/// Combos needed beyond _lastCombo to start fever.
		/// </summary>
		int _feverNum = 5;
		int _energyMax = 60;

		/// <summary>
		/// Combo count recorded at the last fever end or combo end; fever progress is measured from
		/// it.
		/// </summary>
		int _lastCombo = 0;

		bool _isRunning = false;
		bool _isFeverTime = false;
        /// <summary>
        /// Set once the closing countdown has been triggered, so Update starts it only one time.
        /// </summary>
        bool _duringCountdown = false;

        bool _feverEnabled = true;
        bool _countdownEnabled = true;

        /// <summary>
        /// Total seconds of states flagged extend; baseTime subtracts it from the full time.
        /// </summary>
        float _extendTime;

        public System.Action<PuzzleTimer, Event> timerAction;

        public PuzzleTimer()
		{
		}

        public static PuzzleTimer Create(PuzzleRuleModel puzzleRule)
        {
            PuzzleTimer timer = new PuzzleTimer();

            // The rule and its state list must be non-null, since Init iterates the list.
            // timeLimit is copied here but Init overwrites it.
            timer._stateList = puzzleRule.GetStateList();
			timer._puzzleTime = puzzleRule.timeLimit;
			timer._comboTime = puzzleRule.comboTime;
			timer._countDownTime = puzzleRule.countDownTime;

			timer._feverTime = puzzleRule.feverTime;
			timer._feverNum = puzzleRule.feverComboCount;
			timer._energyMax = puzzleRule.energyMax;

			timer.Init ();

            return timer;
        }

		private void Init ()
		{
            float totalTime = 0f;
            float extendTime = 0f;

            // Example: states of 30, 20 and 10 seconds, with only the last flagged extend, give
            // _puzzleTime 60 and _extendTime 10, so baseTime is 50.
            for (int i = 0; i < _stateList.Count; i++)
            {
                StageStateModel state = _stateList[i];

                if(state.extend)
                {
                    extendTime += state.second;
                }

                totalTime += state.second;
            }

            _puzzleTime = totalTime;
            _extendTime = extendTime;

			_puzzleTimer = new Timer(_puzzleTime);
			_puzzleTimer.startTimer = this.OnPuzzleStart;
			_puzzleTimer.endTimer = this.OnPuzzleEnd;

			_feverTimer = new Timer(_feverTime);
			_feverTimer.startTimer = this.OnFeverStart;
			_feverTimer.endTimer = this.OnFeverEnd;

            _hintTimer = new Timer(_hintTime);
            _hintTimer.startTimer = this.OnHintStart;
            _hintTimer.endTimer = this.OnHintEnd;

			_comboTimer = new ComboTimer(_comboTime);
			_comboTimer.comboStart = this.OnComboStart;
			_comboTimer.comboUpdate = this.OnComboUpdate;
			_comboTimer.comboEnd = this.OnComboEnd;

            _countDownTimer = new CountDownTimer(_countDownTime);
            _countDownTimer.countDownStart = this.OnCountDownStart;
            _countDownTimer.countDown = this.OnCountDown;
            _countDownTimer.countDownEnd = this.OnCountDownEnd;

			// The state timer receives the same list object, so it walks the same states that were
			// summed above.
			_stateTimer = new StateTimer(_stateList);
			_stateTimer.stateStart = this.OnStateStart;
			_stateTimer.stateChange = this.OnStateChange;
			_stateTimer.stateEnd = this.OnStateEnd;
			_stateTimer.endTime = _puzzleTime;

			_energyDrink = new EnergyDrink(_energyMax);
			_energyDrink.drinkUpdateAction = this.OnDrinkUpdate;
			_energyDrink.drinkFullAction = this.OnDrinkFull;
		}

		public StageStateModel currentState
		{
			get
			{
				return _currentState;
			}
		}

		public float currentTime
		{
			get
			{
				return _puzzleTimer.currentTime;
			}
		}

        public float baseTime
        {
            get
            {
                // Time excluding extension states; the countdown is measured against this, not
                // endTime.
                return _puzzleTime - _extendTime;
            }
        }

		public float endTime
		{
			get
			{
				return _puzzleTime;
			}
		}

        public float extendTime
        {
            get
            {
                return _extendTime;
            }
        }

		public float currentComboTime
		{
			get
			{
				return _comboTimer.currentTime;
			}
		}

		public int currentCombo
		{
			get
			{
				return _comboTimer.currentCombo;
			}
		}

		public float currentEnergy
		{
			get
			{
				return _energyDrink.currentEnergy;
			}
		}

		public float currentEnergyValue
		{
			get
			{
				return _energyDrink.currentEnergyValue;
			}
		}

        public bool isFeverTime
        {
            get
            {
                return _isFeverTime;
            }
        }

        public bool isComboTime
        {
            get
            {
                return _comboTimer.currentCombo > 0;
            }
        }

        public bool isRunning
        {
            get
            {
                return _isRunning;
            }
        }

		public void Start ()
		{
			_isRunning = true;
			_lastCombo = 0;
			// Start leaves hint, fever and countdown idle; StartHint, combo updates and Update
			// start them.
			this.ClearEnergyDrink ();

			_puzzleTimer.StartTimer ();
			_stateTimer.StartTimer ();
			_comboTimer.StartTimer ();
		}

		public void Stop ()
		{
			_puzzleTimer.StopTimer ();
			_stateTimer.StopTimer ();
			_comboTimer.StopTimer ();
			_hintTimer.StopTimer ();
            _countDownTimer.StopTimer();

            // When fever is disabled, SetEnabledFeverTimer has already stopped it.
            if (_feverEnabled)
            {
                _feverTimer.StopTimer();
            }
			_isRunning = false;
		}

		public void Pause ()
		{
			_puzzleTimer.PauseTimer ();
			_stateTimer.PauseTimer ();
			_comboTimer.PauseTimer ();
            _hintTimer.PauseTimer();
			
            if (_feverEnabled)
            {
                _feverTimer.PauseTimer();
            }

            if (_duringCountdown && _countdownEnabled)
            {
                _countDownTimer.PauseTimer();
            }

            _isRunning = false;
		}

		public void Resume ()
		{
			_puzzleTimer.ResumeTimer ();
			_stateTimer.ResumeTimer ();
			_comboTimer.ResumeTimer ();
            _hintTimer.ResumeTimer();

            // Only a fever in progress is resumed. ResumeTimer just sets the running flag, so
            // resuming an idle fever timer would make it tick and then raise FeverEnd.
            if (_feverEnabled && _isFeverTime)
            {
                _feverTimer.ResumeTimer();
            }

            if (_duringCountdown && _countdownEnabled)
            {
                _countDownTimer.ResumeTimer();
            }

            _isRunning = true;
        }

		public void Update ()
		{
			if(this.isRunning)
			{
				_puzzleTimer.Update ();
				_stateTimer.Update ();
				_comboTimer.Update ();
                _hintTimer.Update();
                // Ticking this before the countdown starts has no effect, since Timer.Update does
                // nothing while not running.
                _countDownTimer.Update();

                if(_feverEnabled)
                {
                    _feverTimer.Update();
                }

                // With baseTime 50 and a five-second countdown, this fires on the first frame
                // whose elapsed time reaches 45.
                if (baseTime - currentTime <= _countDownTime && _duringCountdown == false)
                {
                    _duringCountdown = true;
                    CountDownStart();
                }
            }
		}

		public int Combo()
		{
			// The null checks in these methods cover instances made with the public constructor,
			// which never runs Init.
			if(_comboTimer != null)
			{
				return _comboTimer.Combo();
			}
			else
			{
				Debug.LogError("ComboTimer is null.");
				return 1;
			}
		}

		public void StartHint()
		{
			if(_hintTimer!= null)
			{
				_hintTimer.StartTimer();
			}
		}

		public void StopHint()
		{
			if(_hintTimer!= null)
			{
				_hintTimer.StopTimer();
			}
		}

		public void GainEnergyDrink(int energy)
		{
			if(_energyDrink != null)
			{
				_energyDrink.AddEnergy(energy);
			}
		}

		public void ClearEnergyDrink()
		{
			if(_energyDrink != null)
			{
				_energyDrink.Clear();
			}
		}

        public void ExtraState()
        {
            this.ExecuteEvent(Event.StateChange);
        }

        public void SetEnabledFeverTimer(bool flag)
        {
            _feverEnabled = flag;

            // Disabling also ends a running fever and clears the flag at once, without raising
            // FeverEnd.
            if (_feverTimer != null && flag == false)
            {
                _feverTimer.StopTimer();
                _isFeverTime = false;
            }
        }

        public void SetEnabledCountDown(bool flag)
        {
            _countdownEnabled = flag;

            // Disabling stops a running countdown and clears the flag; CountDownStart also checks
            // the flag, so the countdown stays idle while disabled.
            if (_countDownTimer != null && flag == false)
            {
                _countDownTimer.StopTimer();
                _duringCountdown = false;
            }
        }

        private void CountDownStart()
        {
            if (_countDownTimer != null && _countdownEnabled)
            {
                _countDownTimer.StartTimer();
            }
        }

		private void ExecuteEvent(Event puzzleEvent)
		{
			if(this.timerAction != null)
			{
				this.timerAction (this, puzzleEvent);
			}
		}

		public void OnPuzzleStart()
		{
			ExecuteEvent (Event.PuzzleStart);
		}
		public void OnPuzzleEnd()
		{
			ExecuteEvent (Event.PuzzleEnd);
		}
		public void OnFeverStart()
		{
			_isFeverTime = true;
			ExecuteEvent (Event.FeverStart);
		}
		public void OnFeverEnd()
		{
			_isFeverTime = false;
			_lastCombo = this.currentCombo;
			ExecuteEvent (Event.FeverEnd);
		}
        public void OnHintStart()
        {
            ExecuteEvent(Event.HintStart);
        }
        public void OnHintEnd()
        {
            ExecuteEvent(Event.HintEnd);
        }
        private void OnComboStart(int combo)
		{
			ExecuteEvent (Event.ComboStart);
		}
		private void OnComboUpdate(int combo)
		{
			ExecuteEvent (Event.ComboUpdate);

			// Example: _lastCombo 0 and _feverNum 5 start fever at combo 5, and if fever ends at
			// combo 7 the next fever needs combo 12. The isRunning check keeps an active fever
			// from restarting.
			if(combo - _lastCombo >= _feverNum && _feverTimer.isRunning == false && _feverEnabled)
			{
                _feverTimer.StartTimer();
			}
		}
		private void OnComboEnd(int combo)
		{
			ExecuteEvent (Event.ComboEnd);

			// Fever progress restarts from the combo count the combo timer holds when the chain
			// ends.
			_lastCombo = this.currentCombo;
		}
        private void OnCountDownStart(int count)
        {
            if (_countdownEnabled)
            {
                ExecuteEvent(Event.CountDownStart);
            }
        }
        private void OnCountDown(int count)
        {
            if (_countdownEnabled)
            {
                ExecuteEvent(Event.CountDown);
            }
        }
        private void OnCountDownEnd()
        {
            // Clearing the flag after the countdown finishes keeps Pause and Resume away from the
            // finished countdown timer and stops CountDownStart from running it again.
            _countdownEnabled = false;
            ExecuteEvent(Event.CountDownEnd);
        }
        private void OnStateStart(StageStateModel state)
		{
			_currentState = state;
			ExecuteEvent (Event.StateStart);
		}
		private void OnStateChange(StageStateModel state)
		{
			_currentState = state;

            // Entering an extension state raises StateExtend in place of StateChange.
            if (state.extend == true)
            {
                ExecuteEvent(Event.StateExtend);
            }
            else
            {
                ExecuteEvent(Event.StateChange);
            }
		}
		private void OnStateEnd()
		{
			ExecuteEvent (Event.StateEnd);
		}
		public void OnDrinkUpdate(float energy)
		{
			ExecuteEvent (Event.DrinkUpdate);
		}
		public void OnDrinkFull()
		{
			ExecuteEvent (Event.DrinkFull);
		}

	}
}
