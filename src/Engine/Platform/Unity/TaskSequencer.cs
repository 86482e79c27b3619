using System;
using System.Collections.Generic;

using Engine.Common;

namespace Engine.Platform.Unity
{
	/// <summary>
	///  終了を待てる処理（ディレイ、アニメーション）の基底クラスです。
	/// </summary>
	/// <remarks>
	///  Play starts it; it runs as a task of the engine's TaskRunner and, when it ends, calls the
	///  callback given to its constructor and then tells the sequencer that waits on it.
	/// </remarks>
	public abstract class TaskObserver : ITask
	{
		private Action _onEnd;
		private bool _playing = false;
		private bool _ended = false;

		internal event Action onFinish;

		protected TaskObserver( Action onEnd )
		{
			_onEnd = onEnd;
		}

		/// <summary>
		///  開始します。二度目以降の呼び出しは無視されます。
		/// </summary>
		public void Play()
		{
			if ( _playing || _ended ) return;
			_playing = true;
			if ( OnPlay() )
			{
				TaskRunner.instance.executor.AddTask( this );
			}
			else
			{
				End();
			}
		}

		public bool isEnd
		{
			get { return _ended; }
		}

		public int priority { get { return 0; } }

		public TaskStatus status
		{
			get { return _ended ? TaskStatus.End : TaskStatus.Execute; }
		}

		public void Execute()
		{
			if ( _ended ) return;
			if ( OnUpdate() ) End();
		}

		/// <summary>
		///  開始処理。false を返すとその場で終了します。
		/// </summary>
		protected abstract bool OnPlay();

		/// <summary>
		///  毎フレームの処理。true を返すと終了します。
		/// </summary>
		protected abstract bool OnUpdate();

		protected void End()
		{
			if ( _ended ) return;
			_ended = true;
			if ( _onEnd != null ) _onEnd();
			if ( onFinish != null ) onFinish();
		}
	}	//	TaskObserver

	/// <summary>
	///  処理を順番に実行します。
	/// </summary>
	/// <remarks>
	///  Actions run at once; an observer is played and the next step waits until it has ended.
	/// </remarks>
	public class TaskSequencer
	{
		private List<Action>		_actions	= new List<Action>();
		private List<TaskObserver>	_observers	= new List<TaskObserver>();
		private int					_index		= 0;

		public void Append( Action action )
		{
			_actions.Add( action );
			_observers.Add( null );
		}

		public void Append( TaskObserver observer )
		{
			_actions.Add( null );
			_observers.Add( observer );
		}

		public void Run()
		{
			while ( _index < _actions.Count )
			{
				int n = _index++;
				if ( null != _observers[n] && !_observers[n].isEnd )
				{
					TaskObserver observer = _observers[n];
					observer.onFinish += Run;
					observer.Play();
					// An observer that ended inside Play has already run the rest.
					return;
				}
				if ( null != _actions[n] ) _actions[n]();
			}
		}
	}	//	TaskSequencer
}	//	Engine.Platform.Unity
