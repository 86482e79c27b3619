/*
 * Feeds a character's mini-episode summaries into an engine ListView as a single column of fixed
 * 560×142 cells. Init destroys any earlier list and stores the character id, summaries, unlock
 * flags and confirm callback. It then builds and configures a new ListView with this object as its
 * data source. The list asks CellCount, CellSize and CellAtIndex for rows. CreateCell reuses a
 * pooled cell when one is available; otherwise it builds a new cell around a MiniEpisodeCell
 * clone.
 */
using System;
using System.Collections.Generic;
using Engine.Common;
using Engine.Platform.Unity;
using Engine.Platform.Unity.NGUI.ListView;
using Game.Bacon.View;
using static Game.Model.MasterModel;
using UnityEngine;

namespace Game.Bacon.Extra
{
	/// <summary>
	/// キャラクター個別ページのリストビュークラスです。
	/// 出来合いだと実装に自信が無かったので現状作ってます。
	/// </summary>
	public class MiniEpisodeListView : MonoBehaviour, Engine.Platform.Unity.NGUI.ListView.IListViewDataSource
	{
		/// <summary>
		/// 生成元です。
		/// </summary>
		[SerializeField]private MiniEpisodeCell _src;

		/// <summary>
		/// キャラID
		/// </summary>
		private string _charaId;

		/// <summary>
		/// データモデルです。
		/// </summary>
		private List<MiniEpisodeSummaryModel> _model;
		/// <summary>
		/// 確認を通しているかを表すフラグです。
		/// </summary>
		private List<bool> _flag;

		private ListView _listView;

		/// <summary>
		/// 究極的に汚いですが、生成データを渡すための代物です。とりあえず動けばOK方式
		/// </summary>
		private Action<string, string> _confirmEvent;

		/// <summary>
		/// 初期化時処理を行います。
		/// </summary>
		private void Awake()
		{
			this._src.gameObject.SetActive(false);
		}

		/// <summary>
		/// 開始時の処理を行います。
		/// </summary>
		/// <param name="list">一覧データ。</param>
		/// <param name="flag">確認を通しているかを表すフラグ。</param>
		public void Init(string chara_id, List<MiniEpisodeSummaryModel> list, List<bool> flag, Action<string, string> confirmevent)
		{
			if(null != this._listView)
			{
				// Destroying the old list first keeps a repeated Init from stacking two lists.
				UnityEngine.Object.Destroy(this._listView.gameObject);
			}
			this._confirmEvent = confirmevent;
			this._charaId = chara_id;
			this._model = list;
			// _flag must line up index-for-index with _model, since CreateCell reads both at the
			// same index.
			this._flag = flag;

			this._src.gameObject.SetActive(false);

			this._listView = ListView.Create(gameObject);
			this._listView.gameObject.layer = gameObject.layer;
			this._listView.name = this.GetType().Name;
			this._listView.depth = 2100;
			this._listView.loadBufferRow = 3;
			this._listView.margin = new Vector2(0, 0);
			this._listView.SetRect(0, -200, 560, 680);
			this._listView.alpha = 1;
			// The data source is assigned before ReloadData, so the reload queries this object.
			this._listView.dataSource = this;

			this._listView.ReloadData();
		}

		/// <summary>
		/// データソースの実装です。
		/// </summary>
		/// <param name="index">インデックスです。</param>
		public Vector2 CellSize(int index)
		{
			// きっかけが特殊なのでここで定義
			return new Vector2(560f, 142f);
		}

		/// <summary>
		/// データソースの実装です。
		/// </summary>
		public int CellCount()
		{
			// The row count comes from the summaries alone.
			return this._model.Count;
		}

		/// <summary>
		/// データソースの実装です。
		/// </summary>
		public int ColumnCount()
		{
			return 1;
		}

		/// <summary>
		/// データソースの実装です。
		/// </summary>
		/// <param name="index">インデックスです。</param>
		public ListViewCell CellAtIndex(int index)
		{
			return this.CreateCell(index);
		}

		/// <summary>
		/// セルを作成します。
		/// </summary>
		/// <returns>作成されたセル。</returns>
		/// <param name="index">インデックス。</param>
		private ListViewCell CreateCell(int index = 0)
		{
			// All cells share one reuse identifier, since every row has the same layout.
			var reuse = "Test";
			var cell = _listView.DequeueReusableCell<ListViewCell>(reuse);
			if(cell == null)
			{
				cell = ListViewCell.Create<ListViewCell>(reuse);
				cell.width = (int)CellSize(index).x;
				cell.height = (int)CellSize(index).y;
				cell.gameObject.layer = gameObject.layer;
				cell.depth = 20;

				// セルの生成
				var item = UnityEngine.Object.Instantiate<MiniEpisodeCell>(this._src);
				item.gameObject.SetActive(true);
				cell.AddChild(item.gameObject);
				// Init runs here for new cells and in the else branch for reused ones. The tap
				// handler is bound once per new cell and finds its MiniEpisodeCell at tap time, so
				// after reuse it acts on the summary the cell last received.
				item.Init(this._charaId, this._model[index], this._flag[index]);

				// イベント追加
				cell.tappedAction += (obj) =>
				{
					((obj as ListViewCell).GetComponentInChildren<MiniEpisodeCell>()).Tapped(this._confirmEvent);
				};
			}
			else
			{
				cell.GetComponentInChildren<MiniEpisodeCell>().Init(this._charaId, this._model[index], this._flag[index]);
			}
			// The name follows the row index the cell now shows.
			cell.name = "cell_" + index;

			return cell;
		}
	}
}
