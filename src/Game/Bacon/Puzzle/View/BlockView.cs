/*
 * A puzzle block view, created from a prefab that is loaded once and reused. Its position, type,
 * color and state are read from a BlockModel, and the x, y and direction setters write into that
 * model. It controls several sprites: the main sprite, whose frames a coroutine steps through; two
 * effect sprites that SpriteView spins in opposite directions; an option sprite; and a hint sprite
 * that DOTween fades in and out. A drag past a small threshold is turned into one swipe direction
 * per gesture and reported through swipedAction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game.Bacon.Puzzle.Model;
using Engine.Platform.Unity;
using Engine.Platform.Unity.NGUI;
using Game.Bacon.Puzzle.Type;
using Game.Bacon.View;
using UnityEngine;
using DG.Tweening;

namespace Game.Bacon.Puzzle.View
{
    // MARK: - Block View Class
    
    [Serializable]
    public class BlockView : InteractionView
    {
        // MARK: - Prefab Path / BlockView Prefab

        private static string _prefabPath = "Prefabs/Puzzle/Block";
        /// <summary>
        /// One cached prefab serves every instance. It is loaded on the first Create call.
        /// </summary>
        private static GameObject _prefab;

        public UISprite sprite;
        public SpriteView effectSprite;
        public SpriteView effectSprite2;
        public UISprite optionSprite;    // like double, combine block
        public UISprite hintSprite;      // for matchable

        #region For Debug
        
        /// <summary>
        /// These debug labels are switched on and off together by EnableLabels.
        /// </summary>
        [Header("Debug")]
        public UILabel label;
        public UILabel stateLabel;
        public UILabel typeLabel;
        public UILabel colorLabel;

        #endregion

        /// <summary>
        /// A default model lets the getters work before SetModel is called.
        /// </summary>
        [SerializeField] protected BlockModel _model = new BlockModel();
        
        /// <summary>
        /// The running frame coroutine is kept so it can be stopped before a restart.
        /// </summary>
        private IEnumerator _routine;
        /// <summary>
        /// Seconds between animation frames.
        /// </summary>
        private float _timerate = 0.1f;
        /// <summary>
        /// The frame index is not reset on restart, so animation picks up where it stopped.
        /// </summary>
        private int _frameCount;
        /// <summary>
        /// When false, Refresh stops on the last frame. Nothing in this class changes it.
        /// </summary>
        private bool _loop = true;
        private Tween _hintTween;

        // MARK: - Public Method

        public static BlockView Create(GameObject parent = null)
        {
            if (_prefab == null)
            {
                _prefab = Resources.Load(_prefabPath) as GameObject;
            }
            GameObject gameObject = VelroViaBehaviour.InstantiateTo(_prefab, parent);
            BlockView blockView = gameObject.GetComponent<BlockView>();
            return blockView;
        }

        #region MonoBehaviour

        protected override void Awake()
        {
            base.Awake();

            // The effect and option sprites start hidden until something enables them.
            EnableEffectSprite(false);
            EnableOptionSprite(false);
        }

        protected override void Start()
        {
        }

        protected override void OnDestroy()
        {
        }

        #endregion

        // MARK: - Public Method

        public virtual void UpdateView()
        {
            if (_model == null)
            {
                return;
            }
            SetColor(_model.color);
            SetSprite(_model.color.GetSpriteName());
        }

        public void UpdateLabel()
        {
        }

        // MARK: - Data

        public BlockModel model
        {
            get { return _model; }
        }
        
        public void SetModel(BlockModel model)
        {
            // A null model is ignored and the current one is kept. Otherwise the given reference
            // is stored as it is.
            if (model == null)
            {
                return;
            }
            _model = model;
        }
        
        public int x
        {
            get { return _model.x; }
            set { _model.x = value; }
        }

        public int y
        {
            get { return _model.y; }
            set { _model.y = value; }
        }

        public Direction matchableDirection
        {
            get { return _model.matchableDirection; }
            set { _model.matchableDirection = value; }
        }

        public BlockState state
        {
            get { return _model.state; }
        }
        
        public BlockType type
        {
            get { return _model.type; }
        }

        public void SetType(BlockType type)
        {
            if (_model != null)
            {
                _model.type = type;
            }
        }
        
        public BlockColor color
        {
            get { return _model.color; }
        }

        public void SetColor(BlockColor color)
        {
            if (_model != null)
            {
                _model.color = color;
            }
            // The sprite is updated even when there is no model.
            SetSprite(color.GetSpriteName());
        }
        
        public ItemRarity rarity
        {
            get { return _model.rarity; }
        }
        
        // Character, Drink sprites
        public List<string> spriteNames
        {
            get { return _spriteNames; }
            set { _spriteNames = value; }
        }
        /// <summary>
        /// These frame names are used only for Drink and Character blocks.
        /// </summary>
        private List<string> _spriteNames = new List<string>();

        // MARK: - Display

        public void SetSpriteColor(Color color)
        {
            if (sprite != null)
            {
                sprite.color = color;
            }
        }
        
        public void SetSprite(string spriteName)
        {
            if (sprite != null)
            {
                sprite.spriteName = spriteName;
            }
        }

        public void SetOptionSprite(string spriteName)
        {
            if (optionSprite != null)
            {
                optionSprite.spriteName = spriteName;
            }
        }

        public void EnableOptionSprite(bool flag)
        {
            if (optionSprite != null)
            {
                // This hides by alpha only, so the object stays active. The hint sprite, by
                // contrast, is switched with SetActive.
                optionSprite.alpha = flag ? 1f : 0f;
            }
        }

        public void EnableLabels(bool flag)
        {
            if (label != null)
            {
                label.gameObject.SetActive(flag);
            }
            if (stateLabel != null)
            {
                stateLabel.gameObject.SetActive(flag);
            }
            if (typeLabel != null)
            {
                typeLabel.gameObject.SetActive(flag);
            }
            if (colorLabel != null)
            {
                colorLabel.gameObject.SetActive(flag);
            }
        }

        public void Show()
        {
            if (sprite == null)
            {
                return;
            }
            // Only the main sprite is shown. The effect, option and hint sprites are left as they
            // are.
            sprite.alpha = 1f;
        }

        public void Dismiss()
        {
            if (sprite == null)
            {
                return;
            }
            sprite.alpha = 0f;
        }

        public void PlaySpriteAnimation()
        {
            // Unity cannot start coroutines on an inactive object, so this returns early.
            if (!this.gameObject.activeSelf)
            {
                return;
            }

            if (_routine != null)
            {
                StopCoroutine(_routine);
            }
            // Calling Refresh only creates the iterator. Nothing runs until StartCoroutine.
            _routine = Refresh();
            if (_routine != null)
            {
                StartCoroutine(_routine);
            }
        }

        public void StopSpriteAnimation()
        {
            if (_routine != null)
            {
                // _routine and _frameCount are left as they are, so the next PlaySpriteAnimation
                // continues from the same frame.
                StopCoroutine(_routine);
            }
        }

        private int GetSpriteCount()
        {
            // Drink and Character blocks take their frames from spriteNames. Every other type uses
            // the frame set of its color.
            if (type == BlockType.Drink || type == BlockType.Character)
            {
                return spriteNames.Count;
            }
            return color.GetSpriteCount();
        }

        private string GetSpriteName(int count)
        {
            if (type == BlockType.Drink || type == BlockType.Character)
            {
                return spriteNames[count];
            }
            return color.GetSpriteName(count);
        }

        private IEnumerator Refresh()
        {
            // The frame count is read once, when the coroutine starts. It must be above zero for
            // the modulo below.
            int spriteCount = GetSpriteCount();
            do
            {
                // The frame advances before drawing. With 4 frames and _frameCount 0, the frames
                // shown are 1, 2, 3, 0, 1 and so on.
                _frameCount = (_frameCount + 1) % spriteCount;
                sprite.spriteName = GetSpriteName(_frameCount);
                // Without looping, the coroutine ends right after drawing the last frame and does
                // not wait.
                if (!_loop && _frameCount == spriteCount - 1)
                {
                    yield break;
                }
                yield return new WaitForSeconds(_timerate);
            } while (true);
        }

        // MARK: - Effect Sprite
        
        public void SetEffectSprite(Color color)
        {
            if (effectSprite != null)
            {
                effectSprite.SetSpriteColor(color);
            }
            if (effectSprite2 != null)
            {
                effectSprite2.SetSpriteColor(color);
            }
        }
        
        public void EnableEffectSprite(bool flag)
        {
            if (effectSprite != null)
            {
                effectSprite.alpha = flag ? 1f : 0f;
            }
            if (effectSprite2 != null)
            {
                effectSprite2.alpha = flag ? 1f : 0f;
            }
        }

        public void PlayEffectAnimation()
        {
            if (effectSprite != null)
            {
                effectSprite.StartAnimation();
            }
            if (effectSprite2 != null)
            {
                // The second effect spins the other way from the first.
                effectSprite2.StartAnimation(true);
            }
        }
        
        public void StopEffectAnimation()
        {
            if (effectSprite != null)
            {
                effectSprite.StopAnimation();
            }
            if (effectSprite2 != null)
            {
                effectSprite2.StopAnimation();
            }
        }

        public void EnableHintSprite(bool flag)
        {
            if (hintSprite != null)
            {
                hintSprite.gameObject.SetActive(flag);
                if (flag)
                {
                    // The old pulse is killed first, so enabling the hint again does not stack
                    // tweens.
                    if (_hintTween != null)
                    {
                        _hintTween.Kill();
                    }
                    hintSprite.alpha = 0f;
                    
                    // The hint fades from 0 to 1 and back over 0.5 seconds each. SetLoops(-1)
                    // repeats this one-second pulse until it is killed.
                    var fadeInTween = DOTween.To(() => hintSprite.alpha,
                            x => hintSprite.alpha = x, 1f, 0.5f)
                        .SetEase(Ease.Linear);
                    
                    var fadeOutTween = DOTween.To(() => hintSprite.alpha,
                            x => hintSprite.alpha = x, 0f, 0.5f)
                        .SetEase(Ease.Linear);

                    var sequence = DOTween.Sequence();
                    sequence.Append(fadeInTween);
                    sequence.Append(fadeOutTween);
                    sequence.SetLoops(-1);
                    _hintTween = sequence;
                }
                else
                {
                    _hintTween.Kill();
                    // Turning the hint off stops the pulse, then fades the hint out over 0.25
                    // seconds.
                    InteractionViewAnimation.DismissAnimation(hintSprite, 0.25f, null);
                }
            }
        }

        public void SetTransparent(bool flag)
        {
            if (sprite == null)
            {
                return;
            }
            var color = sprite.color;
            if (flag)
            {
                // Only alpha changes. The sprite's RGB tint is kept.
                color.a = 0.5f;
            }
            else
            {
                color.a = 1f;
            }
            sprite.color = color;
        }
        
        // MARK: - Interaction

        public override void OnPressed()
        {
        }

        public override void OnReleased()
        {
        }

        public override void OnLongTapped()
        {
        }
        
        /// <summary>
        /// This is reset at the start of each drag and cleared by Swipe, so one gesture reports at
        /// most one swipe.
        /// </summary>
        private bool _dragEnabled = true;

        public override void OnBeganDrag(Vector2 delta)
        {
            _dragEnabled = true;
        }

        public override void OnDragging(Vector2 delta)
        {
            if (!_dragEnabled)
            {
                return;
            }

            var absX = Math.Abs(delta.x); 
            var absY = Math.Abs(delta.y); 

            // Both axes must stay under the threshold for the drag to be ignored. A movement of
            // 0.3 or more on either axis counts.
            if (absX < _swipeThreshold && absY < _swipeThreshold)
            {
                return;
            }

            // The larger axis decides the direction, and an exact tie goes vertical. A delta of
            // (0.5, -0.2) swipes Right, and (0.4, 0.4) swipes Up.
            if (absX > absY)
            {
                if (delta.x > 0)
                {
                    Swipe(Direction.Right);
                }
                else
                {
                    Swipe(Direction.Left);
                }
            }
            else
            {
                if (delta.y > 0)
                {
                    Swipe(Direction.Up);
                }
                else
                {
                    Swipe(Direction.Down);
                }
            }
        }

        public override void OnEndedDrag(Vector2 delta)
        {
        }

        private void Swipe(Direction direction)
        {
            // Drag is disabled before listeners run, so any further OnDragging calls in the same
            // gesture are ignored.
            _dragEnabled = false;
            if (swipedAction != null)
            {
                swipedAction(this, direction);
            }
        }

        private static float _swipeThreshold = 0.3f;
        public event Action<BlockView, Direction> swipedAction;

        public override string ToString()
        {
            return string.Format("[BlockView: model={0}, x={1}, y={2}, state={3}, type={4}]", 
                model, x, y, state, color);
        }
    }
}
