/*
 * Shows the daily login bonus screen: after the bonus model is fetched through the loading view,
 * it builds a five-by-five sheet of day cells, stamps today's cell with an animation, pops up the
 * item received, and shows a chibi character with a line of text. OnInit must finish the fetch and
 * decrement stampCount before Initialize runs, because the sheet, the stamp target and the popup
 * all index by the decremented count. The stamp animation is a chain of DOTween callbacks:
 * scale-in, then a color flash, then the popup scale and a particle effect. Tapping the popup
 * leaves for the Home scene.
 */
using DG.Tweening;
using Engine.Common;
using Engine.Platform.Unity;
using Engine.Platform.Unity.NGUI;
using Engine.Sound;
using Game.Bacon.Sound;
using Game.Bacon.Type;
using Game.Manager;
using Game.Model;
using SceneSuite;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Bacon.View
{
  public class LoginBonusView : SceneObject
  {
    /// <summary>
    /// Number of cells on the daily sheet, five rows of five. Once stampCount reaches it, the
    /// surplus bonus is stamped and awarded instead of a sheet cell.
    /// </summary>
    private const int MAX_DAILY_BONUS = 25;

    [Header("Prefab")]
    [SerializeField]
    private LoginBonusItem normalItemPrefab;
    [SerializeField]
    private LoginBonusItem rareItemPrefab;
    [SerializeField]
    private GameObject getNormalItemEffect;
    [SerializeField]
    private GameObject getRareItemEffect;

    [SerializeField]
    [Header("Button")]
    private InteractionView gitaiButton;

    [Header("Transform")]
    [SerializeField]
    private Transform firstTransform;
    [SerializeField]
    private Transform lastTransform;
    [SerializeField]
    private Transform forgroundTransform;

    [SerializeField]
    [Header("Daily Sheet")]
    private UISprite remainItemSprite;
    [SerializeField]
    private UISprite remainStampSprite;

    [Header("Get Item Popup")]
    [SerializeField]
    private InteractionView getItemPopup;
    [SerializeField]
    private UISprite getItemSprite;
    [SerializeField]
    private UILabel getItemLabel;
    [SerializeField]
    private UISprite grayBackground;

    [Header("SD Character")]
    [SerializeField]
    private ChibiCharacter.ChibiCharacterController characterController;
    [SerializeField]
    private UILabel contextLabel;

    /// <summary>
    /// Day cells in day order, filled by GenerateDailyItemSheet. PlayStampAnimation indexes it by
    /// stampCount, so the sheet must be built first.
    /// </summary>
    private List<LoginBonusItem> dailyItemList;

		/// <summary>
		/// ロード
		/// </summary>
		public override IEnumerator OnLoad ()
    {
			yield break;
		}

		/// <summary>
		/// 初期化
		/// </summary>
		public override IEnumerator OnInit ()
    {
      getItemPopup.tappedAction += OnTappedPopup;
      gitaiButton.tappedAction += OnPressedGitaiButton;

      // Fetches the login bonus data through the loading view and waits for Flush, so the model is
      // filled before it is read. The decrement that follows makes stampCount the index of today's
      // cell: a count of 3 becomes 2, so days 1 and 2 show static stamps and day 3 is animated.
      LoginBonusModel model = UserDataManager.instance.loginBonusModel;
      SingletonBehaviour<LoadingView>.instance.RequestModel(model);
      yield return StartCoroutine(SingletonBehaviour<LoadingView>.instance.Flush());

      // アニメーションのために先に-1する
      UserDataManager.instance.loginBonusModel.stampCount--;

      // Starts the background music and fades the content in over 0.25 seconds, waiting for the
      // fade to finish before the sheet is built.
      AudioManagerHolder.instance.audioManager.PlayBGM(BGM.BlueLagoon.alias(), 0.25f);
      ContentFade.FadeIn(null, .25f);
      while (!ContentFade.FadeCompleted())
        yield return null;

      // Reads the model again from UserDataManager, so it sees the decremented stampCount.
      Initialize(UserDataManager.instance.loginBonusModel);
    }

		public override IEnumerator OnGoto ()
    {
      // Fades out over 0.25 seconds and waits for the fade before the scene change continues.
      ContentFade.FadeOut(null, .25f);
      while (!ContentFade.FadeCompleted())
        yield return null;
    }

		/// <summary>
		/// アンロード
		/// </summary>
		public override IEnumerator OnUnLoad ()
    {
      yield break;
		}

    public void OnTappedPopup(UnityEngine.Object view)
    {
			Debug.Log ("OnTappedPopup view = " + view);

			// Navigates to the Home scene that sits beside this one under the same parent path.
			SceneMediator.GetInstance().Goto(new SceneId(this.sceneId.Parent.path + "/Home"));
		}

    public void OnPressedGitaiButton(UnityEngine.Object view)
    {
      Debug.Log("OnPressedGitaiButton view = " + view);
      // Each press flips the stored gitai flag through UserDataManager.
      bool gitai = UserDataManager.instance.gitai;
      UserDataManager.instance.UpdateGitai(!gitai);
    }

    private void Initialize(LoginBonusModel model)
    {
      Debug.Log("LoginBonusModel JSON = " + model.ToJson());

      // Order matters: the sheet must exist before PlayStampAnimation reads dailyItemList.
      GenerateDailyItemSheet(model);
      PlayStampAnimation(model);
      SetGetItemPopup(model);
      SetCharacter(model);
    }

    // 日数生成
    private void GenerateDailyItemSheet(LoginBonusModel model)
    {
      // Spacing between columns and rows. The first and last transforms mark opposite corners of
      // the grid, so dividing the distance by 4 gives five evenly spaced positions on each axis.
      float horizonOffset = (lastTransform.localPosition.x - firstTransform.localPosition.x) / 4;
      float verticalOffset =  (lastTransform.localPosition.y - firstTransform.localPosition.y) / 4;

      dailyItemList = new List<LoginBonusItem>();

      for (var day = 0; day < model.bonus.Count; day++)
      {
        LoginBonusItemModel bonus = model.bonus[day];

        LoginBonusItem prefab = null;
        if (bonus.highLight)
        {
          prefab = rareItemPrefab;
        }
        else
        {
          prefab = normalItemPrefab;
        }

        // Row-major placement with five cells per row. For example, day index 7 lands in row 1,
        // column 2.
        int verticalPosition = day / 5;
        int horizonPosition  = day % 5;

        LoginBonusItem loginBonusItem = Instantiate(prefab);
        // Cells are parented next to firstTransform so that its local coordinates apply to them.
        loginBonusItem.transform.SetParent(firstTransform.parent);
        loginBonusItem.transform.localPosition = new Vector3(firstTransform.localPosition.x + (horizonOffset * horizonPosition), firstTransform.localPosition.y + (verticalOffset * verticalPosition), firstTransform.localPosition.z);

        loginBonusItem.day.text = (day + 1).ToString();
        loginBonusItem.count.text = "x" + bonus.count.ToString();
        // The count label appears only for bonuses of more than one item.
        loginBonusItem.count.gameObject.SetActive(bonus.count > 1);
        loginBonusItem.itemSprite.spriteName = bonus.image.value;
        // After the decrement, cells before index stampCount show their stamp at once. The cell at
        // stampCount is left for PlayStampAnimation.
        loginBonusItem.stampSprite.gameObject.SetActive(day <= model.stampCount - 1);

        UISprite sprite = loginBonusItem.GetComponent<UISprite>();
        sprite.MakePixelPerfect();

        dailyItemList.Add(loginBonusItem);
      }

      // The extra slot shows the surplus bonus image, which is used once all 25 days are stamped.
      remainItemSprite.spriteName = model.surplusBonus.image.value;
    }

    // ポップアップ上部アイテム生成
    private void SetGetItemPopup(LoginBonusModel model)
    {
      LoginBonusItemModel itemModel = null;

      // Uses the same threshold as PlayStampAnimation, so the popup shows the item whose stamp is
      // being animated.
      if (model.stampCount >= MAX_DAILY_BONUS)
      {
        itemModel = model.surplusBonus;
      }
      else
      {
        itemModel = model.bonus[model.stampCount];
      }

      getItemSprite.spriteName = itemModel.image.value;
      getItemLabel.text = itemModel.name;
    }

    //キャラクター設定
    private void SetCharacter(LoginBonusModel model)
    {
      string charaId = UserDataManager.instance.userModel.targetCharaId;
      // An empty target id, or "0", falls back to character "1".
      if (string.IsNullOrEmpty(charaId) || charaId.Equals("0"))
      {
        charaId = "1";
      }
      Puzzle.Model.ChibiTheaterModel chibiTheaterModel = Singleton<Game.Bacon.Puzzle.Common.ChibiTheaterManager>.instance.GetChibiTheater(charaId);
      Puzzle.Model.ChibiActionModel chibiActionModel = chibiTheaterModel.GetLoginBonusAction();

      contextLabel.text = chibiActionModel.serifu;
      characterController.Init(charaId, CharacterType.Target);
      characterController.SetScale(0.68f, 0.68f);
      characterController.Play(chibiActionModel.motion);
    }

    // スタンプ押印アニメーション
    private void PlayStampAnimation(LoginBonusModel model)
    {
      // Picks the stamp sprite to animate and whether the bonus is rare. The rare flag later
      // selects the particle effect.
      bool highLighted = false;
      UISprite stampSprite = null;

      if (model.stampCount >= MAX_DAILY_BONUS)
      {
        highLighted = model.surplusBonus.highLight;
        stampSprite = remainStampSprite;
      }
      else
      {
        LoginBonusItem item = dailyItemList[model.stampCount];
        highLighted = model.bonus[model.stampCount].highLight;
        stampSprite = item.stampSprite;
      }

      // The get-item popup starts only after the stamp finishes both its scale-in and its color
      // flash.
      PlayScaleUpAnimation(stampSprite, () =>
      {
        PlayGetItemAnimation(highLighted);
      });
    }

    // ポップアップ上部アイテムアニメーション
    private void PlayGetItemAnimation(bool highLight)
    {
      // The gray background is shown behind the popup while it scales up.
      grayBackground.gameObject.SetActive(true);

      // Scales the popup to its normal size over 0.5 seconds with an overshooting ease.
      var tweener = getItemPopup.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);

      var sequence = DOTween.Sequence();
      sequence.Append(tweener);
      sequence.OnComplete(() =>
      {
        GameObject prefab = null;
        if (highLight)
        {
          prefab = getRareItemEffect;
        }
        else
        {
          prefab = getNormalItemEffect;
        }

        // After the effect is reparented under the foreground transform, it copies the prefab's
        // local position and scale.
        GameObject effect = Instantiate(prefab);
        effect.transform.SetParent(forgroundTransform);
        effect.transform.localPosition = prefab.transform.localPosition;
        effect.transform.localScale    = prefab.transform.localScale;

        var particleRenderer = effect.GetComponent<ParticleSystemRenderer>();
        // Sets the draw order so the particles render over the gray background and the item sprite
        // renders over the particles. For a background queue of 3000, the particles get 3001 and
        // the sprite gets 3002.
        particleRenderer.material.renderQueue = grayBackground.drawCall.renderQueue + 1;
        getItemSprite.drawCall.renderQueue = particleRenderer.material.renderQueue + 1;
      });

      sequence.Play();
    }

    private void PlayScaleUpAnimation(UISprite sprite, System.Action onCompleted = null)
    {
      // The stamp starts invisible at four times its size. It then shrinks to normal over 0.7
      // seconds while fading in during the first 0.3 seconds, because Join runs both tweens
      // together.
      sprite.alpha = 0;
      sprite.transform.localScale = Vector3.one * 4;
      sprite.gameObject.SetActive(true);

      var scaleTweener = sprite.transform.DOScale(Vector3.one, 0.7f).SetEase(Ease.InOutExpo);
      var fadeTweener  = DOTween.To(() => sprite.alpha, (x) => sprite.alpha = x, 1, 0.3f).SetEase(Ease.Linear);

      var sequence = DOTween.Sequence();
      sequence.Append(scaleTweener);
      sequence.Join(fadeTweener);
      sequence.OnComplete(() =>
      {
        // The color flash begins only after scale and fade complete, and the caller's callback is
        // passed along.
        PlayChangeColorAnimation(sprite, onCompleted);
      });

      sequence.Play();
    }

    private void PlayChangeColorAnimation(UISprite sprite, System.Action onCompleted = null)
    {
      // The sprite's own color is captured before it is set to white, so the tween returns it to
      // that color over 0.3 seconds.
      Color defaultColor = sprite.color;
      sprite.color = Color.white;

      var colorTweener = DOTween.To(() => sprite.color, (x) => sprite.color = x, defaultColor, 0.3f).SetEase(Ease.Linear);
      // Without a callback the color tween still runs; it just has no completion action.
      if (onCompleted != null)
      {
        colorTweener.OnComplete(() =>
        {
          onCompleted();
        });
      }
    }
	}
}
