/*
 * Plays a jingle named directly by argument 0, with no resourceDict lookup, passing arguments 1
 * and 2 as floats defaulting to 1.
 */
using Elranix;

using Engine.Common;
using Engine.Platform.Unity;


namespace Game.Bacon.Novel.Command {
  public class Jingle : NovelBaseCommand{

    public Jingle(INovelInterprenterAccessor accessor) : base(accessor) { }

    public override void Execute(Process process, ArgsStack args) {
      wo.audioManager.PlayJingle(args.RawString(0), float.Parse(args.RawString(1, "1"), System.Globalization.CultureInfo.InvariantCulture), float.Parse(args.RawString(2, "1"), System.Globalization.CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// The Skip override is empty.
    /// </summary>
    public override void Skip(Process process, ArgsStack args) {
    }
  }
}
