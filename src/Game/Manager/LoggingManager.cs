/*
 * Sends analytics and ad-measurement data. Screen hits and user IDs go to Google Analytics; user
 * IDs, placements and purchases go to Tapjoy; purchases also go to MAT. The first read of instance
 * runs Initialize once. Initialize hooks scene completion, so each finished scene transition logs
 * its destination path as a screen.
 */
using UnityEngine;
using SceneSuite;
using Game.Model;
using TapjoyUnity;
using MATSDK;
using System;

namespace Game.Manager {
    /// <summary>
    /// アクセス解析全般管理
    /// </summary>
    public class LoggingManager {
		private static bool _initialized = false;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        private LoggingManager() {
		}

		private static LoggingManager _instance = null;

		/// <summary>
		/// Gets the instance.
		/// </summary>
		/// <value>The instance.</value>
		public static LoggingManager instance {
			get {
				if (_instance == null)
				{
					_instance = new LoggingManager ();
					if (_initialized == false) {
						Initialize();
					}
				}
				return _instance;
			}
		}
		
		/// <summary>
		/// 初期化
		/// </summary>
        public static void Initialize() {
			if (_initialized) return;
			_initialized = true;
			
			// _initialized is set before this line, so reading instance here does not call
			// Initialize again.
			SceneMediator.GetInstance().onProcessComplete.Add(instance.OnProcessComplete);
			
			GoogleAnalyticsV4.getInstance().bundleVersion = BundleVersion.version;

			// This static handler shows any placement whose content becomes ready, including ones
			// requested by TapJoyPlacement.
			TJPlacement.OnContentReady += OnContentReady;
		}

		private void OnProcessComplete() {
			var currentSceneId = SceneMediator.GetInstance().destinedSceneId;
			LogScreen (currentSceneId.path);
		}
		
		/// <summary>
		/// スクリーンヒット送信
		/// </summary>
		/// <param name="path"></param>
        public void LogScreen(string path) {
			if (GoogleAnalyticsV4.getInstance () != null) {
				GoogleAnalyticsV4.getInstance ().LogScreen (path);
			}
		}

        public void SetUserID(string userId) {
            Tapjoy.SetUserID(userId);

			if (GoogleAnalyticsV4.getInstance() != null) {
				GoogleAnalyticsV4.getInstance().SetUserIDOverride(userId);
			}
        }

        public void PushRequest() {

        }

		public void TapJoyPlacement(string placement)
		{
			var tapPlacement = TJPlacement.CreatePlacement (placement);
			tapPlacement.RequestContent ();
			
			// Content is shown at once only if it is already available and ready; otherwise it is
			// left to the OnContentReady handler.
			if(tapPlacement.IsContentAvailable () && tapPlacement.IsContentReady ()){ 
				tapPlacement.ShowContent ();
			}
		}

		static void OnContentReady (TJPlacement placement)
		{
            if (placement != null)
            {
                placement.ShowContent();
            }
        }

		/// <summary>
		/// The same model goes to MAT first, then Tapjoy; each sender ignores a null model.
		/// </summary>
		public void SendPurchaseData (ShopItemModel model) {
			SendPurchaseDataToMAT (model);
			SendPurchaseDataToTapJoy (model);
		}

		public void SendPurchaseDataToTapJoy (ShopItemModel model) {

			if (model == null)
				return;

			// The price is reported in yen, with the product id as the item identifier.
			Tapjoy.TrackPurchase (model.product_id,"JPY",model.price,null);
		}

		public void SendPurchaseDataToMAT (ShopItemModel model) {

			if (model == null)
				return;

			// Builds a single MAT item from the product name, with the price as revenue and the
			// product id as attribute1, inside a "Purchase" event stamped with the current UTC
			// time.
			MATItem item = new MATItem(model.name);
			item.revenue = model.price;
			item.attribute1 = model.product_id;

			MATItem[] items = new MATItem[]{item};
			var myEvent = new MATEvent("Purchase");
			myEvent.currencyCode = "JPY";
			myEvent.eventItems = items;
			myEvent.date1 = DateTime.UtcNow;

			MATBinding.MeasureEvent (myEvent);
		}
    }
}
