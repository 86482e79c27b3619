/*
 * Pauses a process by setting its coroutine to an enumerator that yields one WaitForSeconds of the
 * first argument's float value. Skip is empty, so that mode sets no coroutine, while Fast and Undo
 * still wait.
 */
namespace Elranix.Command {

	using System.Collections;

	public class Wait : BaseCommand {
		
		public Wait(IInterpreterAccessor accessor) : base(accessor) {}

		public override void Execute(Process process, ArgsStack args) {
			process.coroutine = WaitProcess(args.Float(0));
		}

		public override void Fast(Process process, ArgsStack args) {
			Execute(process, args);
		}

		public override void Skip(Process process, ArgsStack args) {}

		public override void Undo(Process process, ArgsStack args) {
			Execute(process, args);
		}

		protected IEnumerator WaitProcess(float t) {
			yield return new UnityEngine.WaitForSeconds(t);
		}
	}
}
