/*
 * Lays out obtained items as a grid of GotItemCells under content. SetModels sorts the models,
 * then creates and positions one cell per model by its index. OpenGotItemCells later opens the
 * cells one by one, 0.05 seconds apart, and scrolls the view as later cells open.
 */
using System.Collections.Generic;
using UnityEngine;
using Engine.Platform.Unity.NGUI;
using Game.Model.Work;
using System.Collections;
using Game.Bacon.Puzzle.Common;
using Game.Bacon.Puzzle.Sound;

namespace Game.Bacon.View.Work
{

	//! 獲得アイテムのビュー
	public class GotItemView : InteractionView 
	{
		private const int _column = 5;				//!< 横に並べる最大数
		Vector2	_origin = new Vector2(-212f, 240f);
		List<GotItemCell> _cells = new List<GotItemCell>();	//!< CELLのリスト
		List<GotItemModel>	_models = new List<GotItemModel>();	//!< CELLのモデル

		//! 作成補助
		public GameObject content;
		public UIScrollView scroll;

		protected override void Start()
		{
		}

		/// <summary>
		/// ビューの更新
		/// </summary>
		public void UpdateView()
		{
			for (int i=0; i<_cells.Count; ++i)
			{	
				GotItemCell cell = _cells[i];
				cell.UpdateView();
			}
		}

		public void SetModels(List<GotItemModel> models, UIAtlas eventAtlas = null)
		{
			if (models == null)
			{
				return;
			}
			_models = SortModels(models);

			for (int i=0; i<_models.Count; ++i)
			{
				GotItemModel model = _models[i];
				GotItemCell cell = GotItemCell.Create(content);
				cell.SetModel(model);
				cell.transform.localPosition = GetPosition(i, cell.width, cell.height);
				// Release items can use the event atlas for their item sprite; all other cells
				// keep the prefab's atlas.
				if (eventAtlas != null && model.type == GotItemType.Release)
				{
					cell.SetAtlas(eventAtlas);
				}
				_cells.Add(cell);
			}
		}

		/// <summary>
		/// セルにアトラスを設定する
		/// </summary>
		/// <param name="atlas"></param>
		public void SetAtlas(UIAtlas atlas)
		{
			for (int i=0; i<_cells.Count; ++i)
			{
				GotItemCell cell = _cells[i];
				cell.SetAtlas(atlas);
			}
		}

		public void OpenGotItemCells(ReleaseItemView stock_view)
		{
			StartCoroutine(OpenGotItemCellsEnumerator(stock_view));
		}

		IEnumerator OpenGotItemCellsEnumerator(ReleaseItemView stock_view)
		{
			for (int i=0; i<_cells.Count; ++i)
			{
				GotItemCell cell = _cells[i];
				cell.OpenItem(stock_view);
				// From the 17th cell onward, each opening scrolls by -19.2 divided by the bounds
				// height, moving the view along as later cells open.
				if (i > 15)
				{
					scroll.Scroll(-19.2f / scroll.bounds.size.y);
				}
				yield return new WaitForSeconds(0.05f);
			}
		}

		/// <summary>
		/// Sorts in place and returns the same list. The order is rarity descending, then type
		/// ascending, then numeric id: descending for release items and ascending for all others.
		/// Ids must parse as integers.
		/// </summary>
		List<GotItemModel> SortModels(List<GotItemModel> models)
		{
			// ソート
			models.Sort((a, b) => { 
				// レアリティで降順
				int comparison = b.rarity.CompareTo(a.rarity);
				if (comparison == 0)
				{
					// タイプ
					comparison = a.type.CompareTo(b.type);
					if (comparison == 0)
					{
						if (a.type == GotItemType.Release)
						{
							return int.Parse(b.id).CompareTo(int.Parse(a.id));
						}
						return int.Parse(a.id).CompareTo(int.Parse(b.id));
					}
				}
				return comparison;
			});
			return models;
		}

		//! インデックスから座標を求める
		Vector3 GetPosition(int index, int width, int height)
		{
			// Fills rows of five from the top-left origin. For example, index 7 gives column 2 and
			// row 1, so with 100×120 cells it lands at (-12, 120).
			int x = index % _column;
			int y = index / _column;
			Vector3 position = Vector3.zero;
			position.x = _origin.x + ( x * width );
			position.y = _origin.y - ( y * height );
			return position;
		}

	}
}
