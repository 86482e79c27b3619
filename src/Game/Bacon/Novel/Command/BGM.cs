/*
 * Plays background music: argument 0 is a label mapped through resourceDict, unknown labels are
 * reported with wo.Error, and argument 1, default 1, is parsed as a float.
 */
using Elranix;

using Engine.Common;
using Engine.Platform.Unity;


namespace Game.Bacon.Novel.Command {
  public class BGM : NovelBaseCommand{

    public BGM(INovelInterprenterAccessor accessor) : base(accessor) { }

    public override void Execute(Process process, ArgsStack args) {
      var label = args.RawString(0);
      if(!wo.resourceDict.ContainsKey(label)) {
        wo.Error("読み込もうとしたBGMファイル " + label + " は定義されていません");
        return;
      }
      var name = wo.resourceDict[label];
      wo.audioManager.PlayBGM(name, float.Parse(args.RawString(1, "1"), System.Globalization.CultureInfo.InvariantCulture));
    }
  }
}
