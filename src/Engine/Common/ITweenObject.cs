namespace Engine.Common
{
	/// <summary>
	///  Tweenオブジェクトのインターフェイスを提供します。
	/// </summary>
	public class ITweenObject
	{
		public delegate void Callback();

		/// <summary>
		///  開始時に呼び出されるイベントです。
		/// </summary>
		public event Callback onStart;

		/// <summary>
		///  終了時に呼び出されるイベントです。
		/// </summary>
		public event Callback onComplete;

		/// <summary>
		///  演出が終了したかどうかを示す情報を取得します。
		/// </summary>
		public bool isTweenEnd
		{
			get;
			// Only subclasses can set this; OnComplete sets it to true.
			protected set;
		}

		/// <summary>
		///  開始時に呼び出されます。
		/// </summary>
		protected void OnStart()
		{
			// An event with no subscribers is null, so it is checked before the call.
			if ( onStart != null ) onStart();
		}

		/// <summary>
		///  終了時に呼び出されます。
		/// </summary>
		protected void OnComplete()
		{
			// The flag is set before the handlers run, so they already see isTweenEnd as true.
			isTweenEnd = true;
			if ( onComplete != null ) onComplete();
		}
	}	//	ITweenObject
}	//	Engine.Common
