/*
 * Shows a scrollable shop list of purchasable items followed by two legal-notice buttons, acting
 * as the data source for an NGUI ListView. Init builds the list view, loads the cell prefabs and
 * requests the shop model. When the model arrives, the product list is requested from the IAP
 * listener, and that listener's OnCompletedQueryInventory event calls UpdateView, which reloads
 * the list. Tapping an item starts a purchase behind a loading overlay, which the success or
 * failure callbacks hide. Tapping a notice button opens a web view dialog.
 */
using UnityEngine;
using System;
using System.Collections;
using Engine.Platform.Unity;
using Engine.Platform.Unity.NGUI.Dialog;
using Engine.Platform.Unity.NGUI.ListView;
using Game.Manager;
using Game.Model;

namespace Game.Bacon.View {
	/// <summary>
	/// Rows are laid out by index: with n products, rows 0 to n-1 are item cells and rows n and n+1
	/// are the two notice buttons.
	/// </summary>
	public class ShopListView : MonoBehaviour, Engine.Platform.Unity.NGUI.ListView.IListViewDataSource {
		private const string _cellPrefabPath = "Prefabs/ListView/DiamondCell";
		private const string _particularItemTermButtonPrefabPath = "Prefabs/ListView/DiamondReceiveCell1";
		private const string _paymentTermButtonPrefabPath = "Prefabs/ListView/DiamondReceiveCell2";
		
		/// <summary>
		/// These stay null until Init loads them; each factory falls back to a prefab-less cell
		/// when its prefab is null.
		/// </summary>
		private GameObject _cellPrefab = null;
		private GameObject _particularItemTermButtonPrefab = null;
		private GameObject _paymentTermButtonPrefab = null;
		private ListView _listView;
		private ShopInfoModel _model;
		

		/// <summary>
		/// Optional; when assigned, Init resizes its content panel to match the list height.
		/// </summary>
		[SerializeField]
		private DialogContent _dialog = null;
		[SerializeField]
		private UILabel _emptyLabel = null;
		
		/// <summary>
		/// Chooses both the row size in CellSize and the factory in CellAtIndex.
		/// </summary>
		private enum CellType {
			Box = 0,
			Button,
			Space
		}
		
		/// <summary>
		/// The 560 width matches the list width passed to SetRect in Init.
		/// </summary>
		private Vector2 cellSize = new Vector2(560, 120);
		private Vector2 buttonSize = new Vector2(560, 60);
		private Vector2 spaceSize = new Vector2(560, 20);

		void Start() {
			// Init runs as a coroutine so it can wait on LoadingView.Flush before finishing.
			StartCoroutine(Init());
		}

		void OnEnable() {
			// Paired with the removals in OnDisable, so a disabled view gets no IAP events and the
			// singleton keeps no handler to it.
			Engine.Platform.Unity.SingletonBehaviour<GoogleIAPEventListener>.instance.OnCompletedQueryInventory += OnReceivedProductListFromPaymentServer;
			Engine.Platform.Unity.SingletonBehaviour<GoogleIAPEventListener>.instance.OnSuccessedPurchase += OnSuccessedPurchase;
			Engine.Platform.Unity.SingletonBehaviour<GoogleIAPEventListener>.instance.OnFailedPurchase += OnFailedPurchase;
		}
		
		void OnDisable() {
			Engine.Platform.Unity.SingletonBehaviour<GoogleIAPEventListener>.instance.OnCompletedQueryInventory -= OnReceivedProductListFromPaymentServer;
			Engine.Platform.Unity.SingletonBehaviour<GoogleIAPEventListener>.instance.OnSuccessedPurchase -= OnSuccessedPurchase;
			Engine.Platform.Unity.SingletonBehaviour<GoogleIAPEventListener>.instance.OnFailedPurchase -= OnFailedPurchase;
		}

		// ListViewDelegate

		/// <summary>
		/// セル毎のサイズを返します。
		/// 必ず実装する関数
		/// </summary>
		/// <param name="index">Index.</param>
		public Vector2 CellSize(int index) {
			// Example with 3 products: CellCount is 5, rows 3 and 4 get buttonSize (560x60), and
			// rows 0 to 2 get cellSize (560x120).
			CellType type = GetCellType(index);
			switch(type) {
			case CellType.Button:
				return buttonSize;
			case CellType.Space:
				return spaceSize;
			case CellType.Box:
			default:
				return cellSize;
			}
		}

		/// <summary>
		/// セルの件数を伝えます
		/// 必ず実装する関数
		/// </summary>
		public int CellCount() {
			// _model is null until Init assigns it, so the list reports no rows before then.
			if(_model == null) {
				return 0;
			}
			// The +2 reserves the two notice-button rows after the products.
			return _model.products.Count + 2;
		}

