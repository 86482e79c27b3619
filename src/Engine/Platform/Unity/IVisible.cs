/*
 * Visibility contract for a Unity object: show, hide, a visible flag and its Transform.
 */
using Engine.Common;
using UnityEngine;

namespace Engine.Platform.Unity {
	/// <summary>
	/// Unity表示管理
	/// Monoの拡張機能
	/// </summary>
	public interface IVisible {
		void Show();
		void Hide();

		bool isVisible{ get; set; }
		Transform transform { get; }
	}
}
