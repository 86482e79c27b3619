/*
 * Shows the result screen after a puzzle run. OnLoad takes the StageResultModel passed through the
 * destination scene query. OnInit loads two BGM tracks and starts music, then RefreshView posts
 * the result until it succeeds, gathers release items, loads the voice, fills the widgets and
 * fades in before ResultAnimation plays. _model is set by PostResult and read by UpdateView and
 * every animation, so those steps only run after the post returns. Next swaps the status panel for
 * the item panel, and Retry and Close refresh the home or event index before leaving the scene.
 */
using DG.Tweening;
using Engine.Platform.Unity;
using Engine.Platform.Unity.Asset;
using Engine.Platform.Unity.NGUI;
using System;
using System.Collections;
using System.Collections.Generic;
using Game.Bacon.Puzzle.Common;
using Game.Bacon.Puzzle.Model;
using Game.Bacon.Puzzle.View;
using Game.Bacon.Sound;
using Game.Bacon.Type;
using Game.Bacon.View.Work;
using Game.Model;
using SceneSuite;
using Engine.Common;
using Game.Bacon.View.ChibiCharacter;
using UnityEngine;
using Game.Bacon.Puzzle.Sound;

namespace Game.Bacon.View
{
	/// <summary>
    /// 仕事結果画面
    /// </summary>
    public class WorkResultView : WorkView
	{
		/// <summary>
		/// インタラクションビュー
		/// </summary>
		private InteractionView _view;

		/// <summary>
		/// モデル
		/// </summary>
		private PuzzleEndModel _model;

		/// <summary>
		/// リザルトモデル
		/// </summary>
		private StageResultModel _stageResult;

		/// <summary>
		/// ステータス
		/// </summary>
		public UIWidget statusWidget;

		/// <summary>
		/// アイテム獲得
		/// </summary>
		public UIWidget getItemWidget;

		/// <summary>
		/// 得点
		/// </summary>
		public UILabel scoreLabel;

		/// <summary>
		/// ハイスコア更新
		/// </summary>
		public UISprite newSprite;

		/// <summary>
		/// ハイスコア
		/// </summary>
		public UILabel highScoreLabel;

		/// <summary>
		/// ランク
		/// </summary>
		public UILabel rankLabel;

		/// <summary>
		/// ランク
		/// </summary>
		public UIWidget rankContainer;

		/// <summary>
		/// レベルビュー
		/// </summary>
		public LevelView levelView;

		/// <summary>
		/// キャラクター
		/// </summary>
		public CharacterView targetView;

		/// <summary>
		///CharacterController
		/// </summary>
		public ChibiCharacterController chikaCharacter;

		/// <summary>
		/// 獲得アイテムビュー
		/// </summary>
		public GotItemView gotItemView;

		/// <summary>
		/// 開放アイテム
		/// </summary>
		public ReleaseItemView releaseItemView;

		/// <summary>
		/// 背景
		/// </summary>
		public UITexture backgroundTexture;

		/// <summary>
		/// セリフ
		/// </summary>
		private string _voiceName;

		/// <summary>
		/// アイテム情報リスト
		/// </summary>
		private List<ItemStockModel> _itemStocks;

		/// <summary>
		/// 開始
		/// </summary>
		protected override void Start()
		{
			if (_view == null)
			{
				_view = GetComponent<InteractionView>();
			}
			// The widgets start at zero alpha so the show animations can fade them in;
			// highScoreLabel and rankLabel are not hidden themselves, but rankContainer is.
			DismissWidget(statusWidget);
			DismissWidget(getItemWidget);
			DismissWidget(scoreLabel);
			DismissWidget(newSprite);
			DismissWidget(rankContainer);
		}

		/// <summary>
		/// ロード前
		/// </summary>
		public override IEnumerator OnPreLoad()
		{
			yield break;
		}
			
