/*
 * Script command that adds a background texture entity, tagged "stage,bg", using the order from
 * the script as given.
 */
using Elranix;

namespace Game.Bacon.Novel.Drama.Command
{
	public class BG : DramaBaseCommand
	{
		public BG( IDramaInterprenterAccessor accessor ) : base( accessor )
		{
		}

		public override void Execute( Process process , ArgsStack args )
		{
			var ep = new EntityParam( args );
			ep.order = ep.order;
			ep.type = "stage,bg";
			AddTextureEntity( ep );
		}
	}
}
