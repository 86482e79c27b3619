/*
 * Shows a carousel of character portraits for the album and reports which character is in the
 * centre. Init builds one panel for each character whose portrait asset name is non-empty, and
 * counts them into _max first so the wrap arithmetic in Index and Slot works while panels are
 * placed. A tap beyond 150 units either side, or a horizontal drag, steps _currentIndex by one and
 * wraps it through Index. UpdatePosition then tweens every panel, and onChangeEvent is raised with
 * the centre character's id. Init must run before any tap or drag, since it fills the panel list
 * and the id map.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Engine.Common;
using Engine.Platform.Unity;
using Game.Model;
using UnityEngine;

namespace Game.Bacon.Extra
{
	public class AlbumCharacterSelectView : Engine.Platform.Unity.NGUI.InteractionView
	{
		/// <summary>
		/// 幅です。
		/// </summary>
		private const float _width = 300f;

		/// <summary>
		/// ジェスチャーでのキャラ選択切り替えイベント
		/// </summary>
		public event Action<string> onChangeEvent;

		/// <summary>
		/// Template panel. It is active only while Init clones it, so the clones start active, and
		/// it is hidden otherwise.
		/// </summary>
		[SerializeField]private UIPanel _src;
		private int _currentIndex;
		private int _max;
		/// <summary>
		/// Four slots: 0 is the centre, 1 is the right, and 3 is the left. Slot 2 repeats the
		/// centre position, so panels parked there sit behind the centred one at a lower depth and
		/// alpha.
		/// </summary>
		private readonly Vector3[] _pos = new Vector3[]
		{
			new Vector3(0f, 200f, 0f),
			new Vector3(200f, 200f, 0f),
			new Vector3(0f, 200f, 0f),
			new Vector3(-200f, 200f, 0f),
		};
		private List<UIPanel> _panelList;
		/// <summary>
		/// Maps the counter i from Init to a character id. The keys match _panelList indices, so
		/// _currentIndex looks up both.
		/// </summary>
		private Dictionary<int, string> _positionCharaIdDict;

		protected override void Awake()
		{
			this._panelList = new List<UIPanel>();
			this._positionCharaIdDict = new Dictionary<int, string>();
			this._src.gameObject.SetActive(false);
		}

		/// <summary>
		/// 開始時の処理を行います。
		/// </summary>
		/// <param name="character_id_list">キャラクター ID リスト。</param>
		public void Init(List<string> character_id_list)
		{
			this._src.gameObject.SetActive(true);
			var i = 0;
			// This pass only counts usable characters, so _max is complete before the second pass
			// wraps indices by it.
			foreach(var key in character_id_list)
			{
				var asset_name = Singleton<GameInstance>.instance.masterModel.character[key].PortraitAssetName();
				if(null == asset_name || string.Empty == asset_name)
				{
					continue;
				}
				this._max++;
			}

			foreach(var key in character_id_list)
			{
				var asset_name = Singleton<GameInstance>.instance.masterModel.character[key].PortraitAssetName();
				if(null == asset_name || string.Empty == asset_name)
				{
					continue;
				}
				var panel = UnityEngine.Object.Instantiate<UIPanel>(this._src);
				panel.transform.ResetTo(gameObject);
			// The position wraps by _max. With more than four portraits, Slot maps the index onto
			// the four entries of _pos.
			panel.transform.localPosition += this._pos[this.Slot(i % this._max)];
				panel.alpha = 0.33f;
				// The tint is picked by the id parsed as an integer, so ids must be numeric and
				// within the colour list. Multiplying by 0.5 scales all four channels, alpha
				// included.
				panel.GetComponentInChildren<UISprite>().color = Constants.characterLabelColorList[int.Parse(key)] * 0.5f;
				this._panelList.Add(panel);
				this._positionCharaIdDict.Add(i, key);
				// The portrait prefab is attached only when the asset pool already holds the
				// asset; otherwise the panel has no portrait.
				if(null != Singleton<GameInstance>.instance.assetPool.Fetch(asset_name).asset)
				{
					var prefab = Singleton<GameInstance>.instance.assetPool.Fetch(asset_name).asset as GameObject;
					var obj = UnityEngine.Object.Instantiate<GameObject>(prefab);
					obj.transform.ResetTo(panel);
					obj.transform.localPosition += Vector3.down * 180f;
					obj.transform.localScale = Vector3.one* 1.5f;
				}
				i++;
			}
			// Panel 0 goes to the centre; _currentIndex is still 0 here, so the highlight in
			// UpdatePosition matches.
			this.UpdatePosition(0);

			this.onChangeEvent(this._positionCharaIdDict[0]);

			// Hiding the template again keeps it out of the carousel.
			this._src.gameObject.SetActive(false);
		}

		/// <summary>
		/// 値を配列長で丸めます。
		/// </summary>
		/// <returns>The index.</returns>
		/// <param name="i">I.</param>
		private int Index(int i)
		{
			// Adding _max until the value is non-negative lets negative offsets wrap. For example,
			// with _max 5, -1 becomes 4. The modulo then keeps the result in 0.._max-1.
			while(0 > i)
			{
				i += this._max;
			}
			i = i % this._max;
			return i;
		}

		/// <summary>
		/// Maps a wrapped index onto a slot of _pos. With more panels than slots, the right and
		/// left neighbours keep their slots and the rest wait behind the centre.
		/// </summary>
		private int Slot(int move)
		{
			// With four or fewer panels the wrapped offset is used as the slot. With more, offset
			// _max-1 goes left (3) and the rest park at 2. For example, with _max 6, offset 5
			// gives 3 and offset 3 gives 2.
			if(this._max <= this._pos.Length || 0 == move || 1 == move)
			{
				return move;
			}
			return (this._max - 1 == move) ? 3 : 2;
		}

		public override void OnTapped()
		{
			base.OnTapped();

			var point = CameraSet.TappedLocalPoint(gameObject);

			// The point is local to this view. Taps right of 150 advance, taps left of -150 go
			// back, and taps in between do nothing.
			if(150f < point.x)
			{
				++this._currentIndex;
				this._currentIndex = this.Index(this._currentIndex);
				this.UpdatePosition(this._currentIndex);

				this.onChangeEvent(this._positionCharaIdDict[this._currentIndex]);
			}
			else if(-150f > point.x)
			{
				--this._currentIndex;
				this._currentIndex = this.Index(this._currentIndex);
				this.UpdatePosition(this._currentIndex);

				this.onChangeEvent(this._positionCharaIdDict[this._currentIndex]);
			}
		}

		public override void OnBeganDrag(UnityEngine.Vector2 delta)
		{
			base.OnBeganDrag(delta);

			// YはInvertしていない
			if(0 > delta.x)
			{
				++this._currentIndex;
				this._currentIndex = this.Index(this._currentIndex);
				this.UpdatePosition(this._currentIndex);

				this.onChangeEvent(this._positionCharaIdDict[this._currentIndex]);
			}
			else if(0 < delta.x)
			{
				--this._currentIndex;
				this._currentIndex = this.Index(this._currentIndex);
				this.UpdatePosition(this._currentIndex);

				this.onChangeEvent(this._positionCharaIdDict[this._currentIndex]);
			}
		}

		/// <summary>
		/// 位置を更新します。
		/// </summary>
		/// <param name="index">位置キー。</param>
		private void UpdatePosition(int index)
		{
			for(var i = 0; i < this._max; i++)
			{
				// Each panel's offset from the centred index picks its slot. For example, with
				// _max 4 and index 1, panel 0 gets Index(-1)=3 (left), panel 2 gets 1 (right) and
				// panel 3 gets 2.
				var move = this.Slot(this.Index(i - index));
				this._panelList[i].transform.DOLocalMove(this._pos[move], 0.25f);
				this._panelList[i].depth = 2500;
				if(null != this._panelList [i].GetComponent<TweenAlpha>())
				{
					UnityEngine.Object.Destroy (this._panelList [i].GetComponent<TweenAlpha> ());
				}
				// 透明度を変更する
				TweenAlpha.Begin(this._panelList[i].gameObject, 0.25f, 0.33f);
			}

			// 真ん中
			if(null != this._panelList [this._currentIndex].GetComponent<TweenAlpha>())
			{
				UnityEngine.Object.Destroy (this._panelList [this._currentIndex].GetComponent<TweenAlpha> ());
			}
			this._panelList[this._currentIndex].alpha = 1f;
			this._panelList[this._currentIndex].depth = 2510;
		}
	}
}
