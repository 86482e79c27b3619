/*
 * Replaces an actor entity's body with a fresh instance of a loaded costume asset. Before that it
 * checks the arguments, that the actor exists in the current pane, that the asset is loaded, and
 * that the entity is exactly an ActorEntity.
 */
using UnityEngine;
using Elranix;
using Game.Bacon.Novel;
namespace Game.Bacon.Novel.Drama.Command {
	public class Wear : DramaBaseCommand {
		public Wear(IDramaInterprenterAccessor accessor) : base(accessor) {}
		public override void Execute(Process process, ArgsStack args) {
			// Each check reports its own error and returns before anything is instantiated.
			if( args.Count < 2 ) {
				_intep.Error("服装指定の引数が不足しています");
				return;
			}
			string actor = args.RawString(0);
			string wear = args.RawString(1);

			if( ! _intep.currentPane.entityDict.ContainsKey(actor) ) {
				_intep.Error("服装指定の人物 " + actor + " は生成されていません");
				return;
			}

			if( ! _intep.assetDict.ContainsKey(wear) ) {
				_intep.Error("指定の服装 " + wear + " はロードされていません");
				return;
			}

			if( typeof(ActorEntity) != _intep.currentPane.entityDict[actor].GetType() ) {
				_intep.Error("服装を指定した " + actor + " は人物ではありません");
				return;
			}
			ActorEntity actorEntity = _intep.currentPane.entityDict[actor] as ActorEntity;
			GameObject body = GameObject.Instantiate(_intep.assetDict[wear].asset as GameObject) as GameObject;
			actorEntity.body = body;
		}
	}
}
