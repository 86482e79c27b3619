using System.Collections.Generic;
using System.IO;
using System.Linq;
using Engine.Platform.Unity.Asset;
using Engine.Platform.Unity.NGUI.Dialog;
using Game.Bacon.Puzzle;
using Game.Bacon.Puzzle.Block;
using Game.Bacon.Puzzle.Common;
using Game.Bacon.Puzzle.Model;
using Game.Bacon.Puzzle.Type;
using Game.Bacon.Puzzle.Utility;
using SceneSuite;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
	/// <summary>The puzzle stage job and the board rules: MainController run as WorkPlayView runs it (Init with a
	/// PuzzleRuleModel, then PuzzleStart) in the booted game, with rules and boards made here; input goes to the
	/// blocks as NGUI's press and drag messages.</summary>
	public class PuzzleTests
	{
		/// <summary>Rows from the top (y = 6) down, a digit (BlockColor) a block: no run and no move.</summary>
		internal static readonly string[] plain = { "0123450", "4501234", "2345012", "0123450", "4501234", "2345012", "0123450" };

		/// <summary>The game booted to the title, the chibi theatre data and the two chibis in the asset pool (from a
		/// folder standing in for the asset server), then a stage started; returns once it is in play.</summary>
		static MainController Stage(PuzzleRuleModel rule)
		{
			GameWorld.Boot("Game");
			var mediator = SceneMediator.GetInstance();
			Assert.True(Runtime.RunUntil(() => mediator.currentSceneId.path == "/Game/Title" && !mediator.isProcessing, 15f));
			string dir = Path.Combine(Application.temporaryCachePath, "bundle") + "/";
			Directory.CreateDirectory(dir);
			File.WriteAllText(dir + "chibi_theater", "{\"2\":{\"combo\":{\"1\":[{}]}}}");
			var names = new[] { "chibi_theater", "sd_01", "sd_02" };
			var pool = (AssetPool)GameInstance.instance.assetPool;
			pool.SetBundlePath("file://" + dir);
			foreach (var name in names)
			{
				if (!File.Exists(dir + name)) File.WriteAllText(dir + name, "");
				pool.Load(name, null);
			}
			Assert.True(Runtime.RunUntil(() => names.All(pool.isCached), 5f));
			var stage = Runtime.BuildObject("/Work", typeof(MainController)).GetComponent<MainController>();
			stage.Init(rule, new StageResultModel());
			stage.StartCoroutine(stage.PuzzleStart());
			Assert.True(Runtime.RunUntil(() => stage.mainViewController.mainView.pauseButton.enabled, 5f));
			Runtime.Frame();
			return stage;
		}

		static List<MatchScoreModel> Scores(params int[] scores)
		{
			return scores.Select((s, i) => new MatchScoreModel { id = i + 1, score = s }).ToList();
		}

		internal static void Paint(params string[] rows)
		{
			for (int y = 0; y < 7; y++)
				for (int x = 0; x < 7; x++)
					Block(x, y).SetColor((BlockColor)(rows[6 - y][x] - '0'));
		}

		static string[] Plain(string bottom)
		{
			return plain.Take(6).Concat(new[] { bottom }).ToArray();
		}

		internal static BlockController Block(int x, int y) { return BlockFactory.instance.GetBlock(x, y); }

		/// <summary>A finger on a block, from the player: pressed, dragged by (dx, dy) unless that is zero, lifted.</summary>
		internal static void Touch(BlockController block, int dx, int dy)
		{
			string view = "send BlockView#" + (System.Array.IndexOf(Object.FindObjectsOfType<Game.Bacon.Puzzle.View.BlockView>(), block.view) + 1);
			StandIn.Player.PlayerHost.Execute(view + " OnPress true");
			if (dx != 0 || dy != 0) StandIn.Player.PlayerHost.Execute(view + " OnDrag " + dx + "," + dy);
			StandIn.Player.PlayerHost.Execute(view + " OnPress false");
		}

		/// <summary>The match log as "scoreId:remove:combo:score" entries.</summary>
		static string Logs(MainController stage)
		{
			return string.Join(" ", stage.stageResult.GetMatchLogs().Select(l => l.matchScoreId + ":" + l.remove + ":" + l.combo + ":" + l.score));
		}

		[Fact]
		public void AStageTakesSwipesPausesAndEndsAtTimeUp()
		{
			var stage = Stage(new PuzzleRuleModel
			{
				presetItem = true, dropItemRarity = new List<DropItemRarityModel>(), matchScore = Scores(100),
				stageInfo = new List<StageStateModel> { new StageStateModel { name = "Morning", second = 4f } },
				extraState = new StageStateModel { name = "Overtime", second = 1f, extend = true },
			});
			bool ended = false;
			stage.puzzleEndAction = () => ended = true;
			Assert.Equal(2, BlockFactory.instance.GetBlocksWithType(BlockType.Item).Count(b => b.rarity == ItemRarity.SuperRare));

			// Up from (1,0) makes 000 on the bottom row: it is scored and cleared, new blocks come in.
			Paint(plain.Take(5).Concat(new[] { "2045012", "0103450" }).ToArray());
			var matched = new[] { Block(0, 0), Block(1, 1), Block(2, 0) };
			Touch(Block(1, 0), 0, 1);
			Assert.True(Runtime.RunUntil(() => !matched.Any(BlockFactory.instance.GetAllBlocks().Contains), 3f));
			Assert.StartsWith("1:1:1:110", Logs(stage));

			// No match: the pair swaps back; a pause (the retire dialog) holds the swap where it is, cancel goes on.
			var block = Block(3, 3);
			var start = block.view.transform.localPosition;
			Touch(block, 0, 1);
			Assert.True(Runtime.RunUntil(() => block.view.transform.localPosition.y > start.y, 1f));
			stage.Pause();
			var held = block.view.transform.localPosition;
			Runtime.RunFor(0.3f);
			Assert.Equal(held, block.view.transform.localPosition);
			DialogStack.instance.Peek().Cancel();
			Runtime.Frame();
			Assert.True(block.view.transform.localPosition.y > held.y);
			Assert.True(Runtime.RunUntil(() => block.state == BlockState.Wait, 2f));
			Assert.Same(block, Block(3, 3));
			Assert.Equal(start, block.view.transform.localPosition);

			Assert.True(Runtime.RunUntil(() => ended, 10f));
			Assert.True(stage.puzzleRule.isLastBonus);
		}

		[Fact]
		public void RunsOfThreeOrMoreInRowsAndColumnsMatchAndCrossingRunsAreOneMatch()
		{
			Stage(new PuzzleRuleModel());
			// A row of 3 (top), a column of 4 (right), an L (bottom left) and a T (middle) of 5; pairs are no match.
			Paint("1113450", "4501234", "2344412", "0124450", "2504230", "2345010", "2223450");
			var found = MatchChecker.instance.CheckMatchBlocks().Select(m => m.type + " " + m.blockCount);
			Assert.Equal(new[] { "CrossBomb 5", "Normal 3", "CrossBomb 5", "Bomb 4" }, found);
		}

		[Fact]
		public void FourAndFiveLeaveBombsAndBombsInAMatchChainAllScoredWithTheComboFactor()
		{
			var stage = Stage(new PuzzleRuleModel { feverComboCount = 99, matchScore = Scores(100, 200, 300, 10) });
			Paint("1111150", "4501234", "2345012", "0133350", "4501234", "2345012", "0000450");
			BlockFactory.instance.SetupBlock(Block(3, 3), BlockType.Bomb);
			BlockFactory.instance.SetupBlock(Block(4, 2), BlockType.CrossBomb);
			Runtime.Frame();
			// The 4 leaves a bomb, the 5 a cross bomb, each in its middle and colour. The 3 holds a bomb: its 3x3 goes
			// (7 blocks), and the cross bomb in it takes its row and column (11); the deeper chain comes first.
			// Scores: flat for 1 to 3, per block for 4 (special), times 1.10 + 0.01 a combo after the first.
			Assert.Equal("2:1:1:220 3:1:2:333 1:1:3:112 4:11:4:124 4:7:5:79", Logs(stage));
			Assert.Equal(BlockType.Bomb + " " + BlockColor.Blue, Block(2, 0).type + " " + Block(2, 0).color);
			Assert.Equal(BlockType.CrossBomb + " " + BlockColor.Yellow, Block(2, 6).type + " " + Block(2, 6).color);
			Assert.DoesNotContain(Enumerable.Range(0, 7).SelectMany(i => new[] { Block(i, 2), Block(4, i) }), b => b.state == BlockState.Wait);
		}

		[Fact]
		public void InFeverAMatchAlsoClearsTheBlocksAroundItWithoutScore()
		{
			var stage = Stage(new PuzzleRuleModel { feverComboCount = 1, matchScore = Scores(100) });
			Paint("0123450", "4501234", "2345012", "0100050", "4501234", "2345012", "0123450");
			Runtime.Frame();
			Assert.Equal(1, stage.stageResult.feverNum);
			Assert.Equal("1:1:1:110", Logs(stage));
			// 3 matched, then the fever 3x3 around the middle one: 7 (the 6 around and the middle).
			Assert.Equal(10, stage.stageResult.blockNum);
			Assert.DoesNotContain(BlockFactory.instance.GetBlocksWithNearest(3, 3, 1), b => b.state == BlockState.Wait);
		}

		[Fact]
		public void AFullEnergyGaugeMakesADrinkWhoseTapClearsOneColour()
		{
			var stage = Stage(new PuzzleRuleModel { energyMax = 3 });
			Paint(Plain("0003450"));
			var all = BlockFactory.instance;
			Assert.True(Runtime.RunUntil(() => all.ContainsBlockWithType(BlockType.Drink) && all.GetBlocksWithState(BlockState.Wait).Count == 49, 5f));
			var drink = all.GetBlocksWithType(BlockType.Drink)[0];
			Touch(drink, 0, 0);
			var charged = all.GetBlocksWithState(BlockState.Change);
			var colour = charged.First(b => b != drink).color;
			Assert.Contains(drink, charged);
			Assert.Equal(all.GetBlocksWithColor(colour).Count + 1, charged.Count);
			Assert.True(Runtime.RunUntil(() => Logs(stage).Contains(" 4:" + charged.Count + ":"), 5f));
			Runtime.RunFor(1f);
			var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
			var flying = Object.FindObjectsOfType<Game.Bacon.Puzzle.Effect.DrinkChangeEffect>();   // pooled ones are inactive
			Game.Bacon.Puzzle.Effect.EffectFactory.PlayDrinkChangeEffect((NormalBlock)typeof(BlockController).GetField("_block", flags).GetValue(Block(0, 0)));   // a pooled effect that has flown before
			var effect = Object.FindObjectsOfType<Game.Bacon.Puzzle.Effect.DrinkChangeEffect>().Single(e => !flying.Contains(e));
			var sprite = (UISprite)typeof(Game.Bacon.Puzzle.Effect.SpriteEffect).GetField("_sprite", flags).GetValue(effect);
			Assert.Equal(effect.transform.position, sprite.transform.position);   // its flight starts at the start point
		}

		[Fact]
		public void RefillsAreItemsAtTheBoostedRateAndRarityAndAClearedItemIsADrop()
		{
			var stage = Stage(new PuzzleRuleModel
			{
				targetDropRate = 0, isDropRateUp = true, dropRateUp = 10000, isRareRateUp = true,
				stageInfo = new List<StageStateModel> { new StageStateModel { name = "Morning", second = 60f } },
				dropItemRarity = new List<DropItemRarityModel> { new DropItemRarityModel { rarity = ItemRarity.Rare, rate = 10000 } },
				boostDropItemRarity = new List<DropItemRarityModel> { new DropItemRarityModel { rarity = ItemRarity.SuperRare, rate = 10000 } },
			});
			// One move is left at the top right, so the refill needs no reshuffle.
			Paint(new[] { "0123440" }.Concat(Plain("0003450").Skip(1)).ToArray());
			BlockFactory.instance.SetupBlock(Block(1, 0), BlockType.Item);
			Assert.True(Runtime.RunUntil(() => BlockFactory.instance.GetBlocksWithType(BlockType.Item).Count == 3, 5f));
			Assert.True(Enumerable.Range(0, 3).All(x => Block(x, 6).type == BlockType.Item && Block(x, 6).rarity == ItemRarity.SuperRare));
			Assert.Equal(new[] { ItemRarity.SuperRare }, stage.stageResult.GetDropItems().Select(d => d.rarity));
		}

		[Fact]
		public void BlocksFallIntoTheGapTargetsDropAtTheirRateAndABoardWithNoMoveIsReset()
		{
			Stage(new PuzzleRuleModel { targetDropRate = 10000 });
			Paint(Plain("0003450"));
			var fallen = Block(0, 1);
			var right = Enumerable.Range(3, 4).SelectMany(x => Enumerable.Range(0, 7).Select(y => Block(x, y))).ToList();
			var before = right.Select(b => b.color).ToList();
			Assert.True(Runtime.RunUntil(() => Block(0, 6).type == BlockType.Character, 5f));
			Assert.Equal(0, fallen.y);
			Assert.True(Enumerable.Range(0, 3).All(x => Block(x, 6).type == BlockType.Character));
			// The targets have no colour, so no move is left: the blocks are recoloured.
			Runtime.RunFor(1f);
			Assert.True(right.Where((b, i) => b.color != before[i]).Count() > 14);
		}

		[Fact]
		public void TheTimerEndsAComboAfterItsWindowAndStartsFeverAfterEnoughCombos()
		{
			GameWorld.Boot("");
			var timer = PuzzleTimer.Create(new PuzzleRuleModel { comboTime = 0.9f, feverComboCount = 2, feverTime = 0.3f });
			var events = new List<string>();
			timer.timerAction = (t, e) => { if (e.ToString().StartsWith("Combo") || e.ToString().StartsWith("Fever")) events.Add(e + " " + t.currentCombo); };
			timer.Start();
			// A pause and resume before any fever starts no fever timer.
			timer.Pause();
			timer.Resume();
			for (int pass = 0; pass < 2; pass++)
			{
				if (pass == 1) { timer.Combo(); timer.Combo(); }
				float end = Time.time + 1.3f;
				while (Time.time < end) { Runtime.Frame(); Runtime.Pace(); timer.Update(); }
			}
			Assert.Equal(new[] { "ComboStart 0", "ComboUpdate 1", "ComboUpdate 2", "FeverStart 2", "FeverEnd 2", "ComboEnd 0" }, events);
		}
	}
}
