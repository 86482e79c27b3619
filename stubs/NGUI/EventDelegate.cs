// Stand-in for NGUI's EventDelegate (NGUI is not available here): a callback that NGUI widgets keep
// in lists (UIButton.onClick, UIProgressBar.onChange, UITweener.onFinished ...) and run in order. One set in
// prefab data names its target and method (serialized, so a clone of the prefab calls the clone of the target);
// the method's parameters get their default values.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

[System.Serializable]
public class EventDelegate
{
	public delegate void Callback();

	[SerializeField] MonoBehaviour mTarget;
	[SerializeField] string mMethodName;
	Callback mCallback;

	public EventDelegate() { }

	public EventDelegate(Callback call) { mCallback = call; }

	public EventDelegate(MonoBehaviour target, string methodName) { mTarget = target; mMethodName = methodName; }

	/// <summary>Calls the callback (or the target's method); false when there is none.</summary>
	public bool Execute()
	{
		if (mCallback == null && mTarget != null)
		{
			MethodInfo m = mTarget.GetType().GetMethod(mMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (m == null) return false;
			m.Invoke(mTarget, m.GetParameters().Select(p => p.HasDefaultValue ? p.DefaultValue : null).ToArray());
			return true;
		}
		if (mCallback == null) return false;
		mCallback();
		return true;
	}

	/// <summary>Adds the callback unless an entry already holds the same one; returns that entry.</summary>
	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return null;
		for (int i = 0; i < list.Count; ++i)
		{
			EventDelegate del = list[i];
			if (del != null && del.mCallback != null && del.mCallback.Equals(callback)) return del;
		}
		EventDelegate added = new EventDelegate(callback);
		list.Add(added);
		return added;
	}

	/// <summary>Runs every entry in list order. Entries that a callback adds run in the same pass.</summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		for (int i = 0; i < list.Count; ++i)
		{
			EventDelegate del = list[i];
			if (del != null) del.Execute();
		}
	}

	public override string ToString()
	{
		if (mCallback == null) return "[delegate]";
		string type = mCallback.Target != null ? mCallback.Target.GetType().Name : mCallback.Method.DeclaringType.Name;
		return type + "/" + mCallback.Method.Name;
	}
}
