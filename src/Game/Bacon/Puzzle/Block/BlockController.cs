/*
 * Wraps one NormalBlock (or a subclass) behind a controller that owns the model and view. It
 * forwards the view's touch events, plus match and fall completions, to a BlockControllerDelegate.
 * Create assigns the model and view first and only then calls SetBlock, which hands both to the
 * inner block. Matching, changing, falling and animations are passed on to that block, and each
 * result is reported with the controller itself as the argument, so the delegate never deals with
 * the view.
 */
using System;
using UnityEngine;

using Game.Bacon.Puzzle.Model;
using Game.Bacon.Puzzle.Type;
using Game.Bacon.Puzzle.View;
using Game.Bacon.Puzzle.Common;

using DG.Tweening;

namespace Game.Bacon.Puzzle.Block
{
    public class BlockController : AbstractBlock
    {

        private NormalBlock _block;
        private BlockControllerDelegate _target;

        private BlockController()
        {
        }
        /// <summary>
        /// Order matters here: SetBlock copies the current model and view into the block, so both
        /// are assigned before it is called.
        /// </summary>
        public static BlockController Create(GameObject parent = null)
        {
            BlockController obj = new BlockController();
            obj.model = new BlockModel();
            obj.view = BlockView.Create(parent);
            obj.view.SetModel(obj._model);
            obj.SetBlock(new NormalBlock());
            return obj;
        }

        public override BlockView view {
            get {
				return _view;
            }
            set {
                // Unsubscribing from the previous view first stops a replaced view from still
                // driving this controller, and stops handlers from being attached twice.
                if (_view != null) {
                    _view.tappedAction -= OnTapped;
                    _view.longTappedAction -= OnLongTapped;
                    _view.swipedAction -= OnSwiped;
                    _view.pressedAction -= OnPressed;
                    _view.releasedAction -= OnReleased;
                }
                _view = value;
                _view.tappedAction += OnTapped;
                _view.longTappedAction += OnLongTapped;
                _view.swipedAction += OnSwiped;
                _view.pressedAction += OnPressed;
                _view.releasedAction += OnReleased;
            }
        }

        /// <summary>
        /// True only while the inner block is chainable and not yet chained, so an already chained
        /// block is reported as not chainable.
        /// </summary>
        public override bool chainable {
            get {
                if (_block.chainable == true && _block.isChained == false) {
                    return true;
                } else {
                    return false;
                }
            }
        }

        /// <summary>
        /// Write-only. While it is null, every tap, swipe, match and fall notification is dropped.
        /// </summary>
        public BlockControllerDelegate target {
            set {
                _target = value;
            }
        }

        /// <summary>
        /// A null block is ignored and the current one stays. The block receives the model and view
        /// held at this moment.
        /// </summary>
        public void SetBlock(NormalBlock block)
        {
            if (block == null) {
                return;
            }
            _block = block;
            _block.model = _model;
            _block.view = _view;
        }

        // Event
        private void OnTapped(UnityEngine.Object block)
        {
            if (_target != null) {
                _target.OnTapped(this);
            }
        }

        private void OnLongTapped(UnityEngine.Object block)
        {
            if (_target != null) {
                _target.OnLongTapped(this);
            }
        }

        private void OnSwiped(BlockView block, Model.Direction direction)
        {
            if (_target != null) {
                _target.OnSwiped(this, direction);
            }
        }

        /// <summary>
        /// A press enlarges the block to 1.2 and a release returns it to 1.0 through the block's
        /// ScaleAnimation, which DrinkBlock turns into a no-op.
        /// </summary>
        private void OnPressed(UnityEngine.Object block)
        {
            _block.ScaleAnimation(1.2f);
        }

		private void OnReleased(UnityEngine.Object block)
        {
            _block.ScaleAnimation(1.0f);
        }

        public void Show()
        {
            _view.Show();
        }

        public void Dismiss()
        {
            _view.Dismiss();
        }

        public void ShowHint()
        {
            _view.EnableHintSprite(true);
        }

        public void DismissHint()
        {
            _view.EnableHintSprite(false);
        }

        public void UpdateBlock()
        {
            FallBlock();
        }


        public override void PrepareToDestroy()
        {
            _block.PrepareToDestroy();
        }

        /// <summary>
        /// Completion is reported through _target.OnMatched. NormalBlock ignores the call unless
        /// its state is Match, and in that case nothing is reported.
        /// </summary>
        public override void MatchBlock(MatchDescription description, Action callback = null)
        {
            _block.MatchBlock(description, () => {
                if (_target != null) {
                    _target.OnMatched(this);
                }
            });
        }

        public override void ChangeBlock(MatchDescription description, Action callback = null)
        {
            _block.ChangeBlock(description, callback);
        }

        /// <summary>
        /// OnFallen fires only if the block actually moves down. If the block is on row 0, is busy,
        /// or has no Remove block right below it, no notification comes.
        /// </summary>
        public void FallBlock()
        {
            _block.FallBlock(() => {
                if (_target != null) {
                    _target.OnFallen(this);
                }
            });
        }

        /// <summary>
        /// Hides the hint before moving. Completion goes to _target.OnFallen, the same as in
        /// FallBlock.
        /// </summary>
        public override Tween FallAnimation(Action callback = null)
        {
            DismissHint();
            return _block.FallAnimation(() => {
                if (_target != null) {
                    _target.OnFallen(this);
                }
            });
        }

        public override Tween ShowAnimation(Action callback = null)
        {
            return _block.ShowAnimation(callback);
        }

        public Tween DismissAnimation(Action callback = null)
        {
            return _block.DismissAnimation(callback);
        }

        public override string ToString()
        {
            return string.Format("[BlockController : {0} : {1} : Type = {2} : State = {3} : Id = {4}", x, y, type, state, id);
        }
    }
}
