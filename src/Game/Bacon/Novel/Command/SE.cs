/*
 * Plays a sound effect once, named by the first script argument.
 */
using Elranix;

namespace Game.Bacon.Novel.Command
{
	public class SE : NovelBaseCommand
	{
		public SE( INovelInterprenterAccessor accessor ) : base( accessor )
		{
		}

		public override void Execute( Process process , ArgsStack args )
		{
			// The second and third arguments default to "1" and "0". They are parsed with the
			// invariant culture, so "0.5" reads the same on any locale, and a non-number throws
			// FormatException.
			wo.audioManager.PlaySE( args.RawString( 0 ) , float.Parse( args.RawString( 1 , "1" ), System.Globalization.CultureInfo.InvariantCulture ) , 1 , false , float.Parse( args.RawString( 2 , "0" ), System.Globalization.CultureInfo.InvariantCulture ) );
		}
	}
}
