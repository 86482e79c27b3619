/*
 * Shows one notice in a detail dialog. SetModel swaps the placeholder names in the notice for the
 * hero's names, then UpdateCell copies the title and body into whichever of the two labels and the
 * STML widget are assigned. Back hands control to backAction, which InformationView sets to its
 * OnBack, so the list fades back in and this content's GameObject is destroyed.
 */
using System;
using Engine.Platform.Unity.NGUI;
using Engine.Platform.Unity.NGUI.Dialog;
using UnityEngine;
using Game.Manager;
using Game.Model;
using Game.Bacon.View.Information;

namespace Game.Bacon.View.Information
{
    public class InformationDetailDialogContent : DialogContent
    {
        private InformationDetailDialogContent() {}

        private InformationModel _model;  

        public UILabel titleLabel;
        public UILabel bodyLabel;
        public STML stml;

        public Action<DialogContent> backAction;

        public void SetModel(InformationModel model) 
        {
            _model = model;
            // The default last name 千歳 takes the hero's last name and the default first name 知夏
            // the first name. This writes into the shared model, so a second call finds nothing
            // left to replace.
            _model.title = _model.title.Replace("千歳", UserDataManager.instance.heroLastName);
            _model.title = _model.title.Replace("知夏", UserDataManager.instance.heroFirstName);
            _model.body = _model.body.Replace("千歳", UserDataManager.instance.heroLastName);
            _model.body = _model.body.Replace("知夏", UserDataManager.instance.heroFirstName);
            UpdateCell();
        }

        public InformationModel model
        {
            get
            {
                return _model;
            }
        }

        /// <summary>
        /// Each target is skipped when unassigned, and the body goes to both bodyLabel and stml.
        /// </summary>
        public void UpdateCell() 
        {
            if (titleLabel != null)
            {
                titleLabel.text = _model.title;
            }
            if (bodyLabel != null)
            {
                bodyLabel.text = _model.body;
            }
            if (stml != null)
            {
                stml.Init(_model.body);
            }
        }

        public void Back()
        {
            if (backAction != null)
            {
                backAction(this);
            }
        }
    }
}