		public int ColumnCount() {
			return 1;
		}
		
		/// <summary>
		/// 指定のindexに適合するセルを返します。
		/// 必ず実装する関数
		/// </summary>
		/// <param name="index">Index.</param>
		public Engine.Platform.Unity.NGUI.ListView.ListViewCell CellAtIndex(int index) {
			CellType type = GetCellType(index);
			switch(type) {
			case CellType.Button:
				// The second-to-last row gets the particular term button and the last row gets the
				// payment term button.
				if(index == CellCount() - 2) {
					return ParticularTermButton();
				}else {
					return PaymentTermButton();
				}
			case CellType.Space:
				return SpaceCell();
			case CellType.Box:
			default:
				return ResuseCell(index);
			}
		}

		// Get IAB data
		public void OnReceivedProductListFromPaymentServer(string[] identifies) {
			// The identifiers are ignored; the rows are rebuilt from _model, which Init has
			// already assigned.
			UpdateView();
		}

		public void OnSuccessedPurchase(ShopItemModel model) {
			// Hides the overlay shown by OnPurchasedItem before pushing the success dialog.
			SingletonBehaviour<LoadingView>.instance.Hide();
			DialogStack stack = Engine.Common.Singleton<DialogStack>.instance;
			stack.Push(DialogContentType.AddDiamondSuccess).OnConfirmPop();
		}

		public void OnFailedPurchase(string errorMessage) {
			SingletonBehaviour<LoadingView>.instance.Hide();
		}

		private void OnTapped(UnityEngine.Object cell) {
			
			string title = string.Empty;
			string url = string.Empty;
			
			// Dispatches on the GameObject name that the button factories assign, so any other
			// cell returns here.
			if(cell.name.Equals("ParticularTermButton")) {
				title = "特定商取引法に基づく表記";
				url = Constants.webViewContentURL + "ingame/low.html";
			}else if(cell.name.Equals("PaymentTermButton")) {
				title = "資金決済法に基づく表記";
				url = Constants.webViewContentURL + "ingame/settlement.html";
			}else {
				return;
			}
			
			// The cast throws InvalidCastException if the pushed "WebView" content is of another
			// type.
			WebViewDialogContent content = (WebViewDialogContent)Engine.Common.Singleton<DialogStack>.instance.Push("WebView").OnConfirmPop().content;
			
			content.Init(url);
			content.dialog.SetTitle(title);
			content.dialog.SetButton(ConfirmStyle.POPUP);
			content.dialog.confirmLabel.text = "閉じる";
			// A message from the page opens the external browser, with a scheme added in front of
			// the message path.
			content.onRevieveMessage += (arg1, arg2) => {
                Application.OpenURL("http://" + arg2.path);
            };
			
		}

		public void OnPurchasedItem(ShopItemCell cell) {
			// The overlay stays up until OnSuccessedPurchase or OnFailedPurchase hides it.
			SingletonBehaviour<LoadingView>.instance.Show();
			Prime31.GoogleIAB.purchaseProduct(cell.model.product_id);
			// サンドボックス環境でのみ実行
			if(Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer) {
				Engine.Common.Singleton<DialogStack>.instance.PushCommonPopup("課金失敗", "本環境では課金できません！", OnPressedPopupConfirmButton);
				SingletonBehaviour<LoadingView>.instance.Hide();
			}
		}

		public void OnPressedPopupConfirmButton() {
		}
		
		public IEnumerator Init() {
			
			// Given this object's layer so that the same camera renders the list.
			_listView = ListView.Create(gameObject);
			_listView.gameObject.layer = gameObject.layer;
			_listView.name = GetType().Name;
			_listView.depth = 1;
			_listView.loadBufferRow = 3;
			_listView.margin = new Vector2(0, 20);
			_listView.SetRect(0, -7, cellSize.x, 800);
			_listView.alpha = 1;
			// リストビュー スクロールシーケンスのバインド
			_listView.dataSource = this;
			// プレファブの読み込み
			_cellPrefab = Resources.Load(_cellPrefabPath) as GameObject;
			_particularItemTermButtonPrefab = Resources.Load(_particularItemTermButtonPrefabPath) as GameObject;
			_paymentTermButtonPrefab = Resources.Load(_paymentTermButtonPrefabPath) as GameObject;
			if (null != _dialog) {
				_dialog.dialog.contentPanel.SetRect(0, -7, 682, 800);
			}
			// データの読み込み
			_model = UserDataManager.instance.shopInfoModel;
			// The callback only asks the IAP listener for the product list; the rows are refreshed
			// later, when OnCompletedQueryInventory fires.
			SingletonBehaviour<LoadingView>.instance.RequestModel<ShopInfoModel>(_model, delegate(ShopInfoModel shopInfoModel) {
				SingletonBehaviour<GoogleIAPEventListener>.instance.OnReceivedProductList();
			});
			
			// リストの更新（ちらつき解消の為）
			yield return StartCoroutine(SingletonBehaviour<LoadingView>.instance.Flush());
		}

