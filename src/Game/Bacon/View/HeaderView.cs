/*
 * Drives the header bar, which shows stamina, tickets and diamonds from the user data manager's
 * model. It counts down stamina regeneration, refills tickets once a day at the model's ticket
 * update time, and opens purchase dialogs when those parts are tapped. Update runs both clocks and
 * writes changed values back through UpdateUserModel before redrawing. Purchases go through the
 * dialog stack and then the loading view, which sends a request model and waits on Flush.
 */
using UnityEngine;
using System.Collections;
using Engine.Platform.Unity;
using Engine.Platform.Unity.NGUI;
using Engine.Platform.Unity.NGUI.Dialog;
using Engine.Common;

using Game.Manager;

using Game.Bacon.View.Header;
using Game.Model;

using DG.Tweening;

using Engine;

using SceneSuite;


namespace Game.Bacon.View {

    public class HeaderView : SingletonBehaviour<HeaderView>, IVisible {

		private InteractionView _headerView;

		public Game.Bacon.View.Header.StaminaView staminaView;
		public Game.Bacon.View.Header.TicketView ticketView;
		public Game.Bacon.View.Header.DiamondView diamondView;
		public UILabel debugLabel;

		Transform IVisible.transform {
			get {
				return base.transform;
			}
		}

		/// <summary>
		/// Real seconds not yet spent on stamina, carried over between frames; realtimeSinceStartup
		/// keeps this count independent of timeScale.
		/// </summary>
		private float _tick;
		private float _recentRt;
		/// <summary>
		/// Wall-clock time of the last ticket check, compared each frame to spot a crossed refill
		/// boundary.
		/// </summary>
		private System.DateTime _recentDt;

		private int _ticketUpdateHour;
		private int _ticketUpdateMin;
		private int _ticketUpdateSec;

		/// <summary>
		/// Refill time as seconds after midnight, e.g. "05:30:00" gives 19800; subtracting it moves
		/// the day boundaries onto the refill time.
		/// </summary>
		private int _ticketUpdateAlign;

		private bool _isVisible = true;
             
        /* --- Unity Behaviour --- */

		protected override void OnAwake(){
			base.OnAwake();
			Initialize();
			// Sets the baseline for the first frame; without it, the first Update would add all
			// the time since startup to _tick.
			_recentRt = Time.realtimeSinceStartup;
			_recentDt = System.DateTime.Now;

			if (debugLabel != null) {
				debugLabel.gameObject.SetActive (false);
			}
		}
        
        private void Start() {
            
        }

		private void Initialize()
		{
			UserDataManager.instance.userDataListener += OnUserDataUpdate;
			
			if (_headerView == null) {
				_headerView = GetComponent<InteractionView> (); 
			}

			if (staminaView != null) {
				staminaView.tappedAction += OnStaminaSelected;
			}

			if (ticketView != null) {
				ticketView.tappedAction += OnTicketSelected;
			}

			if (diamondView != null) {
				diamondView.tappedAction += OnDiamondSelected;
			}

			UpdateView();

			// 初期ではヘッダーを隠しておく
			_isVisible = false;
			// Zero duration hides the header at once, and with _isVisible false the first Show
			// call plays the show animation.
			InteractionViewAnimation.DismissAnimation( _headerView, 0.0f, null );

		}

		private void Update(){

			// 回復時間の処理
			_tick += Time.realtimeSinceStartup - _recentRt;
			_recentRt = Time.realtimeSinceStartup;

			// スタート時はuserModelのIDが空なので即戻す
			if( string.IsNullOrEmpty( UserDataManager.instance.userModel.id ) ){
				// Drops the time that passes before the user is loaded, so it grants no stamina,
				// and the ticket check below is skipped as well.
				_tick = 0;
				return;
			}

			if (1f < _tick) {
				
				// Only whole seconds are used: a _tick of 2.7 spends 2 and keeps 0.7 for later.
				int deltaInt = (int)_tick;
				_tick -= deltaInt;

				var userModel = UserDataManager.instance.userModel;

				// スタミナ回復
				if( userModel.currentStamina < userModel.maxStamina ){
					userModel.timeTillStaminaUpdate -= deltaInt;
					if (userModel.timeTillStaminaUpdate <= 0) {
						// Adding the restore period instead of resetting keeps any overshoot: at
						// -1 with a 300-second period the timer becomes 299. At most one point is
						// restored per pass.
						userModel.timeTillStaminaUpdate  += userModel.staminaRestoreSeconds;
						userModel.currentStamina = Mathf.Min(userModel.currentStamina + 1, userModel.maxStamina);

						// 表示更新（エンジン側でModelの値を書き換えているため書き戻す必要がある）
						UserDataManager.instance.UpdateUserModel(UserDataManager.instance.userModel);
						UpdateView();
					}
				}
			}
				// チケット回復

				var currDt = System.DateTime.Now;

				// DateTime ticks are 100 ns, so dividing by 10000000 gives whole seconds. After
				// the refill offset is subtracted, dividing by 86400 gives a day number that rises
				// at the refill time. With a 05:00 refill, 04:59:59 and 05:00:00 fall on
				// consecutive day numbers.
				long recent = (_recentDt.Ticks / 10000000 - _ticketUpdateAlign) / (60 * 60 * 24);
				long curr = (currDt.Ticks / 10000000 - _ticketUpdateAlign) / (60 * 60 * 24);
				_recentDt = System.DateTime.Now;
				// This check runs every frame, outside the one-second block, and _recentDt moves
				// forward each frame, so one crossed boundary refills only once.
				if (recent < curr) {

					// 回復したらチケット数を満タンにして書き戻し
					var userModel = UserDataManager.instance.userModel;
					userModel.currentTicket = userModel.maxTicket;
					
					// 表示更新（エンジン側でModelの値を書き換えているため書き戻す必要がある）
					UserDataManager.instance.UpdateUserModel(UserDataManager.instance.userModel);
					UpdateView();
				}
		}

