/*
 * Same as SE, except that true is passed instead of false as the fourth PlaySE argument.
 */
using Elranix;

namespace Game.Bacon.Novel.Command
{
	public class SELoop : NovelBaseCommand
	{
		public SELoop( INovelInterprenterAccessor accessor ) : base( accessor )
		{
		}
		
		public override void Execute( Process process , ArgsStack args )
		{
			// Optional arguments and their defaults, "1" and "0", are parsed exactly as in SE.
			wo.audioManager.PlaySE( args.RawString( 0 ) , float.Parse( args.RawString( 1 , "1" ), System.Globalization.CultureInfo.InvariantCulture ) , 1 , true , float.Parse( args.RawString( 2 , "0" ), System.Globalization.CultureInfo.InvariantCulture ) );
		}
	}
}
