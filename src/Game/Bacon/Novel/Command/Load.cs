/*
 * Hands the process and arguments to wo.Load, with the asset pool's Load method as the loader.
 */
using Elranix;

using Engine.Common;
using Engine.Platform.Unity;


namespace Game.Bacon.Novel.Command {
  public class Load : NovelBaseCommand{

    public Load(INovelInterprenterAccessor accessor) : base(accessor) { }

    public override void Execute(Process process, ArgsStack args) {
      wo.Load(process, args, wo.assetPool.Load);
    }
  }
}
