/*
 * Adds a texture entity tagged as a still, with its order raised by 50, after first recording its
 * resource entry in the interpreter's CG name list.
 */
using UnityEngine;
using Elranix;
using Game.Bacon.Novel;
namespace Game.Bacon.Novel.Drama.Command {
	public class Still : DramaBaseCommand {
		public Still(IDramaInterprenterAccessor accessor) : base(accessor) {}
		public override void Execute(Process process, ArgsStack args) {
			DramaBaseCommand.EntityParam param = new DramaBaseCommand.EntityParam(args);
			param.order += 50;
			param.type = "stage,object,still";
			
			_intep.interpreter.cgNameList.Add(_intep.resourceDict[param.alias]);
			AddTextureEntity(param);
		}
	}
}