		/// <summary>
		/// ビューの更新
		/// </summary>
		public void UpdateView() {
			// With no products, the reload is skipped and only the empty label is shown.
			if(_model.products.Count > 0){
				if(_listView != null){
					_listView.ReloadData();
				}
				ShowEmptyLabel(false);
			} else {
				ShowEmptyLabel(true);
			}
		}

		private void ShowEmptyLabel(bool flag) {
			// The label is optional, so a null label makes this a no-op.
			if(_emptyLabel == null) {
				return;
			}

            _emptyLabel.gameObject.SetActive(flag);
		}

		/***********************
		 * 送られてきたindexごとにひもづいたモデルを返します。
		 * *********************/
		private ShopItemModel GetModel(int index) {
			// Logs a warning and returns null when index exceeds the product count.
			if(_model.products.Count < index) {
				Debug.LogWarning("index over.");
				return null;
			}
			return _model.products[index];
		}

		private CellType GetCellType(int index) {
			// With 2 products CellCount is 4, so rows 2 and 3 are buttons and rows 0 and 1 are
			// Box.
			if(index == (CellCount() - 2) || index == (CellCount() - 1)) {
				return CellType.Button;
			}else {
				return CellType.Box;
			}
		}


		private ListViewCell ResuseCell(int index = 0) {
			// The reuse key is the type's full name, so all item cells share one pool.
			string cellName = typeof(ShopItemCell).ToString();
			ShopItemCell cell = _listView.DequeueReusableCell<ShopItemCell>(cellName);
			if(cell == null) {
				if(_cellPrefab != null) {
					cell = ListViewCell.Create<ShopItemCell>(_cellPrefab, cellName);
				}else {
					cell = ListViewCell.Create<ShopItemCell>(cellName);
				}
				// Layer, size and purchase handler are set only when a cell is created; reused
				// cells keep them.
				cell.gameObject.layer = gameObject.layer;
				cell.width = (int)CellSize(index).x;
				cell.height = (int)CellSize(index).y;
                cell.onPurchasedItem = OnPurchasedItem;
			}

			// Name and model are rebound on every call because a reused cell may have shown
			// another row.
			cell.name = "cell_" + index;
			cell.SetModel(GetModel(index));
			return cell;
		}

		/// <summary>
		/// 利用規約
		/// </summary>
		private ListViewCell ParticularTermButton() {
			string cellName = "ParticularTermButton";
			// Each button uses its own reuse key, so the two buttons never swap pools.
			ListViewCell cell = _listView.DequeueReusableCell<ListViewCell>(cellName);
			if(cell == null) {
				if(_particularItemTermButtonPrefab != null) {
					cell = ListViewCell.Create<ListViewCell>(_particularItemTermButtonPrefab, cellName);
				}else {
					cell = ListViewCell.Create<ListViewCell>(cellName);
				}
				cell.gameObject.layer = gameObject.layer;
				cell.width = (int)buttonSize.x;
				cell.height = (int)buttonSize.y;
				// Subscribed only on creation, so a reused button never gets a second handler.
				cell.tappedAction += OnTapped;
				// This name must match the check in OnTapped for the tap to open its dialog.
				cell.name = "ParticularTermButton";
			}
			
			return cell;
		}
		
		/// <summary>
		/// 利用規約
		/// </summary>
		private ListViewCell PaymentTermButton() {
			string cellName = "PaymentTermButton";
			ListViewCell cell = _listView.DequeueReusableCell<ListViewCell>(cellName);
			if(cell == null) {
				if(_paymentTermButtonPrefab != null) {
					cell = ListViewCell.Create<ListViewCell>(_paymentTermButtonPrefab, cellName);
				}else {
					cell = ListViewCell.Create<ListViewCell>(cellName);
				}
				cell.gameObject.layer = gameObject.layer;
				cell.width = (int)buttonSize.x;
				cell.height = (int)buttonSize.y;
				cell.tappedAction += OnTapped;
				cell.name = "PaymentTermButton";
			}
			
			return cell;
		}

		private ListViewCell SpaceCell() {
			// The space cell has no prefab and no tap handler, only a fixed 560x20 size.
			string cellName = "NullListViewCell";
			ListViewCell cell = _listView.DequeueReusableCell<ListViewCell>(cellName);
			if(cell == null) {
				cell = ListViewCell.Create<ListViewCell>(cellName);
				cell.gameObject.layer = gameObject.layer;
				cell.width = (int)spaceSize.x;
				cell.height = (int)spaceSize.y;
				cell.name = "space";
			}
			
			return cell;

		}
	}
}
