using Engine.Common;
using UnityEngine;

using System;

namespace Engine.Platform.Unity {

	/// <summary>
	/// アニメーションエフェクター、NGUI用
	/// </summary>
	public interface IFader {
		/// <summary>
		/// [断片] カラーフェードイン
		/// 規定カラーでのみ効果がかかる（黒、白、指定話なしに変更不可能）
		/// ReverseTicketConfirmなど、変更不要のアクションは、これのみ
		/// </summary>
		void ColorFadeIn(float duration, Action onComplete = null);

		/// <summary>
		/// [断片] カラーフェードアウト
		/// 規定カラーでのみ効果がかかる（黒、白、指定話なしに変更不可能）
		/// ReverseTicketConfirmなど、変更不要のアクションは、これのみ
		/// </summary>
		void ColorFadeOut(float duration, Action onComplete = null);

		/// <summary>
		/// [断片] カラーテクスチャフェード
		/// オリジナルのアセットを使ったテクスチャでタスク用。タップ不要（ずっとタップし続ける様など）。
		/// 複雑なので、テクスチャデフォルト、ずっとタップお続ける様の、ずっと、に関しては、指定無しで内部補完する。
		/// （つまり、モデル情報から、オリジナルテクスチャを取って来て、指定時間のフェードを実行させる）
		/// </summary>
		void ColorFade(Color end, float duration, Action onComplete = null);

		/// <summary>
		/// [断片] フェード処理（テクスチャ使用）
		/// </summary>
		void TextureFade(Texture tex, float start, float end, float duration, int orientation, float softness, Action onComplete = null);
	}
}
