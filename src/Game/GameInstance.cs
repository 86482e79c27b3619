using UnityEngine;
using System.Collections;
using Engine.Common;
using System.Collections.Generic;
using Game.Bacon.View;
using Game.Manager;
using Game.Model;
using ModelSuite;
using Engine.Platform.Unity;
using Engine.Platform.Unity.Asset;
using System;
using Engine.Platform.Unity.NGUI.Dialog;

namespace Game {
	/// <summary>
	/// 標準MonoBehaviour以外のゲーム動作要素的override等
	/// アプリが起動されたとき、不整合がない状態を創出する
	/// </summary>
	public class GameInstance : Singleton<GameInstance> {

		//
		// Tools
		//

		/// <summary>
		/// StartCoroutineを使わずにコルーチンを走らせるためのTaskExecutor
		/// </summary>
		private TaskExecutor _taskExecutor = new TaskExecutor();

		/// <summary>
		/// ゲームインスタンスのコンストラクタ
		/// </summary>
		private GameInstance()
		{
			_homeModel = new Dictionary<string, HomeIndexModel>();
			ErrorHandlingManager.Initialize();
			ErrorEventHandler.instance.Init();
			ModelManager.onResourceUpdate += OnResourceUpdate;
			ModelManager.onMasterUpdate += OnMasterUpdate;
		}
		
		//
		// Login

		/// <summary>
		/// ログイン.初回起動かつuserモデルがnullの場合にのみ使うこと。サーバからuuidを受諾
		/// </summary>
		/// <returns>The login.</returns>
		public IEnumerator Login(System.Action onSuccess = null) {
			var model = new LoginModel ();
			model.uuid = Velrovia.Util.UUID.GetUserUUID ();

			yield return StartCoroutine (PostRequest (model));

			if (model.IsSuccess ()) {
				if (onSuccess != null) onSuccess ();
			} else if (model.GetMeta ().statusCode == 40006) {
				yield return StartCoroutine(UserCreate(model.oneTimeToken, onSuccess));
			}
		}

		private IEnumerator UserCreate(string oneTimeToken, System.Action onSuccess) {
			if (string.IsNullOrEmpty(oneTimeToken)) yield break;
			var model = new UserCreateModel();
			model.uuid = Velrovia.Util.UUID.GetUserUUID ();
			model.oneTimeToken = oneTimeToken;
			yield return StartCoroutine (PostRequest (model));
			if (model.IsSuccess()) {
				if (onSuccess != null) onSuccess ();
			}
		}

		private IEnumerator PostRequest(RESTModel model, System.Action onFailure = null) {
			LoadingView.instance.RequestModel(model);
			yield return StartCoroutine(LoadingView.instance.Flush());
			if (model.IsSuccess()) {
				LoggingManager.instance.SetUserID(UserDataManager.instance.userModel.id);
				SetCookie(model);
			}
		}

        [System.Diagnostics.Conditional("UNITY_ANDROID")]
		[System.Diagnostics.Conditional("UNITY_EDITOR")]
		void SetCookie(RemoteAccessModel model) {
			#if (UNITY_ANDROID || UNITY_EDITOR )
			var www = model.GetMeta().rawData as WWW;

			if (www == null) {
				return;
			}
			
			if(www.responseHeaders.ContainsKey("SET-COOKIE"))
				LoginConfig.Cookie = LoginConfig.ParseCookie(www.responseHeaders["SET-COOKIE"]);
			#endif

		}

		private IEnumerator OnResourceUpdate(string version) {
			if (Constants.assetVersion == version) yield break;
			Constants.assetVersion = version;

			Singleton<AssetPool>.instance.SetVersionKey(version);
			var manifest_loaded = false;
			var waiting = false;
			while (!manifest_loaded) {
				if (!waiting) {
					waiting = true;
					instance.assetPool.LoadManifest (Constants.bundleManifestFile, (string[] obj) => {
						manifest_loaded = true;
					}, (string obj) => {
						DialogStack.instance.SetDepth(1000);
            DialogStack.instance.PushCommonPopup("Error", "ダウンロードファイル一覧の読み込みに失敗しました。", () => {
							waiting = false;
							DialogStack.instance.SetDepth(0);
						});
					});
				}
				yield return null;
			}
		}


		//
		// MASTER
		//
		
