using System.Linq;
using Engine.Platform.Unity.NGUI.Dialog;
using Game.Bacon.Puzzle;
using Game.Bacon.Puzzle.Common;
using Game.Bacon.Puzzle.Model;
using Game.Bacon.Puzzle.Sound;
using Game.Bacon.Puzzle.Type;
using Game.Bacon.View;
using Game.Bacon.View.Work;
using Game.Manager;
using SceneSuite;
using StandIn.Player;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
	/// <summary>The work jobs through the player and the server stand-in: the work top (boost items, stamina, start),
	/// a stage played through its screens on the server's rule, and the result screen.</summary>
	public class WorkTests
	{
		static SceneMediator WorkTop()
		{
			var mediator = ServerJobTests.Home();
			DialogStack.instance.Confirm();   // the promotion
			PlayerHost.Execute("tap workButton");
			ServerJobTests.Arrive(mediator, "/Game/WorkTop");
			Assert.IsType<SlideShowDialogContent>(DialogStack.instance.Peek().content);   // the work tutorial
			DialogStack.instance.Confirm();
			return mediator;
		}

		static string Text(string name) { return GameObject.Find(name).GetComponent<UILabel>().text; }

		static string Request(string path)
		{
			return PlayerHost.server.log.Last(line => line.Split(' ', '?')[1] == path);
		}

		static void Confirm(string content)
		{
			Assert.True(Runtime.RunUntil(() => DialogStack.instance.Peek() != null && DialogStack.instance.Peek().content.name == content + "(Clone)", 15f));
			DialogStack.instance.Confirm();
		}

		[Fact]
		public void WorkTopBuysAndSelectsABoostItemAndStartsWithStaminaLeft()
		{
			var mediator = WorkTop();
			Assert.Equal(new[] { "1", "60", "2" }, new[] { Text("levelLabel"), Text("nextExpLabel"), Text("_releaseItemCell/countLabel") });

			// None in stock: a tap offers it for diamonds (after its tutorial), the server sells it, the button counts it.
			PlayerHost.Execute("tap boostItem3");
			Confirm("SlideShow");
			Confirm("AddBoostItem");
			Assert.True(Runtime.RunUntil(() => DialogStack.instance.Peek() != null && DialogStack.instance.Peek().messageLabel.text == "アイテム配置を購入しました。", 5f));
			DialogStack.instance.Confirm();
			Assert.Contains("{\"buyItems\":[{\"id\":\"3\",\"count\":1,\"unitPrice\":10}]}", Request("/api/shop/boost_item"));
			Assert.Equal(40, UserDataManager.instance.userModel.diamond);
			PlayerHost.Execute("tap boostItem3");
			Assert.Equal("ON 所持数:0", Text("boostItem3/stateLabel") + " " + Text("boostItem3/countLabel"));

			UserDataManager.instance.userModel.currentStamina = 0;
			PlayerHost.Execute("send WorkTopView StartPuzzle");
			Assert.Equal("AddStaminaShort(Clone)", DialogStack.instance.Peek().content.name);
			DialogStack.instance.Peek().Cancel();
			Assert.Equal("/Game/WorkTop", mediator.currentSceneId.path);

			// With stamina the start goes to the stage with the boost: its two items are on the board.
			UserDataManager.instance.userModel.currentStamina = 1;
			PlayerHost.Execute("send WorkTopView StartPuzzle");
			ServerJobTests.Arrive(mediator, "/Game/Work");
			Assert.Contains("{\"boostItems\":[\"3\"]}", Request("/api/puzzle/start"));
			Assert.Equal(2, BlockFactory.instance.GetBlocksWithType(BlockType.Item).Count);
			Assert.Equal(2, UserDataManager.instance.userModel.currentStamina);   // the server's 3, less the stage's one

			// Pause and retire: back to the work top with a fresh home index.
			int homeIndexes = PlayerHost.server.log.Count(line => line.Contains("/api/home/index"));
			PlayerHost.Execute("send MainController Pause");
			Confirm("WorkRetire");
			ServerJobTests.Arrive(mediator, "/Game/WorkTop");
			Assert.Equal(homeIndexes + 1, PlayerHost.server.log.Count(line => line.Contains("/api/home/index")));
			Assert.Equal(new[] { 2, 40, 0 }, new[] { UserDataManager.instance.userModel.currentStamina, UserDataManager.instance.userModel.diamond,
				GameInstance.instance.homeModel.boostItem["3"].num });   // the boost item bought went into the stage
		}

		[Fact]
		public void AStagePlaysOnTheServersRuleIntoTheExtensionAndTheLastBonusAndPostsItsResult()
		{
			var mediator = WorkTop();
			PlayerHost.Execute("send WorkTopView StartPuzzle");
			ServerJobTests.Arrive(mediator, "/Game/Work");
			var stage = Object.FindObjectOfType<MainController>();
			Assert.True(Runtime.RunUntil(() => stage.mainViewController.mainView.pauseButton.enabled, 5f));

			// Swiping (1,0) up makes 000 on the bottom row, with an item in it; another item waits at the top.
			foreach (var item in BlockFactory.instance.GetBlocksWithType(BlockType.Item)) BlockFactory.instance.SetupBlock(item, BlockType.Normal);
			PuzzleTests.Paint(PuzzleTests.plain.Take(5).Concat(new[] { "2045012", "0103450" }).ToArray());
			foreach (var block in new[] { PuzzleTests.Block(2, 0), PuzzleTests.Block(6, 6) })
			{
				BlockFactory.instance.SetupBlock(block, BlockType.Item);
				block.rarity = ItemRarity.SuperRare;
			}
			PuzzleTests.Touch(PuzzleTests.Block(1, 0), 0, 1);
			Assert.True(Runtime.RunUntil(() => stage.mainViewController.mainView.scoreView.label.text == "110", 3f));

			// Time up with an item on the board and diamonds enough: the paid extension, asked twice.
			Confirm("WorkContinue");
			Assert.Equal("延長確認", DialogStack.instance.Peek().titleLabel.text);
			DialogStack.instance.Confirm();
			Assert.True(Runtime.RunUntil(() => stage.puzzleRule.isExtendTime, 5f));
			Assert.Contains("\"puzzleSessionId\":\"p1\"", Request("/api/puzzle/extend"));

			ServerJobTests.Arrive(mediator, "/Game/WorkResult");
			Assert.True(stage.puzzleRule.isLastBonus);
			// (New blocks may happen to match after the swipe: they come after it and add to the total.)
			string end = Request("/api/puzzle/end");
			Assert.Contains("{\"puzzleSessionId\":\"p1\",\"matchInfo\":[{\"matchScoreId\":\"1\",\"remove\":1,\"combo\":1,\"score\":110}", end);
			Assert.Contains("\"totalScore\":" + stage.stageResult.totalScore + ",\"dropItemInfo\":[{\"rarity\":3,\"count\":1}", end);
		}

		/// <summary>Goes to the result screen with a stage result, as WorkPlayView does at the end of a stage.</summary>
		static void Result(SceneMediator mediator, int score)
		{
			var next = new SceneId("/Game/WorkResult");
			next.query.SetExtraObject(new StageResultModel { puzzleSessionId = "p1", totalScore = score });
			mediator.Goto(next, false);
			ServerJobTests.Arrive(mediator, "/Game/WorkResult");
		}

		[Fact]
		public void TheResultShowsTheServersAnswerOpensTheGotItemsAndLeadsToTheWorkTopOrHome()
		{
			var mediator = ServerJobTests.Home();
			DialogStack.instance.Confirm();
			Result(mediator, 1234);
			Assert.Contains("\"totalScore\":1234", Request("/api/puzzle/end"));

			// The score counts up past the high score (new), then the rank, a level up and the rank's voice.
			var view = Object.FindObjectOfType<WorkResultView>();
			Assert.True(Runtime.RunUntil(() => Text("levelView/levelLabel") == "2", 10f));
			Assert.Equal(new[] { "1,234", "1,000", "A+", "+100", "110" }, new[] { view.scoreLabel.text, view.highScoreLabel.text, view.rankLabel.text,
				Text("levelView/addExpLabel"), Text("levelView/nextExpLabel") });
			Assert.Equal(1f, view.newSprite.alpha);
			Assert.Equal("hhpz006", PuzzleManager<VoiceManager>.instance.currentVoiceName);

			// Next opens the boxes, rarest first; the release item among them goes into the stock.
			Assert.Equal("2", Text("_releaseItemCell/countLabel"));
			PlayerHost.Execute("send WorkResultView Next");
			Assert.True(Runtime.RunUntil(() => Text("_releaseItemCell/countLabel") == "3", 3f));
			Assert.Equal(new[] { "work_got_03_open work_boost_03", "work_got_01_open release_item_01" },
				view.gotItemView.content.GetComponentsInChildren<GotItemCell>().Select(c => c.baseSprite.spriteName + " " + c.itemSprite.spriteName));

			PlayerHost.Execute("send WorkResultView Retry");
			ServerJobTests.Arrive(mediator, "/Game/WorkTop");
			Result(mediator, 3000);   // rank S has its voice
			Assert.True(Runtime.RunUntil(() => PuzzleManager<VoiceManager>.instance.currentVoiceName == "hhpz011", 10f));
			Assert.Equal("S", Object.FindObjectOfType<WorkResultView>().rankLabel.text);
			PlayerHost.Execute("send WorkResultView Close");
			ServerJobTests.Arrive(mediator, "/Game/Home");
		}
	}
}
