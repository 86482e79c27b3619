/*
 * One row of a character's mini-episode list. It shows the serial number and, when unlocked, a
 * shortened title; locked rows show a lock and a darker icon. Init stores the character id, the
 * summary and the unlocked flag. Tapped later uses them to open a dialog whose confirm button
 * calls back with the character id and episode id.
 */
using System;
using Engine.Common;
using Engine.Platform.Unity.NGUI.Dialog;
using Game.Model;
using static Game.Model.MasterModel;
using UnityEngine;

namespace Game.Bacon.Extra
{
	/// <summary>
	/// キャラクター個別ページに表示するセルです。
	/// </summary>
	public class MiniEpisodeCell : MonoBehaviour
	{
		/// <summary>
		/// 数字です。
		/// </summary>
		[SerializeField]private UILabel _number;

		/// <summary>
		/// 質問です。
		/// </summary>
		[SerializeField]private UILabel _question;

		/// <summary>
		/// ロック画像です。
		/// </summary>
		[SerializeField]private UISprite _lock;

		/// <summary>
		/// アイコンです。
		/// </summary>
		[SerializeField]private UISprite _icon;

		private string _characterId;
		private MiniEpisodeSummaryModel _model;
		private bool _visible;

		/// <summary>
		/// 初期化処理を行います。
		/// </summary>
		public void Init(string chara_id, MiniEpisodeSummaryModel summary, bool visible)
		{
			this._characterId = chara_id;
			this._model = summary;
			this._visible = visible;

			this._number.text = summary.master().mini.serialNo.ToString();
			if(visible)
			{
				// Titles longer than 37 characters are cut to 37 and followed by an ellipsis, so a
				// 40-character title shows 38 characters.
				var limit = 37;
				// 質問が規定文字数を超えている場合は省略する
				if(limit < summary.title.Length)
				{
					this._question.text = summary.title.Substring(0, limit) + "…";
				}
				else
				{
					this._question.text = summary.title;
				}
				this._question.enabled = true;
				this._lock.enabled = false;
				this._icon.color = Color.gray;
			}
			else
			{
				this._question.enabled = false;
				this._lock.enabled = true;
				this._icon.color = new Color(0.25f, 0.25f, 0.25f, 0.5f);
			}
		}

		/// <summary>
		/// タップ時の処理を行います。
		/// </summary>
		/// <param name="confirmevent">確認処理。</param>
		public void Tapped(Action<string, string> confirmevent)
		{
			// 開放されていない場合は処理を受け付けない
			if(!this._visible)
			{
				// Locked rows ignore taps, so no dialog opens.
				return;
			}
			// The dialog title joins the character's first name and the episode serial number.
			var title = Singleton<GameInstance>.instance.masterModel.character[(this._characterId)].charaName.firstName + " " + this._model.master().mini.serialNo;
			var dialog = Singleton<DialogStack>.instance.PushCommonDialog(title, this._model.title, () =>
				{
					confirmevent(_characterId, _model.episodeId);
				}, null);
			dialog.confirmLabel.text = "見る";
			dialog.cancelLabel.text = "閉じる";
		}
	}
}
