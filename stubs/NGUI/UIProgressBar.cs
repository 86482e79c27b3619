// Stand-in for NGUI's UIProgressBar, UISlider and UIScrollBar (NGUI is not available here): a value
// from 0 to 1; setting a different value runs the onChange list with UIProgressBar.current set to
// the bar that changed.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	/// <summary>The bar whose onChange list is running.</summary>
	public static UIProgressBar current;

	public Transform thumb;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] protected float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (mValue == v) return;
			mValue = v;
			// Like NGUI, a change made by an onChange handler does not raise events again.
			if (current != null) return;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = null; }
		}
	}
}

public class UISlider : UIProgressBar { }

public class UIScrollBar : UISlider { }
