/*
 * Opens a choice menu for the enclosing choice block and pauses the process until an option is
 * picked. It scans forward to collect each choice_item at the top nesting level, with its text and
 * line. It restores a saved choice directly when resuming, or hands the items to ChoiceView. The
 * picked index is stored in the root heap as choicing_index_0.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Elranix;
using UnityEngine;

namespace Game.Bacon.Novel.Drama.Command
{
	public class Choice : DramaBaseCommand
	{
		public Choice( IDramaInterprenterAccessor accessor ) : base( accessor )
		{
		}

		public override void Execute( Process process , ArgsStack args )
		{
			// Disabling the process keeps the script from advancing while the menu is open. Both
			// the resume path and OnChoice set it back to true.
			process.enable = false;

			List<string> items = new List<string>();
			List<int> ptrs = new List<int>();

			// Nested choice blocks raise the level, so their items are skipped. For choice, A,
			// choice, X, endchoice, B, endchoice, only A and B are collected.
			for( int pc = process.ptr + 1 , nest = 1 ; 0 < nest && pc < _intep.source.Length() ; pc++ )
			{
				if( "choice" == _intep.source[pc].Command() )
				{
					nest++;
				}
				else if( nest == 1 && "choice_item" == _intep.source[pc].Command() )
				{
					string text = _intep.ReplaceString( _intep.source[pc].args[0].RawStringValue( process.heap ) );
					// items.Count is the index the new item will take. Options that readInfo
					// records as chosen before get an NGUI colour tag prefix.
					if( _intep.readInfo.choice["__DEFAULT__"].Contains( items.Count ) )
					{
						text = "[CCDDFF]" + text;
					}
					items.Add( text );
					ptrs.Add( pc );
				}
				else if( "endchoice" == _intep.source[pc].Command() )
				{
					nest--;
				}
			}

			// When resuming, the saved index is consumed so it applies only once. The process
			// jumps to that item's choice_item line without showing the menu.
			if( _intep.resumeInfo != null && _intep.resumeInfo.choice.ContainsKey( "__DEFAULT__" ) )
			{
				var ptr = _intep.resumeInfo.choice["__DEFAULT__"];
				_intep.resumeInfo.choice.Remove( "__DEFAULT__" );
				_intep.rootHeap.Set( "choicing_index_0" , new NumberLiteral( ptr ) );
				process.ptr = ptrs[ptr];
				process.enable = true;
				return;
			}
			
			StringChoiceParam param = new StringChoiceParam( items , ptrs , 0.0f , new Vector2( 0 , -100.0f ) );
			
			
			_intep.choiceView.gameObject.SetActive( true );
			_intep.choiceView.Init( param );

			// Two one-shot handlers are added: one resumes the script, and one hides the menu.
			// ChoiceView clears them after they fire.
			_intep.choiceView.onFinish += OnChoice( process );
			_intep.choiceView.onFinish += delegate( int index , int obj )
			{
				_intep.choiceView.gameObject.SetActive( false );
			};
		}

		/// <summary>
		/// The pick is marked as read when readInfo lists that index. The process continues at the
		/// line after the chosen choice_item.
		/// </summary>
		Action<int , int> OnChoice( Process process )
		{
			return delegate( int index , int pointer )
			{
				if( _intep.readInfo.choice["__DEFAULT__"].Contains( index ) )
				{
					_intep.message.read = true;
				}
				else
				{
					_intep.message.read = false;
				}

				_intep.rootHeap.Set( "choicing_index_0" , new NumberLiteral( index ) );
				process.ptr = pointer + 1;
				process.enable = true;
			};
		}
	}
}
