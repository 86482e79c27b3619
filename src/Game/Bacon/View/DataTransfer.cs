/*
 * Takes a data transfer code, checks it with the server, asks the user to confirm overwriting this
 * device's data, then runs the transfer and resets local state. Init sets the labels, disables
 * confirm and sends the entered code to ValidateTransferCode when confirm is tapped.
 * OnChangeTransferCode strips whitespace and enables confirm only when something remains.
 * ValidateTransferCode logs in first if there is no user id, then builds a TransferCodeCheckModel
 * and pushes a DynamicDialogContent that shows the returned user code. Confirming that dialog
 * passes the check's atomicHash to ExecuteTransferProcess. On success, that method clears the hero
 * name, pooled assets and sound effects, then shows a completion popup that reloads the title
 * scene.
 */
using System.Collections;
using System.Collections.Generic;

using Engine.Common;
using Engine.Platform.Unity.NGUI;
using Engine.Platform.Unity.NGUI.Dialog;
using Engine.Sound;
using Game.Manager;
using Game.Model;
using SceneSuite;
using UnityEngine;

namespace Game.Bacon.View
{
   public class DataTransfer : DialogContent
   {
      [SerializeField]
      private UIInput _codeInput;
      [SerializeField]
      private UILabel _explanation;
      [SerializeField]
      private UILabel _codeInputLabel;
      [SerializeField]
      private UILabel _warning;

      public override void Init()
      {
         base.Init();

         _explanation.text = "データ引き継ぎコードを使ってデータを引き継ぐ場合は、下記コード入力欄にデータ引き継ぎコードを入力し、「OK」ボタンを押してください。\n※引き継ぎコードはメインページ左下のメニューボタン→ユーザー情報から発行できます。";
         _warning.text = $"[{Constants.TextColorHex.Orange}][Android→iOS][iOS→Android]のような異なるOS間で機種変更を行う場合、これまでに入手した『ダイヤ』は引き継がれません。ご注意ください。主人公名を変更している場合はリセットされます。";
         _codeInputLabel.text = "引き継ぎコード";
         _codeInput.defaultText = string.Empty;
         _codeInput.GetComponent<UILabel>().text = string.Empty;

         // Confirm starts disabled and is enabled by OnChangeTransferCode once the cleaned code is
         // non-empty.
         dialog.DisableConfirm();

         dialog.OnConfirmEvent(() =>
         {
            // The input value is read at tap time, and the coroutine runs on this component.
            StartCoroutine(ValidateTransferCode(_codeInput.value));
         });
      }

      public void OnChangeTransferCode()
      {
         // Tabs, spaces, carriage returns and line feeds are all removed, so a pasted "AB 12\n"
         // becomes "AB12".
         _codeInput.value = _codeInput.value.Replace("\t", string.Empty);
         _codeInput.value = _codeInput.value.Replace(" ", string.Empty);
         _codeInput.value = _codeInput.value.Replace("\r", string.Empty);
         _codeInput.value = _codeInput.value.Replace("\n", string.Empty);

         // An entry made only of whitespace ends up empty here, so confirm stays disabled.
         if (_codeInput.value.Length > 0)
            dialog.EnableConfirm();
         else
            dialog.DisableConfirm();
      }

      private IEnumerator ValidateTransferCode(string transferCode)
      {
         // The check request needs a user id, so when it is null or empty the coroutine waits for
         // Login to finish first.
         if (string.IsNullOrEmpty(UserDataManager.instance.userModel.id))
            yield return StartCoroutine(GameInstance.instance.Login());

         TransferCodeCheckModel validateModel = new TransferCodeCheckModel();
         validateModel.transferCode = transferCode;
         yield return StartCoroutine(validateModel.Build());

         // On failure nothing more happens here and the entry dialog stays open.
         if (!validateModel.IsSuccess())
            yield break;

         // {0} takes the colour hex and {1} the user code; "[-]" ends the NGUI colour tag.
         string confirmTemplate = "下記のゲームデータを、この端末のゲームデータに移行（上書き）します。\n本当によろしいですか？\n\nユーザーID: [{0}]{1}[-]";

         GameObject dialogSrc = Resources.Load<GameObject>("Prefabs/Dialog/" + DialogContentType.Dynamic);
         DynamicDialogContent resDialogContent = Object.Instantiate(dialogSrc).GetComponent<DynamicDialogContent>();
         resDialogContent
            .SetTitle("データ引き継ぎ確認")
            .SetMessage(string.Format(confirmTemplate, Constants.TextColorHex.Orange, validateModel.userCode ?? "取得失敗"))
            .SetMessageFormat(UIWidget.Pivot.Top, NGUIText.Alignment.Left, 24);

         DialogStack.instance.Push(resDialogContent);

         resDialogContent.dialog.OnCancelPop();
         resDialogContent.dialog.OnConfirmEvent(() =>
         {
            // Disabling confirm on the first tap keeps a second tap from starting another
            // transfer.
            resDialogContent.confirmStyle = ConfirmStyle.POPUP;
            resDialogContent.dialog.DisableConfirm();

            // The execute request sends the atomicHash returned by the check, not the typed code.
            StartCoroutine(ExecuteTransferProcess(validateModel.atomicHash));
         });
         // DynamicDialogContent.Init disables confirm, so it is enabled here only after the
         // handler is attached.
         resDialogContent.dialog.EnableConfirm();
      }

      private IEnumerator ExecuteTransferProcess(string finalCode)
      {
         TransferExecuteModel execModel = new TransferExecuteModel();
         execModel.atomicHash = finalCode;
         yield return StartCoroutine(execModel.Build());

         if (!execModel.IsSuccess())
         {
            // On failure the dialog on top of the stack is cancelled and no local state is
            // touched.
            DialogStack.instance.Peek().Cancel();
            yield break;
         }

         ContentFade.FadeOut();

         // Local resets happen only after the server reports success: hero names return to the
         // defaults, and all pooled assets and loaded sound effects are unloaded before the scene
         // change.
         UserDataManager.instance.heroLastName = Constants.defaultLastName;
         UserDataManager.instance.heroFirstName = Constants.defaultFirstName;
         GameInstance.instance.assetPool.UnloadAll();
         AudioManagerHolder.instance.audioManager.UnloadSEAll();

         DialogStack.instance.PushCommonPopup("データ引き継ぎ確認", "データの引き継ぎが完了しました。", () =>
         {
            // Already on the title scene it is refreshed; anywhere else the cached home
            // model is cleared and the title scene is loaded.
            if ("/Game/Title" == SceneMediator.GetInstance().currentSceneId.path)
            {
               SceneMediator.GetInstance().Refresh();
            }
            else
            {
               GameInstance.instance.SetHomeModel(null);
               SceneMediator.GetInstance().Goto(new SceneId("/Game/Title"), true);
            }
         });
      }
   }
}
