/*
 * Displays a scrollable grid of cells from an IListViewDataSource inside an NGUI scroll view,
 * creating objects only for cells near the view. Create instantiates the prefab and Init wires up
 * the scroll view and drag handler callbacks. ReloadData reads counts and sizes from the data
 * source and creates the first screenful of cells. On each drag, scroll or momentum step,
 * UpdateCells tests every cell against a load rectangle: the visible area padded by _loadBufferRow
 * rows. Cells inside it are placed under the content object, and cells outside go to a
 * per-identifier pool served by DequeueReusableCell.
 */
namespace Engine.Platform.Unity.NGUI.ListView {
	using UnityEngine;
	using System.Collections;
	using System.Collections.Generic;
	
	/// <summary>
	/// List view.
	/// </summary>
	[System.Serializable]
	public class ListView : MonoBehaviour {
		[SerializeField]
		private	UIScrollView			_scrollView            = null;

		[SerializeField]
		private	ListScrollHandler		_listScrollHandler     = null;
		private	UIPanel					_rootPanel             = null;
		private	UIPanel					_contentPanel          = null;
		/// <summary>
		/// Cells replaced in UpdateCell; they are destroyed together at the end of UpdateCells.
		/// </summary>
		private	List<ListViewCell>		_destroyCells          = null;
		
		/// <summary>
		/// Inactive cells waiting for reuse, one queue per reuse identifier.
		/// </summary>
		private	Dictionary<string, Queue<ListViewCell>>	_reusableCellPool = null;
		/// <summary>
		/// Live cells keyed by their index in the data source.
		/// </summary>
		private	Dictionary<int, ListViewCell>			_cellDictionary   = null;

		public	IListViewDataSource		dataSource;

		private	int			_cellCount    	= 0;
		private	int			_columnCount	= 0;
		private	int			_loadBufferRow	= 2;

		/// <summary>
		/// サイズが可変の場合は既存サイズ(最大)を取得する
		/// </summary>
		private	Vector2		_maxCellSize    = new Vector2();

		private	Rect		_visibleRect	= new Rect();
		private	Rect		_loadRect		= new Rect();

		public	UITexture	contentWidget;

		public	Vector2		origin			= Vector2.zero;
		public	Vector2		margin			= Vector2.zero;

		private	ListView() {}

		public	static	ListView	Create(GameObject parent) {
			var	prefab	= Resources.Load("Prefabs/ListView/ListView") as GameObject;
			if ( prefab == null ) {
				return	null;
			}

			// Setting parent keeps the world transform, so the prefab's local position, rotation
			// and scale are copied back afterwards to restore its layout under the new parent.
			var	go					= Object.Instantiate(prefab) as GameObject;
			if ( parent != null ) {
				go.transform.parent	= parent.transform;
				go.layer			= parent.layer;
			}
			go.transform.localPosition	= prefab.gameObject.transform.localPosition;
			go.transform.localRotation	= prefab.gameObject.transform.localRotation;
			go.transform.localScale		= prefab.gameObject.transform.localScale;
			
			var	obj				= go.GetComponent<ListView>();
			obj.Init();
			
			return	obj;
		}

		private	void	Init() {
			_destroyCells		= new List<ListViewCell>();
			_reusableCellPool	= new Dictionary<string, Queue<ListViewCell>>();
			_cellDictionary		= new Dictionary<int, ListViewCell>();

			if ( _scrollView == null ) {
				_scrollView	= gameObject.GetComponentInChildren<UIScrollView>();
			}
			if ( _scrollView != null ) {
				_scrollView.gameObject.layer	= gameObject.layer;
				// Drag end, stopping, and momentum all refresh the cells; see the handlers at the
				// end.
				_scrollView.onDragStarted       = OnDragStarted;
				_scrollView.onDragFinished      = OnDragFinished;
				_scrollView.onStoppedMoving     = OnStoppedMoving;
				_scrollView.onMomentumMove      = OnMomentumMove;
			}

			if ( _rootPanel == null ) {
				_rootPanel		= gameObject.GetComponent<UIPanel>();
			}
			if ( _contentPanel == null ) {
				_contentPanel	= _scrollView.gameObject.GetComponent<UIPanel>();
			}

			if ( _listScrollHandler == null ) {
				_listScrollHandler	= gameObject.GetComponentInChildren<ListScrollHandler>();
			}
			if ( _listScrollHandler != null ) {
				_listScrollHandler.dragAction	= OnDrag;
				_listScrollHandler.scrollAction	= OnScroll;
				_listScrollHandler.gameObject.layer	= gameObject.layer;
			}
			
			if ( contentWidget != null ) {
				contentWidget.gameObject.layer	= gameObject.layer;
			}
		}

