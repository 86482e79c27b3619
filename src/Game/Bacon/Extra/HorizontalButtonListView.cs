/*
 * Builds a centred horizontal row of buttons from parallel label and key lists and keeps one of
 * them highlighted. Init clones the template for each label, spaces the clones 1.2 widths apart,
 * maps each key to its button and highlights the first one. A button tap or a call to Tap(key)
 * re-highlights through UpdateView and raises confirmEvent with the key.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Engine.Common;
using Engine.Platform.Unity;
using UnityEngine;

namespace Game.Bacon.Extra
{
	/// <summary>
	/// 横方向に並んだボタンリストを生成するクラスです。
	/// 番号を使用したコールバックが可能です。
	/// </summary>
	public class HorizontalButtonListView : MonoBehaviour
	{
		/// <summary>
		/// 作成元です。
		/// </summary>
		[SerializeField]private Engine.Platform.Unity.NGUI.InteractionView _src;

		/// <summary>
		/// 作成されたボタン配列です。
		/// </summary>
		private Dictionary<string, Engine.Platform.Unity.NGUI.InteractionView> _buttonDict;

		/// <summary>
		/// コンファームイベント
		/// </summary>
		public event Action<string> confirmEvent;

		private void Awake()
		{
			this._src.gameObject.SetActive(false);
			// The empty handler keeps confirmEvent non-null, so it can be raised with no outside
			// subscriber.
			this.confirmEvent += (obj) =>
			{
			};
		}

		/// <summary>
		/// 開始時処理を行います。
		/// </summary>
		/// <param name="width">リスト幅。</param>
		/// <param name="label_text">リスト項目テキスト配列。</param>
		/// <param name="callback_keys">コールバックキー配列。</param>
		public void Init(float width, List<string> label_text, List<string> callback_keys)
		{
			// ボタン配列が生成されている場合
			if(null != this._buttonDict)
			{
				// Buttons from an earlier Init are destroyed before the dictionary is replaced, so
				// Init can be repeated.
				foreach(var value in this._buttonDict.Values)
				{
					UnityEngine.Object.Destroy(value.gameObject);
				}
			}
			// 配列生成
			this._buttonDict = new Dictionary<string, Engine.Platform.Unity.NGUI.InteractionView>();
			// The width is set on the template, so every clone inherits it.
			this._src.width = (int)width;
			this._src.gameObject.SetActive(true);
			for(var i = 0; i < label_text.Count; i++)
			{
				// 作成
				var item = UnityEngine.Object.Instantiate<Engine.Platform.Unity.NGUI.InteractionView>(this._src);
				item.transform.ResetTo(gameObject);
				item.transform.localPosition = this._src.transform.localPosition;
				// Offset i·1.2w minus (n-1)·1.2w/2 centres the row on the template. For example,
				// width 100 with three labels gives x offsets -120, 0 and 120.
				item.transform.localPosition += Vector3.right * (float)i * (width * 1.2f);
				item.transform.localPosition -= Vector3.right * (float)(label_text.Count - 1) * (width * 1.2f) / 2f;
				// Label i needs callback_keys[i]. Keys must be distinct, since Dictionary.Add
				// throws on a duplicate.
				item.gameObject.SetActive(true);

				// テキスト設定
				item.GetComponentInChildren<UILabel>().text = label_text[i];
				// タップアクション
				item.tappedAction += this.OnTapped(callback_keys[i]);

				// 辞書に登録
				this._buttonDict.Add(callback_keys[i], item);
			}

			// 先頭を選択中にする
			if(0 < this._buttonDict.Count)
			{
				// With no labels, nothing is highlighted.
				this.UpdateView(this._buttonDict[callback_keys[0]]);
			}
			// それがスクロールならリセットさせる
			if(null != this.GetComponent<UIScrollView>())
			{
				this.GetComponent<UIScrollView>().ResetPosition();
			}
			// 後処理
			this._src.gameObject.SetActive(false);
		}

		/// <summary>
		/// 指定のキーボタンをタップします。
		/// </summary>
		/// <param name="key">キー。</param>
		public void Tap(string key)
		{
			// The key must be one given to Init, or the dictionary lookup throws.
			this.UpdateView(this._buttonDict[key]);
			this.confirmEvent(key);
		}

		/// <summary>
		/// 表示状態を変更します。
		/// </summary>
		/// <param name="active">アクティブとするボタン。</param>
		private void UpdateView(Engine.Platform.Unity.NGUI.InteractionView active)
		{
			// 現段階では他をクリアしてから設定する
			foreach(var view in this._buttonDict.Values)
			{
				// Every button is reset to the plain sprite and white text first, so only the
				// active one stays highlighted.
				view.GetComponentInChildren<UISprite>().spriteName = "extra_button";
				view.GetComponentInChildren<UILabel>().color = Color.white;
			}

			active.GetComponentInChildren<UISprite>().spriteName = "extra_button_line";
			active.GetComponentInChildren<UILabel>().color = new Color(0f, 212f / 255f, 254f / 255f);
		}

		/// <summary>
		/// タップ時の処理を作成します。
		/// </summary>
		/// <returns>タップ時の処理。</returns>
		/// <param name="key">生成するボタンに割り当てるキー。</param>
		private Action<UnityEngine.Object> OnTapped(string key)
		{
			return (obj) =>
			{
				// The tapped object is cast back to the button so that button is highlighted.
				this.UpdateView(obj as Engine.Platform.Unity.NGUI.InteractionView);
				this.confirmEvent(key);
			};
		}
	}
}
