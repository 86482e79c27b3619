/*
 * Base for dialog transitions that keeps the dialog's background and base sprites for subclasses;
 * Prepare and both Play overloads do nothing here. Dialog calls Prepare and then Play with its
 * completion handler, so an override of Play must invoke the callback for the dialog to finish its
 * transition.
 */
using UnityEngine;
using System;
using DG.Tweening;

namespace Engine.Platform.Unity.NGUI.Dialog {
    public class DialogAnimation : Engine.Common.IAnimation {
        protected UISprite _backgroundSprite;
        protected UISprite _baseSprite;

        /// <summary>
        /// The sprites are read once here, so the dialog's sprite fields must be set before the
        /// animation is built.
        /// </summary>
        public DialogAnimation(Dialog dialog) {
            _backgroundSprite  = dialog.backgroundSprite;
            _baseSprite        = dialog.baseSprite;
         }

        public virtual void Prepare() {

        }

        public virtual void Play(Action callback = null) {
        }

      
        public virtual void Play(GameObject obj, float time, Action callback) {
           
        }
    }
}
