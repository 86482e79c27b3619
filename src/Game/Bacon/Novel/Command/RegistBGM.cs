/*
 * Registers an asset that is already loaded as background music and pauses the script until the
 * audio manager calls back. An empty name or a name that is not in assetDict reports an error and
 * leaves the script running.
 */
using Elranix;

namespace Game.Bacon.Novel.Command
{
	public class RegistBGM : NovelBaseCommand
	{
		public RegistBGM( INovelInterprenterAccessor accessor ) : base( accessor )
		{
		}

		public override void Execute( Process process , ArgsStack args )
		{
			string file_name = args.RawString( 0 );
			
			if( string.Empty == file_name )
			{
				wo.Error( "BGMファイル名の指定がありません" );
				return;
			}
			
			if( ! wo.assetDict.ContainsKey( file_name ) )
			{
				wo.Error( "読み込もうとしたBGMファイル " + file_name + " はロードされていません" );
				return;
			}
			
			// Stopping the process before the asynchronous registration makes the script wait, and
			// the callback's Play resumes it.
			process.Stop();
			
			// The resource is looked up under the same name in resourceDict, which ResourceDefine
			// fills, so the name must be defined there as well as loaded.
			string               resource = wo.resourceDict[file_name];
			Engine.Common.IAsset asset    = wo.assetDict[file_name];
			wo.audioManager.RegistBGM( resource , asset.path , delegate
			{
				process.Play();
			} );
		}
	}
}
