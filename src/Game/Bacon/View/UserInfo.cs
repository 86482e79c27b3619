/*
 * Dialog content showing the player's user code and hero name, with buttons to clear downloaded
 * data, change the name and show the transfer code. Init fills both labels from the user data
 * manager and attaches the three tap handlers. Clearing data first asks for confirmation. It then
 * wipes the asset bundle cache, the asset pool and the loaded sound effects, and a popup sends the
 * player back to the title scene.
 */
using System.Collections;
using DG.Tweening;
using Engine.Common;
using Engine.Platform.Unity.NGUI.Dialog;
using Game.Manager;
using UnityEngine;

namespace Game.Bacon.View
{
	public class UserInfo : Engine.Platform.Unity.NGUI.Dialog.DialogContent
	{
		[SerializeField] private UILabel _id;
		[SerializeField] private UILabel _name;
		[SerializeField] private Engine.Platform.Unity.NGUI.InteractionView _clearCache;
		[SerializeField] private Engine.Platform.Unity.NGUI.InteractionView _changeNameBtn;
		[SerializeField] private Engine.Platform.Unity.NGUI.InteractionView _transferCodeBtn;
		private string _userName = "?";
		private string _transferCode = "?";
		[SerializeField] private GameObject _changeNameObj;
		bool _isGettingTransferCode;

		public override void Init()
		{
			base.Init();

			// With no user code, the id label keeps its prefab text.
			if (string.IsNullOrEmpty(Game.Manager.UserDataManager.instance.userModel.userCode))
			{
			}
			else
			{
				// The [colour]text[-] markup is NGUI's inline colouring, used here to show the
				// value in orange.
				this._id.text = string.Format("[{0}]{1}[-]", Constants.TextColorHex.Orange, Game.Manager.UserDataManager.instance.userModel.userCode);
			}
			this._clearCache.tappedAction += a =>
			{
				Engine.Common.Singleton<Engine.Platform.Unity.NGUI.Dialog.DialogStack>.instance.PushCommonDialog(
					 "ダウンロードデータの削除"
					, "ダウンロードデータを削除します。\n（削除完了までにしばらく時間がかかる場合があります）"
					 , this.ClearCache
					 );
			};
			this._name.text = string.Format("[{0}]{1}[-]", Constants.TextColorHex.Orange, Game.Manager.UserDataManager.instance.heroFullName);
			this._transferCodeBtn.tappedAction += a =>
			{
				StartCoroutine(ShowTransferCode());
			};
			this._changeNameBtn.tappedAction += a =>
			{
				// When the name-change dialog is dismissed, the label is refreshed, and hero names
				// in master data are updated if master data is loaded.
				Engine.Common.Singleton<Engine.Platform.Unity.NGUI.Dialog.DialogStack>.instance.Push("ChangeName")
					.OnCancelPop()
					.onAfterDismiss += (sender, e) =>
					{
						this._name.text = UserDataManager.instance.heroFullName;
						if(Engine.Common.Singleton<GameInstance>.instance.masterModel != null)
						{
							Engine.Common.Singleton<GameInstance>.instance.masterModel.SetHeroName();
						}
					};
			};
		}

		/// <summary>
		/// The popup opens immediately and the coroutine ends after one yield.
		/// _isGettingTransferCode stays set until the popup's confirm action clears it.
		/// </summary>
		private IEnumerator ShowTransferCode()
		{
			_isGettingTransferCode = true;
			var transferTitle = "引き継ぎコード発行確認";
			// Placeholder {0} is reused, so the user code and the transfer code get the same
			// colour.
			var transferMessage = string.Format("引き継ぎコードを発行しました。\n\n"+
				"ユーザーID： [{0}]{1}[-]\n"+
				"引き継ぎコード： [{0}]{2}[-]\n\n\n"+
				"※引き継ぎコードは、メモやスクリーンショット\nなどを使用し、必ず保管してください。",
				Constants.TextColorHex.Orange,
				Game.Manager.UserDataManager.instance.userModel.userCode,
				Game.Manager.UserDataManager.instance.userModel.transferCode);
			var dialog = Singleton<DialogStack>.instance.PushCommonPopup (transferTitle, transferMessage, () =>
			{
				_isGettingTransferCode = false;
			});
			dialog.confirmLabel.text = "閉じる";
			yield return 0;
		}
			
		/// <summary>
		/// ダウンロードデータを削除します。
		/// </summary>
		private void ClearCache()
		{
			// The fade-out is skipped when the current scene is already the title.
			if ("/Game/Title" != SceneSuite.SceneMediator.GetInstance().currentSceneId.path)
			{
				ContentFade.FadeOut(null, 0.25f);
			}
			// 今のバンドルファイルの削除
			Caching.CleanCache();
			Singleton<GameInstance>.instance.assetPool.UnloadAll ();
			Singleton<Engine.Sound.AudioManagerHolder>.instance.audioManager.UnloadSEAll();

			Singleton<DialogStack>.instance.PushCommonPopup (
				"完了"
				, "ダウンロードデータの削除が完了しました。\nタイトルに戻ります。"
				, () =>
				{
					// On acknowledgement, the dialog stack is confirmed twice, the home model is
					// cleared and the title scene is loaded.
					Singleton<DialogStack>.instance.Confirm();
					Singleton<DialogStack>.instance.Confirm();
					Singleton<GameInstance>.instance.SetHomeModel(null);
					SceneSuite.SceneMediator.GetInstance().Goto(new SceneSuite.SceneId("/Game/Title"), false);
				}
				);
		}
	}
}
