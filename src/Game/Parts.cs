/*
 * Holds the data models that ModelSuite fills from server JSON for story progress, characters, the
 * item shop, login and the master data tables, plus helpers that turn them into display values and
 * asset file names. Per-user node models reach their static definitions through extension methods
 * that read the MasterModel held by the GameInstance singleton. Those methods search an event's
 * own tables when an eventType is set and the main tables otherwise. MasterModel.BuildFromJson
 * writes each event type key onto its episodes and copies the user's hero name into hero
 * characters. The shop models reduce packs to id-to-bool summaries that ItemPackTrackerModel
 * compares, LoginConfig turns a cookie header string into a System.Net.Cookie, and UUID keeps a
 * per-install id in PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game
{

    namespace Model
    {
        /// <summary>
        /// A user's progress on one episode; its properties combine the raw status string with the
        /// master EpisodeModel found through the master() extension below.
        /// </summary>
        public class EpisodeNodeModel : ModelSuite.Model 
        {
            public string episodeId;
            public string episodeGroup;
            public string status;
            public int lastLike;
            public string eventType;
            public string eventId;

            /// <summary>
            /// Maps status to an Accessibility name. "lock" becomes LOCKED_NEXT only when the
            /// master episode has at least one unlock condition group; with an empty list it is
            /// reported as PLAYABLE_NEXT. Any unknown status falls through to DISABLE, the same as
            /// "disable". The master lookup runs on every read.
            /// </summary>
            public string accessibility 
            {
                get
                {
                    switch(status)
                    {
                        case "clear": return Bacon.Map.Accessibility.CLEARED.ToString();
                        case "reading": return Bacon.Map.Accessibility.PLAYABLE_NEXT.ToString();
                        case "lock": return (0 < this.master().unlockConditions.Count) ? Bacon.Map.Accessibility.LOCKED_NEXT.ToString() : Bacon.Map.Accessibility.PLAYABLE_NEXT.ToString();
                        case "unlock": return Bacon.Map.Accessibility.PLAYABLE_NEXT.ToString();
                        case "disable": return Bacon.Map.Accessibility.DISABLE.ToString();
                        default: return Bacon.Map.Accessibility.DISABLE.ToString();
                    }
                }
            }

            /// <summary>
            /// A cleared episode costs nextTimeTicketCost and every other status costs
            /// firstTimeTicketCost. For example, with a first cost of 2 and a next cost of 1,
            /// "reading" needs 2 and "clear" needs 1.
            /// </summary>
            public int needTicket
            {
                get
                {
                    return ("clear" == status) ? this.master().nextTimeTicketCost : this.master().firstTimeTicketCost;
                }
            }

            /// <summary>
            /// An empty eventId selects the main home model. Otherwise eventId is parsed as an int
            /// and passed with eventType, so a non-numeric eventId throws FormatException here.
            /// </summary>
            public HomeIndexModel home
            {
                get
                {
                    if(string.IsNullOrEmpty(eventId))
                    {
                        return Engine.Common.Singleton<GameInstance>.instance.homeModel;
                    }
                    else
                    {
                        return Engine.Common.Singleton<GameInstance>.instance.eventModel(eventType, int.Parse(eventId));
                    }
                }
            }

        }

        public class CharacterPropertyModel : ModelSuite.Model 
        {
            public string charaId;
            public int currentExp;
            public int nextExp;
            public int puzzleLv;
            public string expTableId;
            /// <summary>
            /// Keys into HomeIndexModel.releaseItem; releaseItemStock below builds its stock
            /// dictionary from this list in order.
            /// </summary>
            public List<string> releaseItem;
        }

        public class ItemStockModel : ModelSuite.Model 
        {
            public string id;
            public int num;
        }
        
        public class InformationModel : ModelSuite.Model 
        {
            public string id;
            public string title;
            public string body;
        }

        public class InformationEventModel : ModelSuite.Model 
        {
            public string id;
            public string type;
            public string bannerSmall;
            public string bannerLarge;
            public string startDate;
            public string endDate;
            public string title;
            public string overview;
            public string scenePath;
        }

        public class InformationIndexModel : ModelSuite.RESTModel
        {
            /// <summary>
            /// Both lists start out empty rather than null.
            /// </summary>
            public List<InformationEventModel> eventInfo = new List<InformationEventModel>();
            public List<InformationModel> information = new List<InformationModel>();

            public override Dictionary<string, object> ToRequestParam()
            {
                // ここはパラメーターを返す
                var param = new Dictionary<string, object>();
                return param;
            }
        }

        /// <summary>
        /// A snapshot mapping pack id to whether that pack can be bought, in the shape that
        /// ItemShopIndexModel.GetAvailablePackSummary produces.
        /// </summary>
        public class ItemPackTrackerModel : ModelSuite.Model
        {
            public ItemPackTrackerModel()
            {
                itemPackData = new Dictionary<string, bool>();
            }

	        public ItemPackTrackerModel(Dictionary<string, bool> dataDict)
	        {
		        // Stores the caller's dictionary itself, so later changes made through that
		        // reference show up here. A null argument is allowed, and both methods below
		        // handle it.
		        itemPackData = dataDict;
	        }

            public Dictionary<string, bool> itemPackData;

            /// <summary>
            /// True when at least one pack is purchasable; a null or empty dictionary gives false.
            /// </summary>
            public bool DataHasAvailableItemPack()
            {
                return itemPackData == null ? false : itemPackData.Values.Contains(true);
            }

            /// <summary>
            /// Both models must be non-null. A null dictionary inside either one is treated as
            /// empty.
            /// </summary>
            public static bool AvailablePacksHaveChanged(ItemPackTrackerModel oldModel, ItemPackTrackerModel refreshedModel)
            {
                var oldPackData = oldModel.itemPackData ?? new Dictionary<string, bool>();
                var refreshedPackData = refreshedModel.itemPackData ?? new Dictionary<string, bool>();
                // Except compares whole key/value pairs, so the difference keeps entries whose key
                // is new or whose flag changed. For old {"a":false,"b":true} and refreshed
                // {"a":true,"b":true,"c":false}, the difference is {"a":true,"c":false}. Keys are
                // already unique, so ToDictionary cannot hit a duplicate.
                var diffDict = refreshedPackData.Except(oldPackData).ToDictionary(x => x.Key, x => x.Value);

                // Only a newly available pack counts as a change. In the example above "a" turned
                // true, so the result is true, while packs that disappear or turn false alone give
                // false.
                return diffDict.Values.Contains(true);
            }


        }
        
        public class ItemShopIndexModel : ModelSuite.RESTModel
        {
            public List<ItemPackModel> itemPackList;

            public override void BuildFromJson(string jsonString)
            {
                // Init runs after the base parse so that it sees the filled itemPackList; being
                // virtual, it dispatches to a subclass override.
                base.BuildFromJson(jsonString);

                Init();
            }

            /// <summary>
            /// Keys are packageId as a decimal string. A null itemPackList throws, and two packs
            /// with the same packageId make Dictionary.Add throw ArgumentException.
            /// </summary>
            public Dictionary<string, bool> GetAvailablePackSummary()
            {
                var availablePacks = new Dictionary<string, bool>();

                foreach(var pack in itemPackList)
                {
                    availablePacks.Add(pack.packageId.ToString(), pack.CanBePurchased());
                }

                return availablePacks;
            }

            /// <summary>
            /// Returns a fixed three-entry summary in the same shape, with two packs marked
            /// available.
            /// </summary>
            public static Dictionary<string, bool> GetStubDebugPackSummary()
            {
                var dict = new Dictionary<string, bool>();
                dict.Add("169",true);
                dict.Add("781",false);
                dict.Add("782",true);
                return dict;
            }
            protected virtual void Init()
            {
                SetDefaultCurrent();
            }

            protected void SetDefaultCurrent()
            {
                
            }

        }

        /// <summary>
        /// One shop pack. limit, when present, is read through its "max" and "bought" keys.
        /// </summary>
        public class ItemPackModel : ModelSuite.Model
        {
            public int packageId;
            public Dictionary<string, int> limit;
            public string title;
            public string label;
            public string serif;
            public int charaId;
            public int price;
            public string endDesc;            //購入可能期限  (例：2019年5月28日～)
            public List<PresentModel> items;

            /// <summary>
            /// Unlimited packs report int.MaxValue. Otherwise the result is max minus bought, so
            /// max 3 and bought 1 gives 2, and bought at or above max gives zero or less.
            /// </summary>
            public int PacksLeftInStock()
            {
                return CanBePurchasedWithoutLimit() ? int.MaxValue : limit["max"] - limit["bought"];
            }

            /// <summary>
            /// A null limit or a negative max means no limit. A max of 0 is a real limit under
            /// which nothing can be bought. A limit without a "max" key throws
            /// KeyNotFoundException.
            /// </summary>
            public bool CanBePurchasedWithoutLimit()
            {
                return limit == null || limit["max"] < 0;
            }
            public bool CanBePurchased()
            {
                if(CanBePurchasedWithoutLimit())
                {
                    return true;
                }

                // Requires strictly positive remaining stock; max 5 and bought 5 leaves 0, which
                // gives false.
                return limit["max"] - limit["bought"] > 0;
            }

        }

        /// <summary>
        /// Reuses the shop index parsing but replaces Init with an empty body, so SetDefaultCurrent
        /// is not run for purchase responses.
        /// </summary>
        public class ItemShopPurchaseModel : ItemShopIndexModel
        {
            public int packageId;
            public int presentCount;
                        

            public override void BuildFromJson(string jsonString)
            {
                // The base BuildFromJson already calls Init through virtual dispatch, so together
                // with the next call the empty override runs twice.
                base.BuildFromJson(jsonString);

                Init();
            }

            protected override void Init()
            {

            }
        }
    }
}

/// <summary>
/// The parsed cookie sits in a static property, so one value is shared by the whole process.
/// </summary>
public static class LoginConfig
{
    public static System.Net.Cookie Cookie { get; set; }

    // HttpCookieからCookieに変換
    public static System.Net.Cookie ParseCookie(string cookieString)
    {
        // Null or empty input is rejected with ArgumentException before any parsing.
        if (string.IsNullOrEmpty(cookieString)) throw new System.ArgumentException("Cookie string must not be null or empty!");
        var newCookie = new System.Net.Cookie();

        // Each ';' segment is either a flag or a key=value pair.
        var dataArray = cookieString.Split(';');
        foreach(var str in dataArray)
        {
            // Flags are matched by substring in any casing ("HttpOnly", "Secure").
            if (str.ToLowerInvariant().Contains("httponly")) newCookie.HttpOnly = true;
            else if (str.ToLowerInvariant().Contains("secure")) newCookie.Secure = true;
            else
            {
                // Splits on the first '=' only, so a value that itself contains '=' stays whole.
                // Trimming turns " path=/" into the key "path".
                var keyValue = str.Split(new[] { '=' }, 2);
                var key = keyValue[0].Trim(); var value = keyValue[1].Trim();
            
                // Attribute names are matched case-sensitively in lowercase only, so "Path=/"
                // falls to the default branch.
                switch (key)
                {
                    case "expires":
                        // DateTime.Parse uses the current culture, and a date it cannot read
                        // throws FormatException.
                        newCookie.Expires = System.DateTime.Parse(value);
                        break;
                    case "path":
                        newCookie.Path = value;
                        break;
                    case "domain":
                        newCookie.Domain = value;
                        break;
                    default:
                        // Only the first unrecognized pair becomes the cookie's name and value.
                        // For "sid=abc; path=/; x=1" the result is Name "sid", Value "abc", Path
                        // "/", and "x=1" is ignored.
                        if(string.IsNullOrEmpty(newCookie.Name) && string.IsNullOrEmpty(newCookie.Name))
                        {
                            newCookie.Name = key;
                            newCookie.Value = value;
                        }
                        break;
                }
            }
        }

        return newCookie;
    }
}

namespace Velrovia.Util {
    public static class UUID {
        /// <summary>
        /// PlayerPrefs key under which the per-install id is stored.
        /// </summary>
        private const string uuidKey = "uuid";

        /// <summary>
        /// Creates the id lazily: the first call stores a new GUID in its default hyphenated
        /// 36-character form, and later calls return that stored string.
        /// </summary>
        public static string GetUserUUID()
        {
            string uuid = UnityEngine.PlayerPrefs.GetString(uuidKey);
            if(string.IsNullOrEmpty(uuid))
            {
                uuid = System.Guid.NewGuid().ToString();
                UnityEngine.PlayerPrefs.SetString(uuidKey, uuid);
            }
            return uuid;
        }

        /// <summary>
        /// Checks for a stored id without creating one, unlike GetUserUUID.
        /// </summary>
        public static bool HasUUID()
        {
            var uuid = UnityEngine.PlayerPrefs.GetString(uuidKey);
            return !string.IsNullOrEmpty(uuid);
        }

        /// <summary>
        /// After deletion the next GetUserUUID call generates and stores a different id.
        /// </summary>
        public static void ClearUserUUID()
        {
            UnityEngine.PlayerPrefs.DeleteKey(uuidKey);
        }
    }
}

namespace Game.Model {
    public class LoginBounsImageModel : ModelSuite.Model {
        public string type;
        public string value;
    }

    public class LoginBonusItemModel : ModelSuite.Model {
        public string name;
        public int count;
        public bool highLight;
        public LoginBounsImageModel image;
    }

    public class LoginBonusModel : ModelSuite.RESTModel {
        public string comment;
        public int stampCount;
        public List<LoginBonusItemModel> bonus;
        public LoginBonusItemModel surplusBonus;
    }
    
    public class LoginModel : ModelSuite.RESTModel
    {
        public string uuid;
        public string oneTimeToken;

        public override void BuildFromJson(string jsonString)
        {
            base.BuildFromJson(jsonString);
        }

        /// <summary>
        /// Only uuid is sent as a request parameter; oneTimeToken is not included.
        /// </summary>
        public override Dictionary<string,object> ToRequestParam()
        {
            var param = new Dictionary<string,object>();
            param.Add("uuid",uuid);
            return param;
        }
    }
    
    /// <summary>
    /// Static game tables. episode is keyed by episode group and then episode id; eventInfo is
    /// keyed by event type, and each entry carries its own chapter, episode and event tables.
    /// </summary>
    public class MasterModel : ModelSuite.RESTModel
    {
        public Dictionary<string, MiniEpisodeListModel> miniEpisode;
        public List<ExpModel> exp;
        public Dictionary<string, ReleaseItemModel> releaseItem;
        public Dictionary<string, BoostItemModel> puzzleBoostItem;
        public Dictionary<string, CharacterModel> character;
        public Dictionary<string, ChapterModel> chapter;
        public Dictionary<string, Dictionary<string, EpisodeModel>> episode;
        public Dictionary<string, EventTypeModel> eventInfo;
        public Dictionary<string, MusicModel> music;

        public override void BuildFromJson(string jsonString)
        {
            // Everything below works on the tables the base parse has just filled.
            base.BuildFromJson(jsonString);

            // Without event info there is nothing to stamp; the hero names are still set.
            if(eventInfo == null)
            {
                SetHeroName();
                return;
            }

            // Only values are assigned inside the loops and no keys are added or removed, so
            // iterating Keys while writing is allowed. Null entries are skipped at each of the
            // three levels.
            foreach(var type in eventInfo.Keys)
            {
                if(eventInfo[type] == null || eventInfo[type].episode == null)
                {
                    continue;
                }
                foreach(var group in eventInfo[type].episode.Keys)
                {
                    if(eventInfo[type].episode[group] == null)
                    {
                        continue;
                    }
                    foreach(var key in eventInfo[type].episode[group].Keys)
                    {
                        if(eventInfo[type].episode[group][key] != null)
                        {
                            // Stamps each event episode with the event type key it was found
                            // under. For example, an episode stored at
                            // eventInfo["t"].episode["g"]["5"] gets eventType "t".
                            eventInfo[type].episode[group][key].eventType = type;
                        }
                    }
                }
            }

            SetHeroName();
        }

        /// <summary>
        /// Overwrites the first and last name of every character whose type is 1 with the names
        /// held by UserDataManager. character must be non-null, and each hero must have a
        /// charaName. Because it is public, it can be called again to reapply the current names.
        /// </summary>
        public void SetHeroName()
        {
            foreach(var chara in character.Values)
            {
                if(chara.isHero)
                {
                    chara.charaName.firstName = Game.Manager.UserDataManager.instance.heroFirstName;
                    chara.charaName.lastName = Game.Manager.UserDataManager.instance.heroLastName;
                }
            }
        }

        public class MiniEpisodeListModel : ModelSuite.Model
        {
            public string charaId;
            public Dictionary<string, MiniEpisodeSummaryModel> episode;
        }

        public class MiniEpisodeSummaryModel : ModelSuite.Model
        {
            public string episodeId;
            public int episodeSerialNo;
            public string title;
        }
        public class ExpModel : ModelSuite.Model
        {
            public string expId;
            public List<ExpTableModel> table;
        }

        public class ExpTableModel : ModelSuite.Model
        {
            public int level;
            public int needExp;

            /// <summary>
            /// Read-only alias that returns needExp unchanged.
            /// </summary>
            public int exp
            {
				get
				{
					return needExp;
				}
			}
        }
        public class ReleaseItemModel  : ModelSuite.Model 
        {
            public string id;
            public string sprite;

            public string GetSpriteName()
            {
                // Pads the sprite to two digits: "3" gives "release_item_03" and "12" gives
                // "release_item_12". A null or empty sprite gives an empty string.
                return !String.IsNullOrEmpty(sprite) ? "release_item_" + sprite.PadLeft(2, '0') : String.Empty;
            }
        }
        public class CharacterModel : ModelSuite.Model
        {
            public string charaId;
            public int type;
            public CharacterNameModel charaName;
            public PersonalityModel personality;

            /// <summary>
            /// The character with id "0" is the prologue one.
            /// </summary>
            public bool isPrologue
            {
                get
                {
                    return charaId == "0";
                }
            }
            public bool isHero
            {
                get
                {
                    // Type 1 marks a hero, whose name SetHeroName replaces.
                    return type == 1;
                }
            }
            public bool isTargetType
            {
                get
                {
                    return type == 3;
                }
            }
        }
        public class CharacterNameModel : ModelSuite.Model
        {
            public string firstName;
            public string lastName;
            public string firstNameFurigana;
            public string lastNameFurigana;
            public string firstNameEn;
            public string lastNameEn;
        }
        public class PersonalityModel : ModelSuite.Model 
        {
            public string age;  
            public string bloodType;
            public string birthDay;
            public string height;
            public string cv;
            public string cvSerif;
            public string explain;
        }
        public class ChapterModel : ModelSuite.Model
        {
            public int chapterNo;
            public string title;
            public string displayTitle;
            public string type;
            public string charaId;
            public string backgroundFilename;
            public string appealText1;  // 吹き出し.一行目
            public string appealText2;  // 吹き出し.二行目
            public string premiumAppealText; // 吹き出し.プレミアム値段

            /// <summary>
            /// For "end" chapters the label comes from the episode type: "end_true" becomes "TRUE
            /// END". Prologue chapters get an empty label, and every other type gives "Chapter "
            /// plus chapterNo, such as "Chapter 3".
            /// </summary>
            public string IndexText(EpisodeModel episode)
            {
                if("end" == type)
                {
                    return episode.episodeType.Replace("end_",string.Empty).ToUpper() + " END";
                }else if("prologue" == type)
                {
                    return string.Empty;
                }
                return "Chapter " + chapterNo;
            }
            
            public bool isPrologue
            {
                get
                {
                    if("prologue" == type)
                    {
                        return true;
                    }
                    return false;
                }
            }

            public bool isEnd
            {
                get
                {
                    if("end" == type)
                    {
                        return true;
                    }
                    return false;
                }
            }

            public UnityEngine.GameObject startEyecatchPrefab()
            {
                // The resource path uses charaId padded to two digits, so charaId "7" loads
                // "Prefabs/Novel/ChapterStart_07". charaId must parse as an int.
                UnityEngine.GameObject prefab = UnityEngine.Resources.Load<UnityEngine.GameObject>("Prefabs/Novel/ChapterStart_" + int.Parse(charaMaster().charaId).ToString("00"));
                // Each call creates a new instance in the scene, and the caller owns it.
                UnityEngine.GameObject obj = UnityEngine.Object.Instantiate(prefab) as UnityEngine.GameObject;
                return obj;
            }

			/// <summary>
			/// Indexes the character table directly, so a missing charaId throws
			/// KeyNotFoundException instead of returning null like the extension methods below.
			/// </summary>
			public MasterModel.CharacterModel charaMaster(){
				return Engine.Common.Singleton<GameInstance>.instance.masterModel.character[charaId];
			}

            /// <summary>
            /// With charaId "3" and chapterNo 2, a main chapter gives "chapterap_main_03_02". An
            /// event group "g" with event_id "5" gives "chapterap_g_03_05_02". Both charaId and
            /// event_id must parse as ints.
            /// </summary>
            public string appealFilename(string event_group,string event_id)
            {
                if(string.IsNullOrEmpty(event_group))
                {
                    return "chapterap_main_" + int.Parse(charaId).ToString("00") + "_" + chapterNo.ToString("00");
                }
                else
                {
                    return "chapterap_" + event_group + "_" + int.Parse(charaId).ToString("00") + "_" + int.Parse(event_id).ToString("00") + "_" + chapterNo.ToString("00");
                }
            }
            /// <summary>
            /// Builds the same pattern as appealFilename with the "premiumap" prefix, for example
            /// "premiumap_main_03_02".
            /// </summary>
            public string premiumAppealFilename(string event_group, string event_id)
            {
                if(string.IsNullOrEmpty(event_group))
                {
                    return "premiumap_main_" + int.Parse(charaId).ToString("00") + "_" + chapterNo.ToString("00");
                }
                else
                {
                    return "premiumap_" + event_group + "_" + int.Parse(charaId).ToString("00") + "_" + int.Parse(event_id).ToString("00") + "_" + chapterNo.ToString("00");
                }
            }
        }
        public class EpisodeModel : ModelSuite.Model
        {
            public string episodeId;
            public string episodeGroup;
            public string episodeType;
            public string chapterId;
            public int episodeNo;
            public int choiceNum;
            public int firstTimeTicketCost;
            public int nextTimeTicketCost;
            public MiniEpisodeModel mini;
            public List<UnlockConditionGroupModel> unlockConditions;
            public string eventType;
            public int branch;

            /// <summary>
            /// A mini episode always shows "question", whatever its episodeType. "premium" and
            /// "brave" share "heart_fill"; "romance" and the three end types share "heart". Unknown
            /// types give an empty string.
            /// </summary>
            public string iconType
            {
                get
                {
                    if (mini != null)
                        return "question";

                    switch (episodeType)
                    {
                        case "normal":
                            return "normal";
                        case "link":
                            return "link";
                        case "romance":
                            return "heart";
                        case "premium":
                            return "heart_fill";
                        case "brave":
                            return "heart_fill";
                        case "end_true":
                        case "end_good":
                        case "end_sad":
                            return "heart";
                        default:
                            return string.Empty;
                    }
                }
            }

            /// <summary>
            /// True only for the premium, brave and romance episode types.
            /// </summary>
            public bool isLandscape
            {
                get
                {
                    if ("premium" == episodeType || "brave" == episodeType || "romance" == episodeType)
                    {
                        return true;
                    }
                    return false;
                }
            }
        }

        public class MiniEpisodeModel : ModelSuite.Model
        {
            public int stackNo;
            public int serialNo;
            public string mainEpisodeId;
            public string charaId;
        }
        public class UnlockConditionGroupModel : ModelSuite.Model
        {
            public string id;
            public List<UnlockConditionModel> conditions;
        }
        public class UnlockConditionModel : ModelSuite.Model
        {
            public string type;
            public string itemId;
            public int num;
        }
        public class EventTypeModel : ModelSuite.Model
        {
            public Dictionary<string, ChapterModel> chapter;
            public Dictionary<string, Dictionary<string, EpisodeModel>> episode;
            public Dictionary<string, EventModel> events;
        }
        public class EventModel : ModelSuite.Model
        {
            public string id;
            public string type;
            public string bannerSmall;
            public string bannerLarge;
            public string headerImage;
            public string startMargin;
            public string startDate;
            public string endDate;
            public string endMargin;
            public string title;
            public string overView;
            public string scenePath;
            public string[] ruleImages;
            public int ruleImageCount;

            /// <summary>
            /// Asset names follow type_id_suffix, so type "t" and id "4" give
            /// "t_4_banner_info.png". The methods below differ only in their suffix.
            /// </summary>
            public string GetInfoImageName()
            {
				return string.Format("{0}_{1}_banner_info.png", type, id);
            }

            public string GetGitaiInfoImageName()
            {
                return string.Format("{0}_{1}_banner_info_gitai.png", type, id);
            }

            public string GetLargeBannerName()
            {
				return string.Format("{0}_{1}_banner_l.png", type, id);
            }

            public string GetGitaiLargeBannerName()
            {
                return string.Format("{0}_{1}_banner_l_gitai.png", type, id);
            }

            public string GetMiddleBannerName()
            {
                return string.Format("{0}_{1}_banner_m.png", type, id);
            }

            public string GetGitaiMiddleBannerName()
            {
                return string.Format("{0}_{1}_banner_m_gitai.png", type, id);
            }

            public string GetSmallBannerName()
            {
                return string.Format("{0}_{1}_banner_s.png", type, id);
            }

            public string GetGitaiSmallBannerName()
            {
                return string.Format("{0}_{1}_banner_s_gitai.png", type, id);
            }

            /// <summary>
            /// Produces names numbered 1 through ruleImageCount with two-digit numbers, so a count
            /// of 3 gives t_4_rule_01.png to t_4_rule_03.png. The result is also written into
            /// ruleImages as a side effect. A count of zero or less gives an empty list and an
            /// empty array.
            /// </summary>
            public List<string> GetRuleImageNames()
            {
                List<string> names = new List<string>();
                for(int index=1; index<=ruleImageCount; index++)
                {
                    names.Add
                    (
                        string.Format("{0}_{1}_rule_{2}.png", type, id, index.ToString().PadLeft(2, '0')));
                }
                ruleImages = names.ToArray();
                return names;
            }

            /// <summary>
            /// Both dates are parsed with the current culture, and a null or unreadable date
            /// throws. The window is exclusive at both ends and is compared against local time by
            /// raw ticks.
            /// </summary>
            public bool available()
            {
                System.DateTime start = System.DateTime.Parse(startDate);
                System.DateTime end = System.DateTime.Parse(endDate);
                System.DateTime now = System.DateTime.Now;
                if(start.Ticks < now.Ticks && now.Ticks < end.Ticks)
                {
                    return true;
                }
                return false;
            }


        }

        public class MusicModel : ModelSuite.Model
        {
            public string filename;
            public string intromSec;
            public string loopmSec;

            public float introSec
			{
				get
				{
					// Converts milliseconds in string form to seconds, so "1500" gives 1.5. A
					// non-numeric string throws FormatException.
					return 0.001f * int.Parse(intromSec);
				}
            }
            public float loopSec
            {
                get
                {
                    return 0.001f * int.Parse(loopmSec);
                }
            }
        }
    }

    public static class MiniEpisodeSummaryModelExtension
    {
        /// <summary>
        /// Returns null for an unknown episode id, but the "mini" episode group must exist, or the
        /// indexer throws first.
        /// </summary>
        public static MasterModel.EpisodeModel master(this MasterModel.MiniEpisodeSummaryModel ep)
		{
			if(!Engine.Common.Singleton<GameInstance>.instance.masterModel.episode["mini"].ContainsKey(ep.episodeId))
			{
				return null;
			}
			return Engine.Common.Singleton<GameInstance>.instance.masterModel.episode["mini"][ep.episodeId];
		}
    }

    public static class AlbumGroupModelExtension
    {
        /// <summary>
        /// Returns null when either the event type or the event id is missing from the master
        /// tables.
        /// </summary>
        public static MasterModel.EventModel eventMaster(this ExtraIndexModel.AlbumGroupModel ch)
		{
			if (!Engine.Common.Singleton<GameInstance>.instance.masterModel.eventInfo.ContainsKey(ch.eventType))
			{
				return null;
			}
			if(!Engine.Common.Singleton<GameInstance>.instance.masterModel.eventInfo[ch.eventType].events.ContainsKey(ch.eventId))
			{
				return null;
			}
			return Engine.Common.Singleton<GameInstance>.instance.masterModel.eventInfo[ch.eventType].events[ch.eventId];
		}

    }
    public static class CharacterProfileModelExtension
    {
        /// <summary>
        /// Returns null instead of throwing when the character id is not in the master table.
        /// </summary>
        public static MasterModel.CharacterModel characterMaster(this ExtraIndexModel.CharacterProfileModel ch)
		{
			if (!Engine.Common.Singleton<GameInstance>.instance.masterModel.character.ContainsKey(ch.charaId))
			{
				return null;
			}
			return Engine.Common.Singleton<GameInstance>.instance.masterModel.character[ch.charaId];
		}

    }
    public static class CharacterAlbumModelExtension
    {
        public static MasterModel.CharacterModel characterMaster(this ExtraIndexModel.CharacterAlbumModel ch)
		{
			if (!Engine.Common.Singleton<GameInstance>.instance.masterModel.character.ContainsKey(ch.charaId))
			{
				return null;
			}
			return Engine.Common.Singleton<GameInstance>.instance.masterModel.character[ch.charaId];
		}

    }
    public static class ItemStockModelExtension
    {
        public static MasterModel.ReleaseItemModel master(this ItemStockModel itemstock)
        {
            // Indexes the release item table directly, so an unknown id throws
            // KeyNotFoundException.
            return Engine.Common.Singleton<GameInstance>.instance.masterModel.releaseItem[itemstock.id];
        }
    }
    public static class RouteNodeModelExtension
    {
        public static MasterModel.CharacterModel characterMaster(this RouteNodeModel ch)
		{
			if (!Engine.Common.Singleton<GameInstance>.instance.masterModel.character.ContainsKey(ch.charaId))
			{
				return null;
			}
			return Engine.Common.Singleton<GameInstance>.instance.masterModel.character[ch.charaId];
		}
    }
    public static class ChapterNodeModelExtension
    {
        /// <summary>
        /// A non-empty eventType selects that event's chapter table, and otherwise the main chapter
        /// table is used. A missing chapter id logs a warning and returns null. A missing event
        /// type or a null event chapter table returns null without a warning.
        /// </summary>
        public static MasterModel.ChapterModel master(this ChapterNodeModel ch)
		{
			if(!string.IsNullOrEmpty(ch.eventType))
			{
				if (!Engine.Common.Singleton<GameInstance>.instance.masterModel.eventInfo.ContainsKey(ch.eventType))
				{
					return null;
				}
			
				if (Engine.Common.Singleton<GameInstance>.instance.masterModel.eventInfo[ch.eventType].chapter == null)
				{
					return null;
				}
				
				if (!Engine.Common.Singleton<GameInstance>.instance.masterModel.eventInfo[ch.eventType].chapter.ContainsKey(ch.chapterId))
				{
					Debug.LogWarning("chapter master not exist :" + ch.chapterId);
					return null;
				}

				return Engine.Common.Singleton<GameInstance>.instance.masterModel.eventInfo[ch.eventType].chapter[ch.chapterId];
			}
			else
			{
				if (!Engine.Common.Singleton<GameInstance>.instance.masterModel.chapter.ContainsKey(ch.chapterId))
				{
					Debug.LogWarning("chapter master not exist :" + ch.chapterId);
					return null;
				}

				return Engine.Common.Singleton<GameInstance>.instance.masterModel.chapter[ch.chapterId];
			}
		}
    }
    public static class EpisodeNodeModelExtension
    {
        /// <summary>
        /// Follows the same event-or-main choice as the chapter lookup, with two levels, group and
        /// then id. A missing group or id logs a warning and returns null.
        /// </summary>
        public static MasterModel.EpisodeModel master(this EpisodeNodeModel ep)
        {
            if(!string.IsNullOrEmpty(ep.eventType))
			{
				if (!Engine.Common.Singleton<GameInstance>.instance.masterModel.eventInfo.ContainsKey(ep.eventType))
				{
					return null;
				}
				
				if (Engine.Common.Singleton<GameInstance>.instance.masterModel.eventInfo[ep.eventType].episode == null)
				{
					return null;
				}

				if (!Engine.Common.Singleton<GameInstance>.instance.masterModel.eventInfo[ep.eventType].episode.ContainsKey(ep.episodeGroup))
				{
					Debug.LogWarning("episode group master not exist :" + ep.episodeGroup);
					return null;
				}

				if (!Engine.Common.Singleton<GameInstance>.instance.masterModel.eventInfo[ep.eventType].episode[ep.episodeGroup].ContainsKey(ep.episodeId))
				{
						Debug.LogWarning("episode id master not exist : " + ep.episodeGroup + "." + ep.episodeId);
						return null;
				}

            	return Engine.Common.Singleton<GameInstance>.instance.masterModel.eventInfo[ep.eventType].episode[ep.episodeGroup][ep.episodeId];
			}
			else
			{
				if (!Engine.Common.Singleton<GameInstance>.instance.masterModel.episode.ContainsKey(ep.episodeGroup))
				{
					Debug.LogWarning("episode group master not exist :" + ep.episodeGroup);
					return null;
				}

				if (!Engine.Common.Singleton<GameInstance>.instance.masterModel.episode[ep.episodeGroup].ContainsKey(ep.episodeId))
				{
						Debug.LogWarning("episode id master not exist : " + ep.episodeGroup + "." + ep.episodeId);
						return null;
				}

            	return Engine.Common.Singleton<GameInstance>.instance.masterModel.episode[ep.episodeGroup][ep.episodeId];
			}
        }
    }
    public static class EventSummaryModelExtension 
    {
        /// <summary>
        /// Returns null with a warning when the event type or the event id is unknown. The type's
        /// events table itself must be non-null.
        /// </summary>
        public static MasterModel.EventModel master(this EventSummaryModel ev)
        {
			if (!Engine.Common.Singleton<GameInstance>.instance.masterModel.eventInfo.ContainsKey(ev.type))
			{
				Debug.LogWarning("event group master not exist :" + ev.type);
				return null;
			}

			if (!Engine.Common.Singleton<GameInstance>.instance.masterModel.eventInfo[ev.type].events.ContainsKey(ev.id))
			{
				Debug.LogWarning("event id master not exist :" + ev.type + "." + ev.id);
				return null;
			}

			return Engine.Common.Singleton<GameInstance>.instance.masterModel.eventInfo[ev.type].events[ev.id];
        }
    }
    public static class EventIndexModelExtension 
    {
        public static MasterModel.EventModel master(this EventIndexModel ev)
        {
			if (!Engine.Common.Singleton<GameInstance>.instance.masterModel.eventInfo.ContainsKey(ev.eventType))
			{
				Debug.LogWarning("event group master not exist :" + ev.eventType);
				return null;
			}

			if (!Engine.Common.Singleton<GameInstance>.instance.masterModel.eventInfo[ev.eventType].events.ContainsKey(ev.eventId))
			{
				Debug.LogWarning("event id master not exist :" + ev.eventType + "." + ev.eventId);
				return null;
			}

			return Engine.Common.Singleton<GameInstance>.instance.masterModel.eventInfo[ev.eventType].events[ev.eventId];
        }
    }
    public static class CharacterPropertyModelExtension 
    {
		/// <summary>
		/// Returns null instead of throwing when the character id is not in the master table.
		/// </summary>
		public static MasterModel.CharacterModel master(this CharacterPropertyModel chara)
		{
			if (!Engine.Common.Singleton<GameInstance>.instance.masterModel.character.ContainsKey(chara.charaId))
			{
				return null;
			}
			return Engine.Common.Singleton<GameInstance>.instance.masterModel.character[chara.charaId];
		}

        /// <summary>
        /// Copies id and num from the home model's release items into new ItemStockModel objects
        /// keyed by each entry of chara.releaseItem. A key absent from the home model throws
        /// KeyNotFoundException, and a key repeated in the list makes Add throw ArgumentException.
        /// </summary>
        public static Dictionary<string,ItemStockModel> releaseItemStock(this CharacterPropertyModel chara, HomeIndexModel home_index_model)
        {
            var stock = new Dictionary<string, ItemStockModel>();
            for(var index=0; index<chara.releaseItem.Count; index++)
            {
                string key = chara.releaseItem[index];
                ItemStockModel model = new ItemStockModel();
                model.id = home_index_model.releaseItem[key].id;
                model.num = home_index_model.releaseItem[key].num;
                stock.Add(key,model);
            }

            return stock;
        }
    }

    public static class StoryAnchorInfoModelExtension
    {
        /// <summary>
        /// Chains the episode lookup below into the episode's chapter lookup, so it throws whenever
        /// episodeMaster does.
        /// </summary>
        public static MasterModel.ChapterModel chapterMaster(this StoryAnchorInfoModel current){
            return current.episodeMaster().chapterMaster();
        }

        /// <summary>
        /// Indexes the tables directly with no checks, so an unknown event type, group or id
        /// throws, unlike the null-returning master lookups above. episodeId is converted with
        /// ToString because the tables use string keys.
        /// </summary>
        public static MasterModel.EpisodeModel episodeMaster(this StoryAnchorInfoModel current)
        {
            if(!string.IsNullOrEmpty(current.eventType))
            {
                return Engine.Common.Singleton<GameInstance>.instance.masterModel.eventInfo[current.eventType].episode[current.episodeGroup][current.episodeId.ToString()];
            }else{
                return Engine.Common.Singleton<GameInstance>.instance.masterModel.episode[current.episodeGroup][current.episodeId.ToString()];
            }
        }
    }

    /// <summary>
    /// Pairs a master release item with counts. id, sprite and GetSpriteName all read through item,
    /// so they throw when the parameterless constructor has left item null.
    /// </summary>
    public class ReleaseItemStockStatus
    {
        public int lessCount;

        public Game.Model.MasterModel.ReleaseItemModel item;
        public int num;

        public string id
        {
            get
            {
			    return item.id;
            }
        }
        public string sprite
        {
            get
            {
			    return item.sprite;
            }
        }

        public ReleaseItemStockStatus(){}

        public ReleaseItemStockStatus(int lessCount,int num,Game.Model.MasterModel.ReleaseItemModel item)
        {
            this.lessCount = lessCount;
            this.num = num;
            this.item = item;
        }

        public string GetSpriteName()
        {
            return this.item.GetSpriteName();
            
        }
    }

}
