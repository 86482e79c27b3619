using System;
using UnityEngine;
using Game.Bacon.Puzzle.Model;

namespace Game.Bacon.Puzzle.View {
	/// <summary>
	/// View側からレベル側にユーザの操作を伝える
	/// </summary>
	public interface BlockViewDelegate {
		
		/// <summary>
		/// タップされた時に呼ばれる
		/// </summary>
		void OnTapped(UnityEngine.Object view);
		
		/// <summary>
		/// 長押し時に呼ばれる
		/// </summary>
		void OnLongTapped(UnityEngine.Object view);
		
		/// <summary>
		/// スワイプ（フリック？）された時に
		/// </summary>
		void OnSwiped(BlockView view, Direction direction);
		
	}
}