		/// <summary>
		/// ロード開始
		/// </summary>
		public override IEnumerator OnLoad()
		{
			// Base loading completes before the background and footer are touched.
			yield return StartCoroutine(base.OnLoad());

			// 背景
			if (_homeModel != null && _homeModel.targetCharacter != null && _homeModel.route[_homeModel.targetCharacter] != null)
			{
				AssetPoolHelper.SetImage(backgroundTexture, _homeModel.route[_homeModel.targetCharacter].bgImage, (UITexture obj) => 
                {
					// Once the route's background image is set, the callback enlarges the texture
					// fivefold.
					obj.transform.localScale = Vector3.one * 5f;
                });
			}

			// フッターの更新
			SingletonBehaviour<FooterView>.instance.HidePrevious();
			SingletonBehaviour<FooterView>.instance.HideHome();

			// 次の画面のに渡されたクエリ
			var query = SceneMediator.GetInstance().destinedSceneId.query;
			// The as cast leaves _stageResult null when the extra object is some other type;
			// RequestModel then sends only what CreatePuzzleEndModel fills.
			if (query.extraObject != null)
			{
				_stageResult = query.extraObject as StageResultModel;
			}
		}

		/// <summary>
		/// 初期化
		/// </summary>
		public override IEnumerator OnInit()
		{
			// Both tracks are loaded before PlaySound starts, so Result can hand over to PuzzleOut
			// without waiting on a load.
			yield return StartCoroutine(Game.Bacon.Puzzle.Common.PuzzleManager<Game.Bacon.Puzzle.Sound.SoundManager>.instance.LoadBGM(Game.Bacon.Sound.BGM.Result));
			yield return StartCoroutine(Game.Bacon.Puzzle.Common.PuzzleManager<Game.Bacon.Puzzle.Sound.SoundManager>.instance.LoadBGM(Game.Bacon.Sound.BGM.PuzzleOut));
			// Not awaited: the music plays while the result is being posted.
			StartCoroutine(PlaySound());

			yield return StartCoroutine(RefreshView());
		}

		/// <summary>
		/// 遷移開始
		/// </summary>
		public override IEnumerator OnGoto()
		{
			// The transition waits until the fade-out has finished.
			ContentFade.FadeOut(oncomplete: null);
			while (ContentFade.FadeCompleted() == false) 
			{
				yield return null;
			}
		}
			
		/// <summary>
		/// ロード終了
		/// </summary>
		public override IEnumerator OnUnLoad()
		{
			// Releases the voice that RefreshView loaded for this screen.
			UnLoadVoice();
			yield break;
		}

		/// <summary>
		/// BGM再生
		/// </summary>
		private IEnumerator PlaySound()
		{
			PuzzleManager<SoundManager>.instance.PlayBGM(BGM.Result);

			// Waits for the Result track's length, then switches tracks; with an 8-second Result
			// track, PuzzleOut starts 8 seconds after playback began.
			yield return new WaitForSeconds(PuzzleManager<SoundManager>.instance.GetBGMLength(BGM.Result.alias()));

			PuzzleManager<SoundManager>.instance.PlayBGM(BGM.PuzzleOut);
		}

		/// <summary>
		/// リザルト要求処理
        /// PostResultが成功するまでループする
		/// </summary>
		IEnumerator PostResult()
		{
			// A fresh request model is built on every attempt from the current _stageResult.
			_model = RequestModel();
			SingletonBehaviour<LoadingView>.instance.RequestModel(_model);

			yield return StartCoroutine(SingletonBehaviour<LoadingView>.instance.Flush());

			if (_model.IsSuccess() == false)
			{
                // Recurses until IsSuccess is true, so RefreshView stays on its first step until
                // the server accepts the result.
                yield return StartCoroutine(PostResult());
			}
		}

