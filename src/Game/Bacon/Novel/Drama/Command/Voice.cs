/*
 * Plays a voice file at a volume read from the script variable "vol_" plus the actor name. A
 * missing argument or variable reports an error instead.
 */
using System;
using Elranix;
using Game.Bacon.Novel;
using Engine.Sound;
namespace Game.Bacon.Novel.Drama.Command {
	public class Voice : DramaBaseCommand {
		public Voice(IDramaInterprenterAccessor accessor) : base(accessor) {}
		public override void Execute(Process process, ArgsStack args) {
			if( args.Count < 2 ) {
				_intep.Error("音声再生命令のパラメータが不足しています");
				return;
			}
			string actor = args.RawString(0);
			string file = args.RawString(1);
			if( null == process.heap.Get("vol_" + actor ) ) {
				_intep.Error(actor + " 用の音声ボリューム設定がありません");
				return;
			}
			float volume = (float)process.heap.Get("vol_" + actor).Value(process.heap);
			AudioManagerHolder.instance.audioManager.PlayVoice(file, volume, 0.95f);
		}

		/// <summary>
		/// Skipping plays nothing, so fast-forwarded lines stay silent.
		/// </summary>
		public override void Skip(Process process, ArgsStack args) {
		}
	}
}
