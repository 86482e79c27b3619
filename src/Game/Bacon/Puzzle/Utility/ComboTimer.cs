using UnityEngine;
namespace Game.Bacon.Puzzle.Utility
{
	/// <summary>
	/// コンボ変動タイマー要素
	/// </summary>
	public class ComboTimer : Timer
	{
		/// <summary>
		/// コンボ数
		/// </summary>
		private int _combo = 0;

		/// <summary>
		/// コンボをスタートしたときに飛ぶコールバック
		/// </summary>
		public System.Action<int> comboStart;

		/// <summary>
		/// コンボあれば即飛ぶコールバック
		/// </summary>
		public System.Action<int> comboUpdate;

		/// <summary>
		/// コンボが時間切れで終了した時に飛ぶコールバック
		/// </summary>
		public System.Action<int> comboEnd;

		public ComboTimer ():base ()
		{

		}

		/// <summary>
		/// 指定時間が経過したら停止
		/// </summary>
		/// <param name="limitTime">Limit time.</param>
		public ComboTimer (float limitTime) : base(limitTime)
		{
		}

		/// <summary>
		/// 現在コンボ
		/// </summary>
		/// <value>The current combo.</value>
		public int currentCombo {
			get {
				return _combo;
			}
		}

		/// <summary>
		/// タイマースタート
		/// </summary>
		public override void StartTimer ()
		{
			base.StartTimer ();
			// Clearing here means comboStart always receives 0.
			Clear ();
			if (comboStart != null)
				comboStart (_combo);
		}

		/// <summary>
		/// 更新
		/// </summary>
		protected override void UpdateTimer ()
		{
			if (_combo == 0)
				return;
			// _startTime counts up the time since the last combo; Combo() sets it back to 0.
			_startTime += Time.deltaTime;
		
			if (_startTime >= _endTime) {
				// The count is cleared before comboEnd runs, so the callback receives 0, not the
				// final combo.
				Clear ();
				// 終了時のコールバック
				if (comboEnd != null)
					comboEnd (_combo);
			}
		}

		/// <summary>
		/// コンボ
		/// </summary>
		public int Combo ()
		{
			// The combo is counted and the timer window is restarted, so each hit extends the
			// chain.
			var num = ++_combo;
			_startTime = 0;
			if (comboUpdate != null)
				comboUpdate (num);
			return num;
		}

		/// <summary>
		/// リセット
		/// </summary>
		private void Clear ()
		{
			_startTime = 0;
			_combo = 0;
		}
	

	}
}
