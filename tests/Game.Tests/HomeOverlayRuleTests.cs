/*
 * Checks the rules under Home's overlays and shops one at a time: stamina and ticket recovery
 * ticking on a user model, the present badge's text, which item packs can still be bought and when
 * a change in available packs counts as new, and the checks on hero names. Most tests first boot
 * to the title with a fresh world, or to Home as a new user through HomeOverlayTests.Start; the
 * item pack test uses the models alone and boots nothing.
 */
using System.Collections.Generic;
using Engine.Platform.Unity.NGUI.Dialog;
using Game.Manager;
using Game.Model;
using StandIn.Player;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
	/// <summary>The rules the overlay and shop jobs rest on: stamina and ticket recovery, present counts, item pack
	/// availability and limits, hero name checks, a promotion shown once.</summary>
	public class HomeOverlayRuleTests
	{
		/// <summary>
		/// Waits for the title path with the mediator idle, so no scene change is still running
		/// when a test goes on.
		/// </summary>
		static void Title()
		{
			GameWorld.Boot("Game");
			var mediator = SceneSuite.SceneMediator.GetInstance();
			Assert.True(Runtime.RunUntil(() => mediator.currentSceneId.path == "/Game/Title" && !mediator.isProcessing, 15f));
		}

		[Fact]
		public void StaminaComesBackAPointPerIntervalWhileBelowMaxAndTicketsRefillAtTheUpdateTime()
		{
			Title();
			// Stamina 3 of 5 with 2 s left on its timer: at 2 s a point comes back and the timer
			// restarts from 300, so after 3 s it reads about 299. The ticket update time falls 1.5
			// s ahead, so by 3 s tickets refill to maxTicket.
			var user = new UserModel { id = "1", currentStamina = 3, maxStamina = 5, timeTillStaminaUpdate = 2, staminaRestoreSeconds = 300,
				maxTicket = 5, ticketUpdateTime = System.DateTime.Now.AddSeconds(1.5).ToString("HH:mm:ss") };
			UserDataManager.instance.UpdateUserModel(user);
			Runtime.RunFor(3f);
			Assert.Equal(4, user.currentStamina);
			Assert.InRange(user.timeTillStaminaUpdate, 298, 300);
			Assert.Equal(5, user.currentTicket);

			// At max stamina the timer must stand still: the value read before 1.5 s of play is
			// the one read after.
			user.currentStamina = 5;
			int left = user.timeTillStaminaUpdate;
			Runtime.RunFor(1.5f);
			Assert.Equal(left, user.timeTillStaminaUpdate);

			// 13:00:00 is shown in the label as the 1 PM form.
			UserDataManager.instance.UpdateUserModel(new UserModel { id = "1", maxTicket = 5, ticketUpdateTime = "13:00:00" });
			Assert.Contains("_time [UILabel text=\"PM1時に全回復\"]", PlayerHost.Screen());
		}

		[Fact]
		public void APromotionShowsOnceAndNotAgainOnComingBackHome()
		{
			// Start has already closed the promotion once; after a shop visit and a return home, a
			// second second with an empty stack shows it is not shown again.
			HomeOverlayTests.Start();
			var mediator = SceneSuite.SceneMediator.GetInstance();
			PlayerHost.Execute("tap shopButton");
			ServerJobTests.Arrive(mediator, "/Game/ItemShop");
			PlayerHost.Execute("tap Footer/_home");
			ServerJobTests.Arrive(mediator, "/Game/Home");
			Runtime.RunFor(1f);
			Assert.Null(DialogStack.instance.Peek());
		}

		/// <summary>
		/// Builds a box with count empty presents; only their number matters here.
		/// </summary>
		static UserPresentIndexModel Box(int count)
		{
			var box = new UserPresentIndexModel();
			for (int i = 0; i < count; i++) box.present.Add(new PresentModel());
			return box;
		}

		[Fact]
		public void PresentCountFollowsTheBoxAndTheBadgeHidesAtZeroAndCapsAt99()
		{
			HomeOverlayTests.Start();
			// The count keeps the full 150 while the badge caps its text at "99+"; a null present
			// list gives 0 and removes the badge.
			UserDataManager.instance.UpdateUserPresentIndexModel(Box(150));
			Assert.Equal(150, GameInstance.instance.presentCount);
			Assert.Contains("presentCountLabel [UILabel text=\"99+\"]", PlayerHost.Screen());
			UserDataManager.instance.UpdateUserPresentIndexModel(Box(42));
			Assert.Contains("presentCountLabel [UILabel text=\"42\"]", PlayerHost.Screen());
			UserDataManager.instance.UpdateUserPresentIndexModel(new UserPresentIndexModel { present = null });
			Assert.Equal(0, GameInstance.instance.presentCount);
			Assert.DoesNotContain("presentCountLabel", PlayerHost.Screen());
		}

		static ItemPackModel Pack(int id, int max, int bought)
		{
			// max 0 gives no limit at all; any other max is sent as a limit pair, so -1 tests an
			// unlimited limit entry.
			var limit = max == 0 ? null : new Dictionary<string, int> { { "max", max }, { "bought", bought } };
			return new ItemPackModel { packageId = id, limit = limit };
		}

		[Fact]
		public void ItemPacksSellWithoutLimitOrUntilTheLimitIsBoughtAndOnlyNewlyAvailablePacksAlertTheShop()
		{
			// Both packs count as unlimited and report int.MaxValue in stock, even with 7 bought
			// against max -1.
			var unlimited = new[] { Pack(1, 0, 0), Pack(2, -1, 7) };
			foreach (var pack in unlimited)
				Assert.Equal(new object[] { true, true, int.MaxValue }, new object[] { pack.CanBePurchasedWithoutLimit(), pack.CanBePurchased(), pack.PacksLeftInStock() });
			// Max 3 with 1 bought is limited but buyable, 3 - 1 = 2 left; bought equal to or above
			// max makes it unbuyable.
			Assert.Equal(new object[] { false, true, 2 }, new object[] { Pack(3, 3, 1).CanBePurchasedWithoutLimit(), Pack(3, 3, 1).CanBePurchased(), Pack(3, 3, 1).PacksLeftInStock() });
			Assert.False(Pack(4, 3, 3).CanBePurchased());
			Assert.False(Pack(4, 3, 4).CanBePurchased());

			var shop = new ItemShopIndexModel { itemPackList = new List<ItemPackModel> { Pack(1, 0, 0), Pack(4, 3, 3) } };
			// The summary maps each pack id as a string to whether it can be bought now.
			var seen = new ItemPackTrackerModel(shop.GetAvailablePackSummary());
			Assert.Equal(new Dictionary<string, bool> { { "1", true }, { "4", false } }, seen.itemPackData);
			// Pack 4 dropping out is no change, pack 4 becoming buyable is, and any pack against
			// an empty tracker is.
			Assert.False(ItemPackTrackerModel.AvailablePacksHaveChanged(seen, new ItemPackTrackerModel(new Dictionary<string, bool> { { "1", true } })));
			Assert.True(ItemPackTrackerModel.AvailablePacksHaveChanged(seen, new ItemPackTrackerModel(new Dictionary<string, bool> { { "1", true }, { "4", true } })));
			Assert.True(ItemPackTrackerModel.AvailablePacksHaveChanged(new ItemPackTrackerModel(), new ItemPackTrackerModel(new Dictionary<string, bool> { { "5", true } })));
		}

		[Fact]
		public void HeroNamesAreOneToFiveCharactersWithSpacesMadeFullWidth()
		{
			Title();
			var editor = DialogStack.instance.Push("ChangeName").content;
			var sei = editor.transform.Find("_seiInput").GetComponent<UIInput>();
			// An empty name and a six-character name each raise their own message; the first
			// Confirm submits the edit, the second closes the message.
			foreach (var name in new[] { "", "長谷川みどり" })
			{
				sei.value = name;
				PlayerHost.Execute("send InputUserNameDialogContent OnSeiChange");
				DialogStack.instance.Confirm();
				Assert.Equal(name == "" ? "入力されていません" : "５文字をオーバーしています", DialogStack.instance.Peek().messageLabel.text);
				DialogStack.instance.Confirm();
			}
			// The half-width space in the family name is stored as a full-width one.
			sei.value = "千 歳";
			PlayerHost.Execute("send InputUserNameDialogContent OnSeiChange");
			DialogStack.instance.Confirm();
			Assert.Equal("千　歳", UserDataManager.instance.heroLastName);

			// Neither an empty nor a seven-character first name replaces the stored one, so the
			// full name keeps its old given name, joined with a full-width space.
			UserDataManager.instance.heroFirstName = "";
			UserDataManager.instance.heroFirstName = "ながいなまえだ";
			Assert.Equal("千　歳　知夏", UserDataManager.instance.heroFullName);
		}
	}
}
