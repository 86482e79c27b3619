/*
 * List view contracts. A cell exposes its reuse identifier, size, alpha, depth and rect. A data
 * source supplies the cell count, the column count, the size of each cell and the cell to show at
 * an index.
 */
using Engine.Common;
using UnityEngine;

namespace Engine.Platform.Unity.NGUI.ListView {
	/// <summary>
	/// リストビューセル インタフェース
	/// </summary>
	public interface IListViewCell {
	    string reuseIdentifier{ get; }
	    
	    int width{ get; set; }
	    int height{ get; set; }
	    
	    float alpha{ get; set; }
	    int depth{ get; set; }
	    
	    Rect rect{ get; }
	}
	
	
	public interface IListViewDataSource {
	    Vector2 CellSize( int index );
	    int CellCount();
	    int ColumnCount();
	    ListViewCell CellAtIndex( int index );
	}
}
