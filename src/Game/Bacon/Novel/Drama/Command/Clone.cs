/*
 * Copies an entity from the current pane into a named pane under a new name and order. The clone
 * takes the source actor's emotion.
 */
using Elranix;

namespace Game.Bacon.Novel.Drama.Command
{
	public class Clone : DramaBaseCommand
	{
		public Clone( IDramaInterprenterAccessor accessor ) : base( accessor )
		{
		}

		public override void Execute( Process process , ArgsStack args )
		{
			// With only two arguments, the error reports that 2 are missing.
			if( args.Count < 4 )
			{
				_intep.Error( "Clone命令の引数が " + ( 4 - args.Count ) + " 不足しています" );
				return;
			}
			var src = args.RawString( 0 );
			var dst = args.RawString( 1 );
			var pane = args.RawString( 2 );
			var order = args.Int( 3 );

			// The clone is made under the target pane's parent and then moved into the pane. Both
			// entities are cast to ActorEntity, so the source must be an actor.
			var entity = _intep.currentPane.entityDict[src].Clone<Entity>( _intep.paneDict[pane].transform.parent.gameObject );
			((ActorEntity)entity).SetEmo( ((ActorEntity)_intep.currentPane.entityDict[src]).emotion.EmotionName );
			entity.gameObject.transform.parent = _intep.paneDict[pane].gameObject.transform;
			entity.SetOrder( order );
			// A destination name already used in that pane makes Dictionary.Add throw
			// ArgumentException.
			_intep.paneDict[pane].entityDict.Add( dst , entity );
		}
	}
}
