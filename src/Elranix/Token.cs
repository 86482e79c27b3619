/*
 * Base class for parsed expression values: obj holds the raw object, and the virtual Value, Solve,
 * Property, Index and Assignment operations by default log a warning and return 0 or the token
 * itself. These operations only do real work where a subclass overrides them.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Elranix
{
	public class Token
	{
        public object obj;
		public Heap heap;

        public List<string> indexies = new List<string> ();

        public Token()
        {
        }

        public Token (object str)
        {
            this.obj = str;
        }

		/// <summary>
		/// Each default keeps evaluation going instead of throwing, so a wrong operation shows up
		/// only as a console warning, with 0 or an unchanged token as its result.
		/// </summary>
		public virtual float Value (Heap heap)
		{
			UnityEngine.Debug.LogWarning ("bad access Value() : " + ToString ());
			return 0;
		}

		public virtual Token Solve (Heap heap)
		{
			UnityEngine.Debug.LogWarning ("bad access Solve() : " + ToString ());
			return this;
		}

		public virtual Token Property (Heap heap, Token token)
		{
			UnityEngine.Debug.LogWarning ("bad access Property() : " + ToString() + ":" + GetType() +" . " + token.ToString() +":" + token.GetType());
			return this;
		}

		public virtual Token Index (Heap heap, Token token)
		{
			UnityEngine.Debug.LogWarning ("bad access Index() : " + ToString() + ":" + GetType() +" [ " + token.ToString() +":" + token.GetType() + " ] ");
			return this;
		}

		public virtual Token Assignment (Heap heap, Token token)
		{
			UnityEngine.Debug.LogWarning ("bad access Assignment() : " + ToString() + ":" + GetType() +" = " + token.ToString() +":" + token.GetType());
			return this;
		}

	    public override string ToString()
        {
            return string.Format("[Token] {0}", this.obj.ToString());
        }



	}
}