		/// <summary>
        /// View更新
		/// </summary>
		IEnumerator RefreshView()
		{
			// Every later step reads _model, so they wait for a successful post.
			yield return StartCoroutine(PostResult());

			var targetCharaId = _homeModel.targetCharacter;

			CharacterPropertyModel character;
			if (_homeModel.character.ContainsKey(targetCharaId))
			{
				character = _homeModel.character[targetCharaId];
			}
			else
			{
				// With no property entry for the target character, the empty release list makes
				// itemStocks empty.
				character = new CharacterPropertyModel();
				character.releaseItem = new List<string>();
			}

			// アイテムストックの取得
			var itemStocks = new List<ItemStockModel>();
			// Keeps the order of character.releaseItem and takes the first matching stock for each
			// id; ids with no match are skipped. With releaseItem [a, b] and beforeReleaseItems
			// [b, c], itemStocks becomes [b].
			for (int i = 0; i < character.releaseItem.Count; i++)
			{
				var itemId = character.releaseItem[i];
				for (int j = 0; j < _model.beforeReleaseItems.Count; j++)
				{
					var itemStock = _model.beforeReleaseItems[j];
					if (itemStock.id == itemId)
					{
						itemStocks.Add(itemStock);
						break;
					}
				}
			}

			//ディレクション演出
			_itemStocks = itemStocks;

			// The character's chibi theater picks the result action by rank, and its voice is what
			// ResultAnimation plays.
			var chibiTheater = Engine.Common.Singleton<Game.Bacon.Puzzle.Common.ChibiTheaterManager>.instance.GetChibiTheater(targetCharaId);

			//行動の取得
			_voiceName = chibiTheater.GetResultAction(_model.rank).voice;

			//音声ロード
			yield return StartCoroutine(LoadVoice(new string[]{_voiceName}));

			//キャラクター更新
			if(chikaCharacter!=null){
				// The chibi uses the fixed id "1" as Hero at half scale and waits idle until
				// ResultAnimation switches it to Delight.
				chikaCharacter.Init("1",CharacterType.Hero);
				chikaCharacter.SetScale(0.5f,0.5f);
				chikaCharacter.Play(ChibiState.Wait);	
			}

			//ヘッダー・フッターの更新
			SingletonBehaviour<FooterView>.instance.Show();
			SingletonBehaviour<HeaderView>.instance.Show();
					
			// モデル更新
			UpdateView();

			// The first loop lets any fade still running finish, then the fade-in runs and the
			// animation starts only when the screen is fully shown.
			while (ContentFade.FadeCompleted() == false)
			{
				yield return null;
			}

			ContentFade.FadeIn(oncomplete: null);

			while (ContentFade.FadeCompleted() == false)
			{
				yield return null;
			}

			//リザルトアニメーション
			ResultAnimation();
		}

		/// <summary>
		/// リザルトリクエストモデル作成
		/// </summary>
		private PuzzleEndModel RequestModel()
		{
			// リクエストパラメータを作成
			var model = _homeModel.CreatePuzzleEndModel();
			if (_stageResult != null)
			{
				// Copies the match logs, drops, score and session from the stage result into the
				// request.
				model.matchInfo = _stageResult.GetMatchLogs();
				model.dropItemInfo = _stageResult.GetDropItems();
				model.totalScore = _stageResult.totalScore;
				model.puzzleSessionId = _stageResult.puzzleSessionId;
			}
			return model;
		}

		/// <summary>
		/// ウィジェットを非表示にする
		/// </summary>
		private void DismissWidget(UIWidget widget)
		{
			if (widget != null)
			{
				// Zero alpha hides the widget but leaves it active for later tweens.
				widget.alpha = 0E0f;
			}
		}

		/// <summary>
		///  ウィジェットを非表示にする
		/// </summary>
		private void DismissWidget(InteractionView view)
		{
			if (view != null)
			{
				// Forwards to the UIWidget overload with the view's widget.
				DismissWidget(view.widget);
			}
		}

