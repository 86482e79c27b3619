/*
 * Builds and keeps the grid of block controllers for one puzzle board. Init works out the layout
 * origin from the rule's grid size, creates an empty container and clears the block pool.
 * CreateBlocks then fills every column with randomly coloured normal blocks and also puts hidden
 * spare blocks into the pool. ReuseBlock and EnqueueBlock move blocks in and out of that pool
 * instead of creating and destroying them. Starting colours can be re-chosen through
 * GetSettableBlockColor, which tries each colour on a cell and asks MatchChecker whether it would
 * complete a line. Most remaining methods pass straight to the container, so Init must run before
 * any of them.
 */
using System.Collections.Generic;
using UnityEngine;
using Game.Bacon.Puzzle.Model;
using Game.Bacon.Puzzle.Type;
using Game.Bacon.Puzzle.Block;
using Game.Bacon.Puzzle.View;
using Game.Bacon.Puzzle.Utility;

namespace Game.Bacon.Puzzle.Common
{
		/// <summary> ブロック生成処理 </summary>
		public class BlockFactory : PuzzleManager<BlockFactory>
		{
				/// <summary>
				/// Created anew on each Init; holds every block's grid slot and answers all
				/// position, type, state and colour queries.
				/// </summary>
				private BlockContainer _container;
				/// <summary>
				/// Pool of hidden blocks kept for reuse; it is cleared on Init, so pooled blocks
				/// from an earlier board are no longer handed out.
				/// </summary>
				private BlockQueue _queue = new BlockQueue ();
				/// <summary>
				/// Stored by CreateBlocks so ReuseBlock can build a new block with the same parent
				/// and delegate when the pool is empty.
				/// </summary>
				private GameObject _parent;
				private BlockControllerDelegate _target;
				private bool _showDebugInfo;
				/// <summary>
				/// Static, so it is shared by every instance; set to zero in Init, which makes cell
				/// spacing equal to the block size.
				/// </summary>
				private static Vector2 _margin;
				/// <summary>
				/// Offset that centres the grid on local zero; each cell position is -origin plus
				/// index times (size + margin).
				/// </summary>
				private static Vector2 _origin;

				public override void Init (PuzzleRuleModel puzzleRule)
				{
						base.Init (puzzleRule);
						_showDebugInfo = false;
						_margin = new Vector2 (0f, 0f);
						// Example: blockSize 100, blockNumX 7, zero margin gives 700 / 2 - 50 =
						// 300, so column 0 sits at x = -300 and column 6 at x = +300.
						_origin = new Vector2 (((blockSize * blockNumX + _margin.x * (blockNumX - 1)) / 2f - blockSize / 2f), ((blockSize * blockNumY + _margin.y * (blockNumY - 1)) / 2f - blockSize / 2f));
						_container = new BlockContainer (blockNumX, blockNumY);
						_queue.Clear ();
				}
				public List<List<BlockController>> blocks {
						get { return _container.blocks; }
				}

				/// <summary>
				/// Setting this turns labels on or off for every block currently in the grid.
				/// </summary>
				public bool showDebugInfo {
						get { return _showDebugInfo; }
						set {
								_showDebugInfo = value;
								SetEnabledDebugInfo (_showDebugInfo);
						}
				}

    /// <summary> ステージの上Y座標 </summary>
    public float StageTop() {
						float marginY = _margin.y;
						float originY = _origin.y;
						// Example: 8 rows of size 100 give origin.y 350 and a result of -350 + 800
						// = 450, one block height above the top row's centre (350).
						float blockPosY = -originY + (blockNumY * (_puzzleRule.blockSize + marginY));
						return blockPosY;
				}
    
		/// <summary> デバッグ情報ON/OFF </summary>
		private void SetEnabledDebugInfo (bool flag)
		{
			for (int i = 0; i < blockNumX; ++i) {
				for (int j = 0; j < blockNumY; ++j) {
					var block = GetBlock (i, j);
					block.EnableLabels (flag);
							}
					}
    }

		/// <summary> ブロックの座標 </summary>
		public Vector3 GetPosition (int x, int y, int width, int height)
		{
				Vector2 margin = _margin;
				Vector2 origin = _origin;
				Vector3 position = Vector3.zero;
				// Example: x = 2, width 100, zero margin, origin.x 300 gives -300 + 200 = -100; z
				// stays 0.
				position.x = -origin.x + x * (width + margin.x);
				position.y = -origin.y + y * (height + margin.y);
				return position;
				}
		/// <summary> ブロックの座標 </summary>
		public Vector3 GetPosition (int x, int y, BlockController block)
		{
				// A null block yields (1, 1, 1) instead of a grid position.
				if (block == null)
						return Vector3.one;
				return GetPosition (x, y, block.width, block.height);
		}

