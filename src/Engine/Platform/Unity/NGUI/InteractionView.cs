/*
 * Turns NGUI press and drag messages on this collider into tap, long-tap, press, release and drag
 * notifications. For each gesture, a virtual On* hook runs first and then the matching event, so
 * subclasses and listeners both see it. OnPress(true) starts a coroutine that times the hold. A
 * release counts as a tap only if that coroutine has not already reported a long tap and no drag
 * has begun. The _isPressed and _isDragging flags are shared by OnPress, OnDrag and the coroutine.
 */
namespace Engine.Platform.Unity.NGUI {
	using UnityEngine;
	using System.Collections;

	/// <summary>
	/// Interaction view.
	/// </summary>
	[RequireComponent (typeof(BoxCollider))]
	public class InteractionView : VelroViaBehaviour {
		public	event System.Action<UnityEngine.Object>	pressedAction;
		public	event System.Action<UnityEngine.Object>	tappedAction;
		public	event System.Action<UnityEngine.Object>	longTappedAction;
		public	event System.Action<UnityEngine.Object>	releasedAction;

		public	event System.Action<Vector2>			beginDragAction;
		public	event System.Action<Vector2>			dragAction;
		public	event System.Action<Vector2>			endDragAction;

		public	UIWidget			widget;

		/// <summary>
		/// Hold time in seconds, measured against Time.realtimeSinceStartup, so it is not affected
		/// by Time.timeScale.
		/// </summary>
		private	const	float		_threshold = 0.5f;
		private	bool	_isPressed = false;
		private	bool	_isDragging = false;
		private	float	_tapTime	= 0.0f;
		private	Vector2	_lastDelta	= Vector2.zero;

		[HideInInspector]
		private	bool	_userInteractionEnabled = true;

		/// <summary>
		/// Kept so each press change can stop the previous hold timer before a new one starts.
		/// </summary>
		private	IEnumerator	_tapRoutine = null;

		protected BoxCollider	_collider = null;

		protected	virtual	void	Awake()
        {
			_collider = GetComponent<BoxCollider>();
		}

		protected	virtual	void	Start()
        {
		}

		protected	virtual	void	OnDestroy()
        {
		}

		public	virtual	void	ClearEvents()
        {
			pressedAction		= null;
			tappedAction		= null;
			longTappedAction	= null;
			releasedAction		= null;
			
			beginDragAction		= null;
			dragAction			= null;
			endDragAction		= null;
		}

		/// <summary>
		/// Turning interaction off also disables the collider, so NGUI stops sending hits; OnPress
		/// also ignores presses while it is off.
		/// </summary>
		public	virtual	bool	userInteractionEnabled {
			get		{
						return _userInteractionEnabled;
					}
			set		{
						if ( _collider != null )
							_collider.enabled = value;
						_userInteractionEnabled		= value;
					}
		}

		/// <summary>
		/// The size, alpha and depth properties forward to widget; without one they read as 0, 0, 1
		/// and 0, and their setters do nothing.
		/// </summary>
		public	virtual	int		width {
			get		{
						return ( widget != null ) ? widget.width : 0;
					}
			set		{
						if ( widget != null )
							widget.width = value;
					}
		}

		public	virtual	int		height {
			get		{
						return ( widget != null ) ? widget.height : 0;
					}
			set		{
						if ( widget != null )
							widget.height = value;
					}
		}

		public	virtual	float	alpha {
			get		{
						return ( widget != null ) ? widget.alpha : 1.0f;
					}
			set		{
						if ( widget != null )
							widget.alpha = value;
					}
		}

		public	virtual	int		depth {
			get		{
						return ( widget != null ) ? widget.depth : 0;
					}
			set		{
						if ( widget != null )
							widget.depth = value;
					}
		}

		public	virtual	void	OnTapped()
        {
		}

		public	virtual	void	OnLongTapped()
        {
		}

		public	virtual	void	OnPressed()
        {
		}

		public	virtual	void	OnReleased()
        {
		}

		public	virtual	void	OnBeganDrag(Vector2 delta)
        {
		}
		
		public	virtual	void	OnDragging(Vector2 delta)
        {
		}
		
		public	virtual	void	OnEndedDrag(Vector2 delta)
        {
		}

		private	IEnumerator	CheckLongTap()
        {
			// The press time is stamped once; the first yield delays the first check by one frame.
			_tapTime = Time.realtimeSinceStartup;
			yield return null;
			while ( _isPressed )
            {
				if ( Time.realtimeSinceStartup - _tapTime > _threshold )
                {
					if ( !_isDragging )
                    {
						OnLongTapped();
						if ( longTappedAction != null )
							longTappedAction(this);
					}
					// Clearing _isPressed after a long tap means the release that follows is not
					// also reported as a tap.
					_isPressed = false;
					yield break;
				}
				yield return null;
			}
		}

        private	void	OnDrag(Vector2 delta)
        {
			// Only the first drag of a press raises the begin event. If a long tap already cleared
			// _isPressed, later drags still raise drag events but no begin event.
			if ( _isPressed && !_isDragging )
            {
				_isDragging = true;
				OnBeganDrag(delta);
				if ( beginDragAction != null )
					beginDragAction(delta);
			}
			OnDragging(delta);
			if ( dragAction != null )
				dragAction(delta);
			// Remembered so the end-drag notification on release can report the last movement.
			_lastDelta = delta;
		}

        private	void	OnPress(bool pressed)
        {
			if ( !_userInteractionEnabled )
				return;

			// Checked before _isPressed is overwritten, so the tap fires on the release of a press
			// that was neither dragged nor turned into a long tap.
			if ( _isPressed && !isDragging )
            {
				OnTapped();
				if ( tappedAction != null )
					tappedAction(this);
			}
			
			_isPressed = pressed;
			
			// Stopped on both press and release, so a hold timer never outlives its press.
			if ( _tapRoutine != null )
				StopCoroutine(_tapRoutine);
			
			if ( pressed )
            {
				OnPressed();
				if ( pressedAction != null )
					pressedAction(this);
				
				_tapRoutine = CheckLongTap();
				StartCoroutine(_tapRoutine);
			}
            else
            {
				// Drag end is reported before the release, and the drag flag is reset for the next
				// press.
				if ( _isDragging )
                {
					OnEndedDrag(_lastDelta);
					if ( endDragAction != null )
						endDragAction(_lastDelta);
				}
				_isDragging = false;				
				OnReleased();
				if ( releasedAction != null )
					releasedAction(this);
			}
		}

        protected	bool	isDragging {
			get		{
						return _isDragging;
					}
		}
	}
}
