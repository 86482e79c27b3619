/*
 * Drives the board's turn flow: it swaps two blocks with a tween, checks both new positions for
 * matches, and swaps them back when neither position matches. Each match goes through MatchBlock.
 * There SubLogic may turn the main block into a bomb, listeners are told through matchedAction,
 * and ChainLogic's chain matches follow, plus a bomb-shaped fever match during fever time.
 * GenerateBlocks refills each column by reusing removed blocks and, outside the last bonus,
 * reshuffles the new colors until MatchChecker reports a playable move, falling back to
 * ResetBlocks and resetAction. LastBonus is a coroutine that fires the remaining special blocks
 * one at a time, waiting each time for the board to settle. Board data lives in singletons reached
 * through PuzzleManager, and block states such as Wait, Move, Match and Remove decide which steps
 * may act on a block.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Game.Bacon.Puzzle.Block;
using Game.Bacon.Puzzle.Common;
using Game.Bacon.Puzzle.Model;
using Game.Bacon.Puzzle.Sound;
using Game.Bacon.Puzzle.Type;

namespace Game.Bacon.Puzzle.Logic
{
    /// <summary>
    /// Owns the three helper logics and coordinates them with the shared singletons; it keeps no
    /// board data of its own apart from the regeneration guard.
    /// </summary>
    public class MainLogic
    {
        //
        // === PROPERTY ===
        //
        private const float _exchangeDuration = 0.25f; //!< タイルの交換速度.

        /// <summary>
        /// The same rule model instance is handed to every helper logic in the constructor.
        /// </summary>
        private PuzzleRuleModel _puzzleRule; //!< ルールモデル.
        private SubLogic _subLogic; //!< Sub.
        private ChainLogic _chainLogic; //!< Chain.
        private ExtraLogic _extraLogic; //!< Extra.

        /// <summary>
        /// Raised by MatchComplete for every primary, chain, fever and effect match; when no
        /// listener is set, matches are simply not reported.
        /// </summary>
        public Action<MatchModel> matchedAction; //!< マッチ通知.
        /// <summary>
        /// Raised only when ReGenerateBlocks runs out of shuffle attempts and falls back to
        /// ResetBlocks.
        /// </summary>
        public Action resetAction; //!< リセット通知.
        
        //
        // === PROPERTY ===
        //
        private bool _isGenerating; //!< 生成中.

        //
        // === PROPERTY ACCESSOR ===
        //
        public SubLogic subLogic { get { return _subLogic; } }
        public ChainLogic chainLogic { get { return _chainLogic; } }
        public ExtraLogic extraLogic { get { return _extraLogic; } }

        //
        // === CONSTRACTOR ===
        //
        public MainLogic(PuzzleRuleModel puzzleRule)
        {
            _puzzleRule = puzzleRule;

            _subLogic = new SubLogic(_puzzleRule);
            _chainLogic = new ChainLogic(_puzzleRule);
            _extraLogic = new ExtraLogic(_puzzleRule);
        }
        //
        // === PUBLIC_METHOD ===
        //
        /// <summary>
        /// Return blockType to bonus executing when last bonus.
        /// 最後のボーナスで必ず実行するブロータイプの取得.
        /// </summary>
        public BlockType[] GetLastBonusTypes()
        {
            // The order matters: LastBonus fires the first type in this array that is still on the
            // board, so bombs go before cross bombs, drinks and characters.
            var list = new BlockType[] { BlockType.Bomb, BlockType.CrossBomb, BlockType.Drink, BlockType.Character };
            return list;
        }

        /// <summary>
        /// Match tiles.
        /// タイルのマッチ.
        /// </summary>
        public void Match()
        {
            // Every match found on the board is processed in turn, each one through the full
            // MatchBlock pipeline.
            var matches = PuzzleManager<MatchChecker>.instance.CheckMatchBlocks(false);
            for (int i = 0; i < matches.Count; i++)
            {
                // マッチ.
                var match = matches[i];
                // Runs before MatchBlock, which reads the main block both to place a bomb and to
                // center the fever match.
                match.AdjustMainBlock();
                MatchBlock(match);
            }
        }

        /// <summary>
        /// AutoMatch tiles.
        /// 自動でタイルをマッチ.
        /// </summary>
        public void AutoMatch()
        {
            var blocks = PuzzleManager<MatchChecker>.instance.GetMatchableBlocks(false);
            // With no swappable block there is nothing to play, so the call does nothing.
            if (blocks.Count == 0)
            {
                return;
            }

            // The integer overload of Random.Range excludes its upper bound, so the index always
            // falls in 0 to Count-1.
            var block = blocks[UnityEngine.Random.Range(0, blocks.Count)];
            if (block != null)
            {
                BlockController target = null;

                for (int i = 0; i < DirectionExtension.directionList.Count; i++)
                {
                    var direction = DirectionExtension.directionList[i];
                    // matchableDirection is tested as bit flags. The first direction in
                    // directionList whose bit is set wins, so each call makes at most one swipe.
                    if ((block.matchableDirection & direction) != 0)
                    {
                        // The neighbor in that direction becomes the swap partner; SwipeBlock
                        // returns without acting if it is null or not in Wait.
                        target = PuzzleManager<BlockFactory>.instance.GetBlock(block, direction);
                        SwipeBlock(block, target);
                        return;
                    }
                }
            }
        }
        
        /// <summary>
        /// 最後にボーナスの演出.
        /// </summary>
        public IEnumerator LastBonus()
        {
            var types = GetLastBonusTypes();
            // Runs while any block of the last-bonus types remains on the board.
            while (PuzzleManager<BlockFactory>.instance.GetBlocksWithTypes(types).Count > 0)
            {
                for (int i = 0; i < types.Length; i++)
                {
                    var type = types[i];
                    // Only the first type still present fires, and ExecuteBlocksWithType fires
                    // just one block of it, so each pass of the outer loop triggers exactly one
                    // effect.
                    if (PuzzleManager<BlockFactory>.instance.ContainsBlockWithType(type))
                    {
                        ExecuteBlocksWithType(type);
                        // Gives the effect one frame to start before the settle check, which would
                        // otherwise see every block still in Wait.
                        yield return 0;
                        break;
                    }
                }

                // 挙動の終了を待つ.
                while (PuzzleManager<BlockFactory>.instance.GetBlocksWithState(BlockState.Wait).Count != _puzzleRule.blockNum)
                {
                    // If the total block count no longer equals blockNum, the coroutine ends
                    // immediately and does not run the final wait below.
                    if (PuzzleManager<BlockFactory>.instance.GetAllBlocks().Count != _puzzleRule.blockNum)
                    {
                        yield break;
                    }
                    yield return 0;
                }
                yield return 0;
            }
            // Once all specials are gone, this polls every half second until no matches remain and
            // every block is back in Wait.
            while (PuzzleManager<MatchChecker>.instance.CheckMatchBlocks(true).Count > 0 || PuzzleManager<BlockFactory>.instance.GetBlocksWithState(BlockState.Wait).Count != _puzzleRule.blockNum)
            {
                yield return new WaitForSeconds(0.5f);
            }
        }

        //
        // === PRIVATE_METHOD ===
        //
        /// <summary>
        /// Match tiles.
        /// タイルのマッチ.
        /// </summary>
        private void MatchBlock(MatchModel match)
        {
            // SwipeBlock passes both of its match results here even when only one of them matched,
            // so null is expected input.
            if (match == null)
            {
                return;
            }

            // The match state is set before the bomb is created.
            match.UpdateState(BlockState.Match);

            // マッチタイプ.
            _subLogic.SetupBombBlock(match);

            // マッチ処理結果を通知
            MatchComplete(match);

            // 連鎖チェック.
            ChainMatch(match);
            // Runs after the chain step; FeverMatch also chains its own fever match.
            FeverMatch(match);
        }

        /// <summary>
        /// Chain matching of matches.
        /// マッチ真ん中をおいて連鎖.
        /// </summary>
        private void ChainMatch(MatchModel match)
        {
            // 連鎖の確認.
            var chains = _chainLogic.CheckChainBlock(match);
            // Each chain is marked and reported once. Chains found from a chain are not searched
            // further here.
            for (int i = 0; i < chains.Count; i++)
            {
                // 連鎖のマッチ.
                var chain = chains[i];
                chain.UpdateState(BlockState.Match);
                MatchComplete(chain);
            }
        }

        /// <summary>
        /// Fever chain.
        /// フィーバーのマッチ.
        /// </summary>
        private void FeverMatch(MatchModel match)
        {
            // Outside fever time a match produces no extra fever match.
            if (!_puzzleRule.isFeverTime)
            {
                return;
            }

            var block = match.MainBlock();

            // 爆弾の取得.
            var fever = PuzzleManager<MatchFactory>.instance.BombMatch(block);

            fever.SetMainBlock(block);
            fever.type = MatchType.Fever;
            fever.UpdateState(BlockState.Match);
            MatchComplete(fever);
            ChainMatch(fever);
        }

        /// <summary>
        /// Execute block.
        /// ブロックの効果を実行.
        /// </summary>
        public void ExecuteBlockEffect(BlockController block)
        {
            if (block == null)
            {
                return;
            }

            // Every type except Drink is matched at once from the block; Drink runs its own
            // delayed effect.
            if (block.type != BlockType.Drink)
            {
                var match = PuzzleManager<MatchFactory>.instance.GetMatch(block);
                match.UpdateState(BlockState.Match, new[]
                {
                    BlockState.Wait,
                    BlockState.Fall,
                    BlockState.Generate
                });

                // Here chains are reported before the block's own match, the reverse of the order
                // used in MatchBlock.
                ChainMatch(match);
                MatchComplete(match);
                return;
            }

            // DrinkはWaitだけ
            ExecuteDrinkBlock(block);
        }

        /// <summary>
        /// Execute drink block.
        /// エナジードリンクの効果を実行.
        /// </summary>
        private void ExecuteDrinkBlock(BlockController block)
        {
            if (block == null)
            {
                return;
            }

            // A drink fires only while it is idle in Wait, so a drink that is falling or already
            // changing is ignored.
            if (block.type != BlockType.Drink || block.state != BlockState.Wait)
            {
                return;
            }

            // マッチ取得.
            var match = PuzzleManager<MatchFactory>.instance.GetMatch(block);

            // ブロックを全て変更.
            for (int i = 0; i < match.blocks.Count; i++)
            {
                // The match built from the drink lists the blocks its effect covers, and every one
                // of them is turned into a drink-type match.
                var aroundBlock = match.blocks[i];

                if (aroundBlock.type != BlockType.Drink)
                {
                    // Non-drink blocks change without a callback.
                    _subLogic.WaitingExecuteEnergyDrink(aroundBlock);
                }
                else
                {
                    // Only drink blocks carry the callback that reports the match. With several
                    // drinks in the match it is reported once per drink; with none it is never
                    // reported. WaitingExecuteEnergyDrink also skips the callback when the block's
                    // state is not Wait, Fall or Generate.
                    _subLogic.WaitingExecuteEnergyDrink(aroundBlock, () =>
                    {
                        // 完了したらマッチ.
                        ChainMatch(match);
                        MatchComplete(match);
                    });
                }
            }
        }

        /// <summary>
        /// Execute the target block.
        /// ターゲットの効果を実行.
        /// </summary>
        public void ExecuteTargetBlock()
        {
            // Looks only at character blocks among the bottom blocks, and fires just the first
            // one, only while it is in Wait.
            var blocks = PuzzleManager<BlockFactory>.instance.GetBottomBlocksWithType(BlockType.Character);
            if (blocks.Count <= 0)
            {
                return;
            }

            var target = blocks[0];
            if (target.state == BlockState.Wait)
            {
                ExecuteBlockEffect(target);
            }
        }
        
        /// <summary>
        ///　指定したブロックの効果を実行.
        /// </summary>
        public void ExecuteBlocksWithType(BlockType type)
        {
            // Fires only the first block of the type; LastBonus calls this repeatedly until none
            // remain.
            var blocks = PuzzleManager<BlockFactory>.instance.GetBlocksWithType(type);
            if (blocks.Count > 0)
            {
                var block = blocks[0];
                ExecuteBlockEffect(block);
            }
        }

        /// <summary>
        /// Verify the numbers of spell drink.
        /// エナジードリンクをチェック.
        /// </summary>
        public void SetupEnergyDrink()
        {
            _subLogic.SetupEnergyDrink();
        }

        /// <summary>
        /// Match completion.
        /// マッチ完了.
        /// </summary>
        public void MatchComplete(MatchModel match)
        {
            if (matchedAction != null)
            {
                matchedAction(match);
            }
        }

        /// <summary>
        /// 交換のアニメーション.
        /// </summary>
        private void ExchangeAnimation(BlockController block, BlockController target, Action callback = null)
        {
            // Both blocks are put into Move so that SwipeBlock, which requires Wait, rejects
            // further swipes on them during the tween.
            if (block == null || target == null)
            {
                return;
            }

            block.SetState(BlockState.Move);
            target.SetState(BlockState.Move);

            var sequence = DOTween.Sequence();
            // Each block tweens to the other's current view position over 0.25 seconds. The grid
            // swap has already happened by now, so this only brings the visuals in line.
            var blockTween = block.transform.DOLocalMove(target.view.transform.localPosition, _exchangeDuration);
            var targetTween = target.transform.DOLocalMove(block.view.transform.localPosition, _exchangeDuration);

            // Join places both tweens at the start of the sequence so they play in parallel, and
            // OnComplete fires once both finish.
            sequence.Join(blockTween);
            sequence.Join(targetTween);
            sequence.OnComplete(() =>
              {
                  block.SetState(BlockState.Wait);
                  target.SetState(BlockState.Wait);
                  if (callback != null)
                  {
                      callback();
                  }
              });
        }

        /// <summary>
        /// 交換.
        /// </summary>
        public void SwipeBlock(BlockController block, BlockController target)
        {
            if (block == null || target == null)
            {
                return;
            }

            // Both blocks must be idle; a block that is moving, falling or matching cannot be
            // swiped.
            if (block.state != BlockState.Wait || target.state != BlockState.Wait)
            {
                return;
            }

            // 移動のSE.
            PuzzleManager<SoundManager>.instance.PlaySE(SEType.Move);

            // 交換.
            PuzzleManager<BlockFactory>.instance.ExchangeBlock(block, target);

            ExchangeAnimation(block, target, () =>
            {
                // マッチ判定.
                var blockMatch = PuzzleManager<MatchChecker>.instance.CheckMatchBlock(block.x, block.y);
                // Each new position is checked separately, so the swap counts as valid if either
                // block completes a match.
                if (blockMatch != null)
                {
                    blockMatch.UpdateState(BlockState.Match);
                }
                var targetMatch = PuzzleManager<MatchChecker>.instance.CheckMatchBlock(target.x, target.y);
                if (targetMatch != null)
                {
                    targetMatch.UpdateState(BlockState.Match);
                }

                // マッチするブロック.
                if (blockMatch != null || targetMatch != null)
                {
                    // MatchBlock ignores a null match, so calling both is safe when only one side
                    // matched.
                    MatchBlock(blockMatch);
                    MatchBlock(targetMatch);
                }
                else
                {
                    // 移動失敗のSE.
                    PuzzleManager<SoundManager>.instance.PlaySE(SEType.MoveFail);

                    // 交換.
                    PuzzleManager<BlockFactory>.instance.ExchangeBlock(block, target);

                    ExchangeAnimation(block, target);
                }
            });
        }
        
        /// <summary>
        /// Diagnostics only. It logs both blocks for each failed check but neither returns nor
        /// blocks the swipe, and several checks can log for the same pair.
        /// </summary>
        public void SwipeCheck(BlockController block, BlockController target)
        {
            if (block.state != BlockState.Wait || target.state != BlockState.Wait)
            {
                SwipeError("SwipeStateError", block);
                SwipeError("SwipeStateError", target);
            }
            // Logs when the blocks share neither a row nor a column; adjacency itself is not
            // checked.
            if (block.x != target.x && block.y != target.y)
            {
                SwipeError("SwipePositionError", block);
                SwipeError("SwipePositionError", target);
            }
            // Logs when a block's view is not exactly at the position the factory computes for its
            // grid coordinates, for example while it is still mid-tween.
            if (block.view.transform.localPosition != PuzzleManager<BlockFactory>.instance.GetPosition(block.x, block.y, block)
                || target.view.transform.localPosition != PuzzleManager<BlockFactory>.instance.GetPosition(target.x, target.y, target))
            {
                SwipeError("BlockPositionError", block);
                SwipeError("BlockPositionError", target);
            }

        }

        private void SwipeError(string message, BlockController block)
        {
            // Logs the state, grid coordinates, id and local coordinates of the block, separated
            // by colons.
            Debug.LogError(message + " : " + block.state + " : " + block.x + " : " + block.y + " : " + block.id + " : " + block.localX + " : " + block.localY);
        }

        /// <summary>
        /// Update all the tiles.
        /// 全てのタイルを更新.
        /// </summary>
        public void UpdateBlocks()
        {
            // Walks the columns from 0 to blockNumX-1 and updates every block in each.
            for (int x = 0; x < _puzzleRule.blockNumX; x++)
            {
                UpdateBlocks(x);
            }
        }

        /// <summary>
        /// Update tiles.
        /// タイルの更新.
        /// </summary>
        private void UpdateBlocks(int x)
        {
            // 指定した列のブロックを上から落とす.
            var blocks = PuzzleManager<BlockFactory>.instance.GetBlocksWithColumn(x);
            // Each block in the column runs its own UpdateBlock.
            for (int i = 0; i < blocks.Count; i++)
            {
                var block = blocks[i];
                block.UpdateBlock();
            }
        }

        /// <summary>
        /// Generate the blocks.
        /// </summary>
        public void GenerateBlocks()
        {
            var generateBlocks = new List<BlockController>();
            for (int i = 0; i < _puzzleRule.blockNumX; i++)
            {
                generateBlocks.AddRange(GenerateBlocks(i));
            }

            // During the last bonus the new colors are not reshuffled, so the refilled board may
            // be left without a playable move.
            if (!_puzzleRule.isLastBonus)
            {
                ReGenerateBlocks(generateBlocks);
            }
        }

        /// <summary>
        /// Get random type.
        /// ドロップするアイテムをランダムで補充
        /// </summary>
        public BlockType GetGenerateBlockType()
        {
            // キャラクターの出現
            if (UnityEngine.Random.Range(0, 10000) <= _puzzleRule.targetDropRate && _puzzleRule.targetDropRate > 0 && !_puzzleRule.isLastBonus)
            {
                return BlockType.Character;
            }
            // アイテムの出現
            else if (UnityEngine.Random.Range(0, 10000) <= _puzzleRule.dropItemRate && _puzzleRule.dropItemRate > 0)
            {
                return BlockType.Item;
            }

            return BlockType.Normal;
        }

        /// <summary>
        /// Generate the blocks.
        /// </summary>
        private List<BlockController> GenerateBlocks(int x)
        {
            // 破壊数をしらべる.
            var destotyCount = 0;
            // Counts the blocks in Remove state; that count limits how many replacements are
            // tried.
            var columnBlocks = PuzzleManager<BlockFactory>.instance.GetBlocksWithColumn(x);
            for (int i = 0; i < columnBlocks.Count; i++)
            {
                var block = columnBlocks[i];
                if (block.state == BlockState.Remove)
                {
                    ++destotyCount;
                }
            }

            // 生成したブロック位置をみて調整.
            var count = 0;
            var generateBlocks = new List<BlockController>();
            for (int i = 0; i < destotyCount; i++)
            {
                // 一番下のブロック.
                BlockController destroyBlock = null;

                // 下から破壊予定のブロックを探す.
                for (int j = columnBlocks.Count - 1; j >= 0; j--)
                {
                    var block = columnBlocks[j];

                    // 破壊予定のブロック.
                    if (block.state == BlockState.Remove)
                    {
                        destroyBlock = block;
                    }
                    else
                    {
                        break;
                    }
                }

                // 定番ブロックで生成.
                if (destroyBlock != null && destroyBlock.state != BlockState.Destroy)
                {
                    // マッチ済み.
                    destroyBlock.SetState(BlockState.Destroy);

                    // ブロックの再利用.
                    var y = destroyBlock.y;
                    // A pooled block is taken for the same cell with a rolled type, and it is
                    // first placed above the stage at row blockNumY+count, so each later block in
                    // the same column starts one row higher.
                    var block = PuzzleManager<BlockFactory>.instance.ReuseBlock(x, y, GetGenerateBlockType());

                    // 位置の調整.
                    block.transform.localPosition = PuzzleManager<BlockFactory>.instance.GetPosition(x, _puzzleRule.blockNumY + count, block);
                    block.SetState(BlockState.Generate); // ステートは 生成中(Generate).

                    // ランダムに一つ色を決める.
                    if (block.type != BlockType.Drink && block.type != BlockType.Character)
                    {
                        block.SetColor(BlockColorExtension.RandomColor(_puzzleRule.typeNum));
                    }

                    // 生成されたブロックを設定
                    block.Show();

                    // リリース.
                    columnBlocks[y] = block;
                    generateBlocks.Add(block);

                    // 上位にブロックがあるか調べる.
                    var topBlock = PuzzleManager<BlockFactory>.instance.GetBlock(x, y - 1);
                    if (topBlock != null)
                    {
                        // The new block starts no lower than the stage top and no lower than the
                        // top edge of the block at y-1, so it does not overlap that block before
                        // falling.
                        var position = Mathf.Max(PuzzleManager<BlockFactory>.instance.StageTop(), topBlock.transform.localPosition.y + topBlock.height);
                        block.transform.localPosition = new Vector3(block.transform.localPosition.x, position);
                    }

                    block.FallAnimation();
                    
                    // 落下のSE.
                    if(block.type == BlockType.Item)
                    {
                        PuzzleManager<SoundManager>.instance.PlayItemGenerateSE(block.rarity);
                    }

                    // 破壊したブロックをキューに入れる.
                    PuzzleManager<BlockFactory>.instance.EnqueueBlock(destroyBlock);

                    // Counts only real replacements, so the spawn offset grows only when a block
                    // was actually made.
                    ++count;
                }
            }
            return generateBlocks;
        }

        /// <summary>
        /// Re-generate the blocks.
        /// </summary>
        private void ReGenerateBlocks(List<BlockController> generateBlocks)
        {
            if (generateBlocks == null)
            {
                return;
            }

            if (generateBlocks.Count <= 0)
            {
                return;
            }

            // Guards against a nested call starting a second shuffle loop while one is running.
            if (_isGenerating)
            {
                return;
            }
            _isGenerating = true;

            var count = 0;
            // Only the colors of normal blocks in the freshly generated set are reshuffled; blocks
            // already on the board stay as they are.
            while (!PuzzleManager<MatchChecker>.instance.IsMatchable(true))
            {
                ShuffleBlocksColor(generateBlocks);

                ++count;
                // シャッフルの繰り返し回数の上限
                if (count >= _puzzleRule.resetTryCount)
                {
                    ResetBlocks();

                    // リセット通知.
                    if (resetAction != null)
                    {
                        resetAction();
                    }
                    break;
                }
            }
            _isGenerating = false;
        }

        /// <summary>
        /// Blockをリセットする.
        /// </summary>
        public void ResetBlocks()
        {
            // ブロックが置き換わる座標
            var positions = PuzzleManager<BlockFactory>.instance.GetRandomPositions();
            // Only normal blocks at the random positions are replaced; special blocks keep their
            // type and place.
            for (int i = 0; i < positions.Length; i++)
            {
                // Blockを置き換える
                var position = positions[i];
                var block = PuzzleManager<BlockFactory>.instance.GetBlock((int)position.x, (int)position.y);
                if (block.type != BlockType.Normal)
                {
                    continue;
                }
                // The new color is picked only after the dismiss animation ends, so it fits the
                // board as it is at that moment. Each closure captures its own per-iteration
                // position and block.
                block.DismissAnimation().OnComplete(() =>
                {
                    // ランダムに色を決める.
                    block.SetColor(PuzzleManager<BlockFactory>.instance.GetSettableBlockColor((int)position.x, (int)position.y, true));
                    // 通常ブロックに変化
                    PuzzleManager<BlockFactory>.instance.SetupBlock(block, BlockType.Normal);

                    // ブロックを表示アニメーション
                    block.ShowAnimation();
                });
            }
        }

        /// <summary>
        /// ブロックの色をshuffleする.
        /// </summary>
        private void ShuffleBlocksColor(List<BlockController> blocks)
        {
            if (blocks == null)
            {
                return;
            }
            for (int i = 0; i < blocks.Count; i++)
            {
                var block = blocks[i];
                // Special blocks keep their color, and only normal ones get a new random color
                // from the first typeNum colors.
                if (block.type == BlockType.Normal)
                {
                    block.SetColor(BlockColorExtension.RandomColor(_puzzleRule.typeNum));
                }
            }
        }
    }
}