		/// <summary> ブロック単体の作成 </summary>
		public BlockController CreateBlock (GameObject parent = null, BlockControllerDelegate target = null)
		{
						var block = BlockController.Create (parent);
						var view = block.view;
			// Every new view is sized to the rule's block size, whatever type it will later take.
			view.width = blockSize;
			view.height = blockSize;
						// With no delegate given, the block keeps whatever target Create gave it.
						if (target != null)
						block.target = target;
						return block;
				}

		/// <summary> ブロック作成 </summary>
		public BlockContainer CreateBlocks (GameObject parent = null, BlockControllerDelegate target = null)
		{
				_parent = parent;
				_target = target;
						// The spare pooled blocks are created before the grid blocks, so they
						// exist before any reuse request.
						CreateChacheBlocks (blockNum, parent, target);
						for (int x = 0; x < blockNumX; ++x) {
						// Blocks are added to the list returned for column x in ascending y order,
						// so the index within the column matches y.
						var blockRow = _container.GetBlocksWithColumn (x);
						for (int y = 0; y < blockNumY; ++y) {
										var block = CreateBlock (parent, target);
										block.x = x;
										block.y = y;
										block.SetState (BlockState.Wait);
										block.SetType (BlockType.Normal);
										var view = block.view;
										view.transform.localPosition = GetPosition (x, y, block);
										view.SetType(BlockType.Normal);
										// The colour is random and not checked for ready-made
										// matches; InitializeBlocks can re-colour the board later.
										view.SetColor(BlockColorExtension.RandomColor(_puzzleRule.typeNum));
										blockRow.Add (block);
								}
				}
				return _container;
		}

		/// <summary> ブロック事前作成 </summary>
		private void CreateChacheBlocks (int blockNum, GameObject parent = null, BlockControllerDelegate target = null)
		{
				for (int i = 0; i < blockNum; ++i) {
						var block = CreateBlock (parent, target);
						block.SetActive (false);
						_queue.EnqueueBlock (block);
				}
		}

		/// <summary> キャッシュしているブロックを使い回し </summary>
		public BlockController ReuseBlock (int x, int y, BlockType type = BlockType.Normal)
				{
						// The pool is tried first; a new block is created only when DequeueBlock
						// returns null.
						var block = DequeueBlock ();
						if (block == null) {
								block = CreateBlock (_parent, _target);
						}
						else {
								block.SetActive (true);
				}
				// The colour is reset to None before SetupBlock, so Bomb and CrossBomb effect
				// colours are read from None here, and callers must set a colour afterward for
				// coloured blocks.
				block.SetColor (BlockColor.None);
				SetupBlock (block, type);
						block.SetState (BlockState.Wait);
						block.isChained = false;
						block.x = x;
						block.y = y;
						// Scale is reset so a recycled block does not keep a scale from its
						// earlier use.
						block.transform.localScale = Vector3.one;
						return block;
				}

		/// <summary> キャッシュしているブロックを取り出し </summary>
		public BlockController DequeueBlock ()
		{
				return _queue.DequeueBlock ();
		}

		/// <summary> ブロックをキャッシュに入れる </summary>
		public void EnqueueBlock (BlockController block)
		{
			if (block == null) return;
			// Animations are stopped and the block is hidden before pooling, so a block taken out
			// by ReuseBlock starts with nothing running.
			block.StopEffectAnimation ();
						block.StopSpriteAnimation ();
						block.Dismiss ();
			block.PrepareToDestroy ();
						block.SetState (BlockState.Wait);
						block.SetActive (false);
						_queue.EnqueueBlock (block);
				}

		/// <summary> ブロックの初期化 </summary>
		public void InitializeBlocks (bool random = true)
		{
				// Both branches pass random = true to GetSettableBlockColor; only the order of
				// visiting cells differs: shuffled here, row by row from y = 0 otherwise.
				if (random) {
						var positions = GetRandomPositions ();
						foreach (var position in positions) {
										var block = GetBlock ((int)position.x, (int)position.y);
										block.SetColor (GetSettableBlockColor ((int)position.x, (int)position.y, random));
										SetupBlock (block, BlockType.Normal);
								}
				}
				else {
								for (int y = 0; y < blockNumY; ++y) {
										for (int x = 0; x < blockNumX; ++x) {
												var block = GetBlock (x, y);
												block.SetColor (GetSettableBlockColor (x, y, true));
												SetupBlock (block, BlockType.Normal);
										}
								}
								}
				}

