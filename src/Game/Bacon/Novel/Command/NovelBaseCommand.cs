/*
 * Base for novel commands, keeping the accessor in wo as its novel-specific interface.
 */
using Elranix;
using Elranix.Command;


namespace Game.Bacon.Novel.Command {
  public class NovelBaseCommand : BaseCommand {
    protected INovelInterprenterAccessor wo;
    public NovelBaseCommand(INovelInterprenterAccessor accessor) : base(accessor) { wo = accessor; }
	}
}
