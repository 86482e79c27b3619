/*
 * Adds a texture entity tagged stage, object and sprite, with its draw order raised by 10 over the
 * script value.
 */
using UnityEngine;
using Elranix;
using Game.Bacon.Novel;
namespace Game.Bacon.Novel.Drama.Command {
	public class Sprite : DramaBaseCommand {
		public Sprite(IDramaInterprenterAccessor accessor) : base(accessor) {}
		public override void Execute(Process process, ArgsStack args) {
			DramaBaseCommand.EntityParam param = new DramaBaseCommand.EntityParam(args);
			param.order += 10;
			param.type = "stage,object,sprite";
			
			AddTextureEntity(param);
		}
	}
}
