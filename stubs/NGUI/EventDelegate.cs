// Stand-in for NGUI's EventDelegate (NGUI is not available here): a callback that NGUI widgets keep
// in lists (UIButton.onClick, UIProgressBar.onChange, UITweener.onFinished ...) and run in order.
using System.Collections.Generic;

public class EventDelegate
{
	public delegate void Callback();

	Callback mCallback;

	public EventDelegate() { }

	public EventDelegate(Callback call) { mCallback = call; }

	/// <summary>Calls the callback; false when there is none.</summary>
	public bool Execute()
	{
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
