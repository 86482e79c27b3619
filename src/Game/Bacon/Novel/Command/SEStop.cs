/*
 * Stops the sound effect named by the first argument. The second argument, default "0", is parsed
 * with the invariant culture.
 */
using Elranix;

namespace Game.Bacon.Novel.Command
{
	public class SEStop : NovelBaseCommand
	{
		public SEStop( INovelInterprenterAccessor accessor ) : base( accessor )
		{
		}
		
		public override void Execute( Process process , ArgsStack args )
		{
			wo.audioManager.StopSE( args.RawString( 0 ) , float.Parse( args.RawString( 1 , "0" ), System.Globalization.CultureInfo.InvariantCulture ) );
		}
	}
}
