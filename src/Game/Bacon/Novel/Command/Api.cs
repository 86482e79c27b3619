/*
 * Novel command whose Execute does nothing with its process or arguments.
 */
using Elranix;

namespace Game.Bacon.Novel.Command {
  public class Api : NovelBaseCommand{
    public Api(INovelInterprenterAccessor accessor) : base(accessor) { }

    public override void Execute(Process process, ArgsStack args) {
    }
  }
}
