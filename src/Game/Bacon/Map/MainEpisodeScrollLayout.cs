/*
 * Default episode title layout. It keeps the title label, and Layout restarts the label's
 * RandomTyping animation with the text the label already holds.
 */
using UnityEngine;

using Engine.Common;
using Engine.Platform.Unity;
using Engine.Platform.Unity.NGUI;
using Engine.Platform.Unity.NGUI.Dialog;

namespace Game.Bacon.Map
{
    public class MainEpisodeScrollLayout : IEpisodeScrollLayout
    {
		protected  UILabel   _titleLabel;

		public MainEpisodeScrollLayout(UILabel _titleLabel)
		{
				this._titleLabel = _titleLabel;
		}

		public virtual void Layout()
		{
				// タイトルの文字列アニメーション
				this._titleLabel.GetComponent<RandomTyping>().Set(this._titleLabel.text);
		}
	}
}
