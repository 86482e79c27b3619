// Stand-in for NGUI's UICamera and UIEventListener (NGUI is not available here). There is no
// touch input here: the player's `send` delivers the NGUI messages (OnClick, OnPress, OnDrag) to
// components directly. UICamera only keeps its settings; UIEventListener turns those messages
// into its delegates.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	/// <summary>Whether several touches at once are accepted.</summary>
	public bool allowMultiTouch = true;
}

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);
	public delegate void VectorDelegate(GameObject go, Vector2 delta);

	public VoidDelegate onClick;
	public BoolDelegate onPress;
	public VectorDelegate onDrag;

	public void OnClick()
	{
		if (onClick != null) onClick(gameObject);
	}

	public void OnPress(bool isPressed)
	{
		if (onPress != null) onPress(gameObject, isPressed);
	}

	public void OnDrag(Vector2 delta)
	{
		if (onDrag != null) onDrag(gameObject, delta);
	}

	/// <summary>The listener on go, added when there is none yet.</summary>
	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener == null) listener = go.AddComponent<UIEventListener>();
		return listener;
	}
}
