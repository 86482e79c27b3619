using UnityEngine;
using System.Collections.Generic;
using Game.Bacon.Novel;
using Engine.Platform.Unity;
namespace Game.Bacon.Novel.Line
{
	/// <summary>入力選択肢画面のUI制御
	/// </summary>
	public class InputChoiceView : MonoBehaviour
	{
		/// <summary>リストの見本
		/// </summary>
		[SerializeField]
		InputChoiceItemView _src;

		/// <summary>選択肢初期化
		/// </summary>
		/// <param name="items">The items.</param>
		public void Init(List<string> items)
		{
		}

		/// <summary>選択終了時に呼ばれる
		/// </summary>
		public event System.Action<int> onFinish;
	}
}
