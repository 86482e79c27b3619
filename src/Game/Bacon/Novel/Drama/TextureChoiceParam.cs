/*
 * Choice parameters for picture options. Every option uses the "Stamp" template and the same
 * delay.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.Bacon.Novel.Drama
{
	public class TextureChoiceParam : ChoiceParam
	{
		public TextureChoiceParam( List<Texture> items , List<int> ptrs , float delay , Vector2 span ) : base( ptrs )
		{
			content = new Texture[items.Count];
			for( int i = 0 ; i < items.Count ; ++i )
			{
				content[i] = items[i];
				src[i] = "Stamp";
				this.delay[i] = delay;
				// Items are spread evenly around zero, as for text choices. Two items with span
				// (0,-100) sit at (0,50) and (0,-50).
				pos[i] = span * ( float )( -ptr.Length + 1 + ( i * 2 ) ) / 2.0f;
			}
		}
	}    
}
