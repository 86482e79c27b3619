/*
 * Script command that adds an actor entity to the stage with the parameters from its arguments.
 */
using Elranix;

namespace Game.Bacon.Novel.Drama.Command
{
	public class Actor : DramaBaseCommand
	{
		public Actor( IDramaInterprenterAccessor accessor ) : base( accessor )
		{
		}

		public override void Execute( Process process , ArgsStack args )
		{
			var ep = new EntityParam( args );
			// Actors are drawn 10 order steps above what the script gives, so an order of 5
			// becomes 15.
			ep.order += 10;
			ep.type = "stage,object,actor";
			AddActorEntity( ep );
		}
	}
}
