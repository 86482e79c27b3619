using System;
using UnityEngine;

namespace Engine.Platform.Unity
{
	/// <summary>
	///  Animator のステートを再生し、その再生が終わったら終了します。
	/// </summary>
	/// <remarks>
	///  The state counts as finished when its normalized time reaches 1 or the animator has left
	///  it. A state the animator never enters (unknown name) ends after a few frames, and a null or
	///  destroyed animator ends at once.
	/// </remarks>
	public class AnimatorObserver : TaskObserver
	{
		private const int EnterFrames = 3;

		private Animator	_anim;
		private string		_stateName;
		private bool		_entered = false;
		private int			_frames = 0;

		public AnimatorObserver( Animator anim, string stateName, Action onEnd ) : base( onEnd )
		{
			_anim = anim;
			_stateName = stateName;
		}

		protected override bool OnPlay()
		{
			if ( _anim == null ) return false;
			_anim.Play( _stateName, 0, 0f );
			return true;
		}

		protected override bool OnUpdate()
		{
			if ( _anim == null ) return true;

			AnimatorStateInfo info = _anim.GetCurrentAnimatorStateInfo( 0 );
			if ( info.IsName( _stateName ) )
			{
				_entered = true;
				return 1f <= info.normalizedTime;
			}
			// Unity switches to the state on the animator's next update, so a frame or two may
			// still show the previous one.
			return _entered || EnterFrames <= ++_frames;
		}
	}	//	AnimatorObserver
}	//	Engine.Platform.Unity
