/*
 * Fills an unlock dialog with one condition view for each release-item requirement the player has
 * not yet met. Views are cloned from a hidden template, spaced horizontally by span within each
 * unlock group and centred. The template is destroyed afterwards.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Engine.Common;
using Engine.Platform.Unity;
using Engine.Platform.Unity.NGUI;
using Engine.Platform.Unity.NGUI.Dialog;

using Game.Model;
using static Game.Model.MasterModel;

namespace Game.Bacon.Map
{
    public class LessUnlockItemDialogContent : DialogContent
    {
		public        ConditionView   _conditionSrc;
		private float span = 130.0f;

		public void Init(EpisodeNodeModel model)
		{
				this._conditionSrc.gameObject.SetActive(false);

				EpisodeModel episode = model.master();
				HomeIndexModel home = model.home;
				for(int i=0; i<episode.unlockConditions.Count; ++i)
				{
						// Groups whose only condition is diamond are skipped. Mixed groups still
						// list their release-item conditions.
						UnlockConditionGroupModel group = episode.unlockConditions[i];
						// ダイヤ以外であること
						if(group.conditions.Count == 1 && "diamond"==group.conditions[0].type)
							continue;
							
						List<ConditionView> list = new List<ConditionView>();
						for(int j=0; j<group.conditions.Count; ++j)
						{
								// A view is made only for a release_item condition whose required
								// count is greater than the count held in home.releaseItem.
								UnlockConditionModel condition = group.conditions[j];
								// releaseItem であること
								if("release_item"!=condition.type)
									continue;
								// itemがロックされて、ある状態であること
								if(condition.num <= home.releaseItem[condition.itemId].num)
									continue;

								ConditionView con = (UnityEngine.Object.Instantiate(this._conditionSrc) as ConditionView);
								con.transform.ResetTo(this.gameObject);
								con.transform.localPosition = this._conditionSrc.transform.localPosition;
								// Each clone goes span units to the right of the previous clone in
								// this group.
								con.transform.localPosition += Vector3.right * span * (float)(list.Count);
								con.Init(condition, home);
								con.gameObject.SetActive(true);

								list.Add(con);
						}

						// 並びを真ん中に
						for(int j=0; j<list.Count; ++j)
						{
							// Shifts the row back by half its width to centre it. With 3 views the
							// offsets 0, 130 and 260 become -130, 0 and 130.
							list[j].transform.localPosition -= Vector3.right*this.span*(float)(list.Count-1)/2.0f;
						}
				}
				
				// The template is removed once all clones exist, so this method can run only once
				// per dialog.
				Destroy(this._conditionSrc.gameObject);

		}
	}
}
