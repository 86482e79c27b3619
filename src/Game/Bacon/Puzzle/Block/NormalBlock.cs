/*
 * Handles base grid block behaviour: state-gated match, change and fall handling, plus the DOTween
 * animations behind them. A match moves the block from Match to Burst and runs RemoveAnimation.
 * Only after the burst effect ends does it set Remove and call back. FallBlock then lets a block
 * swap down past consecutive Remove blocks below it and animate to its new cell, ending in Wait
 * with a bounce. Each running animation is kept in a field so a newer call can kill it or clear
 * its completion, and PrepareToDestroy kills them all.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using DG.Tweening;
 
using Game.Bacon.Puzzle.Common;
using Game.Bacon.Puzzle.Model;
using Game.Bacon.Puzzle.Type;
using Game.Bacon.Puzzle.Effect;
using Game.Bacon.Puzzle.Sound;

namespace Game.Bacon.Puzzle.Block
{
    public class NormalBlock : AbstractBlock
    {

        /// <summary>
        /// Kept so that later calls can kill a tween or detach its OnComplete, and so that
        /// PrepareToDestroy can stop them.
        /// </summary>
        protected Tween _fallTween = null;
        protected Tween _removeTween = null;
        protected Tween _poyonTween = null;
        protected Tween _showTween = null;

        /// <summary>
        /// The point the burst effect is aimed at. It is set only for Normal or Item blocks hit by
        /// a Bomb or CrossBomb match, and cleared at the start of each match.
        /// </summary>
        private Transform _targetTransform;

        public NormalBlock()
        {
        }

        /// <summary>
        /// Seconds for one fall move, and seconds of extra burst delay per cell of distance from a
        /// cross bomb.
        /// </summary>
        private static float _fallDuration = 0.3f;
        private static float _delayDuration = 0.05f;
        
        protected virtual void PlayRemoveEffect(Transform target = null, Action onComplete = null)
        {
            sprite.alpha = 0.0f;
            var effect = PuzzleManager<EffectManager>.instance.GetEffect<BurstEffect>(EffectFactory.burstEffectPath);
            effect.SetSpriteNames(color.GetSpriteNames());
            effect.transform.position = transform.position;
            effect.hidden = false;
            effect.alpha = 1.0f;
            effect.target = target;
            effect.onComplete = (obj) => {
                if (onComplete != null) {
                    onComplete();
                }
            };
            effect.Play();
        }

        /// <summary>
        /// Kill(false) stops each tween without completing it, so no state change or caller
        /// callback fires for a block that is about to be destroyed.
        /// </summary>
        public override void PrepareToDestroy()
        {
            if (_fallTween != null) {
                _fallTween.Kill(false);
            }
            if (_removeTween != null) {
                _removeTween.Kill(false);
            }
            if (_poyonTween != null) {
                _poyonTween.Kill(false);
            }
            if (_showTween != null) {
                _showTween.Kill(false);
            }
            sprite.DOKill(false);
        }

        public override void MatchBlock(MatchDescription description, Action callback = null)
        {    
            if (state != BlockState.Match) {
                return;
            }
            // Detaching the fall completion stops a landing in progress from setting Wait and
            // bouncing once the state is Burst. The show tween is killed so a pop-in cannot
            // overlap the burst.
            if (_fallTween != null) {
                _fallTween.OnComplete(null);
            }
            if (_showTween != null) {
                _showTween.Kill(false);
            }
            _targetTransform = null;
            SetState(BlockState.Burst);
            switch (description.blockType) 
	        {
		        case BlockType.CrossBomb:
                    // The delay grows with the larger of the column and row distances to the match
                    // point, so bursts spread outward in square rings. For example, a match at
                    // (3,5) and a block at (5,4) give max(2,1) = 2 cells, which is a 0.1 s delay.
                    int x1 = Mathf.Abs(description.matchPositionX - this.x);
                    int y1 = Mathf.Abs(description.matchPositionY - this.y);
                    int num = Mathf.Max(x1, y1);
                    RemoveAnimation(callback, num * _delayDuration);
                    break;
                case BlockType.Drink:
                    RemoveAnimation(callback);
                    break;
                case BlockType.Bomb:
                    RemoveAnimation(callback);
                    break;
                case BlockType.Character:
                    RemoveAnimation(callback);
                    break;
                case BlockType.Normal:
                case BlockType.Item:
                default:
                    // Bomb and cross-bomb matches aim the burst effect at the matching block's
                    // transform. Other matches leave the target null.
                    if (description.matchType == MatchType.Bomb || description.matchType == MatchType.CrossBomb) {
                        _targetTransform = description.block.transform;
                        RemoveAnimation(callback);
                    } else {
                        RemoveAnimation(callback);
                    }
                    break;
	        }
        }
        
        public override void ChangeBlock(MatchDescription description, Action callback = null)
        {
            if (state != BlockState.Change) {
                return;
            }
            if (description.blockType == BlockType.Drink) {
                // A Normal drink match plays the change effect, then shrinks the sprite to 0
                // before calling back. A Drink description whose match type is neither Normal nor
                // Special takes neither branch, so callback is not called.
                if (description.matchType == MatchType.Normal) {
                    EffectFactory.PlayDrinkChangeEffect(this, () => {
                        Tween tween = ScaleAnimation(0.0f);
                        tween.OnComplete(() => {
                            if (callback != null) {
                                callback();
                            }
                        });
                    });
                } else if (description.matchType == MatchType.Special) {
                    // The fall completion is detached so that a landing cannot set Wait during the
                    // change.
                    if (_fallTween != null) {
                        _fallTween.OnComplete(null);
                    }
                    PlaySpriteAnimation();
                    EffectFactory.PlayChargeEffect(this, false, () => {
                        if (callback != null) {
                            callback();
                        }
                    });
                }
            } else {
                // Any non-drink change completes at once.
                if (callback != null) {
                    callback();
                }
            }
        }

        // 落下処理
        public override void FallBlock(Action callback = null)
        {
            // Row 0 has nothing below it. A block that is moving, matching, changing, bursting,
            // removed or destroyed must not start a fall.
            if (y == 0) {
                return;
            }
            if (state == BlockState.Move ||
                state == BlockState.Match ||
                state == BlockState.Change ||
                state == BlockState.Burst ||
                state == BlockState.Remove ||
                state == BlockState.Destroy) {
                return;
            }

            // Scans down from the cell just below, swapping this block with each consecutive
            // Remove block and stopping at the first block that is not in Remove. For example, a
            // block on row 3 with rows 2 and 1 in Remove and row 0 occupied swaps twice. Each
            // swapped-out block is hidden and placed at the position of its new cell.
            List<BlockController> blockList = PuzzleManager<BlockFactory>.instance.GetBlocksWithColumn(x);
            BlockController removeBlock = null;
            for (int i = y - 1; i >= 0; --i) {
                BlockController block = blockList[i];
                if (block.state == BlockState.Remove) {
                    PuzzleManager<BlockFactory>.instance.ExchangeBlock(x, y, block.x, block.y);
                    removeBlock = block;
                    removeBlock.Dismiss();
                    removeBlock.transform.localPosition = PuzzleManager<BlockFactory>.instance.GetPosition(x, removeBlock.y, removeBlock);
                } else {
                    break;
                }
            }
            // If nothing was swapped, the block stays put and callback is never invoked.
            if (removeBlock != null) {
                SetState(BlockState.Fall);
                FallAnimation(callback);
            }
        }

        /// <summary>
        /// True only when the block is idle and the cell directly below holds a block in Remove
        /// state.
        /// </summary>
        protected bool IsFallEnabled()
        {
            if (state == BlockState.Move ||
               state == BlockState.Match ||
               state == BlockState.Change ||
               state == BlockState.Burst ||
               state == BlockState.Remove ||
               state == BlockState.Destroy) {
                return false;
            }
            BlockController currentBlock = PuzzleManager<BlockFactory>.instance.GetBlock(x, y - 1);
            if (currentBlock != null && currentBlock.state == BlockState.Remove) {
                return true;
            }
            return false;
        }

        // 表示アニメーション
        public override Tween ShowAnimation(Action callback = null)
        {
            Sequence sequence = DOTween.Sequence();

            if (sprite == null) {
                return sequence;
            }
            
            // Killing a running show tween without completing it stops two pop-ins from fighting
            // over the scale, and skips the old callback.
            if (_showTween != null) {
                _showTween.Kill(false);
            }

            sprite.transform.localScale = Vector3.zero;
            sprite.alpha = 0.0f;

            Tween scaleTween = sprite.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack);
            Tween alphaTween = DOTween.To(() => {
                return sprite.alpha;
            }, (x) => {
                sprite.alpha = x;
            }, 1.0f, 0.25f)
                              .SetEase(Ease.OutSine);

            // Join runs the 0.25 s fade together with the 0.3 s OutBack grow from zero, so the
            // whole sequence lasts 0.3 s.
            sequence.Append(scaleTween);
            sequence.Join(alphaTween);

            sequence.OnComplete(() => {
                if (callback != null) {
                    callback();
                }
            });

            _showTween = sequence;

            return sequence;
        }

        // 消去アニメーション
        public override Tween RemoveAnimation(Action callback = null, float delay = 0.0f)
        {
            // Clearing the previous removal's completion stops an earlier pending burst from
            // playing its effect and callback a second time.
            if (_removeTween != null) {
                _removeTween.OnComplete(null);
            }

            Sequence sequence = DOTween.Sequence();

            // Without a sprite, nothing is scheduled and callback never runs.
            if (sprite == null) {
                return sequence;
            }
            // The empty sequence serves only as a timer. After delay seconds it plays the burst
            // effect, and Remove state is set only when that effect ends; FallBlock relies on this
            // before letting blocks above drop.
            sequence.SetDelay(delay);
            sequence.OnComplete(() => {
                PlayRemoveEffect(_targetTransform, () => {
                    SetState(BlockState.Remove);
                    if (callback != null) {
                        callback();
                    }
                });
            });
            sequence.Play();

            _removeTween = sequence;

            return sequence;
        }

        // 落下アニメーション
        public override Tween FallAnimation(Action callback = null)
        {
            if (_fallTween != null) {
                _fallTween.OnComplete(null);
            }

            // The target is the position of the cell the block now occupies, so this must run
            // after FallBlock has swapped it in the grid.
            Vector3 movePos = PuzzleManager<BlockFactory>.instance.GetPosition(x, y, width, height);
            
            // InCubic accelerates like a drop. On arrival the block returns to Wait, bounces and
            // calls back.
            Tween movex = transform.DOLocalMove(movePos, _fallDuration)
                                  .SetEase(Ease.InCubic);
            movex.OnComplete(() => {
                SetState(BlockState.Wait);
                PoyonAnimation();
                if (callback != null) {
                    callback();
                }
            });
            _fallTween = movex;
            return movex;
        }

        public virtual Tween PoyonAnimation()
        {
            Sequence sequence = DOTween.Sequence();

            if (sprite == null) {
                return sequence;
            }

            if (_poyonTween != null) {
                _poyonTween.Kill(false);
            }

            // Squash, stretch, then settle, at 0.15 s each for 0.45 s in total. The final
            // assignment forces the scale back to exactly one.
            sequence.Append(sprite.transform.DOScale(new Vector3(1.1f, 0.9f, 1.0f), 0.15f).SetEase(Ease.OutSine));
            sequence.Append(sprite.transform.DOScale(new Vector3(0.9f, 1.1f, 1.0f), 0.15f).SetEase(Ease.OutSine));
            sequence.Append(sprite.transform.DOScale(new Vector3(1.0f, 1.0f, 1.0f), 0.15f).SetEase(Ease.OutBack));
            sequence.OnComplete(() => {
                sprite.transform.localScale = Vector3.one;
            });

            _poyonTween = sequence;

            return sequence;
        }
        
        public virtual Tween DismissAnimation(Action callback = null)        
        {
            Sequence sequence = DOTween.Sequence();

            if (sprite == null) {
                return sequence;
            }

            // Grows to 1.2 and then shrinks to 0, in two 0.2 s steps. This sequence is not stored,
            // so PrepareToDestroy does not stop it.
            Tween upTween = ScaleAnimation(1.2f);
            Tween downTween = ScaleAnimation(0.0f);

            sequence.Append(upTween);
            sequence.Append(downTween);
            
            sequence.OnComplete(() => {
                if (callback != null) {
                    callback();
                }
            });

            return sequence;
        }
        
        /// <summary>
        /// Applies a uniform scale over 0.2 s. Without a sprite, an empty sequence is returned so
        /// callers can still attach OnComplete.
        /// </summary>
        public virtual Tween ScaleAnimation(float scale)
        {
            if (sprite == null) {
                return DOTween.Sequence();
            }

            return sprite.transform.DOScale(new Vector3(scale, scale, scale), 0.2f).SetEase(Ease.OutSine);
        }
    }
}
