/*
 * Runs the item shop scene. OnLoad caches the purchase label formats, loads the background and
 * requests the shop index through LoadingView; the callback builds one ItemPackContainer and one
 * page dot per pack and fades the content in. Each pack's packageId string names its container and
 * its dot and is its dictionary key. Centering a pack, whether by swipe, arrow tap or Recenter,
 * runs OnSwapItemPack, which updates dots, arrows, character, message and the purchase button. A
 * purchase passes through a confirm dialog and a server request, and on success the view is
 * cleared and rebuilt from the returned model.
 */
using DG.Tweening;
using Engine;
using Engine.Common;
using Engine.Platform.Unity;
using Engine.Platform.Unity.NGUI;
using Engine.Platform.Unity.NGUI.Dialog;
using Game.Model;
using Game.Bacon.Novel.Line;
using Game.Bacon.View.ItemShop;
using Game.Manager;
using LitJson;
using ModelSuite;
using SceneSuite;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Bacon.View {
	public class ItemShopView : SceneObject {

		private const string SoldOutButtonString         = "売り切れ";
		private const float PurchaseButtonLabelDefaultY  = 12f;
		private const float PurchaseButtonLabelCenteredY = -1f;

		private const string ConfirmDialogTitle  = "購入確認";
		private const string ConfirmDialogFormat = "{0}を\nダイヤ{1}個で購入しますか？\n\n所持ダイヤ：{2}";

		// Character
		[SerializeField] private UITexture _bg;
		[SerializeField] private CharacterView _charaStandView;
		[SerializeField] private MessageView _charaMessageView;

		// Item pack center
		[SerializeField] private ItemPackContainer _itemPackContainerTemplate;
		[SerializeField] private UIScrollView _itemPackScrollView;
		[SerializeField] private UIGrid _itemPackGrid;
		[SerializeField] private UICenterOnChild _itemPackSnapping;

		/// <summary>
		/// Packs keyed by their packageId string, the same string used as the container and dot
		/// names. Filled in OnLoadShopModel and emptied in ClearView.
		/// </summary>
		private Dictionary<string, ItemPackModel> _itemPackModelDict;

		// Item pack bottom
		[SerializeField] private UIButton _purchaseButton;
		[SerializeField] private UILabel _purchaseButtonLbl;
		[SerializeField] private UILabel _purchaseLimitLbl;
		[SerializeField] private UISprite _purchaseButtonDiamond;
		
		[SerializeField] private InteractionView _leftArrow;
		[SerializeField] private InteractionView _rightArrow;

		[SerializeField] private UIGrid _dotGrid;
		[SerializeField] private UISprite _dotIcon;
		
		private List<UISprite> _dotSprites;

		/// <summary>
		/// Taken from the labels' own prefab text and later filled through string.Format with the
		/// price or the number of packs left.
		/// </summary>
		private string _purchaseButtonFormatString;
		private string _purchaseLimitFormatString;

		private ItemShopIndexModel _model;

		// Detecting when a new one is centered to swap the character sprite
		private GameObject previouslyCentered;

		public override IEnumerator OnPreLoad() {
			yield break;
		}

		public override IEnumerator OnLoad() {
			SingletonBehaviour<FooterView>.instance.Show();
			SingletonBehaviour<HeaderView>.instance.Show();

			// Read here, before OnSwapItemPack writes to these labels, so the authored text can
			// serve as the format.
			_purchaseButtonFormatString = _purchaseButtonLbl.text;
			_purchaseLimitFormatString = _purchaseLimitLbl.text;

			_itemPackModelDict = new Dictionary<string, ItemPackModel>();
			_dotSprites = new List<UISprite>();
			
			// The template stays hidden so only its clones appear in the grid.
			_itemPackContainerTemplate.gameObject.SetActive(false);
			
			_charaMessageView.Inactive();
			_charaMessageView.Init(null, string.Empty, string.Empty, string.Empty);

			Singleton<GameInstance>.instance.assetPool.Load("bg_074_256", OnBgLoad);

			_model = new ItemShopIndexModel();

			// Drops any leftover requests so the Flush at the end of FadeIn waits only on this
			// shop request.
			SingletonBehaviour<LoadingView>.instance.Cleanup();
			SingletonBehaviour<LoadingView>.instance.RequestModel<ItemShopIndexModel>(_model, (ItemShopIndexModel model) => {
			    OnLoadShopModel(model);
			    StartCoroutine(FadeIn());
			});
			
			yield break;
		}

		public override IEnumerator OnInit() {
			SingletonBehaviour<FooterView>.instance.ShowHome();
			SingletonBehaviour<FooterView>.instance.SetPrevious("/Game/Home");

			yield break;
		}

		/// <summary>
		/// Waits out any running fade, fades the content in over 0.25 s, then lets LoadingView
		/// finish its work and hide.
		/// </summary>
		private IEnumerator FadeIn() {
			while(!ContentFade.FadeCompleted()) {
				yield return null;
			}
			ContentFade.FadeIn(null, 0.25f);
			while(!ContentFade.FadeCompleted()) {
				yield return null;
			}
			yield return StartCoroutine(SingletonBehaviour<LoadingView>.instance.Flush());
		}

		public override IEnumerator OnGoto() {
			while(!ContentFade.FadeCompleted()) {
				yield return null;
			}
			// If the destination path contains this scene's path, it only waits half a second.
			// Going anywhere else fades out and hides the footer's home and previous buttons.
			if(SceneMediator.GetInstance().destinedSceneId.path.Contains(scenePath)) {
				yield return new WaitForSeconds(0.5f);
			}
			else {
				ContentFade.FadeOut(null, 0.25f);
				while(!ContentFade.FadeCompleted()) {
					yield return null;
				}
				SingletonBehaviour<FooterView>.instance.HideHome();
				SingletonBehaviour<FooterView>.instance.HidePrevious();
			}
		}

		public override IEnumerator OnUnLoad() {
			yield break;
		}

		private void Update() {
		}

		/// <summary>
		/// Destroy takes effect at the end of the frame, so the coroutine yields until both grids
		/// report no children. Rebuilding any earlier would count dying children in childCount and
		/// disturb the grid order. Events are cleared here so the next OnLoadShopModel does not
		/// register second handlers.
		/// </summary>
		private IEnumerator ClearView() {
			foreach (Transform child in _itemPackGrid.transform) {
				Destroy(child.gameObject);
			}

			foreach (Transform child in _dotGrid.transform) {
				Destroy(child.gameObject);
			}

			_itemPackModelDict.Clear();
			_dotSprites.Clear();
			
			_leftArrow.ClearEvents();
			_rightArrow.ClearEvents();
			_purchaseButton.onClick.Clear();

			_itemPackSnapping.onCenter = null;

			while (0 < _itemPackGrid.transform.childCount + _dotGrid.transform.childCount) {
				yield return 0;
			}
		}
		
		/// <summary>
		/// Expects empty grids and an empty dictionary; a packageId already in the dictionary makes
		/// Add throw.
		/// </summary>
		private void OnLoadShopModel(ItemShopIndexModel model, string startingId = null) {

			if (model == null) {
				throw new ArgumentNullException("ItemShopView: Cannot show info on null item pack.");
			}

			// Render pack on pack grid
			foreach (ItemPackModel pack in model.itemPackList) {
				
				ItemPackContainer packContainer = NGUITools.AddChild(_itemPackGrid.gameObject, _itemPackContainerTemplate.gameObject).GetComponent<ItemPackContainer>();
				packContainer.name = pack.packageId.ToString();
				
				packContainer.gameObject.SetActive(true);
				// Each new container gets an x equal to the current child count (1, 2, 3, ...), so
				// the horizontal sort below keeps the list order. The sibling lookups for the
				// arrows rely on that order.
				packContainer.transform.LocalPositionX(_itemPackGrid.transform.childCount);
				packContainer.Init(pack);
				_itemPackModelDict.Add(pack.packageId.ToString(), pack);

				UISprite dotSprite = NGUITools.AddChild(_dotGrid.gameObject, _dotIcon.gameObject).GetComponent<UISprite>();
				dotSprite.name = packContainer.name;
				
				dotSprite.gameObject.SetActive(true);

				_dotSprites.Add(dotSprite);
			}
			
			_dotIcon.gameObject.SetActive(false);
			_dotGrid.Reposition();

			_itemPackGrid.sorting = UIGrid.Sorting.Horizontal;
			_itemPackGrid.Reposition();
			
			// Arrow swapping
			_leftArrow.tappedAction += (UnityEngine.Object obj) => {
				_itemPackSnapping.CenterOn(GetLeftSiblingOfCentered());
			};
			
			_rightArrow.tappedAction += (UnityEngine.Object obj) => {
				_itemPackSnapping.CenterOn(GetRightSiblingOfCentered());
			};

			_purchaseButton.onClick.Add(new EventDelegate(OnTapPurchase));
			_itemPackSnapping.onCenter += OnSwapItemPack;
			
			// With a null argument, OnSwapItemPack recenters the grid when it has packs, and the
			// resulting onCenter call fills the dots, character and button for the centered pack.
			OnSwapItemPack(null);
			
			// Saves a summary of the available packs as JSON in PlayerPrefs under item_pack_dict
			// each time the shop is built.
			ItemPackTrackerModel trackerModel = new ItemPackTrackerModel(model.GetAvailablePackSummary());
			PlayerPrefs.SetString("item_pack_dict", JsonMapper.ToJson(trackerModel));
		}
		
		/// <summary>
		/// Null means nothing is centered yet. The same object centered again returns early, which
		/// relies on previouslyCentered being set at the end of this method.
		/// </summary>
		private void OnSwapItemPack(GameObject centeredObject) {

			if (centeredObject == null) {
				if (0 < _itemPackGrid.transform.childCount) {
					_itemPackSnapping.Recenter();
				}

				return;
			}

			if (previouslyCentered == centeredObject) {
				return;
			}

			ItemPackModel pack = _itemPackModelDict[centeredObject.name];

			int index = 0;
			
			// The centered dot is drawn lighter (0.5 grey) than the others (0.3), and its position
			// in _dotSprites becomes the page index.
			foreach (UISprite sprite in _dotSprites) {
				if (sprite.name == centeredObject.name) {
					sprite.color = new Color(0.5f, 0.5f, 0.5f, 1f);
					index = _dotSprites.IndexOf(sprite);
				} else {
					sprite.color = new Color(0.3f, 0.3f, 0.3f, 1f);
				}
			}

			// Arrows vanish at the ends: with 4 packs, index 0 hides the left arrow and index 3
			// hides the right one.
			_leftArrow.alpha  = (0 < index) ? 1 : 0;
			_rightArrow.alpha = (index < _dotSprites.Count - 1) ? 1 : 0;

			if (!String.IsNullOrEmpty(pack.serif)) {
				_charaMessageView.Active();
				// Each [/br] marker in the line becomes a newline.
				_charaMessageView.SwapMessage(pack.serif.Replace("[/br]", "\n"), true);
			} else {
				_charaMessageView.Inactive();
			}

			_charaStandView.SetCharacterId(pack.charaId.ToString());
			_charaStandView.SetCharacterOffset(new Vector2(126f, 200f) + Constants.characterShopDispOffset[pack.charaId]);
			
			// The first display pivots from the center. After that, the pivot is Left when the new
			// pack lies to the right of the previous one and Right otherwise.
			UIWidget.Pivot pivot = UIWidget.Pivot.Center;
			if (previouslyCentered != null) {
				if (centeredObject.transform.localPosition.x - previouslyCentered.transform.localPosition.x > 0) {
					pivot = UIWidget.Pivot.Left;
				} else {
					pivot = UIWidget.Pivot.Right;
				}
			}
			_charaStandView.UpdateView(pivot);

			// The button has three states. With no purchase limit, the price is shown with the
			// label centered. A sold-out pack disables the button and shows SoldOutButtonString
			// without the diamond. A limited pack still in stock shows the remaining count and
			// raises the price label to make room for it.
			if (pack.CanBePurchasedWithoutLimit()) {
				_purchaseButton.isEnabled = true;
				
				_purchaseLimitLbl.gameObject.SetActive(false);
				
				_purchaseButtonLbl.transform.LocalPositionY(PurchaseButtonLabelCenteredY);
				_purchaseButtonLbl.text = string.Format(_purchaseButtonFormatString, pack.price);
				_purchaseButtonDiamond.enabled = true;
			} else if (!pack.CanBePurchased()) {
				_purchaseButtonLbl.text = SoldOutButtonString;
				_purchaseButton.isEnabled = false;
				
				_purchaseLimitLbl.gameObject.SetActive(false);
				
				_purchaseButtonLbl.transform.LocalPositionY(PurchaseButtonLabelCenteredY);
				_purchaseButtonDiamond.enabled = false;
			} else {
				_purchaseButton.isEnabled = true;
				
				_purchaseLimitLbl.gameObject.SetActive(true);
				
				_purchaseButtonLbl.text = string.Format(_purchaseButtonFormatString, pack.price);
				_purchaseLimitLbl.text = string.Format(_purchaseLimitFormatString, pack.PacksLeftInStock());

				_purchaseButtonLbl.transform.LocalPositionY(PurchaseButtonLabelDefaultY);
				_purchaseButtonDiamond.enabled = true;
			}
			
			previouslyCentered = centeredObject;
		}

		private Transform GetTransformByPackId(string id) {
			return _itemPackGrid.transform.FindChild(id);
		}

		/// <summary>
		/// The sibling index matches the grid order because of the x positions set on creation. At
		/// the first pack, the centered pack itself is returned, so moving left does nothing.
		/// </summary>
		private Transform GetLeftSiblingOfCentered() {
			int index = _itemPackSnapping.centeredObject.transform.GetSiblingIndex();
			if (0 < index) {
				return _itemPackGrid.GetChild(index - 1);
			}
			return _itemPackSnapping.centeredObject.transform;
		}

		/// <summary>
		/// Mirrors the left lookup; at the last pack, the centered pack itself is returned.
		/// </summary>
		private Transform GetRightSiblingOfCentered() {
			int index = _itemPackSnapping.centeredObject.transform.GetSiblingIndex();
			if (index < _itemPackGrid.GetChildList().Count - 1) {
				return _itemPackGrid.GetChild(index + 1);
			}
			return _itemPackSnapping.centeredObject.transform;
		}

		private void OnBgLoad(IAsset asset) {
			_bg.mainTexture = asset.asset as Texture;
		}

		/// <summary>
		/// The centered container's name is the dictionary key. With too few diamonds, the diamond
		/// dialog opens with the shortfall: a price of 300 with 120 owned asks for 180.
		/// </summary>
		private void OnTapPurchase() {
			ItemPackModel pack = _itemPackModelDict[_itemPackSnapping.centeredObject.name];

			if (UserDataManager.instance.userModel.diamond < pack.price) {
				SingletonBehaviour<HeaderView>.instance.ShowDiamondDialog(pack.price - UserDataManager.instance.userModel.diamond);
				return;
			}

			ShowConfirmPurchaseDialog(pack);
		}

		/// <summary>
		/// Confirming closes the dialog and starts the purchase. The message receives the title,
		/// the price and the current diamond count.
		/// </summary>
		private void ShowConfirmPurchaseDialog(ItemPackModel purchasePack) {
			Singleton<DialogStack>.instance
				.Push(DialogContentType.PurchaseItemPackConfirm)
				.OnConfirmPop()
				.OnCancelPop()
				.OnConfirmEvent(() => {
					StartCoroutine(PostItemPackPurchase(purchasePack));
				})
				.content.ReplaceMessage(purchasePack.title, purchasePack.price.ToString(), UserDataManager.instance.userModel.diamond.ToString());
		}
		
		/// <summary>
		/// The request has no callback, and Flush waits until the model is built. On success, the
		/// returned model replaces the index model and the view is cleared, waiting until it is
		/// empty, before being rebuilt from that model. The home model is reset whether or not the
		/// purchase succeeded.
		/// </summary>
		private IEnumerator PostItemPackPurchase(ItemPackModel purchasePack) {
			
			ItemShopPurchaseModel purchaseModel = new ItemShopPurchaseModel();
			purchaseModel.packageId = purchasePack.packageId;

			SingletonBehaviour<LoadingView>.instance.RequestModel<ItemShopPurchaseModel>(purchaseModel, null);
			yield return StartCoroutine(SingletonBehaviour<LoadingView>.instance.Flush());

			if (purchaseModel.IsSuccess()) {
				Singleton<DialogStack>.instance
					.PushCommonPopup("購入完了", string.Format("{0} \nを購入しました。", purchasePack.title))
					.confirmLabel.text = "閉じる";

				_model = purchaseModel;
				yield return StartCoroutine(ClearView());
				
				Singleton<GameInstance>.instance.presentCount = purchaseModel.presentCount;
				OnLoadShopModel(_model, purchasePack.packageId.ToString());
			}

			Singleton<GameInstance>.instance.SetHomeModel(null);
		}

		private void OnDestroy() {
			// Releases the background loaded in OnLoad under the same name.
			Singleton<GameInstance>.instance.assetPool.Unload("bg_074_256");
		}

		private void CheckKey() {
			if(Input.GetKeyDown(KeyCode.LeftArrow)) {
				_itemPackSnapping.CenterOn(GetLeftSiblingOfCentered());
			}
			else if(Input.GetKeyDown(KeyCode.RightArrow)) {
				_itemPackSnapping.CenterOn(GetRightSiblingOfCentered());
			}
		}

	}
} // namespace Game.Bacon.View
