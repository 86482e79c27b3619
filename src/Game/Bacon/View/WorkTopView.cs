/*
 * Drives the work top screen shown before a puzzle. OnLoad runs after the base class has resolved
 * the home or event model, then shows the shared header and footer. OnInit sets the footer's back
 * target, starts the BGM, builds a WorkIndexModel from home and master data, fills the widgets
 * through UpdateView, and fades the content in. Boost item taps toggle ids in _boostItems, and
 * LoadPuzzle sends those ids with the puzzle start request before moving to the work scene. A
 * purchase goes through a confirm dialog, a balance check and then PostBuyRequest, which patches
 * the counts in _model and redraws.
 */
using DG.Tweening;
using Engine.Common;
using Engine.Platform.Unity;
using Engine.Platform.Unity.Asset;
using Engine.Platform.Unity.NGUI;
using Engine.Platform.Unity.NGUI.Dialog;
using Game.Bacon.Map;
using Game.Bacon.Puzzle.Common;
using Game.Bacon.Puzzle.Model;
using Game.Bacon.Puzzle.Sound;
using Game.Bacon.Sound;
using Game.Bacon.View.Work;
using Game.Manager;
using Game.Model;
using Game.Model.Work;
using SceneSuite;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game.Bacon.View
{
    /// <summary>
    /// ワークトップ画面
    /// </summary>
    public class WorkTopView : WorkView
    {
        /// <summary> インタラクションビュー </summary>
        private InteractionView _view = null;

        /// <summary> 進行状態管理モデル </summary>
        private WorkIndexModel _model = null;

        /// <summary> ラベル表示用トゥイーン </summary>
        private Tween _labelTween = null;

        /// <summary> 選択中ブーストアイテム </summary>
        private List<string> _boostItems = new List<string>();

        /// <summary> 背景テクスチャ </summary>
        public UITexture backgroundTexture;

        /// <summary> 進行状態ビュー </summary>
        public ChapterPortraitView chikaView;

        /// <summary> 現在の生体反応ビュー </summary>
        public GitaiView targetView;

        /// <summary> リリースアイテムリストビュー </summary>
        public ReleaseItemView releaseItemView;

        /// <summary> ブーストアイテムリストビュー </summary>
        public BoostItemView boostItemView;

        /// <summary> 経験値ゲージビュー </summary>
        public ExpGaugeView expGaugeView;

        /// <summary> レベルラベル </summary>
        public UILabel levelLabel;

        /// <summary> 次回経験値ラベル </summary>
        public UILabel nextExpLabel;

        /// <summary> パズル説明文ラベル </summary>
        public UILabel selectItemLabel;

        /// <summary> ブーストアイテム説明文ラベル </summary>
        public UILabel boostItemLabel;

        /// <summary> イベントバナー背景スプライト </summary>
        public UISprite eventBannerBase;

        /// <summary> イベントバナーテクスチャ </summary>
        public UITexture eventBanner;

        /// <summary> ステータスウィジェット </summary>
        public GameObject statusWidget;

        /// <summary> プレイボタン </summary>
        public UISprite playButton;

        /// <summary>
        /// 初期化
        /// </summary>
        protected override void Start()
        {
            // イベントの初期化
            if (_view == null)
            {
                // Only fetched when nothing is assigned yet, so a component set beforehand is
                // kept.
                _view = GetComponent<InteractionView>();
            }
            // イベント用バナー画像を非表示にする
            if (eventBanner != null)
            {
                // Both banner parts start invisible. UpdateView raises them to full alpha only in
                // event mode, so outside events they stay hidden.
                eventBanner.alpha = 0;
            }
            if (eventBannerBase != null)
            {
                eventBannerBase.alpha = 0;
            }
            // ブーストアイテムの押下時のイベント設定
            if (boostItemView != null)
            {
                // BoostItemView calls these delegates with the tapped button. OnSelected toggles
                // the item for the next puzzle, and OnBuyItem starts the purchase flow.
                boostItemView.selectedAction = OnSelected;
                boostItemView.buyItemAction = OnBuyItem;
            }
        }

        /// <summary>
        /// プリロード実行
        /// </summary>
        public override IEnumerator OnPreLoad()
        {
            // Nothing is preloaded here; the work model is built in OnInit instead.
            yield break;
        }

        /// <summary>
        /// シーンロード実行
        /// </summary>
        public override IEnumerator OnLoad()
        {
            // The base OnLoad must finish first, because it sets _homeModel, _eventId and
            // _eventType, which OnInit, IsEvent and GetWorkIndexModel all read.
            yield return StartCoroutine(base.OnLoad());

            // 背景を非表示にする。
            SingletonBehaviour<BackgroundView>.instance.Hide();

            // フッター・ヘッダーを表示する
            SingletonBehaviour<FooterView>.instance.Show();
            SingletonBehaviour<HeaderView>.instance.Show();
        }

        /// <summary>
        /// シーン初期化実行
        /// </summary>
        public override IEnumerator OnInit()
        {
            // フッター・ヘッダーを初期化する
            SingletonBehaviour<FooterView>.instance.ShowHome();
            // The back target depends on the mode. Outside an event it returns to the home scene.
            // In an event it returns to the single event scene, with the event type and id as
            // query values.
            if (!IsEvent())
            {
                SingletonBehaviour<FooterView>.instance.SetPrevious("/Game/Home");
            }
            else
            {
                Query query = new Query(string.Empty);
                query.keyValues.Add("type", _eventType);
                query.keyValues.Add("id", _eventId);
                SingletonBehaviour<FooterView>.instance.SetPrevious("/Game/SingleEvent", query);
            }

            // BGMをロードする
            yield return StartCoroutine(PuzzleManager<SoundManager>.instance.LoadBGM(BGM.PuzzleOut));
            // The out-of-puzzle BGM is loaded before it plays; LoadPuzzle later loads the
            // in-puzzle track.
            PuzzleManager<SoundManager>.instance.PlayBGM(BGM.PuzzleOut);

            // ビューをセットアップする
            _model = GetWorkIndexModel();
            // The model must exist before UpdateView, which dereferences _model throughout.
            UpdateView();

            // 画像読み込み
            AssetPoolHelper.SetImage(backgroundTexture, _homeModel.route[_homeModel.targetCharacter].bgImage, (obj) =>
            {
                // The background image comes from the target character's route entry, and the
                // loaded object is scaled up fivefold.
                obj.transform.localScale = Vector3.one * 5;
            });

            // パーティクルエフェクトを表示する
            ShowParticle();

            // コンテンツフェード完了まで待つ
            while (!ContentFade.FadeCompleted())
            {
                // Waits out any fade still running from the previous scene before starting the
                // fade-in.
                yield return null;
            }

            // フェード開始
            ContentFade.FadeIn();

            // コンテンツフェード完了まで待つ
            while (!ContentFade.FadeCompleted())
            {
                // The content is fully visible from here, so the tutorial opens over a finished
                // screen.
                yield return null;
            }

            // チュートリアル
            if (!UserDataManager.instance.IsComplete(UserDataManager.TutorialType.Work))
            {
                // Marked complete before it is shown, so the work tutorial appears only once.
                UserDataManager.instance.SetComplete(UserDataManager.TutorialType.Work, true);
                ShowTutorial();
            }

            // プラグインのログ送信
            LoggingManager.instance.TapJoyPlacement("WorkTopView");
        }

        /// <summary>
        /// 次のシーン遷移実行
        /// </summary>
        public override IEnumerator OnGoto()
        {
            // フェード開始
            ContentFade.FadeOut();

            // コンテンツフェード完了まで待つ
            while (!ContentFade.FadeCompleted())
            {
                // The fade-out finishes before UI input is switched back on; LoadPuzzle is what
                // switches it off.
                yield return null;
            }

            // UIを有効化
            UICameraSet.EnableUI(true);
        }

        /// <summary>
        /// シーンアンロード実行
        /// </summary>
        public override IEnumerator OnUnLoad()
        {
            yield break;
        }

        /// <summary>
        /// 進行状態管理モデル生成
        /// </summary>
        private WorkIndexModel GetWorkIndexModel()
        {
            // Builds a fresh snapshot on each call; nothing is cached between calls.
            WorkIndexModel target = new WorkIndexModel();
            MasterModel masterModel = GameInstance.instance.masterModel;
            HomeIndexModel homeModel = this._homeModel;

            // 生体反応
            target.targetCharaId = homeModel.targetCharacter;

            // チカは現状生体反応させない
            if (target.targetCharaId == "0" || target.targetCharaId == "1")
            {
                // Ids 0 and 1 are replaced with 2, so in those cases the face, color, level and
                // exp shown are character 2's.
                target.targetCharaId = "2";
            }
            // PostBuyRequest stores the updated list in the game instance after a purchase.
            target.boostItems = GameInstance.instance.boostItems();

            // プレイヤー情報
            CharacterPropertyModel user;
            if (homeModel.character.ContainsKey(target.targetCharaId))
            {
                user = homeModel.character[target.targetCharaId];
            }
            else
            {
                // A character missing from the home model falls back to a default
                // CharacterPropertyModel, so the reads below use its defaults instead of failing
                // on the dictionary lookup.
                user = new CharacterPropertyModel();
            }
            target.puzzleLv = user.puzzleLv;

            // レベルテーブル
            List<MasterModel.ExpTableModel> expTable = null;
            // Scans every exp entry without breaking, so when several entries share the table id
            // the last one wins. With no match, expTable stays null.
            for (int i = 0; i < masterModel.exp.Count; i++)
            {
                MasterModel.ExpModel exp = masterModel.exp[i];
                if (exp.expId == user.expTableId)
                {
                    expTable = exp.table;
                }
            }
            WorkLevelModel levelModel = new WorkLevelModel(expTable);
            // Both thresholds are looked up from the user's total exp.
            PuzzleEndModel.ExpTableModel currentExpTable = levelModel.GetCurrentExpTable(user.currentExp);
            PuzzleEndModel.ExpTableModel nextExpTable = levelModel.GetNextExpTable(user.currentExp);

            // 次のレベルに対するExpがない場合は最高レベルだったため、一切表示させない
            if (currentExpTable != null && nextExpTable != null)
            {
                // Both values are made relative to the current level's threshold. Example: total
                // 150, current threshold 100 and next threshold 300 give currentExp 50 and nextExp
                // 200. UpdateView then shows 150 to go and a gauge at 0.25. When either threshold
                // is null, both fields are left unset.
                target.currentExp = user.currentExp - currentExpTable.exp;
                target.nextExp = nextExpTable.exp - currentExpTable.exp;
            }

            // 解放アイテム
            for (int i = 0; i < user.releaseItem.Count; i++)
            {
                // Only ids known to the home model's release item table are added, in the user's
                // order; unknown ids are skipped without notice.
                string releaseItemId = user.releaseItem[i];
                if (homeModel.releaseItem.ContainsKey(releaseItemId))
                {
                    target.releaseItems.Add(homeModel.releaseItem[releaseItemId]);
                }
            }

            return target;
        }

        /// <summary>
        /// 表示の更新
        /// </summary>
        public void UpdateView()
        {
            // リリースアイテムの更新
            UpdateReleaseItem();

            // ブーストアイテムの更新
            if (boostItemView != null)
            {
                // Hands over the same item objects that PostBuyRequest later edits in place.
                boostItemView.SetModels(_model.boostItems);
            }

            // 進行状態の更新
            if (chikaView != null)
            {
                // チカだけは黒色を設定するようにする
                chikaView.SetGitaiColor(Constants.characterColorList[int.Parse("1")]);
            }

            // 生体反応の更新
            if (targetView != null)
            {
                // The sprite name pads the id to two digits, e.g. id 2 becomes work_mini_face_02.
                // The color uses the parsed id as an index into characterColorList, so a
                // non-numeric id makes int.Parse throw.
                targetView.SetSpriteName("work_mini_face_" + _model.targetCharaId.PadLeft(2, '0'));
                targetView.SetGitaiColor(Constants.characterColorList[int.Parse(_model.targetCharaId)]);
            }

            // レベルの更新
            if (levelLabel != null)
            {
                levelLabel.text = _model.puzzleLv.ToString();
            }

            // 次のレベルまでの経験値更新
            if (nextExpLabel != null)
            {
                // A zero span is shown as a hyphen instead of a remaining amount.
                if (_model.nextExp == 0)
                {
                    // 次の情報がない = 最大レベルの可能性が高いのでハイフンを設定する
                    nextExpLabel.text = "-";
                }
                else
                {
                    // The remaining exp is the span minus the progress, both relative to the
                    // current level; see the example in GetWorkIndexModel.
                    nextExpLabel.text = (_model.nextExp - _model.currentExp).ToString();
                }
            }

            // 経験値ゲージの更新
            if (expGaugeView != null)
            {
                // The gauge fill is progress over span, e.g. 50 / 200 = 0.25.
                expGaugeView.SetValue((float)_model.currentExp / (float)_model.nextExp);
            }

            // ワークTopのバナーの設定
            if (IsEvent())
            {
                // The small banner URL is derived from the event type and id and loaded
                // asynchronously. The texture is made visible right away, before the load ends.
                if (eventBanner != null)
                {
                    // 必要であればイベントバナーを読み込む。
                    string bannerUrl = ModelHelper.EventSmallBannerImageURL(_eventType, _eventId);
                    eventBanner.AsyncRawLoad(bannerUrl);
                    eventBanner.alpha = 1;
                }
                if (eventBannerBase != null)
                {
                    eventBannerBase.alpha = 1;
                }
            }

            // ワークTopのバナーを表示するかどうかで、ステータスウィジェットの位置を変える。
            if (statusWidget != null)
            {
                if (IsEvent())
                {
                    // With the event banner shown, the status block sits at local y 223; otherwise
                    // it sits at 243, 20 units higher.
                    statusWidget.transform.LocalPositionY(223);
                }
                else
                {
                    statusWidget.transform.LocalPositionY(243);
                }
            }
        }

        /// <summary>
        /// リリースアイテムのセットアップ
        /// </summary>
        private void UpdateReleaseItem()
        {
            // Without an assigned view there is nothing to fill.
            if (releaseItemView == null)
            {
                return;
            }
            // Event mode shows the event's own items from the event home model, and normal mode
            // shows the user's unlocked items from the work model. The remaining display is turned
            // on only in event mode.
            if (IsEvent())
            {
                releaseItemView.SetEventModel(_homeModel, _eventType);
            }
            else
            {
                releaseItemView.SetReleaseItems(_model.releaseItems);
            }
            releaseItemView.SetRemainActive(IsEvent());
        }

        /// <summary>
        /// パーティクルエフェクト表示
        /// </summary>
        private void ShowParticle()
        {
            // The prefab is loaded from Resources on each call, and a missing prefab simply skips
            // the effect.
            GameObject particlePrefab = Resources.Load("Prefabs/Effects/PuzzleStartButton") as GameObject;
            if (particlePrefab == null)
            {
                return;
            }

            GameObject particle = GameObject.Instantiate(particlePrefab) as GameObject;
            // Setting transform.parent keeps the world transform, so scale and local position are
            // reset right after to match the prefab's own layout under this view.
            particle.transform.parent = transform;
            particle.transform.localScale = Vector3.one;
            particle.transform.localPosition = particlePrefab.transform.localPosition;

            ParticleSystemRenderer[] particles = particle.GetComponentsInChildren<ParticleSystemRenderer>();
            // Each particle renderer is moved five render queue slots past the play button's draw
            // call, so the effect draws over the button. If the button or its draw call is
            // missing, the method returns on the first renderer and no queue is changed.
            foreach (ParticleSystemRenderer p in particles)
            {
                // プレイボタンから何も参照できない場合は抜ける
                if (playButton == null || playButton.drawCall == null)
                {
                    return;
                }
                p.material.renderQueue = playButton.drawCall.renderQueue + 5;
            }
        }

        /// <summary>
        /// 開始ボタン
        /// </summary>
        public void StartPuzzle()
        {
            // 現在のスタミナがマイナスの場合はダイアログを表示する
            if (UserDataManager.instance.userModel.currentStamina <= 0)
            {
                // Zero or negative stamina blocks the start. A dialog shows the stamina refill
                // cost and the user's diamonds, and confirming hands over to the header's stamina
                // confirmation. The puzzle is not started on this path.
                DialogStack.instance.Push(DialogContentType.AddStaminaShort)
                .OnConfirmPop()
                .OnCancelPop()
                .OnConfirmEvent(() =>
                {
                    // スタミナの確認表示を行う
                    HeaderView.instance.OnStaminatConfirm();
                })
                .content.ReplaceMessage(Constants.staminaAddCost.ToString(), UserDataManager.instance.userModel.diamond.ToString());
                return;
            }

            // パズル開始する
            StartCoroutine(LoadPuzzle());
        }

        /// <summary>
        /// ブーストアイテム説明押下
        /// </summary>
        public void ShowInfo()
        {
            // Confirm and cancel both just close the info dialog.
            DialogStack.instance.Push(DialogContentType.BoostItemInfo).OnConfirmPop().OnCancelPop();
        }

        /// <summary>
        /// チュートリアル表示
        /// </summary>
        public void ShowTutorial()
        {
            // Image names run from 01 up to workTutorialImageCount, padded to two digits, e.g.
            // work_tutorial_03.png for the third slide.
            SlideShowDialogContent slideContent = (SlideShowDialogContent)DialogStack.instance.Push(DialogContentType.SlideShow).content;
            List<string> images = new List<string>();
            for (int i = 1; i <= Constants.workTutorialImageCount; i++)
            {
                images.Add("work_tutorial_" + i.ToString().PadLeft(2, '0') + ".png");
            }
            slideContent.span = 570;
            slideContent.AsyncSetImages(images);
            slideContent.dialog.OnConfirmPop();
        }

        /// <summary>
        /// ブーストアイテムチュートリアル表示
        /// </summary>
        /// <param name="id"></param>
        private void ShowBoostItemTutorial(string id)
        {
            // Completion is tracked per item by appending the id to the boost item tutorial key,
            // so each item's slide shows once, on the first tap or purchase.
            string key = UserDataManager.TutorialType.BoostItem.ToString() + id;
            if (UserDataManager.instance.IsComplete(key))
            {
                return;
            }
            UserDataManager.instance.SetComplete(key, true);
            SlideShowDialogContent slideContent = (SlideShowDialogContent)DialogStack.instance.Push(DialogContentType.SlideShow).content;
            List<string> images = new List<string>();
            images.Add("boost_tutorial_" + id.PadLeft(2, '0') + ".png");
            slideContent.span = 570;
            slideContent.AsyncSetImages(images);
            slideContent.dialog.OnConfirmPop();
        }

        /// <summary>
        /// ブーストアイテム説明表示を変更する
        /// </summary>
        /// <param name="model"></param>
        private void ShowBoostItemInfo(BoostItemModel model)
        {
            if (boostItemLabel == null || selectItemLabel == null)
            {
                // ターゲットが見つからないため表示しない
                return;
            }

            // 実行中のアニメーションを停止する
            if (_labelTween != null)
            {
                // Killing the previous sequence cancels a pending swap-back, so rapid taps restart
                // the description window instead of stacking tweens.
                _labelTween.Kill();
            }

            // 説明文のテキストを設定しておく
            boostItemLabel.text = model.description;

            // アニメーション作成
            Sequence sequence = DOTween.Sequence();
            // Both fades start at time 0 and last 0.25 s, cross-fading the description in and the
            // puzzle text out.
            sequence.Insert(0, InteractionViewAnimation.FadeAnimation(boostItemLabel, 1.0f, 0.25f));

            // パズル説明文のアルファ値を下げる
            sequence.Insert(0, InteractionViewAnimation.FadeAnimation(selectItemLabel, 0.0f, 0.25f));

            // 最後にCallbackを設定しておく
            sequence.OnComplete(() =>
            {
                // 変更を戻す
                ShowSelectItemLabel();
            });

            // アニメーション開始
            sequence.Play();

            // ラベルのトゥイーンを保存しておく
            _labelTween = sequence;
        }

        /// <summary>
        /// パズル説明文
        /// </summary>
        private void ShowSelectItemLabel()
        {
            if (boostItemLabel == null || selectItemLabel == null)
            {
                // ターゲットが見つからないため表示しない
                return;
            }

            // 実行中のアニメーションを停止する
            if (_labelTween != null)
            {
                _labelTween.Kill();
            }

            // アニメーション作成
            Sequence sequence = DOTween.Sequence();
            // These fades are inserted at 2 s, so after ShowBoostItemInfo completes the
            // description stays up about two more seconds before the puzzle text returns.
            sequence.Insert(2, InteractionViewAnimation.FadeAnimation(selectItemLabel, 1.0f, 0.25f));

            // ブーストアイテム説明文のアルファ値を下げる
            sequence.Insert(2, InteractionViewAnimation.FadeAnimation(boostItemLabel, 0.0f, 0.25f));

            // アニメーション開始
            sequence.Play();

            // ラベルのトゥイーンを保存しておく
            _labelTween = sequence;
        }

        /// <summary>
        /// パズル読み込み
        /// </summary>
        public IEnumerator LoadPuzzle()
        {
            // Input stays off while assets and the start request load, and it is switched back on
            // here only if the request fails.
            UICameraSet.EnableUI(false);

            yield return StartCoroutine(PuzzleManager<SoundManager>.instance.LoadBGM(BGM.PuzzleIn));

            // ちびシアターモデルの取得
            ChibiTheaterModel chibiTheater = ChibiTheaterManager.instance.GetChibiTheater(_homeModel.targetCharacter);
            // Voices for the target character's chibi theater are loaded and flushed before the
            // request, so they are ready when the puzzle scene opens.
            yield return StartCoroutine(LoadVoice(chibiTheater.GetPlayVoiceNames(), true));

            // パズルスタート
            PuzzleStartModel requestModel = _homeModel.CreatePuzzleStartModel();
            // The selected ids are copied into a new list, so later taps on this screen don't
            // change the request.
            List<string> boostItemIds = new List<string>();
            if (_boostItems != null)
            {
                for (int i = 0; i < _boostItems.Count; i++)
                {
                    string id = _boostItems[i];
                    boostItemIds.Add(id);
                }
            }
            requestModel.boostItems = boostItemIds;
            SingletonBehaviour<LoadingView>.instance.RequestModel(requestModel);
            yield return StartCoroutine(SingletonBehaviour<LoadingView>.instance.Flush());
            // A failed request restores input and leaves the player on this screen with the
            // selection intact.
            if (!requestModel.IsSuccess())
            {
                UICameraSet.EnableUI(true);
                yield break;
            }

            // フッター・ヘッダーを非表示にする
            SingletonBehaviour<FooterView>.instance.Hide();
            SingletonBehaviour<HeaderView>.instance.Hide();

            // パズルに必要なモデルを生成
            requestModel.boostItems = boostItemIds;

            // パズルトップに遷移
            SceneId nextSceneId = GetNextSceneId("/Work");
            // The request model travels to the work scene as the query's extra object, and
            // GetNextSceneId adds the event keys in event mode.
            nextSceneId.query.SetExtraObject(requestModel);
            SceneMediator.GetInstance().Goto(nextSceneId);
        }

        #region CallbackMethod

        /// <summary>
        /// ブーストアイテム押下
        /// </summary>
        /// <param name="button"></param>
        public void OnSelected(BoostItemButton button)
        {
            // The tutorial check runs on every tap, but the tutorial shows only once per item.
            BoostItemModel model = button.model;
            ShowBoostItemTutorial(model.id);

            // A tap toggles the selection. The first tap adds the id and shows its description; a
            // second tap removes it with no animation.
            if (!_boostItems.Contains(model.id))
            {
                // 選択中のブーストアイテムを追加する
                ShowBoostItemInfo(model);
                _boostItems.Add(model.id);
            }
            else
            {
                _boostItems.Remove(model.id);
            }
        }

        /// <summary>
        /// ブーストアイテム購入
        /// </summary>
        /// <param name="button"></param>
        private void OnBuyItem(BoostItemButton button)
        {
            BoostItemModel model = button.model;

            // The confirmation shows the cost (exchangeNum), the item name and the current
            // diamonds. Confirming passes to ShowBuyDialog, which posts the purchase when diamonds
            // cover the cost. Otherwise it opens the diamond dialog with the shortfall, e.g. a
            // cost of 30 with 12 held asks for 18.
            DialogStack.instance.Push(DialogContentType.AddBoostItem)
            .OnConfirmPop()
            .OnCancelPop()
            .OnConfirmEvent(() =>
            {
                // 本当に購入しますか？
                ShowBuyDialog(model);
            })
            .content.ReplaceMessage(model.exchangeNum.ToString(), model.name, UserDataManager.instance.userModel.diamond.ToString());

            // チュートリアル
            ShowBoostItemTutorial(model.id);
        }

        /// <summary>
        /// ブーストアイテム購入ダイアログ表示
        /// </summary>
        /// <param name="model"></param>
        private void ShowBuyDialog(BoostItemModel model)
        {
            // エリクサー数がモデルの必要量より大きい場合は購入処理を行う
            if (UserDataManager.instance.userModel.diamond >= model.exchangeNum)
            {
                // ダイアログをタップできないようにする
                UICameraSet.EnableDialogUI(false);
                // 購入処理
                StartCoroutine(PostBuyRequest(model));
            }
            else
            {
                // ダイアログ表示
                HeaderView.instance.ShowDiamondDialog(model.exchangeNum - UserDataManager.instance.userModel.diamond);
            }
        }

        /// <summary>
        /// ブーストアイテム購入リクエスト
        /// </summary>
        /// <param name="model"></param>
        private IEnumerator PostBuyRequest(BoostItemModel model)
        {
            // ShowBuyDialog disables dialog input before this coroutine starts.
            ShopBoostItemModel request = new ShopBoostItemModel(model);

            // ローディング表示
            SingletonBehaviour<LoadingView>.instance.RequestModel(request);
            yield return StartCoroutine(SingletonBehaviour<LoadingView>.instance.Flush());
            // Dialog input is restored after the request, whether it succeeded or not.
            UICameraSet.EnableDialogUI(true);

            if (!request.IsSuccess())
            {
                yield break;
            }

            // ダイアログを表示する
            DialogStack.instance.PushCommonPopup("Support Item購入", model.name + "を購入しました。").OnConfirmPop();

            // ブーストアイテムの情報を更新する
            foreach (BoostItemModel target in _model.boostItems)
            {
                // Counts are copied by id from the response into the items held in _model, and the
                // first matching id wins. Items absent from the response keep their old count.
                foreach (BoostItemModel popModel in request.boostItems)
                {
                    if (target.id.Equals(popModel.id))
                    {
                        target.num = popModel.num;
                        break;
                    }
                }
            }

            // 表示の更新
            UpdateView();

            // Storing the response list means the next GetWorkIndexModel call starts from the new
            // counts.
            GameInstance.instance.SetBoostItems(request.boostItems);
        }

        #endregion CallbackMethod
    }
}
