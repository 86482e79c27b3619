/*
 * Loads the assets named by the script arguments through the interpreter's shared Load routine,
 * with the asset pool's RawFetch supplied as the fetch step.
 */
using Elranix;
using Engine.Platform.Unity;

namespace Game.Bacon.Novel.Command
{
	public class RawLoad : NovelBaseCommand
	{
		public RawLoad( INovelInterprenterAccessor accessor ) : base( accessor )
		{
		}

		public override void Execute( Process process , ArgsStack args )
		{
			wo.Load( process , args , wo.assetPool.RawFetch );
		}
	}
}
