// Stand-in for UnityEngine.UnityException (Unity is not available here): the exception type the
// engine throws; the game throws it itself for script parse errors.
using System;

namespace UnityEngine
{
	public class UnityException : Exception
	{
		public UnityException() : base("A Unity Runtime error occurred!") { }

		public UnityException(string message) : base(message) { }

		public UnityException(string message, Exception innerException) : base(message, innerException) { }
	}
}
