/*
 * Swaps a named texture or actor entity in the current pane for a new one of the same kind as a
 * cross-fade. The old entity fades out and is destroyed, and the new one fades in to the old
 * colour.
 */
using UnityEngine;
using Elranix;
using Game.Bacon.Novel;
namespace Game.Bacon.Novel.Drama.Command {
	public class Replace : DramaBaseCommand {
        public float defaultFadeDuration = 0.2f;
        public Replace(IDramaInterprenterAccessor accessor) : base(accessor) {}
        public override void Execute(Process process, ArgsStack args) {
            _Execute(process, args, false);
        }

        public override void Skip(Process process, ArgsStack args) {
            _Execute(process, args, true);
        }

        private void _Execute(Process process, ArgsStack args, bool skipping) {
            string paneName = args.RawString(0);
            string entityName = args.RawString(1);

            // The entity's colour is saved as the fade-in target before its key is removed.
            Entity entity1 = _intep.currentPane.entityDict[paneName];
            UnityEngine.Color bkclr = entity1.color;
            _intep.currentPane.entityDict.Remove(paneName);

            var param = new DramaBaseCommand.EntityParam(entityName, entity1);
            Entity entity2 = null;
            // The type must match exactly, so only these two classes are handled; any other kind
            // puts the old entry back and does nothing.
            if( typeof(TextureEntity) == entity1.GetType() ) {
                entity2 = AddTextureEntity(param);
            } else if ( typeof(ActorEntity) == entity1.GetType() ) {
                entity2 = AddActorEntity(param);
            }
            if( entity2 == null ) {
                _intep.currentPane.entityDict[paneName] = entity1;
                return;
            }
            // Skipping multiplies the 0.2 s duration by 0, so both fades complete at once.
            entity1.fader.ColorFadeOut(defaultFadeDuration * (skipping ? 0 : 1), OnReplace(entity1));
            var rplclr = bkclr;
            rplclr.a = 0f;
            entity2.color = rplclr;
            entity2.fader.ColorFade(bkclr, defaultFadeDuration * (skipping ? 0 : 1), null);
        }

        private System.Action OnReplace(Entity entity) {
            return () => {
                Object.Destroy(entity.gameObject);
            };
        }
	}
}
