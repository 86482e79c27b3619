using UnityEngine;

namespace Engine.Common
{
	/// <summary>
	/// hsv utility
	/// </summary>
	public static class HSV
	{
		/// <summary>
		/// change to Color by hsv
		/// </summary>
		/// <param name="h">hue                    0.0-1.0</param>
		/// <param name="s">saturation/彩度        0.0-1.0</param>
		/// <param name="v">brightness/明度        0.0-1.0</param>
		/// <param name="a">alpha                  0.0-1.0</param>
		public static Color hsv(float h, float s, float v, float a)
		{
			// Channels start at v, so when s is 0 the result is grey (v, v, v, a).
			float t    = v;	float p    = v;	float q    = v;	
			if( s > 0 ) {
				h *= 6;
				int   i = (int)h;
				float f = ( h - i );
				// For h = 1.0 the index is 6 and falls to default, which gives the same colour as
				// h = 0. Example: h = 0.5, s = 1, v = 1 gives i = 3, f = 0, so (0, 1, 1).
				switch ( i ) {
					default:
					case 0:	q *= 1 - s * ( 1 - f );	p *= 1 - s;	break;
					case 1:	t *= 1 - s * f;			p *= 1 - s;	break;
					case 2:	t *= 1 - s;				p *= 1 - s * ( 1 - f );	break;
					case 3:	t *= 1 - s;				q *= 1 - s * f;	break;
					case 4:	t *= 1 - s * ( 1 - f );	q *= 1 - s;	break;
					case 5:	q *= 1 - s;				p *= 1 - s * f;	break;
				}
			}
			// t, q and p are the red, green and blue channels.
			return new Color( t, q, p, a );
		}
	}	//	HSV
}	//	Engine.Common
