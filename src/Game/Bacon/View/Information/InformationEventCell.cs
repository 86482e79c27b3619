/*
 * Displays one event as a list cell. SetModel stores an EventModel, and UpdateCell fills the
 * overview and date labels, hiding either one when its data is empty. The banner starts as the
 * prefab's own texture, captured in Awake. SetTexture either restores that default or shows a
 * supplied texture, and AsyncRawLoad forwards a URL to the banner for loading. InformationView
 * subscribes to clickedAction, which OnClick raises.
 */
using System;
using Engine.Platform.Unity.NGUI;
using Engine.Platform.Unity.NGUI.ListView;
using Game.Model;
using Game.Manager;
using UnityEngine;
using static Game.Model.MasterModel;

namespace Game.Bacon.View.Information
{
    public class InformationEventCell : ListViewCell
    {
        private InformationEventCell() {}

        protected override void Awake()
        {
            base.Awake();
            // The default is captured before any SetTexture call, so SetTexture(null) can later
            // restore the prefab's original banner.
            if (bannerTexture != null)
            {
                _defaultTexture = bannerTexture.mainTexture;
            }
        }

        private EventModel _model;
        private Texture _defaultTexture;
        /// <summary>
        /// Holds the last non-null texture passed to SetTexture, and keeps it even after the banner
        /// is reset to the default.
        /// </summary>
        private Texture _eventTexture;

        [SerializeField]
        private UIButton _button;
        public UITexture bannerTexture;
        public UnderLineLabel overviewLabel;
        public UnderLineLabel dateLabel;

        public Action<InformationEventCell> clickedAction;

        public void SetModel(EventModel model)
        {
            // A null model is ignored, so the previous model and its display stay in place.
            if (model == null)
            {
                return;
            }
            _model = model;
            UpdateCell();
        }

        public EventModel model
        {
            get
            {
                return _model;
            }
        }

        public Texture texture
        {
            get
            {
                return _eventTexture;
            }
        }

        public void SetButtonTweenTarget(GameObject target) 
        {
            if (_button != null)
            {
                _button.tweenTarget = target;
            }
        }

        public void SetText(UILabel label, string text)
        {
            if (label != null)
            {
                label.text = text;
            }
        }

        public void SetTexture(Texture texture)
        {
            if (bannerTexture == null)
            {
                return;
            }

            if (texture == null)
            {
                bannerTexture.mainTexture = _defaultTexture;
            }
            else
            {
                _eventTexture = texture;
                bannerTexture.mainTexture = _eventTexture;
            }
        }

        /// <summary>
        /// Needs SetModel to have run first, since _model is read without a null check.
        /// </summary>
        public void UpdateCell() 
        {
            if (overviewLabel != null)
            {
                if (string.IsNullOrEmpty(_model.overView))
                {
                    overviewLabel.gameObject.SetActive(false);
                }
                else
                {
                    overviewLabel.gameObject.SetActive(true);
                    overviewLabel.SetText(_model.overView);
                }
            }

            if (dateLabel != null)
            {
                // The label is hidden when either date is empty.
                if (string.IsNullOrEmpty(_model.startDate) || string.IsNullOrEmpty(_model.endDate))
                {
                    dateLabel.gameObject.SetActive(false);
                }
                else
                {
                    // DateTime.Parse throws FormatException for text it cannot read, so both
                    // non-empty dates must be parseable. The range is shown as start and end in
                    // yyyy/MM/dd HH:mm, joined by 〜.
                    string startDateStr = DateTime.Parse(_model.startDate).ToString("yyyy/MM/dd HH:mm");
                    string endDateStr = DateTime.Parse(_model.endDate).ToString("yyyy/MM/dd HH:mm");
                    dateLabel.SetText(startDateStr + "〜" + endDateStr);
                    dateLabel.gameObject.SetActive(true);
                }
            }
        }

        public void OnClick()
        {
            if (clickedAction != null)
            {
                clickedAction(this);
            }
        }

        public void AsyncRawLoad(string url)
        {
            if (bannerTexture != null)
            {
                bannerTexture.AsyncRawLoad(url);
            }
        }
    }
}
