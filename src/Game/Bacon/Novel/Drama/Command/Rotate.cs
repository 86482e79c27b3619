/*
 * Sets the z-axis angle of one named entity, or of every entity of a tag, in the current pane. It
 * either tweens over the given time with an ease or snaps instantly.
 */
using UnityEngine;
using DG.Tweening;
using Elranix;
using Game.Bacon.Novel;
using System.Collections.Generic;
namespace Game.Bacon.Novel.Drama.Command {
	public class Rotate : DramaBaseCommand {
		public Rotate(IDramaInterprenterAccessor accessor) : base(accessor) {}
		public override void Execute(Process process, ArgsStack args) {
			_Execute(process, args, false);
		}

		public override void Skip(Process process, ArgsStack args) {
			_Execute(process, args, true);
		}

		void _Execute(Process process, ArgsStack args, bool skipping) {
			string  paneName	= args.RawString(0);
			float angle			= PositionValue(args.RawString(1));
			// The time is in seconds and defaults to 0. Skipping forces it to 0, so the instant
			// branch below is taken.
			float time			= args.Float(2, 0.0f) * (skipping ? 0 : 1);
			Ease ease			= DGEasingString.Translate(args.RawString(3, "linear"));
			List<Entity> entities = new List<Entity>();

			// A name that is one of the interpreter's tags, such as actor, always selects the
			// group and never a single entity with that name.
			if( _intep.entityTag.Contains(paneName) ) {
				entities = _intep.currentPane.EntityListWithType(paneName);
			} else {
				if( ! _intep.currentPane.entityDict.ContainsKey(paneName) ) {
					_intep.Error("回転指定のオブジェクト " + paneName + " は現在のペイン " + _intep.currentPane.name + " に生成されていません");
					return;
				}
				entities.Add(_intep.currentPane.entityDict[paneName]);
			}
			for( int i = 0; i < entities.Count; i++ ) {
				if( 0.0f < time ) {
					entities[i].transform.DORotate(new Vector3(0.0f, 0.0f, angle), time, RotateMode.Fast).SetEase(ease);
				} else {
					entities[i].transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, angle));
				}
			}
		}
	}
}
