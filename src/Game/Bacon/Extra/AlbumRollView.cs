/*
 * Lays out the album as a scrolling column of group titles followed by two-column rows of CG
 * thumbnails. Show destroys the objects from any earlier call and clones the label and CG
 * templates for each group. A running height stacks everything downwards. Each unlocked CG is
 * wired so that a tap raises confirmEvent with its status model.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Engine.Common;
using Engine.Platform.Unity;
using Game.Model;
using UnityEngine;

namespace Game.Bacon.Extra
{
	public class AlbumRollView : MonoBehaviour
	{
		/// <summary>
		/// CGです。
		/// </summary>
		[SerializeField]private CgItemView _cgSrc;

		/// <summary>
		/// ラベルです。
		/// </summary>
		[SerializeField]private UILabel _labelSrc;

		/// <summary>
		/// スクロール領域です。
		/// </summary>
		[SerializeField]private UIScrollView _scroll;

		/// <summary>
		/// スクロールバーです。
		/// </summary>
		[SerializeField]private UIScrollBar _scrollbar;

		/// <summary>
		/// 作成したオブジェクトの参照です。
		/// </summary>
		private List<GameObject> _article;

		/// <summary>
		/// イベント確認イベント
		/// </summary>
		public event Action<ExtraIndexModel.CgStatusModel> confirmEvent;

		private void Awake()
		{
			this._article = new List<GameObject>();
		}

		/// <summary>
		/// 確認イベントの処理を登録します。
		/// </summary>
		/// <returns>The confirm.</returns>
		/// <param name="key">キー。</param>
		private Action<UnityEngine.Object> OnConfirm(ExtraIndexModel.CgStatusModel key)
		{
			// The closure captures the CG model, so each thumbnail reports its own entry whatever
			// object the tap passes.
			return (obj) =>
			{
				this.confirmEvent(key);
			};
		}

		/// <summary>
		/// アルバムの一覧を表示します。
		/// </summary>
		/// <param name="dict">辞書データ。</param>
		public void Show(Dictionary<string, ExtraIndexModel.AlbumGroupModel> dict)
		{
			var height = 0f;
			// Destroying the previous clones first lets Show run again without duplicating rows.
			foreach(var obj in this._article)
			{
				UnityEngine.Object.Destroy(obj);
			}
			this._article.Clear();

			this._cgSrc.gameObject.SetActive(true);
			this._labelSrc.gameObject.SetActive(true);

			// キー指定で行う
			foreach(var key in dict.Keys)
			{
				if(null == dict[key])
				{
					continue;
				}
				// The group keyed "main" gets no title; every other group gets a label, which adds
				// 50 to the height.
				if("main" != key)
				{
					// ラベルを追加
					var label = UnityEngine.Object.Instantiate<UILabel>(this._labelSrc);
					label.transform.ResetTo(gameObject);
					label.transform.localPosition += Vector3.down * (30f + height);
					label.text = dict[key].eventMaster().title;

					// 位置算出
					height += 50f;
					this._article.Add(label.gameObject);
				}
				else
				{
					// メインの場合は出さない
				}

				// 表示判定
				var flag = true;

				// 行を進める
				foreach(var cg in dict[key].cg)
				{
					// null は値が存在しない部分
					if(null == cg)
					{
						continue;
					}
					var item = UnityEngine.Object.Instantiate<CgItemView>(this._cgSrc);
					item.transform.ResetTo(gameObject);
					item.transform.localPosition += Vector3.down * (100f + height);
					// flag alternates left and right columns, 145 either side of the centre.
					// Height grows by 200 only after a right-hand item closes a row.
					if(flag)
					{
						item.transform.localPosition += Vector3.left * 145f;
					}
					else
					{
						item.transform.localPosition += Vector3.right * 145f;
					}

					// Only CGs with visible above zero get an image and a tap handler; the others
					// stay as the bare template.
					if(0 < cg.visible)
					{
						item.SetCg(cg.fileName, OnConfirm(cg));
					}
					else
					{
					}

					flag = !flag;
					if(flag)
					{
						height += 200f;
					}

					this._article.Add(item.gameObject);
				}
				// A group that ends on a left item still takes a full row. For example, three CGs
				// add 400.
				if(!flag)
				{
					height += 200f;
				}
			}
			// The scroll returns to the top, and the templates are hidden again so only clones
			// show.
			this._scrollbar.value = 0f;

			this._cgSrc.gameObject.SetActive(false);
			this._labelSrc.gameObject.SetActive(false);
		}
	}
}