        private void OnDestroy() {
			UserDataManager.instance.userDataListener -= OnUserDataUpdate;
        }
		
		public void Show()
		{
			// Without an InteractionView on this object, Show and Hide do nothing.
			if( _headerView == null ){
				return;
			}

			if (!_isVisible) {
				_isVisible = true;
				// 表示
				InteractionViewAnimation.ShowAnimation(_headerView, 0.25f, null);
			}
		}
		
		public void Hide()
		{
			if (_headerView == null) {
				return;
			}
			
			if (_isVisible) {
				_isVisible = false;
				// 非表示
				InteractionViewAnimation.DismissAnimation(_headerView, 0.25f, null);
			}
		}
		
		public bool isVisible
		{
			get { return _isVisible; }
			// The setter changes only the flag and plays no animation, so a later Show or Hide may
			// skip its animation.
			set { _isVisible = value; }
		}

		public void UpdateView(){

			var userModel = UserDataManager.instance.userModel;

			if (staminaView != null) {
				staminaView.SetStamina (userModel.currentStamina);
			}

			if (ticketView != null) {
				ticketView.SetTicket( userModel.currentTicket);
			}

			if (diamondView != null) {
				diamondView.SetDiamond(userModel.diamond);
			}

		}

		private void OnUserDataUpdate() {

			// Expects ticketUpdateTime as "H:M:S"; fewer than three parts or a non-numeric part
			// throws before the redraw.
			_ticketUpdateHour = int.Parse (UserDataManager.instance.userModel.ticketUpdateTime.Split (':') [0]);
			_ticketUpdateMin = int.Parse (UserDataManager.instance.userModel.ticketUpdateTime.Split (':') [1]);
			_ticketUpdateSec = int.Parse (UserDataManager.instance.userModel.ticketUpdateTime.Split (':') [2]);

			_ticketUpdateAlign = _ticketUpdateSec + _ticketUpdateMin * 60 + _ticketUpdateHour * 60 * 60;

			UpdateView();

		}

		private void ShowDialog(string title, string message = "") {
			DialogStack.instance.PushCommonDialog(title, message, OnDialogConfirm, OnDialogCancel);
		}

		private void OnDialogConfirm() {        
			DialogStack.instance.Pop();
		}

		private void OnDialogCancel() {        
			DialogStack.instance.Pop();
		}

		/// <summary>
		/// Below maximum stamina, it offers a refill with the cost and current diamonds filled into
		/// the message, and confirm leads to OnStaminatConfirm. At maximum, it only shows a notice
		/// that closes on confirm.
		/// </summary>
		public void OnStaminaSelected( UnityEngine.Object view ){

			if (UserDataManager.instance.userModel.currentStamina < UserDataManager.instance.userModel.maxStamina) {
                // スタミナ追加ダイアログ
				DialogStack.instance.Push( DialogContentType.AddStamina )
				.OnConfirmPop()
				.OnConfirmEvent( OnStaminatConfirm )
				.OnCancelEvent( OnDialogCancel )
				.content.ReplaceMessage( Constants.staminaAddCost.ToString(), UserDataManager.instance.userModel.diamond.ToString() )
				;

			} else {
                // スタミナ追加ダイアログ(満タン時)
				DialogStack.instance.Push( DialogContentType.AddStaminaMax )
				.OnConfirmEvent( OnDialogCancel )
				;
			}
		}

