/*
 * Lays out a row of ReleaseItemCell objects and gives each one a stock status. The statuses come
 * either from a stock list through SetReleaseItems or from event data through SetEventModel. Both
 * paths go through SetModels, which builds the cells on its first call and then refreshes them.
 * Because cells are created only once, the first list fixes the row length; later lists fill those
 * cells, and any cell past the end of a list gets a placeholder model.
 */
using System;
using System.Collections.Generic;
using Engine.Common;
using Engine.Platform.Unity;
using Engine.Platform.Unity.NGUI;
using DG.Tweening;
using Game.Model;
using static Game.Model.MasterModel;

namespace Game.Bacon.View.Work
{
	public class ReleaseItemView : InteractionView
	{
		/// <summary>
		/// Scene template cell, used as the first cell and cloned for the rest.
		/// </summary>
		[UnityEngine.SerializeField]
		private ReleaseItemCell _releaseItemCell;
		private bool _initialized = false;

		private List<ReleaseItemCell> _cells = new List<ReleaseItemCell>();
		//データセット
		private List<ReleaseItemStockStatus> _models = new List<ReleaseItemStockStatus>();

		/// <summary>
		/// Horizontal spacing between cells: cell i sits margin*i to the right of the template,
		/// e.g. the third cell at 140 with the default.
		/// </summary>
		public float margin = 70f;

		protected override void Start () {}

		public void Increment(string id)
		{
			for(int i = 0; i < _cells.Count; i++)
			{
				_cells[i].Increment(id);
			}
		}

		public void UpdateView()
		{
			for(int i = 0; i < _cells.Count; i++)
			{
				var cell = _cells[i];
				if(cell == null)
				{
					continue;
				}

				ReleaseItemStockStatus model;
				// Cells past the end of the list get a placeholder whose item id is the 1-based
				// index, e.g. cell 2 gets "3".
				if(i >= _models.Count)
				{
					model = new ReleaseItemStockStatus();
					model.item = new ReleaseItemModel();
					model.item.id = (i + 1).ToString();
				}
				else
				{
					model = _models[i];
				}

				cell.SetModel(model);
			}
		}

		public void SetModels(List<ReleaseItemStockStatus> models)
		{
			// A null list keeps the previous models.
			if(models != null)
			{
				_models = models;
			}
			if(!_initialized)
			{
				_initialized = true;
				CreateCells();
			}
			UpdateView();
		}

		public void SetRemainActive(bool flag)
		{
			for(int i = 0; i < _cells.Count; i++)
			{
				var cell = _cells[i];
				cell.SetRemainActive(flag);
			}
		}

		public void SetAtlas(UIAtlas atlas)
		{
			for(int i = 0; i < _cells.Count; i++)
			{
				var cell = _cells[i];
				cell.SetAtlas(atlas);
			}
		}

		private void CreateCells()
		{
			if(_releaseItemCell == null)
			{
				return;
			}

			// The template is cell 0, so n models need n-1 clones, and an empty list still leaves
			// one cell.
			_cells.Add (_releaseItemCell);

			//データ配列からセルを作成
			for(int i = 1; i < _models.Count; i++)
			{
				var go = UnityEngine.Object.Instantiate (_releaseItemCell.gameObject) as UnityEngine.GameObject;
				go.transform.ResetTo(transform);
				go.transform.LocalPositionY(_releaseItemCell.gameObject.transform.localPosition.y);
				go.transform.LocalPositionX(_releaseItemCell.gameObject.transform.localPosition.x + (margin * i));

				var cell = go.GetComponent<ReleaseItemCell>();
				_cells.Add(cell);

				var model = _models[i];
				cell.SetModel(model);
			}
		}
		
		public void SetReleaseItems(List<ItemStockModel> releaseItems)
		{
			var itemStatuses = new List<ReleaseItemStockStatus>();
			
			// Stock entries without a master record are skipped, so the row can be shorter than
			// the input.
			foreach(var item in releaseItems)
			{
				var master = item.master ();
				if(master == null)
				{
					continue;
				}
				var status = new ReleaseItemStockStatus();
				status.item = master;
				status.num = item.num;
				itemStatuses.Add(status);
			}
			
			SetModels(itemStatuses);
		}
		
		public void SetEventModel(HomeIndexModel model, string eventType)
		{
			var eventTypeList = Singleton<GameInstance>.instance.masterModel.eventInfo;
			// Missing event info, an unknown event type or a null setting leaves the view
			// unchanged.
			if(eventTypeList == null)
			{
				return;
			}
			if(!eventTypeList.ContainsKey(eventType))
			{
				return;
			}
			var eventSetting = eventTypeList[eventType];
			if(eventSetting == null)
			{
				return;
			}
			
			// With a lastUnlockNext anchor, the models come from that episode's remaining stock.
			// Otherwise each release item of the target character is built from the home model's
			// stock and the master data.
			var char1Anchor = model.lastUnlockNext;
			
			if(char1Anchor != null)
			{	
				var episode = eventSetting.episode[char1Anchor.episodeGroup][char1Anchor.episodeId.ToString()];
				
				if(episode != null)
				{
					var items = episode.calculateLessStock(model.targetCharacter, model);
					var itemStatuses = new List<ReleaseItemStockStatus>();
					foreach(var dm in items.Values)
					{
						itemStatuses.Add(dm);
					}
					SetModels(itemStatuses);
				}
				else
				{
					return;
				}
			}
			else
			{
				var itemStatuses = new List<ReleaseItemStockStatus>();
				foreach(var key in model.character[model.targetCharacter].releaseItem)
				{
					itemStatuses.Add(new ReleaseItemStockStatus(-1, model.releaseItem[key].num, Singleton<GameInstance>.instance.masterModel.releaseItem[key]));
				}
				SetModels(itemStatuses);
			}

			//Atlasセット
			var atlasObject = Singleton<GameInstance>.instance.assetPool.Fetch("eventatlas").asset as UnityEngine.GameObject;
			if(atlasObject != null)
			{
				var atlas = atlasObject.GetComponent<UIAtlas>();
				SetAtlas(atlas);
			}
		}
	}
}
