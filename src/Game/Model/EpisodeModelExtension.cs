/*
 * Derives display and lookup data from episode and character master records. Episode helpers
 * resolve an episode's chapter through the event master when eventType is set, and find its
 * character from the mini record or from that chapter. From these they build the script path,
 * title and index text. Other helpers check an episode's unlock condition groups against the
 * user's diamonds and a home model's release item stock. Character helpers turn a numeric charaId
 * into two-digit asset names and join name parts. All lookups read the shared GameInstance master
 * model through dictionary indexers, so a missing key throws.
 */
using Engine.Common;
using Game.Manager;
using static Game.Model.MasterModel;
using System.Collections.Generic;

namespace Game.Model
{
	public static class EpisodeModelExtension
	{
        private static Dictionary<string, int> _refEpisodeCount;
        private static Dictionary<string, int> _refEpisodeDiamond;

		/// <summary>
		/// Builds the script path for an episode. With firstNameEn Abc, group main, chapter 3,
		/// episode 7, branch 2 and type link, event_id 0 gives main/abc_03_07_2_L. The same episode
		/// with event_id 12 gives event_12/abc_03_07_2_L.
		/// </summary>
		public static string filename(this EpisodeModel ep, int event_id)
		{
			CharacterModel chara = ep.charaMaster();
			string filename = chara.charaName.firstNameEn.ToLower() + "_";
			switch (ep.episodeGroup)
			{
				case "main":
					{
						ChapterModel chapter = ep.chapterMaster();
						filename += chapter.chapterNo.ToString("00") + "_" + ep.episodeNo.ToString("00");
						if (0 < ep.branch)
						{
							filename += "_" + ep.branch;
						}
						if ("link" == ep.episodeType)
						{
							filename += "_L";
						}
						else if ("romance" == ep.episodeType || "premium" == ep.episodeType || "brave" == ep.episodeType)
						{
							filename += "_R";
						}
					}
					break;
				// For endings, end_true with episode 1 gives abc_HAPPY_01. An ending type outside
				// the three cases adds nothing, which gives abc__01.
				case "end":
					switch (ep.episodeType.ToLower())
					{
						case "end_true":
							filename += "HAPPY";
							break;
						case "end_good":
							filename += "NORMAL";
							break;
						case "end_sad":
							filename += "BAD";
							break;
					}
					filename += "_" + ep.episodeNo.ToString("00");
					break;
				case "mini":
					// Mini names use the three-digit serial, so serial 5 becomes abc_005, and
					// below it becomes mini/abc_005 whatever event_id is.
					filename += ep.mini.serialNo.ToString("000");
					break;
			}
			if ("mini" == ep.episodeGroup)
			{
				filename = "mini/" + filename;
			}
			else if (0 < event_id)
			{
				filename = "event_" + event_id + "/" + filename;
			}
			else
			{
				filename = "main/" + filename;
			}

			return filename;
		}

		/// <summary>
		/// Apart from mini episodes, the title branches on the chapter's type rather than on the
		/// episode group. For example, prologue episode 3 gives Prologue Episode3, and ending type
		/// end_true episode 2 gives TRUE Ending Episode2.
		/// </summary>
		public static string title(this EpisodeModel ep)
		{
			string title = string.Empty;
			if ("mini" == ep.episodeGroup)
			{
				return "Mini Episode " + ep.charaMaster().charaName.firstName + " #" + ep.mini.serialNo;
			}

			ChapterModel chapter = ep.chapterMaster();

			if ("prologue" == chapter.type)
			{
				title += "Prologue ";
				title += "Episode" + ep.episodeNo;
			}
			else if ("end" == chapter.type)
			{
				title += ep.episodeType.Replace("end_", string.Empty).ToUpperInvariant();
				title += " Ending ";
				title += "Episode" + ep.episodeNo;
			}
			else
			{
				title += "Chapter" + chapter.chapterNo + " ";
				title += "Episode" + ep.episodeNo;
				if ("premium" == ep.episodeType)
				{
					title += " PREMIUM";
				}
			}

			return title;
		}

		/// <summary>
		/// Chooses the text by whether mini is null and shows the mini's stackNo, whereas title
		/// shows its serialNo.
		/// </summary>
		public static string IndexText(this EpisodeModel ep)
		{
			if(ep.mini != null)
			{
				return "MiniEpisode #" + ep.mini.stackNo;
			}
			else
			{
				return "Episode " + ep.episodeNo;
			}
		}