		/// <summary>
		/// With enough diamonds the stamina request is sent; otherwise the shortfall goes to the
		/// diamond dialog, e.g. a cost of 5 with 3 held passes 2.
		/// </summary>
		public void OnStaminatConfirm(){

            // スタミナ追加確認・ダイアログ

            if (UserDataManager.instance.userModel.diamond >= Constants.staminaAddCost) {
                // 課金宝石が足りる
                // スタミナ追加サーバー処理
                StartCoroutine(PostUserStamina());

			} else {
                // 課金宝石が足りない
                // 宝石購入ダイアログ
                ShowDiamondDialog(Constants.staminaAddCost - UserDataManager.instance.userModel.diamond);
            }
        }

        private IEnumerator PostUserStamina() {

            UserStaminaModel model = new UserStaminaModel();
            SingletonBehaviour<LoadingView>.instance.RequestModel(model);

            // Waits for the loading view to send the queued model; only success shows a
            // confirmation, and a failure shows nothing here.
            yield return StartCoroutine(SingletonBehaviour<LoadingView>.instance.Flush());
            if (model.IsSuccess()) {
                // 完了
                DialogStack.instance.Push(DialogContentType.AddStaminaSuccess).OnConfirmPop();
			}

            yield break;
		}

		public void OnTicketSelected( UnityEngine.Object view ){

			if (UserDataManager.instance.userModel.currentTicket < UserDataManager.instance.userModel.maxTicket) {
                // チケット追加ダイアログ
				var cell = DialogStack.instance.Push(DialogContentType.AddTicketMulti)
                    .OnConfirmPop()
                    .OnCancelEvent(OnDialogCancel)
                .content.GetComponentInChildren<AddTicketCell>();
				// 足りない枚数までのセル（プレハブのセルを複製）
				for (int i = 1; i <= UserDataManager.instance.userModel.maxTicket - UserDataManager.instance.userModel.currentTicket; i++) {
					// The dialog holds one template cell, cloned once per missing ticket: max 5
					// with 2 held gives cells for 1, 2 and 3 tickets. The template is then
					// destroyed.
					var c = NGUITools.AddChild(cell.transform.parent.gameObject, cell.gameObject).GetComponent<AddTicketCell>();
					c.SetValue(i, Constants.ticketAddCost);
					c.recoverAction = a => OnTicketConfirm(a.ticket);
				}
				Destroy(cell.gameObject);

			} else {
                // チケット追加ダイアログ(満タン時)
				DialogStack.instance.Push( DialogContentType.AddTicketMax )
                                    .OnConfirmPop();
			}
		}

		/// <summary>
		/// The total cost is ticketAddCost times ticket and must be covered by the diamonds; any
		/// shortfall goes to the diamond dialog.
		/// </summary>
		public void OnTicketConfirm( int ticket = 1 ){

            // チケット追加確認・ダイアログ
            if (UserDataManager.instance.userModel.diamond >= Constants.ticketAddCost * ticket) {
                // 課金宝石が足りる
                // チケット追加サーバー処理
                StartCoroutine(PostUserTicket(ticket));

			} else {
                // 課金宝石が足りない
                // 宝石購入ダイアログ
                ShowDiamondDialog(Constants.ticketAddCost * ticket - UserDataManager.instance.userModel.diamond);
			}
		}

        private IEnumerator PostUserTicket(int ticket = 1) {

            UserTicketModel model = new UserTicketModel();
            model.count = ticket;
            SingletonBehaviour<LoadingView>.instance.RequestModel(model);

            yield return StartCoroutine(SingletonBehaviour<LoadingView>.instance.Flush());
            if (model.IsSuccess()) {
                // 完了
                DialogStack.instance.Push(DialogContentType.AddTicketSuccess).OnConfirmPop();
			}

            yield break;
        }

		public void OnDiamondSelected( UnityEngine.Object view ){
            // 宝石購入ダイアログ
            DialogStack.instance.Push(DialogContentType.AddDiamond)
                .OnConfirmPop();
        }

		/// <summary>
		/// Shows the missing diamonds next to the current balance; confirm closes it and opens the
		/// general diamond purchase dialog.
		/// </summary>
		public void ShowDiamondDialog( int cost ) {

			// 宝石購入ダイアログ
			DialogStack.instance.Push( DialogContentType.AddDiamondShort )
				.OnConfirmPop()
				.OnCancelPop()
				.OnConfirmEvent( () => { OnDiamondSelected( _headerView ); } )
                .content.ReplaceMessage(
                    cost.ToString(),
                    UserDataManager.instance.userModel.diamond.ToString()
                );
		}
    }
}
