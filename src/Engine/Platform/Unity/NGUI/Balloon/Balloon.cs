/*
 * A speech balloon configured through chained setters that only store values; Show applies them
 * all. Show activates the object and fills the title and body labels. It places the balloon at the
 * parent's local position, or at an explicit position, plus an offset, and plays the show
 * animation; once that finishes, the display animation runs on the body text. It then sizes the
 * background and tap button to the text plus margins, pins the title panel to a background corner,
 * and places the serif by percentages of the background size. Hide plays the hide animation and
 * destroys the object when it finishes.
 */
using UnityEngine;
using System;
using Engine.Common;
namespace Engine.Platform.Unity.NGUI.Balloon
{
    public class Balloon : MonoBehaviour, IBalloon
    {

        //text content settings
        [SerializeField]
        private UILabel textContent;

        //text label settings
        [SerializeField]
        private UISprite labelPanel;
        [SerializeField]
        private UILabel label;

        //other setting
        [SerializeField]
        private UIButton tapBtn;
        private string _textContent;
        private string _label;
        private bool _tapBtnDisplay;

        [SerializeField]
        private GameObject serif;

        //balloon sprite setting
        [SerializeField]
        private UISprite bg;
        private float _serifWidth;
        private float _serifHeight;
        private SerifDirection _serifDirection;
        
        private float _topMargin;
        private float _rightMargin;
        private float _downMargin;
        private float _leftMargin;
        /// <summary>
        /// Every animation this balloon starts gets this one-second duration; no setter changes it.
        /// </summary>
        private float _animDuration = 1f;
        
        private GameObject _parent;
        private Vector2 _offset;
        /// <summary>
        /// Used as given when no parent is set; otherwise Show overwrites it with the parent's
        /// local position.
        /// </summary>
        private Vector3 _position;
        
        public event Action ShowAnimationFinish;
        public event Action HideAnimationFinish;
        public event Action DisplayAnimationFinish;

        public event Action<IBalloon> OnTap; 

        private IAnimation _showAnim;
        private IAnimation _hideAnim;
        private IAnimation _displayAnim; 
        private ISerif _serif;
        private void Awake()
        {
            // The title panel, tap button and whole balloon stay hidden until Show, and the tap
            // button's click is routed to the OnTap event.
            labelPanel.gameObject.SetActive(false);
            tapBtn.gameObject.SetActive(false);
            gameObject.SetActive(false);
            UIEventListener.Get(tapBtn.gameObject).onClick += ontapHandle;
            // The serif object must carry an ISerif component, because AdjustSerif calls it.
            _serif = serif.GetComponent<ISerif>();
        }

        private void Update()
        {
  
        }

        private void ontapHandle(GameObject obj)
        {

          // Raised with this balloon as the argument.
          if (OnTap != null) OnTap.Invoke(this); 

        }

        public IBalloon SetText(string text)
        {

            _textContent = text;
            return this;
        }

        public IBalloon SetLabel(string peopleName)
        {
            _label = peopleName;
            return this;
        }


        public IBalloon SetTapButtonDisplay(bool display)
        {
            _tapBtnDisplay = display;
            return this;
        }

        public IBalloon SetSerifPosition(float widthPercent, float heightPercent)
        {
            _serifWidth = widthPercent;
            _serifHeight = heightPercent;
            return this;
        }

       
        public IBalloon SetSerifDirection(SerifDirection direction)
        {
            _serifDirection = direction;
            return this;
        }

        public IBalloon SetMargin(float top, float right, float down, float left)
        {
            
            _topMargin = top;
            _rightMargin = right;
            _downMargin = down;
            _leftMargin = left;
            return this;
        }

        public IBalloon SetPosition(GameObject parent)
        {
            _parent = parent;
            return this;
        }

        public IBalloon SetPosition(Vector3 position)
        {
            _position = position;
            return this;
        }

        public IBalloon SetOffset(Vector2 offset)
        {
            _offset = offset;
            return this;
        }

        public IBalloon SetShowAnimation(IAnimation anim)
        {
            _showAnim = anim;
            return this;
        }

        public IBalloon SetHideAnimation(IAnimation anim)
        {
            _hideAnim = anim;
            return this;
        }


        public IBalloon SetDisplayAnimation(IAnimation anim)
        {
            _displayAnim = anim;
            return this;
        }





        public IBalloon AddShowAnimationFinishListener(Action listener)
        {
            ShowAnimationFinish += listener;
            return this;
        }

        public IBalloon AddHideAnimationFinishListener(Action listener)
        {
            HideAnimationFinish += listener;
            return this;
        }
        
        public IBalloon AddDisplayAnimationFinishListener(Action listener)
        {
            DisplayAnimationFinish += listener;
            return this;
        }

        public IBalloon AddOnTapListener(Action<IBalloon> listener)
        {
            OnTap += listener;
            return this;
        }