		void	Awake(){
		}

		void	Start() {
		}

		/// <summary>
		/// Cells are parented here, under the scroll view's object when there is one.
		/// </summary>
		GameObject	content {
			get		{
						return ( _scrollView == null ) ? gameObject : _scrollView.gameObject;
					}
		}

		public	Rect	visibleRect {
			get		{
						_visibleRect.x			= -contentOffset.x;
						_visibleRect.y			= -contentOffset.y;
						_visibleRect.width		= -contentOffset.x + width;
						_visibleRect.height		= -contentOffset.y + height;

						return _visibleRect;
					}
		}

		private	Rect	loadRect {
			get		{
						// Padding is _loadBufferRow rows and columns of the largest cell plus
						// margin: cells of 100x80 with a margin of 10 and a buffer of 2 give 220
						// by 180 on each side.
						var	margin = ( _maxCellSize + this.margin ) * _loadBufferRow;
						
						_loadRect	= visibleRect;
						_loadRect.x		-= margin.x;
						_loadRect.y		-= margin.y;
						_loadRect.width	+= margin.x * 2;
						_loadRect.height	= margin.y * 2 + height;
						
						return _loadRect;
					}
		}

		public	Vector2	contentSize {
			get		{
						return _scrollView.bounds.size;
					}
		}

		public	Vector2	contentOffset {
			get		{
						return _contentPanel.clipOffset;
					}
		}

		public	int		depth {
			get		{
						return _rootPanel.depth;
					}
			set		{
						_rootPanel.depth		= value;
						// The content panel sits one depth above the root panel.
						_contentPanel.depth		= value + 1;
					}
		}

		public	float	alpha {
			get		{
						return _rootPanel.alpha;
					}
			set		{
						_rootPanel.alpha		= value;
					}
		}

		public	float	height {
			get		{
						return _contentPanel.height;
					}
		}

		public	float	width {
			get		{
						return _contentPanel.width;
					}
		}

		/// <summary>
		/// Sets the rect.
		/// </summary>
		/// <param name="x">The x coordinate.</param>
		/// <param name="y">The y coordinate.</param>
		/// <param name="width">Width.</param>
		/// <param name="height">Height.</param>
		public	void	SetRect(float x, float y, float width, float height)
		{
			// The drag handler gets the same rectangle, so input is caught over exactly the
			// clipped area.
			_contentPanel.SetRect(x, y, width, height);
			_listScrollHandler.SetRect(x, y, width, height);
		}

		public	void	SetRect(Rect rect)
		{
			SetRect(rect.x, rect.y, rect.width, rect.height);
		}
		
		public	int		loadBufferRow {
			get		{
						return _loadBufferRow;
					}
			set		{
						// Negative values are clamped to 0, which means no buffer rows.
						_loadBufferRow	= System.Math.Max(0, value);
					}
		}

		/// <summary>
		/// Gets the visible column.
		/// </summary>
		/// <value>The visible column.</value>
		private	int		visibleColumn {
			get		{
						var	addition	= _maxCellSize.x + margin.x;
						// Rounds up to count partly visible columns: width 320 with a pitch of 110
						// gives 2 whole columns plus a remainder, so 3, capped at the column
						// count.
						var	column		= (int)(( width - origin.x ) / addition);
						if ( width % addition != 0 )
							column++;

						return System.Math.Min(_columnCount, column);
					}
		}

		/// <summary>
		/// Gets the visible row.
		/// </summary>
		/// <value>The visible row.</value>
		private	int		visibleRow {
			get		{
						var	addition	= _maxCellSize.y + margin.y;
						// Height 300 with a row pitch of 90 gives 3 whole rows plus a remainder,
						// so 4.
						var	row		= (int)(height / addition);
						if ( height % addition != 0 )
							row++;

						// 最後の１行が出ないのを回避
						if ( row > _cellCount ) {
							return row = row - 1;
						}
						
						return row;
					}
		}

		/// <summary>
		/// Gets the total row count.
		/// </summary>
		/// <value>The total row count.</value>
		public	int		rowCount {
			get		{
						// Integer division: 10 cells in 3 columns give 3, and a partly filled last
						// row is not counted.
						return _cellCount / _columnCount;
					}
		}

