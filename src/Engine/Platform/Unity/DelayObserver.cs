using System;
using UnityEngine;

namespace Engine.Platform.Unity
{
	/// <summary>
	///  指定秒数（スケールされた時間）待ってから終了します。
	/// </summary>
	public class DelayObserver : TaskObserver
	{
		private float _seconds;
		private float _elapsed = 0;

		public DelayObserver( float seconds, Action onEnd = null ) : base( onEnd )
		{
			_seconds = seconds;
		}

		protected override bool OnPlay()
		{
			// The first check is made on the next frame, so even 0 seconds waits one frame.
			return true;
		}

		protected override bool OnUpdate()
		{
			_elapsed += Time.deltaTime;
			return _seconds <= _elapsed;
		}
	}	//	DelayObserver
}	//	Engine.Platform.Unity
