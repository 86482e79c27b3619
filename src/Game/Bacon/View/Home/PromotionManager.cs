/*
 * Creates a PromotionView child for each promotion and destroys it when its Init coroutine ends.
 */
using Engine.Platform.Unity;
using Game.Model;
using System.Collections;
using UnityEngine;

namespace Game.Bacon.View.Home {
	/// <summary>
	/// ホーム画面のプロモーションを表示する。Add ごとに PromotionView を子に作って再生し、終わったら破棄する。
	/// 順番待ちは呼び出し側（HomeView.Promotion）が PromotionView.isAdded を見て行う。
	/// </summary>
	public class PromotionManager : SingletonBehaviour<PromotionManager> {

		/// <summary>
		/// model のプロモーションを始め、その PromotionView を返す。
		/// </summary>
		public PromotionView Add(HomeIndexModel.PromotionModel model) {
			var go = new GameObject("Promotion_" + model.type);
			go.layer = gameObject.layer;
			go.transform.ResetTo(gameObject);

			PromotionView view = go.AddComponent<PromotionView>();
			// Play runs on the manager and waits on the view's own coroutine, so the view object
			// is destroyed only once Init has finished.
			StartCoroutine(Play(view, model));
			return view;
		}

		private IEnumerator Play(PromotionView view, HomeIndexModel.PromotionModel model) {
			// PromotionView.Init はスライドショーの確認かストーリーの終了まで終わらない。
			yield return view.StartCoroutine(view.Init(model));
			Destroy(view.gameObject);
		}
	}
}