        public void Show()
        {
            gameObject.SetActive(true); 
            // The title panel is turned on only for a non-empty label; nothing here turns it off
            // again.
            if (!string.IsNullOrEmpty(_label))
            {  
                labelPanel.gameObject.SetActive(true);
                label.text = _label;
            }
            textContent.text = _textContent;
            tapBtn.gameObject.SetActive(_tapBtnDisplay);
           
            if (_parent != null)
            {
                // The parent's local position, not its world position, is copied.
                _position = _parent.transform.localPosition;
            }

            // Example: a parent at (10, 20, 0) with offset (100, 100) puts the balloon at (110,
            // 120, 0).
            gameObject.transform.localPosition = _position + new Vector3(_offset.x, _offset.y, 0);
            // Chaining the display animation to the show-finish event means the text animation
            // starts only after the balloon has appeared. Each call to Show adds this handler
            // again.
            ShowAnimationFinish += play_display_animation;
            if (_showAnim != null)
            {
                _showAnim.Play(gameObject, _animDuration, ShowAnimationFinish);
            }else
            {
                // With no show animation the event fires at once, which also starts the display
                // animation.
                ShowAnimationFinish(); 
            }
            
            // Layout runs right after the show animation starts, not after it finishes.
            adjustBalloon();
            AdjustSerif();
        } 


        private void play_display_animation()
        {
            if (_displayAnim != null)
            {
                // Plays on the body label's GameObject, which CustomTweenTextAnimation needs to
                // hold a UILabel.
                _displayAnim.Play(textContent.gameObject, _animDuration, DisplayAnimationFinish);
            }
            else if (DisplayAnimationFinish != null)
            {
                DisplayAnimationFinish();
            }
        }
        

        public void Hide()
        {
            // Destroy is subscribed last, so it runs after every hide listener added earlier.
            HideAnimationFinish += (() => Destroy(gameObject));
            if (_hideAnim != null)
            {
                _hideAnim.Play(gameObject, _animDuration, HideAnimationFinish);
            }else
            {
                HideAnimationFinish(); 
            }
     
        }
        private Vector2 getTextLabelSize(UILabel label)
        {
            Vector2 size;
            size.x = label.width;
            size.y = label.height;
            return size;
        }

        private void adjustTranform(UIWidget targetUIRect, float desireWidth, float desireHeight, float pivotX, float pivotY)
        {
            // The rectangle is centred on the widget's current local position by subtracting half
            // the size; pivotX and pivotY are not used. Example: 200 by 100 at (0, 0) gives
            // SetRect(-100, -50, 200, 100).
            var adjustX = targetUIRect.transform.localPosition.x - desireWidth / 2;
            var adjustY = targetUIRect.transform.localPosition.y - desireHeight / 2;
            targetUIRect.SetRect(adjustX, adjustY, desireWidth, desireHeight);
        }

        private void adjustBalloon()
        {
            //adjust textContent
            Vector2 textContentSize = getTextLabelSize(textContent);
            //calculate balloon width & height
            var balloonWidth = textContentSize.x + _leftMargin + _rightMargin;
            // Example: text of 300 by 80 with margins top 10, right 20, down 10, left 20 gives a
            // 340 by 100 balloon.
            var balloonHeight = textContentSize.y + _topMargin + _downMargin;

            // Moves the text label left by half its width and up by half its height. This centres
            // its box on the origin when the label is anchored at its top-left corner.
            textContent.transform.localPosition = new Vector3(-textContentSize.x / 2, textContentSize.y / 2,
                                                             textContent.transform.localPosition.z);

            // The tap button gets the same rectangle as the background, so the whole balloon,
            // margins included, takes taps.
            adjustTranform(tapBtn.gameObject.GetComponent<UISprite>(), 
                balloonWidth, 
                balloonHeight, 
                0,
                0); 
    
            adjustTranform(bg, balloonWidth, balloonHeight, 0, 0);
            //adjust textLabel
            var labelSize = getTextLabelSize(label);

            // In NGUI, localCorners[1] is a widget's top-left corner; the title panel's rectangle
            // starts there and takes the title label's size.
            var labelCornerPos = bg.localCorners[1];
            labelPanel.SetRect(labelCornerPos.x , labelCornerPos.y , labelSize.x , labelSize.y);
        }
        
        /// <summary>
        /// Percentages are measured from the background's centre: 50 is the middle and 0 or 100 an
        /// edge, with y negated. Example: 100 and 0 on a 340 by 100 background give (170, 50).
        /// </summary>
        private void AdjustSerif()
        {
            //adjust serif position
            
            _serif.SetPosition(
                new Vector3(
                    bg.width * (_serifWidth - 50) / 100,
                    -bg.height * (_serifHeight -50) / 100,
                    0)
                );
            
            //adjust serif direction
            _serif.SetDirection(_serifDirection); 
        }

         
    }
}
