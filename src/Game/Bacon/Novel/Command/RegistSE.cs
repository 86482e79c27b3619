/*
 * Registers a loaded asset as a sound effect at a fixed 1.0f and records its name in seList. The
 * script is paused until the audio manager calls back.
 */
using Elranix;

namespace Game.Bacon.Novel.Command
{
	public class RegistSE : NovelBaseCommand
	{
		public RegistSE( INovelInterprenterAccessor accessor ) : base( accessor )
		{
		}

		public override void Execute( Process process , ArgsStack args )
		{
			string file_name = args.RawString( 0 );
			
			// An unknown non-empty name is reported and the command returns. An entry whose asset
			// field is null is rejected by the next check.
			if( string.Empty != file_name && ! wo.assetDict.ContainsKey( file_name ) )
			{
				wo.Error( "読み込もうとしたSEファイル " + file_name + " はロードされていません" );
				return;
			}
			
			if( wo.assetDict[file_name].asset == null )
			{
				wo.Error( "読み込もうとしたSEファイル " + file_name + " はアセットではありません" );
				return;
			}
			
			// Like RegistBGM, the process is stopped here and resumed in the registration
			// callback.
			process.Stop();
			
			wo.seList.Add( file_name );
			wo.audioManager.RegistSE( file_name , wo.assetDict[file_name].asset , 1.0f , delegate
			{
				process.Play();
			} );
		}
	}
}