		/// <summary>
		/// Gets the current row.
		/// </summary>
		/// <value>The current row.</value>
		public	int		currentRow {
			get		{
						var	addition	= _maxCellSize.y + margin.y;
						// Uses the largest cell height as the row pitch; an offset of -250 with a
						// pitch of 90 gives row 2.
						var	row			= (int)(-contentOffset.y / addition);
						return row;
					}
		}
		
		public	void	ResetPosition() {
			if ( _scrollView != null ) {
				_scrollView.ResetPosition();
			}
		}

		public	void	ReloadData() {
			if ( null == _cellDictionary ) {
				_cellDictionary = new Dictionary<int, ListViewCell>();
			} else {
				// Only live cells are destroyed; pooled cells remain available for reuse.
				RemoveCells();
			}
			LoadData();
		}

		public	void	EnqueueReusableCell(ListViewCell cell) {
			Queue<ListViewCell>	queue	= null;
			if ( _reusableCellPool.ContainsKey(cell.reuseIdentifier) ) {
				queue = _reusableCellPool[cell.reuseIdentifier];
			} else {
				queue = new Queue<ListViewCell>();
				_reusableCellPool.Add(cell.reuseIdentifier, queue);
			}
			queue.Enqueue(cell);
			// Pooled cells are deactivated; DequeueReusableCell turns them back on.
			cell.SetActive(false);
		}

		public	T	DequeueReusableCell<T>(string identifier) where T : ListViewCell {
			T			cell	= null;
			if ( _reusableCellPool.ContainsKey(identifier) ) {
				var	queue	= _reusableCellPool[identifier];
				if ( queue.Count > 0 ) {
					// Returns null when no cell is pooled under that identifier, so the caller
					// must create one.
					cell		= queue.Dequeue() as T;
					cell.SetActive(true);
				}
			}
			
			return cell;
		}

		private	ListViewCell	GetCell(int index) {
			var	cell	= dataSource.CellAtIndex(index);
			if ( cell == null ) {
				// A missing cell is replaced by a fresh placeholder so the rest of the code always
				// has an object to place.
				return ListViewCell.Create<ListViewCell>("NullListViewCell");
			}
			// Dragging on the cell then scrolls this list.
			cell.SetDragScrollTarget(_scrollView);
			
			return cell;
		}

		private	Vector3		CellPosition(int index) {
			// For 3 columns, index 7 is column 1, row 2.
			var	column		= index % _columnCount;
			var	row			= index / _columnCount;

			var	centerY		= 0.0f;
			if ( row == 0 ) {
				// Cells in the first row are anchored to origin and the panel's top edge. Row is 0
				// here.
				centerY		= origin.y + row * -CellSize(index).y + row * -margin.y   + height / 2 - CellSize(index).y / 2 + _contentPanel.baseClipRegion.y;
			} else {
				// Each later cell stacks below the cell above it, using that cell's own height.
				// This handles variable heights, but it recurses back to the first row on every call.
				centerY		= CellPosition(index - _columnCount).y - CellSize(index - _columnCount).y / 2 - CellSize(index).y / 2 - margin.y;
			}

			// x runs from the panel's left edge (-width/2) plus origin, then whole columns of cell
			// width and margin, then half a cell to reach the center. With width 320, cell 100 and
			// margin 10, column 1 gives 0 before the clip offset.
			var	pos			= new Vector3(
				origin.x + column * CellSize(index).x + column * margin.x - width / 2 + CellSize(index).x / 2 + _contentPanel.baseClipRegion.x,
				centerY,
				0
			);
			return pos;
		}

		private	Vector2		CellSize(int index) {
			if ( dataSource != null ) {
				return dataSource.CellSize(index);
			}
			return Vector2.zero;
		}

		private	void	LoadDataSource() {
			if ( dataSource != null ) {
				_cellCount		= dataSource.CellCount();
				_columnCount	= dataSource.ColumnCount();
			}

			for ( var i = 0; i < _cellCount; ++i ) {
				var	cellSize	= CellSize(i);
				// _maxCellSize only ever grows, even across reloads, because it is never reset.
				if ( _maxCellSize.x < cellSize.x ) {
					_maxCellSize.x	= cellSize.x;
				}

				if ( _maxCellSize.y < cellSize.y ) {
					_maxCellSize.y	= cellSize.y;
				}
			}

			contentWidget.width	= (int)( _columnCount * _maxCellSize.x + _columnCount * margin.x );

			// Adds every cell's height and one margin between consecutive cells: three cells of 80
			// with a margin of 10 give 260.
			var	contentHeight		= 0;
			for ( var i = 0; i < _cellCount; ++i ) {
				contentHeight	+= (int)CellSize(i).y;
				if ( i != _cellCount-1 ) {
					contentHeight	+= (int)margin.y;
				}
			}
			contentWidget.height	= contentHeight;

			// Places the content widget's top-left corner at origin, measured from the panel's
			// top-left corner.
			contentWidget.transform.localPosition	= new Vector3(
				origin.x - ( width / 2 - contentWidget.width / 2  ) + _contentPanel.baseClipRegion.x,
				origin.y + ( height / 2 - contentWidget.height / 2) + _contentPanel.baseClipRegion.y,
				0
			);
		}

