// Stand-in for NGUI's UIButton (NGUI is not available here). The OnClick message (sent by the
// player, as NGUI's UICamera would on a tap) runs the onClick list while the button is enabled.
// Disabling the button also disables its colliders and tints its tween target's widget with
// disabledColor; enabling it puts the target's colour back.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
	/// <summary>The object whose widget shows the button state (this object when unset).</summary>
	public GameObject tweenTarget;
	public Color disabledColor = Color.grey;
	public List<EventDelegate> onClick = new List<EventDelegate>();

	[NonSerialized] bool mDisabled;
	[NonSerialized] UIWidget mDefaultOf;
	[NonSerialized] Color mDefaultColor;

	/// <summary>Enabled component, not switched off, and no disabled collider on the object.</summary>
	public bool isEnabled
	{
		get
		{
			if (!enabled || mDisabled) return false;
			Collider[] cols = GetComponents<Collider>();
			for (int i = 0; i < cols.Length; ++i)
				if (cols[i] != null && !cols[i].enabled) return false;
			return true;
		}
		set
		{
			mDisabled = !value;
			Collider[] cols = GetComponents<Collider>();
			for (int i = 0; i < cols.Length; ++i)
				if (cols[i] != null) cols[i].enabled = value;
			ShowState(value);
		}
	}

	public void OnClick()
	{
		if (isEnabled) EventDelegate.Execute(onClick);
	}

	void ShowState(bool on)
	{
		GameObject target = (tweenTarget != null) ? tweenTarget : gameObject;
		UIWidget w = NGUIShared.Own<UIWidget>(target);
		if (w == null) return;
		if (mDefaultOf != w)
		{
			mDefaultColor = w.color;
			mDefaultOf = w;
		}
		w.color = on ? mDefaultColor : disabledColor;
	}
}
