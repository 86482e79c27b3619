/*
 * Binds a definition name (second argument) to a path (first argument) in resourceDict. Commands
 * such as RegistBGM later read it.
 */
using Elranix;

namespace Game.Bacon.Novel.Command
{
	public class ResourceDefine : NovelBaseCommand
	{
		public ResourceDefine( INovelInterprenterAccessor accessor ) : base( accessor )
		{
		}
		
		public override void Execute( Process process , ArgsStack args )
		{
			string path   = args.RawString( 0 );
			string define = args.RawString( 1 );
			
			// The first binding wins. A repeated definition name is reported, and the existing
			// path is kept.
			if( wo.resourceDict.ContainsKey( define ) )
			{
				wo.Error( "リソース定義 " + define + " には既に " + path + " が割り当てられています" );
				return;
			}
			
			wo.resourceDict.Add( define , path );
		}
	}
}
