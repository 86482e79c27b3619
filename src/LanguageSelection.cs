using UnityEngine;

/// <summary>
/// Language selection screen -- automatically populates the sibling UIPopupList with available language options.
/// </summary>

[AddComponentMenu("NGUI/Interaction/Language Selection")]
[RequireComponent(typeof(UIPopupList))]
public class LanguageSelection : MonoBehaviour
{
	

	UIPopupList mList;

	void Awake ()
	{
		mList = GetComponent<UIPopupList>();
		// Runs in Awake, before the change handler is added in Start, so setting the initial value
		// here does not write back to Localization.language.
		Refresh();
	}

	void Start ()
	{
		EventDelegate.Add(mList.onChange, delegate()
		{
			Localization.language = UIPopupList.current.value;
		} );
	}

	/// <summary>
	/// Automatically add all localization language options to the list.
	/// </summary>

	public void Refresh ()
	{
		// Leaves the list untouched when no languages are known.
		if (mList != null && Localization.knownLanguages != null)
		{
			mList.items.Clear();
			for (int i = 0, imax = Localization.knownLanguages.Length; i < imax; ++i)
				mList.items.Add(Localization.knownLanguages[i]);
			mList.value = Localization.language;
		}
	}
}
