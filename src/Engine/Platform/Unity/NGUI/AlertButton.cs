/*
 * A button view that recolours its background, icon and label whenever interaction is toggled.
 * Each widget switches between the colour it had in Awake and a disabled colour set in the
 * inspector. The button also exposes an alert label whose visibility and text can be set.
 */
using UnityEngine;
using Engine.Platform.Unity.NGUI;

namespace Engine.Platform.Unity.NGUI {
	public class AlertButton : InteractionView {
		[SerializeField]private UISprite _bg;
        private Color _bgDefaultColor;

        [SerializeField]private Color _bgDisabledColor;
        [SerializeField] private UISprite _icon;
        private Color _iconDefaultColor;
        [SerializeField] private Color _iconDisabledColor;
        [SerializeField]private UILabel _label;
        private Color _labelDefaultColor;
        [SerializeField]private Color _labelDisabledColor;

        [SerializeField]private UILabel _alert;

    	protected override void Awake() {
    		base.Awake();
            // Colours are captured once here. If a widget's colour changes later, toggling
            // interaction back on restores this captured value, not the later one.
            _bgDefaultColor = _bg.color;
            _iconDefaultColor = _icon.color;
            _labelDefaultColor = _label.color;
    	}

        /// ユーザー相互作用の可否を設定する.
        /**
            @param [in] value 利用可能か否か
         */
        public override bool userInteractionEnabled {
        	get {
                return base.userInteractionEnabled;
        	}
            set {
                // Each widget goes through Unity's object truth test, so an unassigned field is
                // skipped.
                if (_bg) {
                    _bg.color = (value ? _bgDefaultColor : _bgDisabledColor);
                }
                if (_icon) {
                    _icon.color = (value ? _iconDefaultColor : _iconDisabledColor);
                }
                if (_label) {
                    _label.color = (value ? _labelDefaultColor : _labelDisabledColor);
                }

                // Colours change before the base setter runs.
                base.userInteractionEnabled = value;
            }
        }

        public virtual bool showAlert {
            // activeSelf reads the alert's own active flag and ignores whether its parents are
            // active.
            get { return _alert.gameObject.activeSelf; }
            set { _alert.gameObject.SetActive( value ); }
        }

        public virtual string alertText {
            get { return _alert.text; }
            set { _alert.text = value; }
        }
    }
}
