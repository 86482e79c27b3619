/*
 * Moves an entity in the current pane from one name key to another, leaving the entity object
 * itself untouched.
 */
using UnityEngine;
using System.Collections.Generic;
using Elranix;
using Game.Bacon.Novel;
namespace Game.Bacon.Novel.Drama.Command {
	public class Rename : DramaBaseCommand {
		public Rename(IDramaInterprenterAccessor accessor) : base(accessor) {}
		public override void Execute(Process process, ArgsStack args) {
			string old_name = args.RawString(0);
			string new_name = args.RawString(1);
			// Adding comes first so the entity is read while the old key still exists.
			_intep.currentPane.entityDict.Add(new_name, _intep.currentPane.entityDict[old_name]);
			_intep.currentPane.entityDict.Remove(old_name);
		}
	}
}
