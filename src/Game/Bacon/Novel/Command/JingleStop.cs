/*
 * Stops the jingle, passing argument 0 as a float defaulting to 0; float.Parse throws on text that
 * is not a number.
 */
using Elranix;

using Engine.Common;
using Engine.Platform.Unity;


namespace Game.Bacon.Novel.Command {
  public class JingleStop : NovelBaseCommand{

    public JingleStop(INovelInterprenterAccessor accessor) : base(accessor) { }

    public override void Execute(Process process, ArgsStack args) {
      wo.audioManager.StopJingle(float.Parse(args.RawString(0, "0"), System.Globalization.CultureInfo.InvariantCulture));
    }
  }
}