		/// <summary>
		/// Viewモデル更新
		/// </summary>
		public void UpdateView()
		{	
			// キャラクター更新
			// ターゲットキャラクター
			if (targetView != null)
			{
				targetView.SetCharacterId(_homeModel.targetCharacter);
				targetView.SetCharacterOffset(new Vector2(-39E0f, 2E+2f));
				targetView.SetCharacterScale(new Vector2(9.5E-1f, 9.5E-1f));
				targetView.UpdateView();
			}

			// スコア更新
			if (scoreLabel != null)
			{
				// The score starts at "0" because CountUpAnimation counts it up to totalScore
				// later.
				scoreLabel.text = "0";
			}

			// ハイスコア更新
			if (highScoreLabel != null)
			{
				// "#,0" groups thousands, so 12345 shows as 12,345 under a comma-grouping culture.
				highScoreLabel.text = _model.hiScore.ToString("#,0");
			}

			// ランク更新
			if (rankLabel != null)
			{
				rankLabel.text = _model.rank.ToString();
			}

			// レベル更新
			if (levelView != null)
			{
				// Takes the before and after experience; the gauge only animates later from
				// ResultAnimation.
				levelView.Init(_model.expMaster, _model.beforeExp, _model.afterExp);
				levelView.UpdateView();
			}

			// 獲得アイテムの更新
			if (gotItemView != null)
			{
				// In events, the event icon atlas is fetched from the asset pool and passed along
				// with the items.
				if (IsEvent())
				{
					//イベントアイコンアトラスを取得
					var asset = Engine.Common.Singleton<GameInstance>.instance.assetPool.Fetch("eventatlas").asset as GameObject;
					var atlas = asset.GetComponent<UIAtlas> ();
					gotItemView.SetModels(_model.gotItems, atlas);

				} else
				{
					gotItemView.SetModels(_model.gotItems);
				}
			}

			// 開放アイテムの更新
			UpdateReleaseItem();
		}

		/// <summary>
		/// 開放アイテムの更新
		/// </summary>
		private void UpdateReleaseItem()
		{
			if (releaseItemView == null)
			{	
				return;
			}
			// An event shows its event model with the remaining display on; otherwise the release
			// items gathered in RefreshView show with it off.
			if(IsEvent())
			{
				//イベント獲得数を取得
				releaseItemView.SetEventModel(_homeModel, _eventType);
				releaseItemView.SetRemainActive(true);
			}else
			{
				releaseItemView.SetReleaseItems(_itemStocks);
				releaseItemView.SetRemainActive(false);
			}

		}

		/// <summary>
		/// リトライ
		/// </summary>
		public void Retry()
		{		

			if (IsEvent())
			{

				// Both branches refresh their index first and then call ShowWorkTop as the
				// callback.
				StartCoroutine(UpdateEventIndex( ShowWorkTop));

			} else
			{

				StartCoroutine(UpdateHomeIndex( ShowWorkTop));		
			}
		}

		/// <summary>
		/// 終了
		/// </summary>
		public void Close()
		{
			if (IsEvent())
			{				
				StartCoroutine(UpdateEventIndex( ()=>{
					// Builds a SingleEvent scene id under the current scene's parent, carrying the
					// event type and id in the query.
					var sceneId = new SceneId(SceneMediator.GetInstance().currentSceneId.Parent.path + "/SingleEvent");
					sceneId.query.keyValues.Add("type",_eventType);
					sceneId.query.keyValues.Add("id",_eventId);
					SceneMediator.GetInstance().Goto(sceneId,false);
				}));				
			}else
			{
				StartCoroutine(UpdateHomeIndex( ()=>ShowScene("/Home") ));
			}
		}

		/// <summary>
		/// 終了
		/// </summary>
		public void Next()
		{
			// Next only switches panels; the item cells open after the switch completes.
			GetItemAnimation();
		}

