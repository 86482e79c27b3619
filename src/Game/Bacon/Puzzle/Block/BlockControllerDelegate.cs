using UnityEngine;

using Game.Bacon.Puzzle.Model;

namespace Game.Bacon.Puzzle.Block 
{
	/// <summary>
	/// View側からレベル側にユーザの操作を伝える
	/// </summary>
	public interface BlockControllerDelegate {

		/// <summary>
		/// タップされた時に呼ばれる
		/// </summary>
		void OnTapped(BlockController block);
		
		/// <summary>
		/// 長押し時に呼ばれる
		/// </summary>
		void OnLongTapped(BlockController block);
		
		/// <summary>
		/// スワイプ（フリック？）された時に
		/// </summary>
		void OnSwiped(BlockController block, Direction direction);

		/// <summary>
		/// 任意のアニメーションイベント
		/// </summary>
		void OnMatched(BlockController block);

		/// <summary>
		/// 落下終了時
		/// </summary>
		void OnFallen(BlockController block);
	}
}
