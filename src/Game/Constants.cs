/*
 * Holds app-wide settings as static fields: server and asset endpoints, costs, tutorial counts,
 * per-character display tables, text and audio limits, and shared enum, color and regex values.
 * Most fields are mutable, and the asset paths are properties rebuilt from assetURL on every read,
 * so reassigning assetURL at run time redirects all of them.
 */
#region Constants
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;



namespace Game
{
    internal static class Constants
    {
        public static string portalURL = "http://secondsecret.portal.example/";

        public static string applicationId = "com.example.secondsecret";
        public static string productionURL = "https://api.secondsecret.example/api/";
        public static string reviewURL = "https://review.secondsecret.example/api/";
        public static string assetVersion = "0";
        public static string masterVersion = "0";
        public static string assetURL = "https://asset.secondsecret.example/";
        public static string reviewAssetURL = "https://asset-review.secondsecret.example/";
        public static string bundleManifestFile = "android";
        public static string webViewContentURL { get { return assetURL + "Raw/"; } }
        public static string rawAssetURL { get { return assetURL + "Raw/"; } }
        public static string scenarioURL     { get { return assetURL + "Scenario/"; } }
        public static string bundleURL       { get { return assetURL + "Bundle/android/"; } }
        public const string ItemPackDict_PrefKey = "item_pack_dict";

        public static int targetFrameRate = 60;

        #region // Cost.
        public static int staminaAddCost = 5;
        public static int ticketAddCost = 5;
        public static int diamondPerTicket = 1;
        #endregion // Cost.
        
        public static int storyTutorialImageCount = 5;
        public static int workTutorialImageCount  = 9;

        #region Task priority
        public enum TASK_PRIORITY {
            PRECEDENCE = 0,

            ASSET_POOL = 1,

            ASSET_LOAD = 10,

            DONT_CARE = 9999,
        }
        #endregion
        
        /// <summary>
        /// The four character tables below are parallel, seven entries each, and one index must
        /// pick the same character in all of them. Channels are 0–255 values scaled to 0–1, e.g.
        /// 229 / 255f ≈ 0.898.
        /// </summary>
        public static List<Color> characterLabelColorList = new List<Color>
        {
            new Color(0, 0, 0),             // 加賀
            new Color(229 / 255f, 38 / 255f, 0),             // 神子
            new Color(229 / 255f, 210 / 255f, 0),             // 伊織
            new Color(0, 153 / 255f, 229 / 255f),             // 榛
            new Color(0, 153 / 255f, 0),             // 紬
            new Color(0, 0, 0),             // 美鵺
            new Color(0, 0, 0),             // 美鵺
        };

        public static List<string> characterColorStringList = new List<string>
        {
            "glay",             // 加賀
            "red",             // 神子
            "yellow",             // 伊織
            "blue",             // 榛
            "green",             // 紬
            "glay",             // 美鵺
            "glay",             // 美鵺
        };

        public static List<Color> characterColorList = new List<Color>
        {
            Color.gray,             // 加賀
            Color.red,              // 神子
            new Color(1, 1, 0),     // 伊織
            Color.blue,             // 榛
            Color.green,             // 紬
            Color.blue,             // 美鵺
            Color.blue,             // 美鵺
        };

        #region Shop character disp param.
        /// <summary>
        /// A read-only wrapper, so entries cannot be replaced through this field; only the fifth
        /// entry is shifted, by 50 on y.
        /// </summary>
        public static ReadOnlyCollection<Vector2> characterShopDispOffset = Array.AsReadOnly(new Vector2[] {
            new Vector2( 0, 0),     //かが
            new Vector2( 0, 0),     //みこ
            new Vector2( 0, 0),     //いおり
            new Vector2( 0, 0),     //はしば
            new Vector2( 0, 50),     //つむぎ
            new Vector2( 0, 0),     //みや
            new Vector2( 0, 0),     //みや
        });
        #endregion // Shop character disp param.

        public static string defaultFirstName = "知夏";
        public static string defaultLastName = "千歳";
        /// <summary>
        /// Built once during static initialization with a full-width space between the names; later
        /// changes to defaultFirstName or defaultLastName do not update it.
        /// </summary>
        public static string defaultFullName = defaultFirstName + "　" + defaultLastName;

        /// <summary>
        /// The default of 15 lies within the bounds of 5 and 60 declared beside it.
        /// </summary>
        public static int textCpsDefault = 15;
        public static int textCpsMax = 60;
        public static int textCpsMin = 5;
        public static float textAutoDefault = 2f;		// 2.0s
        public static float textAutoMax = 3f;			// 3.0s

        public static float audioBgmMin = -80f;			//ミュート状態

        #region Review mode
        public static float resumeUpdateTime = 1800f;        // 30min
        #endregion

        #region UInity.
        public static class TextColorHex
        {
            /// <summary>
            /// Six-digit hex strings without a leading #.
            /// </summary>
            public static string Yellow = "ffea00";
            public static string Orange = "ffbf00";
        }

        public static class TextRegex
        {
            /// <summary>
            /// Matches one [size=N]...[/size] tag and allows whitespace inside the brackets; group
            /// 1 captures the digits and group 2 the inner text, matched lazily, so
            /// "[size=20]ab[/size][size=9]c[/size]" yields two matches, 20/ab and 9/c. The dot does
            /// not cross line breaks.
            /// </summary>
            public static string OneLineResizePattern = @"\[\s*size\s*=\s*(\d+)\s*\](.*?)\[\s*/size\s*\]";
        } 
        #endregion
    }
}
#endregion
