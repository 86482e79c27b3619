using System;
using UnityEngine;
using Engine;
using Engine.Platform.Unity;
using Engine.Platform.Unity.NGUI.ListView;
using Engine.Common;
using Game.Model;
using Game.Manager;

namespace Game.Bacon.View.Information
{
    /// <summary>
    /// The information cell. This is an oddball one, instead of an eventview it's a type of button that, when clicked, initiates an event to deal with the alert.
    /// </summary>
    public class InformationCell : ListViewCell
    {
        /// <summary>
        /// Set by SetModel. UpdateCell reads it without a null check, so SetModel has to come
        /// before any UpdateCell call.
        /// </summary>
        private InformationModel _model;
        [SerializeField] private UIButton _button;

        public UnderLineLabel titleLabel;

        public Action<InformationCell> clickedAction;

        /// <summary>
        /// The private constructor stops plain construction in code. The cell comes from Unity
        /// components.
        /// </summary>
        private InformationCell()
        {

        }

        public void SetModel(InformationModel model)
        {
            _model = model;
            UpdateCell();
        }

        public InformationModel model
        {
            get
            {
                return _model;
            }
        }

        public void SetButtonTweenTarget(GameObject target){
            // Does nothing when no button is assigned in the inspector.
            if(_button != null){
                _button.tweenTarget = target;
            }
        }

        public void UpdateCell()
        {
            // Only the title is shown, and only when the label has been assigned.
            if (titleLabel != null)
            {
                titleLabel.SetText(_model.title);
            }
        }

        /// <summary>
        /// This one isn't laid out with buttons like the MessageBox is, so it's handled a little differently
        /// </summary>
        public void OnClick()
        {
            // Clicks are passed to whatever handler the owning list sets. When no handler is set,
            // a click does nothing.
            if (clickedAction != null)
            {
                clickedAction(this);
            }
        }
    }
}