		private	void	LoadData() {
			if ( dataSource == null ) {
				return;
			}

			LoadDataSource();
			
			// The initial cells are added with Dictionary.Add, so the dictionary must be empty
			// here; ReloadData clears it first.
			var	cellCount	= visibleRow * visibleColumn;
			cellCount		= System.Math.Min(cellCount, _cellCount);
			
			for ( var i = 0; i < cellCount; ++i ) {
				var	cell	= GetCell(i);
				if ( cell != null ) {
					_cellDictionary.Add(i, cell);
				}
			}
			UpdateCells();
		}

		private	void	UpdateCells() {
			var	checkingRect	= loadRect;
			var	r				= new Rect();

			for ( var i = 0; i < _cellCount; ++i ) {
				var	pos			= CellPosition(i);
				// Turns the cell's center into a top-left rectangle with y pointing down, in the
				// same space as loadRect. For pos (0,110), a 320x300 panel and a 100x80 cell, this
				// gives x 110 and y 0.
				r.x				= width / 2 - CellSize(i).x / 2 + pos.x;
				r.y				= height / 2 - CellSize(i).y / 2 - pos.y;
				r.width			= CellSize(i).x;
				r.height		= CellSize(i).y;
				
				var	isOverlap	= checkingRect.Overlaps(r);
				UpdateCell(i, pos, isOverlap);
			}
			
			// Cells replaced during this pass are destroyed only after every index has been
			// processed.
			DestroyCells();
		}
		
		private	void	UpdateCell(int index, Vector3 position, bool isOverlap) {
			ListViewCell cell	= null;
			if ( _cellDictionary.ContainsKey(index) ) {
				cell				= _cellDictionary[index];
			}
			if ( cell == null ) {
				if ( !isOverlap ) {
					return;
				}
				cell		= GetCell(index);
				
				// An entry whose value compares equal to null is queued for destruction and
				// replaced by the new cell.
				if ( _cellDictionary.ContainsKey(index) ) {
					var	delCell	= _cellDictionary[index];
					_destroyCells.Add(delCell);
					_cellDictionary.Remove(index);
				}
				_cellDictionary.Add(index, cell);
			}
			
			cell.SetEnabledCollider(isOverlap);
			
			if ( isOverlap ) {
				// Reparenting can change the scale, so it is reset before the cell is placed at
				// its grid position.
				cell.transform.parent		= content.transform;
				cell.transform.localScale	= Vector3.one;
				cell.transform.localPosition= position;
			} else {
				// Cells outside the load area are pooled, not destroyed, and leave the live set.
				EnqueueReusableCell(cell);
				_cellDictionary.Remove(index);
			}
		}
		
		private	void	RemoveCells() {
			if ( null == _cellDictionary ) {
				return;
			}
			
			// Destroys every live cell's object; the pool is left untouched.
			var	indices		= new List<int>(_cellDictionary.Keys);
			for ( var i = 0; i < indices.Count; ++i ) {
				var	index		= indices[i];
				var	cell		= _cellDictionary[index];
				Object.Destroy(cell.gameObject);
			}
			_cellDictionary.Clear();
		}
		
		private	void	DestroyCells() {
			if ( null == _destroyCells ) {
				return;
			}
			
			for ( var i = 0; i < _destroyCells.Count; ++i ) {
				var	cell	= _destroyCells[i];
				Object.Destroy(cell.gameObject);
			}
			_destroyCells.Clear();
		}
		
		/// <summary>
		/// Starting a drag changes nothing; the other scroll callbacks all recompute which cells
		/// are loaded.
		/// </summary>
		private	void	OnDragStarted() {
		}
		
		private	void	OnDragFinished() {
			UpdateCells();
		}
		
		private	void	OnStoppedMoving() {
			UpdateCells();
		}
		
		private	void	OnMomentumMove() {
			UpdateCells();
		}
		
		private	void	OnDrag(Vector2 delta) {
			UpdateCells();
		}
		
		private	void	OnScroll(float delta) {
			UpdateCells();
		}
	}
}
