/*
 * Creates a particle entity in the current pane from a loaded prefab, parents it under the pane,
 * and offsets it by the script's x and y. Its draw order is raised by 20, and it is registered
 * under its instance name.
 */
using UnityEngine;
using Elranix;
using Game.Bacon.Novel;
namespace Game.Bacon.Novel.Drama.Command {
	public class Particle : DramaBaseCommand {
		public Particle(IDramaInterprenterAccessor accessor) : base(accessor) {}
		public override void Execute(Process process, ArgsStack args) {
			DramaBaseCommand.EntityParam param = new DramaBaseCommand.EntityParam(args);
			param.order += 20;
			param.type = "stage,object,effect";

			GameObject asset = _intep.assetDict[param.alias].asset as GameObject;
			GameObject g = GameObject.Instantiate(asset) as GameObject;
			g.transform.ResetTo(_intep.currentPane.gameObject.transform);
			// After reparenting, the prefab's own local position and rotation are put back, so the
			// x and y offset below adds on top of them.
			g.transform.localPosition = asset.transform.localPosition;
			g.transform.localRotation = asset.transform.localRotation;

			ParticleEntity particleEntity = g.AddComponent<ParticleEntity>();
			particleEntity.gameObject.name = param.instance_name + " (" + particleEntity.order + ")";
			particleEntity.transform.localPosition += new Vector3(PositionValue(param.x), PositionValue(param.y), 0.0f);
			particleEntity.SetOrder(param.order, _intep.orderBase);
			particleEntity.type = param.type;
			_intep.currentPane.entityDict.Add(param.instance_name, particleEntity);
		}
	}
}
