/*
 * Event variant of the episode title layout: it runs the main layout's typing animation, then
 * moves the title label 300 units down.
 */
using UnityEngine;

using Engine.Common;
using Engine.Platform.Unity;
using Engine.Platform.Unity.NGUI;
using Engine.Platform.Unity.NGUI.Dialog;

namespace Game.Bacon.Map
{
    public class EventEpisodeScrollLayout : MainEpisodeScrollLayout
    {
		public EventEpisodeScrollLayout(UILabel _titleLabel) : base(_titleLabel)
		{
		}

		public override void Layout()
		{
				// イベント化のみ
				base.Layout();
				this._titleLabel.transform.localPosition += Vector3.down * 300.0f;
		}
	}
}
