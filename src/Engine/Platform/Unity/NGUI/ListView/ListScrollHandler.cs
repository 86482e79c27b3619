/*
 * Receives NGUI drag and scroll messages on its own object and forwards each delta to a single
 * delegate. ListView assigns these delegates and calls SetRect to keep this hit area matching its
 * visible area.
 */
namespace Engine.Platform.Unity.NGUI.ListView {
	using UnityEngine;
	
	/// <summary>
	/// List scroll handler.
	/// </summary>
	public class ListScrollHandler : MonoBehaviour {
		public	System.Action	<Vector2>	dragAction;
		public	System.Action	<float>		scrollAction;
		
		/// <summary>
		/// Found in Awake; height, width and SetRect all use it directly.
		/// </summary>
		UIWidget	_widget = null;

        private	void	Awake()
        {
			if ( _widget == null )
				_widget = gameObject.GetComponent<UIWidget>();
		}
		
		private	void	Start()
        {
		}

		private	void	OnDrag(Vector2 delta) {
			if ( dragAction != null )
				dragAction(delta);
		}

		private	void	OnScroll(float delta) {
			if ( scrollAction != null )
				scrollAction(delta);
		}

		public	int		height {
			get		{
						return _widget.height;
					}
		}

		public	int		width {
			get		{
						return _widget.width;
					}
		}
		
		/// <summary>
		/// Sizes are truncated to whole pixels; only x and y of the position change, and z is kept.
		/// </summary>
		public	void	SetRect(float x, float y, float width, float height) {
			_widget.width	= (int)width;
			_widget.height	= (int)height;
			transform.localPosition	= new Vector3(x, y, transform.localPosition.z);
		}
	}
}
