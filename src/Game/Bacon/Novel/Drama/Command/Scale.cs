/*
 * Sets a uniform scale on one named entity, or on every entity of a tag, in the current pane,
 * either tweened with an ease or applied at once.
 */
using UnityEngine;
using DG.Tweening;
using Elranix;
using Game.Bacon.Novel;
using System.Collections.Generic;
namespace Game.Bacon.Novel.Drama.Command {
	public class Scale : DramaBaseCommand {
		public Scale(IDramaInterprenterAccessor accessor) : base(accessor) {}
		public override void Execute(Process process, ArgsStack args) {
			_Execute(process, args, false);
		}

		public override void Skip(Process process, ArgsStack args) {
			_Execute(process, args, true);
		}

		void _Execute(Process process, ArgsStack args, bool skipping) {
			string  paneName	= args.RawString(0);
			float size			= PositionValue(args.RawString(1));
			// Skipping zeroes the duration, which sends every target to the immediate assignment.
			float time			= args.Float(2, 0.0f) * (skipping ? 0 : 1);
			Ease ease			= DGEasingString.Translate(args.RawString(3, "linear"));
			List<Entity> entities = new List<Entity>();
			if( _intep.entityTag.Contains(paneName) ) {
				entities = _intep.currentPane.EntityListWithType(paneName);
			} else {
				// An unknown name reports an error and leaves every entity unchanged.
				if( ! _intep.currentPane.entityDict.ContainsKey(paneName) ) {
					_intep.Error("スケール指定のオブジェクト " + paneName + " は現在のペイン " + _intep.currentPane.name + " に生成されていません");
					return;
				}
				entities.Add(_intep.currentPane.entityDict[paneName]);
			}
			for( int i = 0; i < entities.Count; i++ ) {
				if( 0.0f < time ) {
					entities[i].transform.DOScale(size, time).SetEase(ease);
				} else {
					// All three axes get the same factor; for example, size 1.5 gives (1.5, 1.5,
					// 1.5).
					entities[i].transform.localScale = Vector3.one * size;
				}
			}
		}
	}
}
