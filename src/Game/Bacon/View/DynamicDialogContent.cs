/*
 * Provides a reusable dialog body whose title, message and message layout are set by chained calls
 * after the prefab is instantiated, each returning the same instance. Init uses dialog-style
 * confirmation and leaves confirm disabled, so callers must enable it themselves.
 */
using Engine.Common;
using Engine.Platform.Unity.NGUI;
using Engine.Platform.Unity.NGUI.Dialog;
using SceneSuite;
using UnityEngine;

namespace Game.Bacon.View
{
   public class DynamicDialogContent : DialogContent
   {
      public override void Init()
      {
         this.confirmStyle = ConfirmStyle.DIALOG;
         this.dialog.DisableConfirm();
      }

      public DynamicDialogContent SetTitle(string title)
      {
         this.title = title;
         return this;
      }

      public DynamicDialogContent SetMessage(string message)
      {
         _mainLabel.text = message;
         return this;
      }

      public DynamicDialogContent SetMessageFormat(UIWidget.Pivot pivot = UIWidget.Pivot.Top, NGUIText.Alignment align = NGUIText.Alignment.Center, int fontSize = 24)
      {
         _mainLabel.pivot = pivot;
         _mainLabel.alignment = align;
         _mainLabel.fontSize = fontSize;
         return this;
      }
   }
}
