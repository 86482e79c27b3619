/*
 * Sets or fades the colour of one entity, or of every entity of a tag, in the current pane,
 * through each entity's fader.
 */
using System.Collections.Generic;
using DG.Tweening;
using Elranix;
using UnityEngine;
using Component = UnityEngine.Component;

namespace Game.Bacon.Novel.Drama.Command
{
	public class Color : DramaBaseCommand
	{
		public Color( IDramaInterprenterAccessor accessor ) : base( accessor )
		{
		}

		public override void Execute( Process process , ArgsStack args )
		{
			_Execute( args , false );
		}

		public override void Skip( Process process , ArgsStack args )
		{
			_Execute( args , true );
		}
		
		private void _Execute( ArgsStack args , bool skipping )
		{
			var target   = args.RawString( 0 );
			// Argument 1 becomes the red channel, argument 2 the green channel and argument 3 the
			// blue channel, as passed to the UnityEngine.Color constructor below.
			var red      = args.Float( 1 );
			var blue     = args.Float( 2 );
			var green    = args.Float( 3 );
			// Duration is argument 5, default 0. Skipping multiplies it by 0, so the colour is
			// handed to ColorFade with a zero duration.
			var duration = args.Float( 5 , 0 ) * ( skipping ? 0 : 1 );

			var targets = new List<Entity>();

			if( _intep.entityTag.Contains( target ) )
			{
				targets = _intep.currentPane.EntityListWithType( target );
			}
			else
			{
				if( ! _intep.currentPane.entityDict.ContainsKey( target ) )
				{
					_intep.Error( "色指定のオブジェクト " + target + " は現在のペイン " + _intep.currentPane.name + " に生成されていません" );
					return;
				}

				targets.Add( _intep.currentPane.entityDict[target] );
			}

			for( int i = 0 ; i < targets.Count ; ++i )
			{
				// An omitted alpha, argument 4, keeps each target's own current alpha, so only the
				// RGB channels change.
				var alpha   = args.Float( 4 , targets[i].color.a );
				var color   = new UnityEngine.Color( red , blue , green , alpha );
				targets[i].fader.ColorFade( color , duration , null );
			}
		}
	}
}
