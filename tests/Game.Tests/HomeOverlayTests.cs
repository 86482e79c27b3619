/*
 * Drives Home's overlays and shops the way a player does, through player commands, taps and dialog
 * buttons, and checks the user model, the screen text and the server log after each step. Most
 * tests start from Start, which reaches Home as a new user and closes the first promotion. Others
 * boot to the title with Title; passing keepUser keeps PlayerPrefs and the server's users file,
 * which lets a test stand for a later start of the same install. Some tests edit the users file
 * between boots to move the server's clock, such as the last login date or the stamina count time.
 */
using System.Linq;
using Engine.Platform.Unity;
using Engine.Platform.Unity.NGUI.Dialog;
using Game.Bacon.View;
using Game.Manager;
using SceneSuite;
using StandIn.Player;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
	/// <summary>The jobs of Home's overlays and shops, each from the start as a new user: boot, TapStart, agree,
	/// the initial load, Home (its first promotion closed), then the job.</summary>
	public class HomeOverlayTests
	{
		/// <summary>
		/// Read anew on each use rather than kept, so a test that boots again talks to the mediator
		/// of the current world.
		/// </summary>
		static SceneMediator mediator { get { return SceneMediator.GetInstance(); } }

		/// <summary>
		/// The path alone is not enough: the mediator must also be idle, or the scene may still be
		/// loading.
		/// </summary>
		static bool At(string path) { return mediator.currentSceneId.path == path && !mediator.isProcessing; }

		/// <summary>
		/// Asserts on the result, so a timeout fails the test at once instead of letting later
		/// steps run on the wrong screen.
		/// </summary>
		static void Until(System.Func<bool> done, float seconds = 10f) { Assert.True(Runtime.RunUntil(done, seconds)); }

		/// <summary>Home as a new user (ServerJobTests.Home), its promotion closed.</summary>
		internal static void Start()
		{
			// The first dialog after Home is the promotion; it is waited for, confirmed, and 0.5 s
			// is allowed for it to close.
			ServerJobTests.Home();
			Until(() => DialogStack.instance.Peek() != null);
			Ok();
			Runtime.RunFor(0.5f);
		}

		/// <summary>
		/// Throws when the stack is empty, which is why waits check Peek for null before calling
		/// it.
		/// </summary>
		static string TopName() { return DialogStack.instance.Peek().content.name; }

		/// <summary>The OK button of the top dialog.</summary>
		static void Ok() { Do("tap confirmButton"); }

		/// <summary>
		/// Runs the commands in order and joins what each printed, so a test can search the output
		/// of several steps at once.
		/// </summary>
		static string Do(params string[] commands) { return string.Concat(commands.Select(PlayerHost.Execute)); }

		/// <summary>The login bonus of a new user's first start: its stamp (the client counts from 0) and reward.</summary>
		static void LoginBonus(int stamp, string reward)
		{
			Do("send TitleView TapStart");
			// Only the first start asks for the extra OK before the login bonus.
			if (stamp == 0) Ok();
			Until(() => At("/Game/LoginBonus"), 30f);
			Assert.Equal(stamp, UserDataManager.instance.loginBonusModel.stampCount);
			Assert.Contains("getItemLabel [UILabel text=\"" + reward + "\"]", PlayerHost.Screen());
			Do("tap getItemPopup");
			Until(() => At("/Game/Home"));
		}

		[Fact]
		public void TheDaysFirstHomeIndexStampsTheLoginBonusAndGivesItsRewardOnceADay()
		{
			Title();
			LoginBonus(0, "チケット");
			// The new user's 5 tickets plus the first day's one ticket reward.
			Assert.Equal(6, UserDataManager.instance.userModel.currentTicket);

			Title(true);   // the same day: straight Home
			Do("send TitleView TapStart");
			Until(() => At("/Game/Home"), 30f);
			Assert.Equal(6, UserDataManager.instance.userModel.currentTicket);

			// Rewriting today's date in the users file to yesterday's makes the server treat the
			// next start as a new day, giving stamp 1 and its diamond reward: 50 + 5 = 55.
			string yesterday = System.DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd");   // the next day
			System.IO.File.WriteAllText(PlayerHost.usersFile, System.IO.File.ReadAllText(PlayerHost.usersFile).Replace(System.DateTime.Now.ToString("yyyy-MM-dd"), yesterday));
			Title(true);
			LoginBonus(1, "ダイヤ");
			Assert.Equal(55, UserDataManager.instance.userModel.diamond);
		}

		[Fact]
		public void StaminaRecoversOnTheServerWhileTheGameIsAway()
		{
			Start();
			var users = System.Text.Json.Nodes.JsonNode.Parse(System.IO.File.ReadAllText(PlayerHost.usersFile));
			// Every user's stamina count time moves back 135 s before the next start, as if the
			// game had been closed that long.
			foreach (var user in users.AsObject()) user.Value["staminaCountedAt"] = user.Value["staminaCountedAt"].GetValue<long>() - 135;   // 135 s ago
			System.IO.File.WriteAllText(PlayerHost.usersFile, users.ToJsonString());
			Title(true);
			Do("send TitleView TapStart");
			Until(() => At("/Game/Home"), 30f);
			// The 4:4x or 4:5x label allows for the seconds the start itself takes.
			Assert.Equal(4, UserDataManager.instance.userModel.currentStamina);   // one 125 s after the count, the next 300 s on
			Assert.Matches("staminaRecoveryLabel \\[UILabel text=\"04:[45][0-9]\"\\]", PlayerHost.Screen());
		}

		[Fact]
		public void HeaderCountsAndSellsStaminaAndTicketsForDiamonds()
		{
			Start();
			// A new user starts with 50 diamonds and 3 stamina.
			Assert.Contains("label [UILabel text=\"50\"]", PlayerHost.Screen());
			Assert.Equal(3, UserDataManager.instance.userModel.currentStamina);
			Do("tap staminaView");
			Assert.Equal("AddStamina(Clone)", TopName());
			Ok();
			Until(() => DialogStack.instance.Peek() != null && TopName() == "AddStaminaSuccess(Clone)");
			Ok();
			// The refill fills stamina to its max of 5 and costs 5 diamonds, 50 - 5 = 45.
			Assert.Equal(5, UserDataManager.instance.userModel.currentStamina);
			Assert.Contains("label [UILabel text=\"45\"]", PlayerHost.Screen());

			UserDataManager.instance.userModel.currentTicket = 2;
			Do("tap ticketView");
			Assert.Equal("AddTicketMulti(Clone)", TopName());
			// Cancelling the ticket dialog empties the stack; the second tap waits 0.1 s so its
			// cells are built.
			DialogStack.instance.Peek().Cancel();
			Assert.Null(DialogStack.instance.Peek());
			Do("tap ticketView", "wait 0.1");
			var cells = DialogStack.instance.Peek().content.GetComponentsInChildren<AddTicketCell>();
			Assert.Equal(new[] { 5, 10, 15 }, cells.Select(c => c.cost));
			cells[1].recoverButton.SendMessage("OnClick");   // a tap on the second cell's button
			Until(() => TopName() == "AddTicketSuccess(Clone)");
			// The second cell costs 10, so 45 - 10 = 35 diamonds remain.
			Assert.Equal(35, UserDataManager.instance.userModel.diamond);
		}

		[Fact]
		public void FooterGoesBackAndHomeOpensSettingsAndTogglesGitai()
		{
			Start();
			Do("tap Footer/_gitai");
			// Turning gitai on opens a slide show; turning it off opens nothing.
			Assert.True(UserDataManager.instance.gitai);
			Assert.Equal("SlideShow(Clone)", TopName());
			Ok();
			Do("tap Footer/_gitai");
			Assert.False(UserDataManager.instance.gitai);
			Assert.Null(DialogStack.instance.Peek());

			foreach (var button in new[] { "Footer/_back", "Footer/_home" })
			{
				Do("tap shopButton");
				Until(() => At("/Game/ItemShop"));
				Do("tap " + button);
				Until(() => At("/Game/Home"));
				// After either footer button leads back from the shop, that asset is no longer
				// held in the pool.
				Assert.False(GameInstance.instance.assetPool.isCached("bg_074_256"));
			}
			Do("tap Footer/_setting");
			Assert.Equal("Setting(Clone)", TopName());
		}

		static T Find<T>(string path) where T : UnityEngine.Component { return UnityEngine.GameObject.Find(path).GetComponent<T>(); }

		[Fact]
		public void ItemShopSellsPacksForDiamondsAndOffersDiamondsWhenShort()
		{
			Start();
			Do("tap shopButton");
			Until(() => At("/Game/ItemShop"));
			Runtime.RunFor(0.5f);
			// The first pack is centred at first, and its two labels are sized 30 and 18.
			Assert.Equal(new[] { 30, 18 }, new[] { Find<UILabel>("1/_packLabelBig").fontSize, Find<UILabel>("1/_packLabelSmall").fontSize });
			var snapping = Find<UICenterOnChild>("_itemPackGrid");
			Assert.Equal("1", snapping.centeredObject.name);
			Do("tap _rightArrow");
			Assert.Equal("2", snapping.centeredObject.name);

			Do("tap _purchaseButton");
			Assert.Equal("PurchaseItemPackConfirm(Clone)", TopName());
			Ok();
			Until(() => DialogStack.instance.Peek() != null && DialogStack.instance.Peek().titleLabel.text == "購入完了");
			Ok();
			// Pack 2 costs 40 diamonds, 50 - 40 = 10; its contents go to the present box, raising
			// the count from 3 to 4, and the grid stays on pack 2.
			Assert.Equal(10, UserDataManager.instance.userModel.diamond);
			Runtime.RunFor(0.5f);
			Assert.Equal(4, GameInstance.instance.presentCount);
			Assert.Equal("2", snapping.centeredObject.name);

			Do("tap _leftArrow");
			// Pack 1 is more than the 10 diamonds left, so the shortage dialog opens, and its OK
			// leads on to the diamond shop.
			Do("tap _purchaseButton");
			Assert.Equal("AddDiamondShort(Clone)", TopName());
			Ok();
			Assert.Equal("AddDiamond(Clone)", TopName());
		}

		[Fact]
		public void DiamondShopPurchaseIsUnpaidUntilTheStoreCompletesItAndLegalRowsOpenTheWebView()
		{
			Prime31.GoogleIAB.TestReset();
			Start();
			Do("tap diamondView");
			Until(() => UnityEngine.GameObject.Find("cell_0") != null);
			Do("tap cell_0/buyButton");
			Assert.Equal("AddDiamond(Clone)", TopName());
			// Tapping buy alone leaves the shop open and sends no buy_diamond request; only the
			// store's completion credits the diamonds, 50 + 10 = 60.
			Assert.DoesNotContain(PlayerHost.server.log, line => line.Contains("buy_diamond"));

			Prime31.GoogleIAB.TestCompletePurchase(new Prime31.GooglePurchase { orderId = "GPA.1", productId = "diamond_10", purchaseTime = 1000 });
			Until(() => TopName() == "AddDiamondSuccess(Clone)");
			Assert.Equal(60, UserDataManager.instance.userModel.diamond);
			Ok();

			// The legal row prints the page it loads and opens it in the web view dialog.
			Assert.Contains("Raw/ingame/settlement.html", Do("tap PaymentTermButton"));
			Assert.Equal("WebView(Clone)", TopName());
			Assert.Equal("資金決済法に基づく表記", DialogStack.instance.Peek().titleLabel.text);
		}

		static Dialog Popup(string title)
		{
			// Waits for a dialog with that title on top and returns it.
			Until(() => DialogStack.instance.Peek() != null && DialogStack.instance.Peek().titleLabel.text == title);
			return DialogStack.instance.Peek();
		}

		[Fact]
		public void PresentBoxReceivesOneThenAllAndCountsWhatIsLeft()
		{
			Start();
			// A new user has 3 presents; receiving one leaves 2 and adds its 10 diamonds, 50 + 10
			// = 60.
			Assert.Contains("presentCountLabel [UILabel text=\"3\"]", PlayerHost.Screen());
			Do("send HomeView ShowPresentBox");
			Until(() => UnityEngine.GameObject.Find("cell_4") != null);
			Do("tap cell_2/receiveButton");
			Assert.Equal("ダイヤ×10を受け取りました\n\nはじめてのプレゼントです。", Popup("プレゼント開封確認").messageLabel.text);
			Ok();
			Until(() => UnityEngine.GameObject.Find("cell_3") != null);
			Assert.Contains("presentCountLabel [UILabel text=\"2\"]", PlayerHost.Screen());
			Assert.Equal(60, UserDataManager.instance.userModel.diamond);

			// Receiving all takes the 2 left; the box stays open with an empty count and the badge
			// is removed.
			Do("tap button");
			Assert.Equal("2件のプレゼントを受け取りました。", Popup("プレゼント開封確認").messageLabel.text);
			Ok();
			Runtime.RunFor(0.5f);
			Assert.Equal("PresentBox(Clone)", TopName());
			Assert.Equal(0, GameInstance.instance.presentCount);
			Assert.DoesNotContain("presentCountLabel", PlayerHost.Screen());
			Assert.Equal(new[] { 7, 2 }, new[] { UserDataManager.instance.userModel.currentTicket, GameInstance.instance.homeModel.boostItem["1"].num });
		}

		[Fact]
		public void InformationListsNoticesAndEventsOpensANoticeAndABannerLeadsToTheEvent()
		{
			Start();
			Do("send HomeView ShowInformation");
			Until(() => UnityEngine.GameObject.Find("EventLarge_3") != null);
			Assert.Contains("label [UILabel text=\"夏祭りの夜の物語。\"]", PlayerHost.Screen());
			// Taps the first notice cell by its object name and gives its detail 0.2 s to build.
			Do("tap Game.Bacon.View.InformationView+CellTypeModel_1");
			Runtime.RunFor(0.2f);
			var detail = Find<Game.Bacon.View.Information.InformationDetailDialogContent>("InformationDetail(Clone)");
			Assert.Equal("千歳 知夏さんへ", detail.titleLabel.text);
			var lines = detail.GetComponentsInChildren<UILabel>().Where(l => l.name == "_labelSrc(Clone)").Select(l => l.text);
			Assert.Equal(new[] { "千歳 知夏さん、ようこそ。", "よろしくね。" }, lines);
			detail.Back();

			// An index with events but no notices still lists the events.
			Ok();
			// With the notices cleared, reopening the dialog must still list the events; the
			// banner then leads to event 1 and closes every dialog.
			UserDataManager.instance.informationIndexModel.information.Clear();
			DialogStack.instance.Push(DialogContentType.Information).OnConfirmPop();
			Until(() => UnityEngine.GameObject.Find("EventLarge_1") != null, 2f);
			Do("tap EventLarge_1");
			Until(() => mediator.currentSceneId.path == "/Game/SingleEvent");
			Assert.Equal("1", mediator.destinedSceneId.query.GetValue("id"));
			Assert.Null(DialogStack.instance.Peek());
		}

		[Fact]
		public void EventListBannerLeadsToTheEvent()
		{
			Start();
			Do("tap eventButton");
			// The banner in the event list leads to event 1 and the list is destroyed on the way.
			Do("tap EventList(Clone)/_src(Clone)");
			Until(() => At("/Game/SingleEvent"));
			Assert.Equal("1", mediator.destinedSceneId.query.GetValue("id"));
			Assert.Null(UnityEngine.GameObject.Find("EventList(Clone)"));
		}

		static void Title(bool keepUser = false)
		{
			// Without keepUser this is a new install; with it, PlayerPrefs and the server's users
			// stay, as a second start of the same install.
			GameWorld.Boot("Game", keepUser);
			Until(() => At("/Game/Title"), 15f);
		}

		/// <summary>Opens a settings dialog with its button on the settings menu.</summary>
		static void Open(string dialog) { Do("tap " + dialog + "Button"); }

		[Fact]
		public void SoundAndTextSettingsAreSavedOnConfirmAndRestoredAtTheNextStart()
		{
			Title();
			Do("tap Footer/_setting");
			Assert.Equal("SettingTitle(Clone)", TopName());
			Open("SoundSettings");
			// The sliders act at once: the BGM volume is already 0.25 before OK.
			Find<UISlider>("bgmVolumeSlider").value = 0.25f;
			Find<UISlider>("voiceVolumeSlider").value = 0.5f;
			Assert.Equal(0.25f, Engine.Sound.AudioManagerHolder.instance.audioManager.masterBGMVolume);
			Ok();
			Open("TextSettings");
			Find<UISlider>("_textSpeedSlider").value = 1f;
			Find<UISlider>("_autoSpeedSlider").value = 0f;
			Ok();
			// Text speed 1 is stored as 60 characters a second and auto speed 0 as a delay of 3 s.
			Assert.Equal(60, UnityEngine.PlayerPrefs.GetInt("displayCPS"));
			Assert.Equal(3f, UnityEngine.PlayerPrefs.GetFloat("autoDelay"));

			// The next start of the same install reads both volumes back from what was saved.
			Title(true);
			var audio = Engine.Sound.AudioManagerHolder.instance.audioManager;
			Assert.Equal(new[] { 0.25f, 0.5f }, new[] { audio.masterBGMVolume, audio.masterVoiceVolume });
			Do("tap Footer/_setting");
			Open("SoundSettings");
			Assert.Equal(0.25f, Find<UISlider>("bgmVolumeSlider").value);
			// Restore defaults sets both the manager's volume and the slider back to 1.
			Do("tap _restoreDefaults");
			Assert.Equal(new[] { 1f, 1f }, new[] { audio.masterBGMVolume, Find<UISlider>("bgmVolumeSlider").value });
			Open("TextSettings");
			Ok();   // confirmed untouched: the saved speeds stay
			Assert.Equal(new[] { 60f, 3f }, new[] { UnityEngine.PlayerPrefs.GetInt("displayCPS"), UnityEngine.PlayerPrefs.GetFloat("autoDelay") });
		}

		[Fact]
		public void UserInfoShowsTheUserChangesTheNameAndClearsTheCacheBackToTheTitle()
		{
			Start();
			Do("tap Footer/_setting");
			Open("UserInfo");
			Assert.Contains(UserDataManager.instance.userModel.userCode, Find<UILabel>("_id").text);
			Assert.Contains("千歳　知夏", Find<UILabel>("_name").text);

			Do("tap _changeNameBtn");
			// Only the family name changes; the confirmation and the user info label show it with
			// the old given name.
			Find<UIInput>("_seiInput").value = "山田";
			Do("send InputUserNameDialogContent OnSeiChange");
			Ok();
			Assert.Equal("主人公の名前を\n山田　知夏\nに変更しました。", Popup("主人公名変更").messageLabel.text);
			Runtime.RunFor(0.5f);
			Assert.Equal("山田　知夏", Find<UILabel>("_name").text);
			Ok();

			// Clearing the cache returns to the title with no dialog open and no home model left.
			Do("tap _clearCache");
			Ok();
			Popup("完了");
			Ok();
			Until(() => At("/Game/Title"));
			Assert.Null(DialogStack.instance.Peek());
			Assert.Null(GameInstance.instance.homeModel);
		}

		[Fact]
		public void DataTransferMovesTheUserToANewDeviceThroughTheTitle()
		{
			Start();
			var old = UserDataManager.instance.userModel;
			// Deleting PlayerPrefs while keeping the server's users makes the next start a new
			// device with the old user still on the server.
			UnityEngine.PlayerPrefs.DeleteAll();
			Title(true);
			Do("tap Footer/_setting");
			Open("DataTransfer");
			// The code is entered with a leading space, and the transfer still finds the old user.
			Find<UIInput>("_codeInput").value = " " + old.transferCode;
			Do("send DataTransfer OnChangeTransferCode");
			Ok();
			Assert.Contains(old.userCode, Popup("データ引き継ぎ確認").content.GetComponentInChildren<UILabel>().text);
			Ok();
			Until(() => DialogStack.instance.Peek().messageLabel.text == "データの引き継ぎが完了しました。");
			Ok();
			Until(() => At("/Game/Title"));
			Do("send TitleView TapStart");
			Until(() => At("/Game/Home"), 30f);
			// After the transfer the start reaches Home as the old user, with the same user code.
			Assert.Equal(old.userCode, UserDataManager.instance.userModel.userCode);
		}
	}
}
