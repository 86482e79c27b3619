/*
 * Reading progress: the tap count, plus picked choice indices keyed by name, with the given array
 * stored under "__DEFAULT__".
 */
using UnityEngine;
using System.Collections.Generic;
using Elranix;

namespace Game.Bacon.Novel
{
	public class ReadingInfo
	{
		public int tap;
		public Dictionary<string, List<int>> choice;

		public ReadingInfo(int tap, int[] choice)
		{
			this.tap = tap;
			this.choice = new Dictionary<string,List<int>>();
			this.choice.Add("__DEFAULT__", new List<int>(choice));
		}
	}
}