				/// <summary> ランダムな座標配列 </summary>
				public Vector2[] GetRandomPositions ()
				{
						// Slot x + y * blockNumX holds (x, y), so the array starts in row-major
						// order.
						var positions = new Vector2[blockNumX * blockNumY];
						for (int y = 0; y < blockNumY; ++y) {
								for (int x = 0; x < blockNumX; ++x) {
										var pos = x + y * blockNumX;
										positions [pos] = new Vector2 (x, y);
								}
						}

						// Each slot i is swapped with a slot strictly after it, because
						// Random.Range with int arguments excludes its upper bound, so no element
						// stays at its starting index.
						for (int i = 0; i < positions.Length - 1; ++i) {
				var pos = positions [i];
				var next = Random.Range (i + 1, positions.Length);
				positions [i] = positions [next];
				positions [next] = pos;
		}
						
						return positions;
				}

				/// <summary> ブロックに設定できる色を取得 </summary>
		public BlockColor GetSettableBlockColor (int x, int y, bool random = true)
		{
						// Each candidate colour is set on the cell in turn and its match count is
						// recorded; the block is left with the last colour tried, and the caller
						// then applies the returned colour.
						var types = BlockColorExtension.GetTypes (_puzzleRule.typeNum);
						var count = types.Length;
						int[] results = new int[count];
						var block = GetBlock (x, y);
						for (int i = 0; i < count; ++i) {
								var type = (BlockColor)types.GetValue (i);
								block.SetColor (type);
								// GetMatchCount is 0 unless some line through the cell reaches
								// matchNum, so result < matchNum means the colour forms no line.
								results [i] = MatchChecker.instance.GetMatchCount (x, y);
				}
						// Blue is returned when every candidate colour would complete a line.
						var color = BlockColor.Blue;
						if (random) {
								var indexs = new int[count];
								for (int i = 0; i < count; ++i) {
										indexs [i] = i;
								}
								// Shuffles candidate indexes, swapping each slot with any slot in
								// the array, including itself.
								for (int i = 0; i < indexs.Length - 1; ++i) {
										var next = Random.Range (0, indexs.Length);
										var pos = indexs [i];
										indexs [i] = indexs [next];
										indexs [next] = pos;
					}
										// Takes the first colour in shuffled order that does not
										// complete a line.
										for (int i = 0; i < indexs.Length; ++i) {
												var index = indexs [i];
												var result = results [index];
												var type = (BlockColor)types.GetValue (index);
												if (result < matchNum) {
											color = type;
											break;
											}
								}
				}
				else {
								// Scans colours from the last type down; when neither break is
								// reached, color keeps being overwritten, so with all counts zero
								// the result is types[0].
								for (int i = results.Length - 1; i >= 0; --i) {
										var result = results [i];
										if (result < matchNum) {
												var type = (BlockColor)types.GetValue (i);
												color = type;
												if (result == matchNum - 1) {
													break;
												}
												if (result > 0) {
													break;
												}
							}
						}
				}
						return color;
				}

				/// <summary> ブロックの種類に合った値を設定する </summary>
		public void SetupBlock (BlockController block, BlockType type)
		{
			if (block == null) return;

			// Sprites and animations are reset before the type-specific setup, so a recycled block
			// does not keep the effect or option sprite of its previous type.
			block.SetType (type);
						block.SetEffectSprite (Color.white);
						block.EnableEffectSprite (false);
						block.StopSpriteAnimation ();
						block.EnableOptionSprite(false);

			switch (type)
			{
								// 爆弾ブロック
			case BlockType.Bomb: {
				block.SetBlock (new BombBlock ());
								// The effect colour comes from the block's current colour, so that
								// colour has to be set before SetupBlock is called.
								block.SetEffectSprite(block.color.GetBombColor());
								block.PlayEffectAnimation();
									break;
							}
								// 大爆弾ブロック
				case BlockType.CrossBomb: {
				block.SetBlock (new CrossBombBlock ());
								block.SetEffectSprite(block.color.GetBombColor());
								block.PlayEffectAnimation ();
								block.PlaySpriteAnimation ();
									break;
							}
								// ドリンクチケットブロック
				case BlockType.Drink: {
				block.SetBlock (new DrinkBlock ());
				// Colour None keeps the block out of colour matching, because GetMatchBlocks stops
				// at a neighbour whose colour is None.
				block.SetColor (BlockColor.None);
				block.SetSpriteNames (type.GetDrinkSpriteNames ());
				block.PlaySpriteAnimation ();
									break;
							}
								// キャラチケットブロック
				case BlockType.Character: {
				block.SetBlock (new CharacterBlock (_puzzleRule.targetCharaId));
				block.SetColor (BlockColor.None);
				block.SetSpriteNames (type.GetTargetSpriteNames (_puzzleRule.targetCharaId));
				block.PlaySpriteAnimation ();
									break;
							}
								// アイテムを落とすブロック
				case BlockType.Item: {
				block.SetBlock (new ItemBlock ());
								// Rarity comes from the rule and chooses which item sprite is
								// shown.
								block.rarity = _puzzleRule.GetItemRarity ();
								block.SetOptionSprite (type.GetItemSpriteName (block.rarity));
								block.EnableOptionSprite (true);
								break;
						}
								// 通常ブロック
				default: {
				block.SetBlock (new NormalBlock ());
								break;
							}
						}
		}

