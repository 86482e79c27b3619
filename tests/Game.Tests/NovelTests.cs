/*
 * These tests boot the game to its title, build a story interpreter from a prefab, load the define
 * text and an episode into it, and drive it by tapping windows, typing bars and choice items until
 * its onFinish event fires. Prepare sets up the interpreter, and Start adds the finish hook, an
 * optional resume point, activation and Run, in that order. Assertions read the interpreter's heap
 * values and script dump, along with the backlog, bubble, window and choice views found in the
 * scene.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Game.Bacon.Novel;
using Game.Bacon.Novel.Drama;
using Game.Bacon.Novel.Line;
using SceneSuite;
using StandIn.Player;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
	/// <summary>The story-player jobs: an episode of the server's Scenario folder runs in its interpreter (the prefab StoryView
	/// picks by the initialize_* tag), started as StoryView starts it; the reader taps, answers choices and uses the buttons.</summary>
	public class NovelTests
	{
		/// <summary>
		/// Collects the names passed to onFinish. xUnit builds a new instance for each test, so the
		/// list starts empty; the resume test clears it between its two runs.
		/// </summary>
		readonly List<string> finished = new List<string>();

		static string Scenario(string name)
		{
			// Walks up from the test binary's folder until a folder holds Game.slnx. If no
			// ancestor does, GetDirectoryName reaches null and Path.Combine throws.
			var dir = AppContext.BaseDirectory;
			while (!File.Exists(Path.Combine(dir, "Game.slnx"))) dir = Path.GetDirectoryName(dir);
			return File.ReadAllText(Path.Combine(dir, "stubs/Server/Data/Scenario", name + ".txt"));
		}

		internal static void BootToTitle()
		{
			GameWorld.Boot("Game");
			var mediator = SceneMediator.GetInstance();
			// Waits up to 15 seconds for the mediator to reach the title scene with no scene
			// change in progress.
			Assert.True(Runtime.RunUntil(() => mediator.currentSceneId.path == "/Game/Title" && !mediator.isProcessing, 15f));
		}

		internal static NovelBaseInterpreter Prepare(Type interpreter, string define, string story)
		{
			// Init runs before any text is loaded. The define text is loaded before the story, so
			// its definitions come first in the script dump checked by the preload test.
			var novel = UnityEngine.Object.Instantiate(NovelPrefabs.Build("Novel", interpreter)).GetComponent<NovelBaseInterpreter>();
			novel.Init();
			novel.LoadText(define);
			novel.LoadText(story);
			novel.SetDefaultRegister("vol_春人", 1.0f);
			// The name placeholder is replaced with 知夏, which is why bubbles and backlog entries
			// show that name for the heroine.
			novel.SetReplaceString("＠名前＠＠", "知夏");
			// An empty list marks no option as taken before; the stamp test overrides it with { 0
			// }.
			novel.SetSelectedChoice(new int[0]);
			return novel;
		}

		NovelBaseInterpreter Start(Type interpreter, string episode, int taps = -1, int choice = 0)
		{
			BootToTitle();
			var novel = Prepare(interpreter, Scenario("define"), Scenario(episode));
			novel.onFinish += finished.Add;
			// The default of -1 taps means no resume. Otherwise the run replays to that tap with
			// the given option chosen; the resume is set before the object is activated and run.
			if (0 <= taps) novel.Resume(taps, new List<int> { choice });
			novel.gameObject.SetActive(true);
			novel.Run();
			return novel;
		}

		/// <summary>An NGUI press and release on the object, as a reader's tap.</summary>
		static void Tap(GameObject go)
		{
			go.SendMessage("OnPress", true);
			go.SendMessage("OnPress", false);
		}

		/// <summary>Taps the target (when there is one) every frame until done.</summary>
		static void TapUntil(Func<Component> target, Func<bool> done)
		{
			// done is checked before each tap, so no tap goes past the goal. A null target lets
			// the frame pass untapped, and the test fails after 20 seconds.
			Assert.True(Runtime.RunUntil(() =>
			{
				if (done()) return true;
				var c = target();
				if (c != null) Tap(c.gameObject);
				return false;
			}, 20f));
		}

		static WindowTextView Window() { return UnityEngine.Object.FindObjectOfType<WindowTextView>(); }

		static TypingView TypingBar() { return UnityEngine.Object.FindObjectOfType<TypingView>(); }

		static string Text(Component c, string label) { return c.transform.Find(label).GetComponent<UILabel>().text; }

		static string[] Backlog() { return UnityEngine.Object.FindObjectsOfType<LogItemView>().Select(l => l.label.text + ":" + l.message.text).ToArray(); }

		static string[] Bubbles()
		{
			// Reads the scroll's direct children in transform order as "label:message". A stamp
			// bubble has an empty message, giving "春人:".
			var scroll = UnityEngine.Object.FindObjectOfType<LogView>().scroll.transform;
			return scroll.Cast<Transform>().Select(t => Text(t, "label") + ":" + Text(t, "message")).ToArray();
		}

		[Fact]
		public void NormalEpisodeRunsToTheEndWithAChoiceTheBacklogHideAndAutoButtons()
		{
			var novel = Start(typeof(DramaInterpreter), "main/haruto_01_01");
			// Each tap on the window advances the text until the option "ここに残る" exists.
			TapUntil(Window, () => GameObject.Find("ここに残る") != null);

			Tap(GameObject.Find("_logBtn"));
			// Opening the log stops time (scale 0), and closing it restores 1.
			Assert.Equal(0f, Time.timeScale);
			Assert.Equal(new[] { "春人:「おはよう、知夏。」", "：:教室の扉が開いた…" }, Backlog());
			Tap(UnityEngine.Object.FindObjectOfType<Logger>().close.gameObject);
			Assert.Equal(1f, Time.timeScale);
			Tap(GameObject.Find("_hideBtn"));
			// Hiding moves the UI root out to x = 2000, and tapping _uiHide brings it back to 0.
			Assert.Equal(2000f, GameObject.Find("_ui").transform.localPosition.x);
			Tap(GameObject.Find("_uiHide"));
			Assert.Equal(0f, GameObject.Find("_ui").transform.localPosition.x);

			// Taps the option until heap choicing_index_0 holds 1, that option's index.
			TapUntil(() => GameObject.Find("ここに残る").transform, () => novel.HeapValue("choicing_index_0") == 1f);
			Tap(GameObject.Find("_autoBtn"));
			// With auto on, the button is dimmed to alpha 0.5 and the episode runs to its end
			// without taps.
			Assert.Equal(0.5f, GameObject.Find("_autoBtn").GetComponent<UISprite>().alpha);
			Assert.True(Runtime.RunUntil(() => finished.Count > 0, 15f));
			Assert.Equal(new[] { "episode_end" }, finished);
			Assert.Equal(0f, novel.HeapValue("choice_success"));
			Assert.Equal(new[] { "still_haruto_01" }, novel.cgNameList);
			// The expected names carry their numbers in parentheses, in child order under the
			// "main (0)" pane.
			Assert.Equal(new[] { "bg_classroom (0)", "letter (10)", "still_haruto_01 (50)" },
				GameObject.Find("main (0)").GetComponentsInChildren<TextureEntity>().Select(e => e.name));
		}

		[Fact]
		public void LineEpisodeRunsWithTypedRepliesAStampAChoiceAndTheMessageLog()
		{
			var novel = Start(typeof(LineInterpreter), "main/haruto_01_02_L");
			TapUntil(TypingBar, () => GameObject.Find("明日会える？") != null);
			Assert.Equal(new[] { "春人:今どこ？", "知夏:家だよ。", "春人:" }, Bubbles());

			TapUntil(() => GameObject.Find("明日会える？").transform, () => novel.HeapValue("choicing_index_0") == 0f);
			TapUntil(TypingBar, () => finished.Count > 0);
			// Gives delayed bubbles time to appear before the log is read.
			Runtime.RunFor(1.5f);
			// "もちろん。" was given a negative time: its bubble goes after that time.
			Assert.Equal(new[] { "春人:今どこ？", "知夏:家だよ。", "春人:", "知夏:明日会える？", "春人:また明日。" }, Bubbles());
			var swapped = UnityEngine.Object.FindObjectsOfType<MessageView>().First(v => Text(v, "message") == "今どこ？");   // "…" swapped for its text
			// After the swap, the bubble's collider height follows its background sprite.
			Assert.Equal(swapped.transform.Find("bg").GetComponent<UISprite>().height, swapped.GetComponent<BoxCollider>().size.y);
		}

		static ChoiceItemView ChoiceItem(string name) { return UnityEngine.Object.FindObjectsOfType<ChoiceItemView>().FirstOrDefault(c => c.name.StartsWith(name)); }

		[Fact]
		public void StampChoicesNestInTextChoicesAndKeepTheirStampWhenChosenBefore()
		{
			BootToTitle();
			var novel = Prepare(typeof(LineInterpreter), Scenario("define"), "initialize_line\nuser\t春人\ticon_haruto\t左\nuser\t＠名前＠＠\ticon_hero\t右\n"
				+ "stamp\t春人\tstamp_smile\nchoice\nchoice_item\tまたね\nmes\t春人\tうん\nchoice_item\tスタンプ\nstamp_choice\nchoice_item\tstamp_smile\n"
				+ "endchoice\nmes\t春人\t後\nendchoice\nchoice\nchoice_item\tスタンプで返す\nstamp_choice\nchoice_item\tstamp_smile\nmes\t＠名前＠＠\tにこっ\n"
				+ "endchoice\nchoice_item\tやめる\nendchoice\nmes\t春人\tおわり\nend");
			novel.SetSelectedChoice(new[] { 0 });   // the first option of each choice was taken in an earlier reading
			novel.onFinish += finished.Add;
			novel.Run();
			// The [666666] prefix is an NGUI colour tag, marking the first option of each choice
			// as taken before.
			Assert.True(Runtime.RunUntil(() => ChoiceItem("[666666]またね") != null, 5f));
			// Only the outer choice's options show; the stamp_choice nested under スタンプ is not
			// offered here.
			Assert.Equal(new[] { "[666666]またね", "スタンプ" }, UnityEngine.Object.FindObjectsOfType<ChoiceItemView>().Select(c => c.name));
			TapUntil(() => ChoiceItem("[666666]またね"), () => ChoiceItem("[666666]スタンプで返す") != null);
			Assert.Equal(new[] { "[666666]スタンプで返す", "やめる" }, UnityEngine.Object.FindObjectsOfType<ChoiceItemView>().Select(c => c.name));
			// Choosing スタンプで返す opens the nested stamp choice, whose item is named after the stamp.
			TapUntil(() => ChoiceItem("[666666]スタンプで返す"), () => ChoiceItem("line_stamp_smile") != null);   // the stamp's texture
			TapUntil(() => ChoiceItem("line_stamp_smile"), () => ChoiceItem("line_stamp_smile") == null);
			TapUntil(TypingBar, () => finished.Count > 0);
			Runtime.RunFor(0.5f);
			// The first bubble is the opening stamp. うん comes from the またね branch and にこっ from the
			// stamp branch, so 後 is never shown.
			Assert.Equal(new[] { "春人:", "春人:うん", "知夏:にこっ", "春人:おわり" }, Bubbles());
		}

		[Fact]
		public void ResumeReplaysToTheSavedTapAndChoice()
		{
			// Replays to tap 3 with option 1 of the first choice.
			var drama = Start(typeof(DramaInterpreter), "main/haruto_01_01", 3, 1);
			Assert.True(Runtime.RunUntil(() => Window() != null && Window().name == "セリフ：：", 5f));
			// No choice view remains, because the replay has already answered it.
			Assert.Null(UnityEngine.Object.FindObjectOfType<ChoiceItemView>());
			Assert.Equal(3, drama.read.tap);
			Assert.Equal(1f, drama.HeapValue("choicing_index_0"));
			Assert.Equal(0f, drama.HeapValue("choice_success"));
			TapUntil(Window, () => finished.Count > 0);

			finished.Clear();
			var line = Start(typeof(LineInterpreter), "main/haruto_01_02_L", 3, 0);
			TapUntil(TypingBar, () => finished.Count > 0);
			Runtime.RunFor(1.5f);
			Assert.Null(UnityEngine.Object.FindObjectOfType<ChoiceItemView>());
			Assert.Equal(0f, line.HeapValue("choicing_index_0"));
			// Index 0 and index 3 onward are compared; the two bubbles in between are left out.
			Assert.Equal(new[] { "春人:今どこ？", "知夏:明日会える？", "春人:また明日。" }, Bubbles().Where((b, i) => i == 0 || 3 <= i));
		}

		[Fact]
		public void PreloadAndResumeInsertionRewriteTheScript()
		{
			BootToTitle();
			var novel = Prepare(typeof(DramaInterpreter), "resource_define\tp_bg\tbg1\nresource_define\tp_bgm\tbgm1\n",
				"initialize_normal\nbg\tbg1\nmes\ta\tm1\nbg\tbg1\t1\nchoice\nchoice_item\tc0\nmes\ta\tm2\nchoice_item\tc1\nmes\ta\tm3\n"
				+ "endchoice\nbgm\tbgm1\nvoice\ta\tv1\nmes\ta\tm4\nend");
			novel.Resume(2, new List<int> { 1 });
			novel.Run();
			// Only the first word of each dump line is compared. Three resource_define lines and
			// the load and registration commands come before initialize_normal, and skip: and
			// trigger are inserted before endchoice.
			Assert.Equal(new[] { "resource_define", "resource_define", "resource_define", "load", "raw_load", "regist_bgm", "load",
				"regist_se", "trigger", "initialize_normal", "bg", "mes", "bg", "choice", "choice_item", "mes", "choice_item", "mes",
				"skip:", "trigger", "endchoice", "bgm", "voice", "mes", "end" },
				novel.ToString().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(l => l.Split(' ')[0]));
		}

		[Fact]
		public void DefineGivesTheStoryKindsAsFunctions()
		{
			BootToTitle();
			var errors = new List<string>();
			// Each initialize tag must resolve through define, so the error list stays empty.
			var novel = Prepare(typeof(LineInterpreter), Scenario("define"), "initialize_normal\ninitialize_line\ninitialize_romance\nend\tok");
			novel.onError += errors.Add;
			novel.onFinish += finished.Add;
			novel.Run();
			Assert.True(Runtime.RunUntil(() => finished.Count > 0, 5f));
			Assert.Empty(errors);
		}

		[Fact]
		public void ExpressionCommandsReportShortArgumentsAndMesShowsInItsWindow()
		{
			BootToTitle();
			var errors = new List<string>();
			// With an empty define, each of emo, eye, mouse, option and wear has one argument, and
			// all five report the missing-argument message.
			var novel = Prepare(typeof(DramaInterpreter), "", "pane_create\tmain\t0\npane_select\tmain\nemo\tx\neye\tx\nmouse\tx\n"
				+ "option\tx\nwear\tx\nmes\t春人\tはい\tsub\nend\tok");
			novel.onError += errors.Add;
			novel.onFinish += finished.Add;
			novel.Run();
			Assert.True(Runtime.RunUntil(() => Window() != null, 5f));
			// The fourth field of mes is the window key.
			Assert.Equal("sub", Window().key);
			Assert.Equal(5, errors.Count(e => e.EndsWith("引数が不足しています")));
			TapUntil(Window, () => finished.Count > 0);
		}

		[Fact]
		public void ANarratorsChoiceMarkerShowsTheChoiceAndAnEffectTakesItsScale()
		{
			BootToTitle();
			var novel = Prepare(typeof(DramaInterpreter), "resource_define\tp_fx\tfx\n", "initialize_normal\npane_create\tmain\t0\npane_select\tmain\n"
				+ "mes\t：\tどうする？$c\nchoice\nchoice_item\tはい\nchoice_item\tいいえ\nendchoice\neffect\tfx\t0\t0\t0\t2\nend\tok");
			novel.onFinish += finished.Add;
			novel.Run();
			// The $c marker on the narrator's line shows the following choice together with it.
			Assert.True(Runtime.RunUntil(() => ChoiceItem("いいえ") != null, 5f));   // shown with the narrator's line
			TapUntil(() => ChoiceItem("いいえ"), () => ChoiceItem("いいえ") == null);
			TapUntil(Window, () => finished.Count > 0);
			Assert.Equal(1f, novel.HeapValue("choicing_index_0"));
			// The last argument of effect, 2, becomes the effect's scale.
			Assert.Equal(2f, UnityEngine.Object.FindObjectOfType<EffectEntity>().transform.localScale.x);
		}
	}
}