		public static ChapterModel chapterMaster(this EpisodeModel ep)
		{
			if (!string.IsNullOrEmpty(ep.eventType))
			{
				return GameInstance.instance.masterModel.eventInfo[ep.eventType].chapter[ep.chapterId];
			}
			else
			{
				return GameInstance.instance.masterModel.chapter[ep.chapterId];
			}
		}

		/// <summary>
		/// Mini episodes carry their own charaId; other episodes take it from the chapter found by
		/// chapterMaster.
		/// </summary>
		public static string charaId(this EpisodeModel ep)
		{
			if (null == ep.mini)
			{
				return ep.chapterMaster().charaId;
			}
			return ep.mini.charaId;
		}

		public static CharacterModel charaMaster(this EpisodeModel ep)
		{
			return GameInstance.instance.masterModel.character[ep.charaId()];
		}

		/// <summary>
		/// Returns how many diamonds the user still lacks for the given unlock group, or 0. Only a
		/// group made of exactly one diamond condition counts: needing 50 with 30 held returns 20,
		/// and holding 60 returns 0. Any other group also returns 0.
		/// </summary>
		public static int enoughRelaseDiamond(this EpisodeModel ep, int condition_index)
		{
			if (1 == ep.unlockConditions[condition_index].conditions.Count && "diamond" == ep.unlockConditions[condition_index].conditions[0].type)
			{
				//ハードコーディング ダイヤモンドの合致確認
				if (UserDataManager.instance.userModel.diamond < ep.unlockConditions[condition_index].conditions[0].num)
				{
					return ep.unlockConditions[condition_index].conditions[0].num - UserDataManager.instance.userModel.diamond;
				}
				return 0;
			}
			return 0;
		}

		public static bool enoughReleaseItem(this EpisodeModel ep, int condition_index, string chara_id, HomeIndexModel home)
		{
			// A group made of exactly one diamond condition passes here, because
			// enoughRelaseDiamond checks the diamond count instead.
			if (1 == ep.unlockConditions[condition_index].conditions.Count && "diamond" == ep.unlockConditions[condition_index].conditions[0].type)
			{
				//ハードコーディング 過去のダイヤ消費の場合は常に所持個数確認をスルーする
				//enoughRelaseDiamondで所持個数確認はしている
				return true;
			}

			CharacterPropertyModel prop = home.character[chara_id];
			Dictionary<string, ItemStockModel> stock = prop.releaseItemStock(home);

			UnlockConditionGroupModel group = ep.unlockConditions[condition_index];
			// A condition is checked only when its itemId is one of the character's release items.
			// In that case the home stock for the item must be at least cond.num, or the group
			// fails. Conditions on other items pass unchecked.
			for (int i = 0; i < group.conditions.Count; ++i)
			{
				UnlockConditionModel cond = group.conditions[i];
				foreach (string key in prop.releaseItem)
				{
					if (key == cond.itemId)
					{
						if (stock[key].num < cond.num)
						{
							return false;
						}
					}
				}
			}
			return true;
		}

		/// <summary>
		/// For each release item in home that the character uses, lists its master, held count and
		/// shortfall. Returns an empty dictionary when home has no entry for chara_id.
		/// </summary>
		public static Dictionary<string, ReleaseItemStockStatus> calculateLessStock(this EpisodeModel ep, string chara_id, HomeIndexModel home)
		{
            if (!home.character.ContainsKey(chara_id))
            { 
                return new Dictionary<string, ReleaseItemStockStatus>();
            }
			Dictionary<string, ReleaseItemStockStatus> stock = new Dictionary<string, ReleaseItemStockStatus>();
			foreach (string key in home.releaseItem.Keys)
			{
				if (!home.character[chara_id].releaseItem.Contains(key))
				{
					continue;
				}
				ReleaseItemStockStatus item = new ReleaseItemStockStatus();
				item.item = home.releaseItem[key].master();
				item.num = home.releaseItem[key].num;
				// A value of -1 marks an item that no release_item condition of this episode
				// names.
				item.lessCount = -1;
				// StockItem
				for (int i = 0; i < ep.unlockConditions.Count; ++i)
				{
					// Groups made of a single diamond condition are skipped, as in the checks
					// above.
					if (1 == ep.unlockConditions[i].conditions.Count && "diamond" == ep.unlockConditions[i].conditions[0].type)
					{
						continue;
					}
					for (int j = 0; j < ep.unlockConditions[i].conditions.Count; ++j)
					{
						if (ep.unlockConditions[i].conditions[j].type != "release_item")
						{
							continue;
						}
						if (key == ep.unlockConditions[i].conditions[j].itemId)
						{
							// The shortfall is clamped at zero: needing 5 with 3 held gives 2, and
							// with 8 held gives 0. When several conditions name the same item, the
							// last one scanned sets the value.
							item.lessCount = UnityEngine.Mathf.Max(0, ep.unlockConditions[i].conditions[j].num -  home.releaseItem[key].num);
						}
					}
				}
				stock.Add(key, item);
			}
			return stock;
		}
	}

