/*
 * Lists every boost item from the master data in a dialog. Awake refills the shared model list.
 * CreateView then gives the serialized cell the first item and clones that cell once for each
 * further item, stacking the clones downward.
 */
using Game.Model;
using UnityEngine;
using System.Collections.Generic;
using Engine.Platform.Unity.NGUI.Dialog;
using Engine.Platform.Unity;
using Engine.Common;

namespace Game.Bacon.View.Work
{
	public class BoostItemInfoView : DialogContent
	{
		[SerializeField]
		private BoostItemInfoCell 			_cell;
		private List<BoostItemInfoCell>		_cells = new List<BoostItemInfoCell>();
		/// <summary>
		/// Static, so it is shared by every instance; each Awake clears it before refilling it from
		/// the master dictionary in enumeration order.
		/// </summary>
		private static List<BoostItemModel> _models = new List<BoostItemModel>();

		void Awake()
		{
			_models.Clear();
			var masterModel = Singleton<GameInstance>.instance.masterModel;
			foreach(string key in masterModel.puzzleBoostItem.Keys)
			{
				BoostItemModel model = masterModel.puzzleBoostItem[key];
				_models.Add(model);
			}
			CreateView();
		}

		void Start()
		{
			if (dialog != null)
			{
				dialog.contentPanel.SetRect(0, -7, 682, 800);
			}
		}

		public void CreateView()
		{
			if (_cell == null || _models.Count == 0)
			{
				return;
			}

			_cell.SetModel(_models[0]);
			for (int i = 1; i < _models.Count; ++i)
			{
				GameObject itemGameObject = GameObject.Instantiate(_cell.gameObject) as GameObject;
				itemGameObject.layer = gameObject.layer;
				TransformExtension.ResetTo(itemGameObject.transform, gameObject);
				// Each clone sits one cell height lower per index: with a height of 120, index 2
				// lands 240 below the template.
				itemGameObject.transform.localPosition = new Vector3(
					_cell.transform.localPosition.x,
					_cell.transform.localPosition.y - (_cell.height*i),
					_cell.transform.localPosition.z);

				BoostItemInfoCell cell = itemGameObject.GetComponent<BoostItemInfoCell>();
				if (cell == null)
				{
					return;
				}
				cell.SetModel(_models[i]);
				_cells.Add(cell);
			}
			
		}
	}
}
