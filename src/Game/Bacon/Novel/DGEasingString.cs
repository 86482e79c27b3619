/*
 * Turns an easing name from a script into a DOTween Ease value, ignoring letter case. A name it
 * does not recognise gives Ease.Linear. The accepted names are "unset", "linear", and In, Out and
 * InOut forms of sine, quad, cubic, quart, quint, expo, circ, elastic, back and bounce.
 */
using System.Collections.Generic;
using DG.Tweening;

namespace Game.Bacon.Novel
{
	public static class DGEasingString
	{
		/// <summary>
		/// Pairs each of the 32 lowercase easing names with its Ease value cast to int. They are
		/// the same 32 names that Translate's switch accepts.
		/// </summary>
		static Dictionary<string , int> easeDict = new Dictionary<string , int>()
        {
            { "unset"        , (int)Ease.Unset         }, 
			{ "linear"       , (int)Ease.Linear        },
			{ "insine"       , (int)Ease.InSine        },
			{ "outsine"      , (int)Ease.OutSine       },
			{ "inoutsine"    , (int)Ease.InOutSine     }, 
			{ "inquad"       , (int)Ease.InQuad        },
			{ "outquad"      , (int)Ease.OutQuad       },
			{ "inoutquad"    , (int)Ease.InOutQuad     }, 
			{ "incubic"      , (int)Ease.InCubic       },
			{ "outcubic"     , (int)Ease.OutCubic      },
			{ "inoutcubic"   , (int)Ease.InOutCubic    }, 
			{ "inquart"      , (int)Ease.InQuart       },
			{ "outquart"     , (int)Ease.OutQuart      },
			{ "inoutquart"   , (int)Ease.InOutQuart    }, 
			{ "inquint"      , (int)Ease.InQuint       },
			{ "outquint"     , (int)Ease.OutQuint      },
			{ "inoutquint"   , (int)Ease.InOutQuint    }, 
			{ "inexpo"       , (int)Ease.InExpo        },
			{ "outexpo"      , (int)Ease.OutExpo       },
			{ "inoutexpo"    , (int)Ease.InOutExpo     }, 
			{ "incirc"       , (int)Ease.InCirc        },
			{ "outcirc"      , (int)Ease.OutCirc       },
			{ "inoutcirc"    , (int)Ease.InOutCirc     }, 
			{ "inelastic"    , (int)Ease.InElastic     },
			{ "outelastic"   , (int)Ease.OutElastic    },
			{ "inoutelastic" , (int)Ease.InOutElastic  }, 
			{ "inback"       , (int)Ease.InBack        },
			{ "outback"      , (int)Ease.OutBack       },
			{ "inoutback"    , (int)Ease.InOutBack     }, 
			{ "inbounce"     , (int)Ease.InBounce      },
			{ "outbounce"    , (int)Ease.OutBounce     },
			{ "inoutbounce"  , (int)Ease.InOutBounce   }, 
			};

		public static Ease Translate( string ease_str )
		{
			// Lowercasing first lets "InOutBack" and "inoutback" both match the lowercase cases. A
			// null argument throws a NullReferenceException here.
			ease_str = ease_str.ToLower();
			switch( ease_str )
			{
			case "unset" :
				return Ease.Unset;
			case "linear" :
				return Ease.Linear;
			case "insine" :
				return Ease.InSine;
			case "outsine" :
				return Ease.OutSine;
			case "inoutsine" :
				return Ease.InOutSine;
			case "inquad" :
				return Ease.InQuad;
			case "outquad" :
				return Ease.OutQuad;
			case "inoutquad" :
				return Ease.InOutQuad;
			case "incubic" :
				return Ease.InCubic;
			case "outcubic" :
				return Ease.OutCubic;
			case "inoutcubic" :
				return Ease.InOutCubic;
			case "inquart" :
				return Ease.InQuart;
			case "outquart" :
				return Ease.OutQuart;
			case "inoutquart" :
				return Ease.InOutQuart;
			case "inquint" :
				return Ease.InQuint;
			case "outquint" :
				return Ease.OutQuint;
			case "inoutquint" :
				return Ease.InOutQuint;
			case "inexpo" :
				return Ease.InExpo;
			case "outexpo" :
				return Ease.OutExpo;
			case "inoutexpo" :
				return Ease.InOutExpo;
			case "incirc" :
				return Ease.InCirc;
			case "outcirc" :
				return Ease.OutCirc;
			case "inoutcirc" :
				return Ease.InOutCirc;
			case "inelastic" :
				return Ease.InElastic;
			case "outelastic" :
				return Ease.OutElastic;
			case "inoutelastic" :
				return Ease.InOutElastic;
			case "inback" :
				return Ease.InBack;
			case "outback" :
				return Ease.OutBack;
			case "inoutback" :
				return Ease.InOutBack;
			case "inbounce" :
				return Ease.InBounce;
			case "outbounce" :
				return Ease.OutBounce;
			case "inoutbounce" :
				return Ease.InOutBounce;
			// An unknown or misspelled name, such as "outsin", quietly falls back to linear motion
			// rather than to Ease.Unset. Only the literal "unset" gives Unset.
			default :
				return Ease.Linear;
			}
		}
	}
}