	public static class CharacterModelExtension
	{
		public static UnityEngine.GameObject CreateChibiAsset(this CharacterModel character)
		{
			return CreateChibiAsset(character.charaId, character.type);
		}
		/// <summary>
		/// Returns null when ChibiAssetName gives no name. Otherwise it fetches the prefab from the
		/// asset pool and returns a new instance of it.
		/// </summary>
		public static UnityEngine.GameObject CreateChibiAsset(this string charaId, int type)
		{
			string assetname = ChibiAssetName(charaId, type);
			if (string.Empty == assetname)
			{
				return null;
			}
			UnityEngine.GameObject prefab = GameInstance.instance.assetPool.Fetch(assetname).asset as UnityEngine.GameObject;
			return UnityEngine.Object.Instantiate(prefab) as UnityEngine.GameObject;
		}

		public static string PortraitAssetName(this CharacterModel character)
		{
			if (character.isPrologue)
			{
				return string.Empty;
			}
            // Portraits exist only for hero or target-type characters that are not prologue
            // characters.
            if (!character.isHero && ! character.isTargetType) 
			{
				return string.Empty;
			}
			// charaId must parse as an integer, and it is padded to two digits, so 7 becomes
			// portrait_07. The stand, chibi and profile names use the same format.
			return "portrait_" + int.Parse(character.charaId).ToString("00");
		}

		public static string StandAssetName(this CharacterModel character)
		{
			if (character.isPrologue)
			{
				return string.Empty;
			}
			return "stand_" + int.Parse(character.charaId).ToString("00");
		}

		public static string ChibiAssetName(this CharacterModel character)
		{
			return ChibiAssetName(character.charaId, character.type);
		}

		public static string ChibiAssetName(string charaId, int type)
		{
            //主人公はない。
            //タイプ1と3以外はない。
            if ("0" == charaId)
            {
                return string.Empty;
            }
            if (1 != type && 3 != type)
            {
				return string.Empty;
			}
			// charaId 0, or a type other than 1 or 3, yields an empty name; charaId 7 of type 1
			// gives sd_07.
			return "sd_" + int.Parse(charaId).ToString("00");
		}

		public static string FullNameEn(this CharacterModel character)
		{
			if (character.isHero)
			{
				return string.Empty;
			}
			string whitespace = " ";
			// The space is added only when neither English part equals string.Empty, so a single
			// given part comes back without a stray space.
			if (string.Empty == character.charaName.lastNameEn || string.Empty == character.charaName.firstNameEn)
			{
				whitespace = string.Empty;
			}
			return character.charaName.firstNameEn + whitespace + character.charaName.lastNameEn;
		}

		public static string FullNameJp(this CharacterModel character)
		{

			// Uses Japanese order, last name first, joined by a full-width space under the same
			// empty-part rule as FullNameEn.
			string whitespace = "　";
			if (string.Empty == character.charaName.lastName || string.Empty == character.charaName.firstName)
			{
				whitespace = string.Empty;
			}
			return character.charaName.lastName + whitespace + character.charaName.firstName;
		}

		public static string ProfileCaptionAssetName(this CharacterModel character)
		{
			return "profile_caption_" + int.Parse(character.charaId).ToString("00");
		}

		public static string ProfileIconAssetName(this CharacterModel character)
		{
			return "profile_icon_" + int.Parse(character.charaId).ToString("00");
		}
	}
}
