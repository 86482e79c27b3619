/*
 * Represents one list item as an InteractionView, so it has tap, press and drag events. Create
 * builds it on a new object or from a prefab and then calls Init. Init makes sure the object has a
 * UIWidget, a BoxCollider and a UIDragScrollView. Size, alpha and depth read and write this cell's
 * own widget rather than the inherited widget field. ListView uses reuseIdentifier to pool cells,
 * and uses SetActive, SetEnabledCollider and SetDragScrollTarget while it lays out and recycles
 * them.
 */
namespace Engine.Platform.Unity.NGUI.ListView {
	using UnityEngine;

	/// <summary>
	/// List view cell.
	/// </summary>
	public class	ListViewCell : InteractionView, IListViewCell {
		Rect			_rect					= new Rect();

		UIWidget		_widget					= null;
		UIDragScrollView	_dragScrollView		= null;
		string			_reuseIdentifier		= string.Empty;

		public	ListViewCell() {
		}

		public	static	T	Create<T>(string resuseIdentifier) where T : ListViewCell {
			var	go	= new GameObject();
			go.transform.localPosition	= Vector3.zero;
			go.transform.localScale		= Vector3.one;
			
			var obj	= go.AddComponent<T>();
			obj.Init(resuseIdentifier);
			
			return	obj;
		}
		
		public	static	T	Create<T>(GameObject prefab, string resuseIdentifier) where T : ListViewCell {
			if ( prefab == null ) {
				return	null;
			}
			
			var	go	= Object.Instantiate(prefab) as GameObject;
			go.transform.localPosition	= prefab.gameObject.transform.localPosition;
			go.transform.localRotation	= prefab.gameObject.transform.localRotation;
			go.transform.localScale		= prefab.gameObject.transform.localScale;
			
			// The prefab must carry a T component; Init runs on it with the given identifier.
			var	obj		= go.GetComponent<T>();
			obj.Init(resuseIdentifier);
			
			return	obj;
		}

		protected	void	Init(string resuseIdentifier = "") {
			_reuseIdentifier	= resuseIdentifier;
			_rect				= new Rect();
			
			if ( _widget == null ) {
				_widget		= gameObject.GetComponent<UIWidget>();
			}
			
			if ( _widget == null ) {
				// A widget added here resizes the box collider automatically, so hits follow the
				// cell's size.
				_widget		= gameObject.AddComponent<UIWidget>();
				_widget.autoResizeBoxCollider	= true;	
			}
			
			if ( _collider == null ) {
				// A collider is added only if none was found; only such an added collider is made
				// a trigger.
				_collider					= gameObject.AddComponent<BoxCollider>();
				_collider.isTrigger			= true;
			}
			
			if ( _dragScrollView == null ) {
				_dragScrollView				= gameObject.GetComponent<UIDragScrollView>();
			}
			
			if ( _dragScrollView == null ) {
				_dragScrollView				= gameObject.AddComponent<UIDragScrollView>();
			}
		}
		
		// IListViewCell
		public	virtual	string	reuseIdentifier {
			get		{
						return	_reuseIdentifier;
					}
		}
		
		public	override	int	width {
			get	{
					return	_widget.width;
				}
			set	{
					_widget.width	= value;
					// The collider is resized with the widget so the hit area matches the new
					// size.
					_widget.ResizeCollider();
				}
		}
		
		public	override	int	height {
			get	{
					return	_widget.height;
				}
			set	{
					_widget.height	= value;
					_widget.ResizeCollider();
				}
		}
		
		public	override	float	alpha {
			get	{
					return	_widget.alpha;
				}
			set	{
					_widget.alpha	= value;
				}
		}
		
		public	override	int	depth {
			get	{
					return	_widget.depth;
				}
			set	{
					_widget.depth	= value;
				}
		}
		
		public	virtual	Rect	rect {
			get		{
						// Rect is a struct, so callers get a copy holding the current local
						// position and widget size.
						_rect.x			= transform.localPosition.x;
						_rect.y			= transform.localPosition.y;
						_rect.width		= width;
						_rect.height	= height;
						
						return	_rect;
					}
		}
		
		public	bool	isVisible {
			get		{
						return	_widget.isVisible;
					}
		}
		
		public	void	AddChild(GameObject child) {
			if ( child == null ) {
				return;
			}

			// After reparenting, the child is reset to the cell's origin at unit scale.
			child.transform.parent		= transform;
			child.transform.localPosition	= Vector3.zero;
			child.transform.localScale		= Vector3.one;
		}
		
		public	void	SetDragScrollTarget(UIScrollView scrollView) {
			if ( _dragScrollView != null ) {
				_dragScrollView.scrollView	= scrollView;
			}
		}
		
		public	void	SetEnabledCollider(bool enabled) {
			if ( _collider != null ) {
				_collider.enabled	= enabled;
			}
		}
		
		public	void	SetActive(bool active) {
			// Activates or deactivates the whole object; ListView's pool depends on this.
			gameObject.SetActive(active);
		}
	}
}