		/// <summary>
        /// ResultAnimation
		/// </summary>
		void ResultAnimation()
		{
			//ボイス再生
			Game.Bacon.Puzzle.Common.PuzzleManager<Game.Bacon.Puzzle.Sound.VoiceManager>.instance.PlayVoice(_voiceName, 1f);
        
			//テロップ表示
			var seq = DOTween.Sequence();
            // The status panel fades in over 0–0.2 s and the score label over 0.2–0.4 s; the
            // count-up starts only when both finish.
            seq.Append(InteractionViewAnimation.ShowAnimation(statusWidget, 0.2f));
            seq.Insert(0.2f, InteractionViewAnimation.ShowAnimation(scoreLabel, 0.2f));
			seq.OnComplete(()=>{
                // The GainScore sound loops during the count-up and is stopped in the count's
                // callback.
                PuzzleManager<SoundManager>.instance.PlaySE(SEType.GainScore, volume: 1, isLoop: true, duration: 0.1f);
				StartCoroutine(CountUpAnimation(scoreLabel, _model.totalScore,()=>{
					PuzzleManager<SoundManager>.instance.StopSE(SEType.GainScore);		
					// ハイスコア判定
					if (_model.totalScore > _model.hiScore)
					{
						// ニュースコアアニメーション
						NewScoreAnimation(newSprite);					
					}

					// The rank container always pops in, 0.2 s after the count ends.
					NewScoreAnimation(rankContainer,0.2f);

					PuzzleManager<SoundManager>.instance.PlaySE(SEType.Rank, volume: 1, isLoop: false, duration:0.1f);
					levelView.ExpGaugeAnimation();

					//ちかのWin　表示
					if( chikaCharacter != null ){
						chikaCharacter.Play(ChibiState.Delight);
					}
				}));		
			
			});
		}

		/// <summary>
        /// ニュースコアアニメーション
		/// </summary>
		private void NewScoreAnimation(UIWidget widget,float delay=0f)
        {
            if (widget == null)
            {
                return;
            }

            widget.alpha = 0f;
			// The widget starts transparent at three times its size, then shrinks to normal size
			// and fades in together over 0.15 s, after the optional delay.
			widget.transform.localScale = Vector3.one*3f;

			var seq = DOTween.Sequence();
			seq.Insert(0f, widget.transform.DOScale(Vector3.one,0.15f).SetEase(Ease.OutSine));
			seq.Insert(0f, DOTween.To(() => widget.alpha, (a) => widget.alpha = a, 1f, 0.15f).SetEase(Ease.Linear));
			seq.SetDelay(delay);
        }

		/// <summary>
		/// カウントアップアニメーション
		/// </summary>
		IEnumerator CountUpAnimation(UILabel label ,int count,System.Action callback = null)
		{
			if(label == null)
			{
				yield break;
			}
			int currentCount = 0;
			// Dividing by 60 makes the count take about 60 frames. For 12345 the step is 205, and
			// 60 steps reach 12300, so the 61st frame clamps to 12345. A count of 30 uses step 1
			// and takes 30 frames.
			int step = Mathf.Max(1, count/60);
			// If the count is zero or less, the loop is skipped, the label stays unchanged and the
			// callback still runs.
			while( count > currentCount){
				currentCount += step;
				if(currentCount >= count){
					currentCount = count;
				}
				label.text = currentCount.ToString("#,0");
				// Yielding 0 waits one frame between updates.
				yield return 0;
			}

			if(callback!=null){
				callback();
			}
		}

		/// <summary>
        /// アイテムゲットアニメーション
		/// </summary>
		private void GetItemAnimation()
		{
            //表示の更新

			var seq = DOTween.Sequence();
			// The status panel fades out over 0–0.2 s while the item panel fades in over 0.2–0.4
			// s; the got-item cells open only after both finish.
			seq.Insert(0f, InteractionViewAnimation.DismissAnimation(statusWidget, 0.2f));
			seq.Insert(0.2f, InteractionViewAnimation.ShowAnimation(getItemWidget, 0.2f));
			seq.OnComplete(()=>{
				if (gotItemView != null)
				{
					gotItemView.OpenGotItemCells(releaseItemView);
				}
			});
		}
	}
}
