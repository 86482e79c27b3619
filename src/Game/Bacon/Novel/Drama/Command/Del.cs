/*
 * Removes a named entity from the current pane, either at once or after playing an animation state
 * on it.
 */
using System;
using Engine.Platform.Unity;
using Elranix;
using UnityEngine;

namespace Game.Bacon.Novel.Drama.Command
{
	public class Del : DramaBaseCommand
	{
		public Del( IDramaInterprenterAccessor accessor ) : base( accessor )
		{
		}

		public override void Execute( Process process , ArgsStack args )
		{
			var entity_name = args.RawString( 0 );
			var deleteMotion = args.RawString( 1 , string.Empty );
			
			if( ! _intep.currentPane.entityDict.ContainsKey( entity_name ) )
			{
				return;
			}

			// With no motion argument, the entity's GameObject is destroyed immediately. Otherwise
			// it is destroyed when the AnimatorObserver calls back.
			if( string.Empty == deleteMotion )
			{
				UnityEngine.Object.Destroy( _intep.currentPane.entityDict[entity_name].gameObject );
			}
			else
			{
				var observer = new AnimatorObserver( _intep.currentPane.entityDict[entity_name].anim , deleteMotion , DeleteTransition( _intep.currentPane.entityDict[entity_name] ) );
				observer.Play();
			}

			// The name is freed at once in both cases, so a new entity can take it while the
			// delete motion is still playing.
			_intep.currentPane.entityDict.Remove( entity_name );
		}

		/// <summary>
		/// The entity is captured directly, because its dictionary entry is already gone when the
		/// callback runs.
		/// </summary>
		private Action DeleteTransition( Entity entity )
		{
			return () => { UnityEngine.Object.Destroy( entity.gameObject ); };
		}
	}
}
