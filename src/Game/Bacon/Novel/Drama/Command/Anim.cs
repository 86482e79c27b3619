/*
 * Plays an Animator state on one named entity, or on every entity of a tag, in the current pane.
 */
using System.Collections.Generic;
using Elranix;

namespace Game.Bacon.Novel.Drama.Command
{
	public class Anim : DramaBaseCommand
	{
		public Anim( IDramaInterprenterAccessor accessor ) : base( accessor )
		{
		}

		public override void Execute( Process process , ArgsStack args )
		{
			Play( args , false );
		}
		
		public override void Skip( Process process , ArgsStack args )
		{
			Play( args , true );
		}
		
		private void Play( ArgsStack args , bool skip )
		{
			var name = args.RawString( 0 );
			var anim = args.RawString( 1 );
			var spd  = args.Float( 2 , 1.0f );
			
			var targets = new List<Entity>();

			// A tag name targets all entities of that type. Any other name must be an entity in
			// the current pane, or an error is reported and nothing plays.
			if( _intep.entityTag.Contains( name ) )
			{
				targets = _intep.currentPane.EntityListWithType( name );
			}
			else
			{
				if( ! _intep.currentPane.entityDict.ContainsKey( name ) )
				{
					_intep.Error( "アニメーション指定のオブジェクト " + name + " は現在のペイン " + _intep.currentPane.name + " に生成されていません" );
					return;
				}

				targets.Add( _intep.currentPane.entityDict[name] );
			}

			for( int i = 0 ; i < targets.Count ; ++i )
			{
				targets[i].anim.speed = spd;
				// The state plays on layer 0. Executing starts it at normalized time 0, while
				// skipping jumps to 1, its final pose. The third argument sets the speed and
				// defaults to 1.
				targets[i].anim.Play( anim , 0 , skip ? 1.0f : 0.0f );
			}
		}
	}
}
