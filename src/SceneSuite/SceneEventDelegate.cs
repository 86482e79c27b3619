using UnityEngine;
using System.Collections;

namespace SceneSuite {


	/// <summary>
	/// An event delegate is a reference to the function, and is implemented as an object in order to be serializable.
	/// </summary>

	[System.Serializable]
	public class SceneEventDelegate
	{
		public string mMethodName;
		public MonoBehaviour mTarget;

		/// <summary>
		/// Default constructor.
		/// </summary>

		public SceneEventDelegate() { }

		/// <summary>
		/// Constructor for easy assignment.
		/// </summary>

		public SceneEventDelegate(MonoBehaviour target, string methodName) { mTarget = target; mMethodName = methodName; }

		public string MethodName { get { return mMethodName; } set { mMethodName = value; } }
		public MonoBehaviour Target { get { return mTarget; } set { mTarget = value; } }
		
		/// <summary>
		/// Returns if the delegate points to a valid target.
		/// </summary>
		
		public bool isValid ()
		{
			// Only checks that both fields are set, not that the named method exists on the
			// target.
			return (mTarget != null && !string.IsNullOrEmpty(mMethodName));
		}
		
		/// <summary>
		/// Clear the event delegate.
		/// </summary>
		
	public void Clear() { Target = null; MethodName = null; }
		
		public void Execute ()
		{
		}

		/// <summary>
		/// Convert the delegate to the string representation.
		/// </summary>
		
		
		public override string ToString()
		{
			if (mTarget != null)
			{
				string type = mTarget.GetType().ToString();
				
				int period = type.LastIndexOf('.');
				// Drops the namespace so only the short type name shows, e.g. "SceneSuite.SceneId"
				// gives "SceneId".
				if (period > 0) type = type.Substring(period + 1);
				
				if (!string.IsNullOrEmpty(mMethodName))
					return type + "." + mMethodName;
				return type + ".[delegate]";
			}
			return "[delegate]";
		}

		
		public IEnumerator GetDelegateMethod()
		{
			IEnumerator enext = null;
			// GetMethod finds only public methods, so the target method must be public and take no
			// parameters; a result that is not an IEnumerator comes back as null.
			if (isValid()) enext = mTarget.GetType().GetMethod(MethodName).Invoke(Target, new object[0]) as IEnumerator;
			return enext;
		}
	}
}
