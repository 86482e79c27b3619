/*
 * Edits the hero's last and first name in a dialog and keeps pending copies in _sei and _mei until
 * confirm. Change handlers clean each input, and submit handlers validate it first. The default
 * button resets both to the constants. Confirm validates both names with OnSubmit, writes them to
 * UserDataManager, closes the dialog and shows the new full name.
 */
using Engine.Common;
using Engine.Platform.Unity.NGUI;
using Engine.Platform.Unity.NGUI.Dialog;
using Game.Manager;
using Game.Model;
using UnityEngine;


namespace Game.Bacon.View
{
   public class InputUserNameDialogContent : DialogContent
   {
      [SerializeField]
      private UILabel _seiInputLabel;
      [SerializeField]
      private UIInput _seiInput;


      [SerializeField]
      private UILabel _meiInputLabel;
      [SerializeField]
      private UIInput _meiInput;

      [SerializeField]
      private InteractionView _defaultBtn;

      /// <summary>
      /// Pending names. They reach UserDataManager only in the confirm handler.
      /// </summary>
      private string _sei;
      private string _mei;


      public override void Init()
      {
         _sei = UserDataManager.instance.heroLastName;
         _mei = UserDataManager.instance.heroFirstName;

         _seiInputLabel.text = _sei;
         _meiInputLabel.text = _mei;

         _seiInput.value = _sei;
         _meiInput.value = _mei;

         // Resets both fields and labels to the default names without saving anything.
         _defaultBtn.tappedAction += (obj) =>
         {
            _sei = Constants.defaultLastName;
            _mei = Constants.defaultFirstName;

            _seiInputLabel.text = _sei;
            _seiInput.value = _sei;

            _meiInputLabel.text = _mei;
            _meiInput.value = _mei;
         };

         // Names are checked last name first. The first failure shows its error popup, saves
         // nothing and leaves this dialog open.
         dialog.OnConfirmEvent(() =>
         {
            if (!OnSubmit(_sei))
               return;

            if (!OnSubmit(_mei))
               return;

            UserDataManager.instance.heroLastName = _sei;
            UserDataManager.instance.heroFirstName = _mei;
            // This dialog is popped before the result popup is pushed, so the popup ends up on top
            // of whatever was below it.
            DialogStack.instance.Pop();
            DialogStack.instance.PushCommonPopup("主人公名変更", "主人公の名前を\n" + UserDataManager.instance.heroFullName + "\nに変更しました。");
         });
      }

      void Update()
      {
      }

      public void OnSeiChange()
      {
         _seiInput.value = _seiInput.value.Replace("\t", "　");
         _seiInput.value = _seiInput.value.Replace(" ", "　");
         _seiInput.value = _seiInput.value.Replace("\r", string.Empty);
         _seiInput.value = _seiInput.value.Replace("\n", string.Empty);
         // The cleaned value becomes pending even if it is empty or too long; length is checked
         // only on submit and confirm.
         _sei = _seiInput.value; 
      }

      public void OnMeiChange()
      {
         _meiInput.value = _meiInput.value.Replace("\t", "　");
         _meiInput.value = _meiInput.value.Replace(" ", "　");
         _meiInput.value = _meiInput.value.Replace("\r", string.Empty);
         _meiInput.value = _meiInput.value.Replace("\n", string.Empty);
         _mei = _meiInput.value;
      }

      /// <summary>
      /// Rejects null, empty and anything longer than five characters (UTF-16 code units); exactly
      /// five passes. Each rejection pushes its own error popup.
      /// </summary>
      private bool OnSubmit(string val)
      {
         if (string.IsNullOrEmpty(val))
         {
            DialogStack.instance.PushCommonPopup("エラー", "入力されていません");
            return false;
         }
         else if (5 < val.Length)
         {
            DialogStack.instance.PushCommonPopup("エラー", "５文字をオーバーしています");
            return false;
         }
         return true;
      }

      public void OnSeiSubmit()
      {
         // The raw input is checked before cleaning, so a line break still counts toward the
         // five-character limit here.
         if (!OnSubmit(_seiInput.value))
         {
            // On rejection only the label goes back to the last accepted name, and _sei keeps its
            // previous value.
            _seiInputLabel.text = this._sei;
            return;
         }

         _seiInput.value = _seiInput.value.Replace("\t", "　");
         _seiInput.value = _seiInput.value.Replace(" ", "　");
         _seiInput.value = _seiInput.value.Replace("\r", string.Empty);
         _seiInput.value = _seiInput.value.Replace("\n", string.Empty);
         _sei = _seiInput.value;
      }

      public void OnMeiSubmit()
      {
         if (!OnSubmit(_meiInput.value))
         {
            _meiInputLabel.text = this._mei;
            return;
         }

         _meiInput.value = _meiInput.value.Replace("\t", "　");
         _meiInput.value = _meiInput.value.Replace(" ", "　");
         _meiInput.value = _meiInput.value.Replace("\r", string.Empty);
         _meiInput.value = _meiInput.value.Replace("\n", string.Empty);
         _mei = _meiInput.value;
      }
   }
}
