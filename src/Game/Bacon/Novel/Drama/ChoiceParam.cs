/*
 * Parallel arrays that describe a set of choice options, one slot per option.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.Bacon.Novel.Drama
{
	public class ChoiceParam
	{
		public object[] content;
		public string[] src;
		public int[] ptr;
		public float[] delay;
		public Vector2[] pos;

		/// <summary>
		/// Allocates src, ptr, delay and pos to the number of pointers and copies the pointers.
		/// Subclasses must create content and fill the other arrays.
		/// </summary>
		public ChoiceParam( List<int> ptrs )
		{
			src = new string[ptrs.Count];
			ptr = new int[ptrs.Count];
			delay = new float[ptrs.Count];
			pos = new Vector2[ptrs.Count];
			for( int i = 0 ; i < ptrs.Count ; ++i )
			{
				ptr[i] = ptrs[i];
			}
		}
	}
}
