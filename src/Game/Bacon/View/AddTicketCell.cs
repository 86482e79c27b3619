/*
 * A list cell offering a ticket recovery: SetValue stores a ticket count and a per-ticket diamond
 * price, then fills the title and overview labels. Tapping the recover button calls recoverAction
 * with this cell, and the handler can read its ticket and cost.
 */
using System;
using Engine.Platform.Unity;
using Engine.Platform.Unity.NGUI;
using UnityEngine;

namespace Game.Bacon.View {

    public class AddTicketCell : InteractionView {

        public UISprite baseSprite;

        public UISprite itemSprite;

        public UILabel titleLabel;

        public UILabel overviewLabel;

        public UIButton recoverButton;

        public Action<AddTicketCell> recoverAction;

        private int _ticket;

        private int _diamond;

        protected override void Awake() {
            if(recoverButton != null) {
                // Wires the button's click list to OnRecover when the cell wakes.
                recoverButton.onClick.Add(new EventDelegate(OnRecover));
            }
        }

        /// <summary>
        /// Each label's current text is used as the composite format string, so its {0} receives
        /// the ticket count and the total cost respectively.
        /// </summary>
        public void UpdateView() {
            if(titleLabel != null) {
                titleLabel.text = String.Format(titleLabel.text, _ticket);
            }
            if(overviewLabel != null) {
                overviewLabel.text = String.Format(overviewLabel.text, _ticket * _diamond);
            }
        }
	
        public int ticket {
            get { return _ticket; }
        }

        /// <summary>
        /// Total diamonds: 3 tickets at 5 diamonds each cost 15.
        /// </summary>
        public int cost { 
            get { return _ticket * _diamond; }
        }

        public void SetValue(int ticket, int diamond) {
            _ticket = ticket;
            _diamond = diamond;
            UpdateView();
        }
	
        /// <summary>
        /// Passes this cell so one handler can serve many cells, and does nothing if no action is
        /// set.
        /// </summary>
        public void OnRecover() {
            if (recoverAction != null) {
                recoverAction(this);
            }
        }

    }
}