				/// <summary> ブロックを設定 </summary>
				public void SetBlock (int x, int y, BlockController block)
				{
		    // This and the lookup, query and exchange methods below pass straight to the container
		    // and add no logic of their own.
		    _container.SetBlock (x, y, block);
				}
		/// <summary> 配列からブロックを取得 </summary>
		public BlockController GetBlock (int x, int y)
		{
						return _container.GetBlock (x, y);
				}

				/// <summary> 隣のブロックを取得 </summary>
				public BlockController GetBlock (BlockController block, Direction direction)
				{
						return _container.GetBlock (block, direction);
				}

				/// <summary> 全てのブロックを取得 </summary>
				public List<BlockController> GetAllBlocks ()
				{
						return _container.GetAllBlocks ();
				}

				/// <summary> カラム（列）ごとのブロックを取得 </summary>
				public List<BlockController> GetBlocksWithColumn (int column)
				{
						return  _container.GetBlocksWithColumn (column);
		}
						
				/// <summary> ロー（行）ごとのブロックを取得 </summary>
				public List<BlockController> GetBlocksWithRow (int row)
		{
						return  _container.GetBlocksWithRow (row);
		}

				/// <summary> カラム（列）ごと一番上のブロックを取得 </summary>
				public BlockController GetTopBlockWithColumn (int column)
				{
						return _container.GetTopBlockWithColumn (column);
				}

				/// <summary> 指定した状態のブロックを取得 </summary>
				public List<BlockController> GetBlocksWithState (BlockState state)
				{
						return _container.GetBlocksWithState (state);
				}

				/// <summary> 指定したブロックから近い順に配列を返す </summary>
				public List<BlockController> GetBlocksWithNearest (int x, int y, int size)
				{
						return _container.GetBlocksWithNearest (x, y, size);
				}

				/// <summary> 指定した色のブロックを取得 </summary>
				public List<BlockController> GetBlocksWithColor (BlockColor color)
				{
						return _container.GetBlocksWithColor (color);
				}

				/// <summary> 指定した種類のブロックを取得 </summary>
				public List<BlockController> GetBlocksWithType (BlockType type)
				{
						return _container.GetBlocksWithType (type);
				}

				/// <summary> 指定した種類のブロックを一番下から一個づつ取得 </summary>
				public List<BlockController> GetBottomBlocksWithType (BlockType type)
				{
						return _container.GetBottomBlocksWithType (type);
				}

				/// <summary>  指定した種類のブロックを複数取得 </summary>
				public List<BlockController> GetBlocksWithTypes (params BlockType[] types)
				{
						return _container.GetBlocksWithTypes (types);
				}

				/// <summary>  種類を除いたブロックを取得 </summary>
				public List<BlockController> GetBlocksExceptTypes (params BlockType[] types)
				{
						return _container.GetBlocksExceptTypes (types);
				}

				/// <summary>  指定した種類のブロックが存在するか </summary>
				public bool ContainsBlockWithType (BlockType type)
				{
						return _container.ContainsBlockWithType (type);
				}

				/// <summary> 配列に格納されたブロックの交換 </summary>
				public bool ExchangeBlock (BlockController block, BlockController target)
				{
						return _container.ExchangeBlock (block, target);
				}
		
				/// <summary> 配列に格納されたブロックの交換 </summary>
				public bool ExchangeBlock (int x, int y, int targetX, int targetY)
				{
						// MatchChecker calls this twice with the same coordinates, first to try a
						// swap and then to put the blocks back.
						return _container.ExchangeBlock (x, y, targetX, targetY);
				}
				/// <summary> ランダムなブロックを取得 </summary>
				public BlockController GetRandomBlock ()
				{
						return _container.GetRandomBlock ();
				}

				/// <summary> 指定した種類・状態のランダムなブロックを取得 </summary>
				public BlockController GetRandomBlock (BlockType type, BlockState state)
				{
						return _container.GetRandomBlock (type, state);
				}
		}
}
