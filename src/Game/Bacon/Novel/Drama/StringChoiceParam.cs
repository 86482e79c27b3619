/*
 * Choice parameters for text options. Every option uses the "Item" template and the same delay.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.Bacon.Novel.Drama
{
	public class StringChoiceParam : ChoiceParam
	{
		public StringChoiceParam( List<string> items , List<int> ptrs , float delay , Vector2 span ) : base( ptrs )
		{
			content = new string[items.Count];
			for( int i = 0 ; i < items.Count ; ++i )
			{
				content[i] = items[i];
				src[i] = "Item";
				this.delay[i] = delay;
				// Positions are centred on zero. With three items and a span of (0,-100), they
				// land at (0,100), (0,0) and (0,-100).
				pos[i] = span * ( float )( -ptr.Length + 1 + ( i * 2 ) ) / 2.0f;
			}
		}
	}    
}
