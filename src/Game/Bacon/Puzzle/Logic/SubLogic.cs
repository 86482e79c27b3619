/*
 * Carries out block transformations for MainLogic. It replaces a matched block with a freshly
 * reused bomb or cross bomb, turns an idle normal block into an energy drink while the rule's
 * drink stock lasts, and runs the drink effect that converts a block and then matches it. Each
 * change puts the block into Change and moves it on to Wait or Match inside animation callbacks,
 * so state checks elsewhere skip it until the animation ends.
 */
using System;
using UnityEngine;

using Game.Bacon.Puzzle.Block;
using Game.Bacon.Puzzle.Common;
using Game.Bacon.Puzzle.Sound;
using Game.Bacon.Puzzle.Model;
using Game.Bacon.Puzzle.Type;

namespace Game.Bacon.Puzzle.Logic
{
    /// <summary>
    /// Holds no board state of its own; all board access goes through the PuzzleManager singletons.
    /// </summary>
    public class SubLogic
    {
        //
        // === PROPERTY ===
        //        
        private PuzzleRuleModel _puzzleRule; //!< ルールモデル.
        //
        // === CONSTRACTOR ===
        //
        public SubLogic(PuzzleRuleModel puzzleRule)
        {
            // SetupEnergyDrink decrements drinkStack on this model.
            _puzzleRule = puzzleRule;
        }

        //
        // === PUBLIC METHOD ===
        //        
        /// <summary>
        /// Change block.
        /// ブロック変更.
        /// </summary>
        public void ChangeBlock(BlockController block, BlockType type)
        {
            if (block == null)
            {
                return;
            }

            // The type is applied before the show animation and sound start.
            PuzzleManager<BlockFactory>.instance.SetupBlock(block, type);

            block.ShowAnimation();
            PuzzleManager<SoundManager>.instance.PlayGenerateSE(type);
        }

        /// <summary>
        /// Generate block.
        /// ブロック生成.
        /// </summary>
        public void GenerateBlock(int x, int y, BlockType type)
        {
            // The old block is read first, because its color carries over to the replacement and
            // it must be pooled afterwards.
            var block = PuzzleManager<BlockFactory>.instance.GetBlock(x, y);

            var newBlock = PuzzleManager<BlockFactory>.instance.ReuseBlock(x, y, BlockType.Normal);
            // Change keeps the new block out of idle-only logic until its show animation returns
            // it to Wait.
            newBlock.SetState(BlockState.Change); // ステートは変更中(Change).
            PuzzleManager<BlockFactory>.instance.SetBlock(x, y, newBlock);
            // The new block is snapped straight to its grid position, with no fall.
            newBlock.transform.localPosition = PuzzleManager<BlockFactory>.instance.GetPosition(x, y, newBlock);
            newBlock.SetColor(block.color);

            // 大砲を生成.
            PuzzleManager<BlockFactory>.instance.SetupBlock(newBlock, type);
            PuzzleManager<SoundManager>.instance.PlayGenerateSE(type);
            newBlock.ShowAnimation(() =>
            {
                newBlock.SetState(BlockState.Wait); // 生成終了.
            });

            // ブロック削除.
            PuzzleManager<BlockFactory>.instance.EnqueueBlock(block);
        }

        /// <summary>
        /// Setup the bomb block.
        /// </summary>
        public void SetupBombBlock(MatchModel match)
        {
            if (match == null)
            {
                return;
            }

            var mainBlock = match.MainBlock();

            if (mainBlock == null)
            {
                return;
            }

            // Only Bomb and CrossBomb matches create a block; every other match type leaves the
            // main block as it is.
            if (match.type == MatchType.Bomb)
            {
                // タイプを大砲に変更.
                GenerateBlock(mainBlock.x, mainBlock.y, BlockType.Bomb);
            }
            else if (match.type == MatchType.CrossBomb)
            {
                // タイプをキャノンに変更.
                GenerateBlock(mainBlock.x, mainBlock.y, BlockType.CrossBomb);
            }
        }

        /// <summary>
        /// Setup the energy drink block.
        /// </summary>
        public void SetupEnergyDrink()
        {
            // 残り数判定.
            if (_puzzleRule.drinkStack <= 0)
            {
                return;
            }

            // マッチするブロックをとってくる.
            var block = PuzzleManager<BlockFactory>.instance.GetRandomBlock(BlockType.Normal, BlockState.Wait);
            if (block == null)
            {
                return;
            }

            // 変更していい状態か.
            if (block.state != BlockState.Wait)
            {
                return;
            }

            // 生成数を減らす.
            _puzzleRule.drinkStack--;

            // ドリンク変更を開始.
            block.SetState(BlockState.Change);
            // The Drink type is applied only after the change animation completes, and the block
            // returns to Wait when the show animation ends.
            block.ChangeBlock(new MatchDescription(BlockType.Drink, MatchType.Normal, block.x, block.y), () =>
            {
                PuzzleManager<BlockFactory>.instance.SetupBlock(block, BlockType.Drink);
                PuzzleManager<SoundManager>.instance.PlayGenerateSE(BlockType.Drink);
                block.ShowAnimation(() =>
                {
                    block.SetState(BlockState.Wait); // 生成終了.
                });
            });
        }

        /// <summary>
        /// Execute the energy drink block.
        /// </summary>
        public void WaitingExecuteEnergyDrink(BlockController block, Action callback = null)
        {
            // Accepts only blocks in Wait, Fall or Generate; any other state returns at once
            // without calling the callback.
            if (block.state != BlockState.Wait && block.state != BlockState.Fall && block.state != BlockState.Generate)
            {
                return;
            }

            // マッチ.
            var description = new MatchDescription(BlockType.Drink, MatchType.Special, block.x, block.y);

            block.SetState(BlockState.Change);
            block.ChangeBlock(description, () =>
            {
                // The block enters Match only after the change animation ends, and it runs its own
                // match before the callback reports the whole match.
                block.SetState(BlockState.Match);
                block.MatchBlock(description);

                if (callback != null)
                {
                    callback();
                }
            });
        }
    }
}
