/*
 * Picks one branch of a randswitch block at random, weighted by its rate lines. The scan walks to
 * the matching endrandswitch and records each depth-one rate line with its first argument as the
 * weight. A random number from 0 to the total is then lowered by each weight in order, and the
 * first weight that takes it below zero gets the pointer.
 */
namespace Elranix.Command {

	public class RandSwitch : BaseCommand {

		private struct RandomSwitchStruct {
			public float rate;
			public int ptr;

			public RandomSwitchStruct(float r, int p) {
				rate	= r;
				ptr		= p;
			}
		}

		public RandSwitch(IInterpreterAccessor accessor) : base(accessor) {}

		public override void Execute(Process process, ArgsStack args) {
			int count = 1;
			System.Collections.Generic.List<RandomSwitchStruct> list = new System.Collections.Generic.List<RandomSwitchStruct>();
			float total = 0.0f;
			while(0 < count) {
				process.ptr++;
				
				if("randswitch" == _src[process.ptr].Command()) { count++; }
				if("endrandswitch" == _src[process.ptr].Command()) { count--; }

				if(count == 1 && "rate" == _src[process.ptr].Command()) {
					float r				= _src[process.ptr].args[0].FloatValue(process.heap);
					total				+= r;
					list.Add(new RandomSwitchStruct(r, process.ptr));
				}
			}	

			float random = UnityEngine.Random.Range(0f, total);
			// With rates 1 and 3 and a draw of 2.5, the first weight leaves 1.5 and the second
			// gives -1.5, so the second rate line is chosen. If no line is chosen, ptr stays on
			// endrandswitch.
			for(int i = 0; i < list.Count; i++) {
				random = random - list[i].rate;
				if(random < 0) {
					process.ptr = list[i].ptr;
					break;
				}
			}
		}

		public override void Fast(Process process, ArgsStack args) {
			Execute(process, args);
		}

		public override void Skip(Process process, ArgsStack args) {
			Execute(process, args);
		}

		public override void Undo(Process process, ArgsStack args) {
			Execute(process, args);
		}
	}
}