		private IEnumerator OnMasterUpdate(string version, RemoteAccessModel model) {
			if (Constants.masterVersion == version) yield break;
			
			var type = model.GetType();
			if (type == typeof(MasterModel) ||
				type == typeof(UserPresentIndexPostModel) ||
				type == typeof(LoginBonusModel) ||
				type == typeof(ShopInfoModel) ||
				type == typeof(BuyDiamondPostModel) ||
				type == typeof(StoryStartModel) ||
				type == typeof(SingleStoryStartModel) ||
				type == typeof(StoryResultModel) ||
				type == typeof(SingleStoryResultModel) ||
				type == typeof(StorySuspendModel) ||
				type == typeof(SingleStorySuspendModel) ||
				type == typeof(StoryResumeModel) ||
				type == typeof(SingleStoryResumeModel) ||
				type == typeof(PuzzleStartModel) ||
				type == typeof(SinglePuzzleStartModel) ||
				type == typeof(PuzzleEndModel) ||
				type == typeof(SinglePuzzleEndModel) ||
				type == typeof(PuzzleExtendModel) ||
				type == typeof(SinglePuzzleExtendModel)
				) {
				yield break;
			}
			Constants.masterVersion = version;
			
			if (type == typeof(LoginModel) || type == typeof(UserCreateModel)) {
				yield break;
			}
			DialogStack.instance.PushCommonPopup ("データ更新", "更新データがあります。\nタイトルに戻ります。", delegate() {
				Engine.Common.Singleton<GameInstance>.instance.SetHomeModel(null);
				SceneSuite.SceneMediator.GetInstance().Goto(new SceneSuite.SceneId("/Game/Title"));
				LoadingView.instance.Cleanup();
			});
			yield return null;
		}


		/// <summary>
		/// マスターモデル
		/// </summary>
		private MasterModel _masterModel;

		/// <summary>
		/// マスターモデル
		/// </summary>
		/// <value>The master.</value>
		public MasterModel masterModel {
			get { return _masterModel; }
			set { _masterModel = value; }
		}


		private Dictionary<string, HomeIndexModel> _homeModel;
		private Dictionary<string, ItemStockModel> _boostItemStock;
		private int _presentCount;

        public int presentCount
		{
			get { return _presentCount; }
			set { _presentCount = value; }
		}
		#region HomeModel
		public void SetHomeModel(HomeIndexModel model){
			_homeModel.Remove("main");
			_homeModel.Add ("main", model);
			if (model != null) {
				_boostItemStock = model.boostItem;
				_presentCount = model.presentCount;
			}
		}

		/// <summary>
		/// ホームモデルのgetter
		/// </summary>
		/// <value>The home model.</value>
		public HomeIndexModel homeModel {
			get {
				if (!_homeModel.ContainsKey ("main"))
					return null;
				return _homeModel["main"];
			}
		}
		
		public void SetEventModel(EventIndexModel model){
			_homeModel.Remove(model.eventType+"_"+model.eventId);
			_homeModel.Add (model.eventType+"_"+model.eventId, model);
			if (model != null) {
				_boostItemStock = model.boostItem;
				_presentCount = model.presentCount;
			}
		}

		public HomeIndexModel eventModel(string event_type, int event_id){
			var key = event_type + "_" + event_id;
			if ( _homeModel.ContainsKey(key)) {
				return _homeModel[event_type+"_"+event_id];
			}
			Debug.LogError ("eventModel not found.");
			return null;
		}

		public List<BoostItemModel> boostItems() {
			List<BoostItemModel> _boostItems = new List<BoostItemModel>();
			foreach (var key in masterModel.puzzleBoostItem.Keys) {
				BoostItemModel boostItem = masterModel.puzzleBoostItem[key];
				_boostItems.Add (boostItem.Clone());
			}

			foreach (var key in _boostItems) {
				if (!_boostItemStock.ContainsKey(key.id)) continue;
				var stock = _boostItemStock[key.id];
				key.num = stock.num;
			}
			return _boostItems;
		}
		public void SetBoostItems(List<BoostItemModel> boostItems) {
			if (boostItems == null) return;

			foreach (var key in boostItems) {
				if (!_boostItemStock.ContainsKey(key.id)) continue;
				var stock = _boostItemStock[key.id];
				stock.num = key.num;
			}
		}
		#endregion
		
		//
		// link
		//
		public TaskExecutor taskExecutor {
			get { return _taskExecutor; }
		}
		
		public UnityEngine.Coroutine StartCoroutine(IEnumerator routine) {
			return GameMain.instance.StartCoroutine(routine);
		}
		
		public IAssetPool assetPool {
			get {
				return Singleton<AssetPool>.instance;
			}
		}

		public IRequestPool requestPool {
			get {
				return Singleton<AssetPool>.instance;
			}
		}
		
		public void AddTask(ITask task) {
			_taskExecutor.AddTask (task);
		}
		
		public CoroutineTask StartCoroutineTask(IEnumerator coroutine) {
			var coroutine_task = new CoroutineTask (coroutine);
			_taskExecutor.AddTask (coroutine_task);
			return coroutine_task;
		}
		
		public void Update() {
			_taskExecutor.Execute ();
		}
	}
}
