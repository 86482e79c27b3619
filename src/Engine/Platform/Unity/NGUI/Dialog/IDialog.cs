using Engine.Platform.Unity.NGUI.Balloon;
using Engine.Platform.Unity.NGUI.ListView;

namespace Engine.Platform.Unity.NGUI.Dialog {
	// ポップアップ OK or キャンセル
	// アニメーションでもなくて、デフォルトで開いて、選択して、デフォルトで閉じて、イベントハンドラだけ設定して、、、以上。
	// (クリックは、オーバーレイに対して設定する)
	// (アニメーションも一応配慮したものにするが、基本実装はなくても良い)
	// (つまり、アニメーションの変わりは、データの注入のみだったりに変化する)
	public enum ConfirmStyle {
		/// <summary>
		/// Confirmation window style; None leaves the style unset.
		/// </summary>
		POPUP, // ポップアップウィンドウ
		DIALOG, // ダイアログウィンドウ
		None,
	}

	// ポップアップ
	public enum PopupLayout {
		SMALL, // 変更なし
		LIST,
		SCROLL, // ポップアップのインナーだけ、スクロールを使う物
		SLIDESHOW, // スライドショーで、複数を切り替えするもの、左右ボタン
		STORY_RESULT, // 未使用物
		PAGE, // ページ送り
	}
}
