/*
 * Releases a loaded asset through the asset pool and forgets its definition name.
 */
using Elranix;

namespace Game.Bacon.Novel.Command
{
	public class Unload : NovelBaseCommand
	{
		public Unload( INovelInterprenterAccessor accessor ) : base( accessor )
		{
		}

		public override void Execute( Process process , ArgsStack args )
		{
			string define = args.RawString( 0 );

			// Unloading a name that was never loaded, or was already unloaded, does nothing and
			// reports no error.
			if( ! wo.assetDict.ContainsKey( define ) )
			{
				return;
			}

			wo.assetPool.Unload( wo.assetDict[define] );
			wo.assetDict[define] = null;
			wo.assetDict.Remove( define );
		}
	}
}
