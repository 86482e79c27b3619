/*
 * Hands the running process a coroutine that builds a character-select model for the character id
 * in the first argument. The coroutine finishes only when that build has completed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Elranix;
using Game.Bacon.Novel;
using Game.Model;
namespace Game.Bacon.Novel.Drama.Command {
	public class SelectTarget : DramaBaseCommand {
		public SelectTarget(IDramaInterprenterAccessor accessor) : base(accessor) {}
		public override void Execute(Process process, ArgsStack args) {
			process.coroutine = SelectTargetProcess(args.Int(0));
		}

		private IEnumerator SelectTargetProcess(int character_id) {
			CharacterSelectModel model = new CharacterSelectModel();
			model.charaId = character_id;
			yield return _intep.interpreter.StartCoroutine(model.Build());
		}
	}
}
