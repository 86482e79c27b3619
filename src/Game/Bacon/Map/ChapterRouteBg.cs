/*
 * Draws the chapter map backdrop: a portrait, a black band, and left, current and right strips
 * tinted for the character. Init places the portrait, recolours the strips and builds a transition
 * object by reflection. The three transition methods only forward to that object, so Init must run
 * first. SetCurrentPanel, SetCurrentAsNull and SetAsPrologue move and size the strips along the
 * same 355-unit step that ChapterRouteView uses between chapter nodes.
 */
using Engine.Common;
using Engine.Platform.Unity;
using Game.Manager;
using Game.Model;
using UnityEngine;

namespace Game.Bacon.Map
{
	/// <summary>
	/// Chapter画面背景クラス
	/// </summary>
	public class ChapterRouteBg : MonoBehaviour
	{
		public UIPanel panel;
		public Transform portraitContainer;
		public Transform bgContainer;
		
		[SerializeField] private UISprite _black;
		[SerializeField] private UISprite _left;
		[SerializeField] private UISprite _current;
		[SerializeField] private UISprite _right;
		
		private GameObject _portrait;
		private IChapterRouteBgTransition _transition;
		
		private void Awake()
		{
			// The panel starts disabled; the same panel is handed to the transition object in
			// SetTransition.
			panel.enabled = false;
		}

		public void Init(GameObject portrait, string character_id, System.Type trans)
		{
			if (null != portrait)
			{
				SetPortrait(portrait);
			}
			SetColor(character_id);
			// Runs after SetPortrait so that the transition receives the portrait; with no
			// portrait it receives null.
			SetTransition(trans);
		}

        private void SetTransition(System.Type trans)
        {
            // Calls a public constructor of trans that accepts these four arguments and casts the
            // result. This throws unless trans has such a constructor and implements
            // IChapterRouteBgTransition.
            _transition = (IChapterRouteBgTransition)trans.InvokeMember(null,
                                                        System.Reflection.BindingFlags.CreateInstance,
                                                        null,
                                                        null,
                                                        new object[] { panel,
                                                                       bgContainer,
                                                                       transform,
                                                                       _portrait});
        }

		private void SetPortrait(GameObject portrait)
		{
			_portrait = portrait;
			_portrait.transform.ResetTo(portraitContainer);
			_portrait.transform.rotation = Quaternion.identity;
			_portrait.transform.localScale = Vector3.one * 2f;
			// The portrait gets a fixed offset and double scale inside portraitContainer.
			_portrait.transform.localPosition = new Vector3(-70f, -130f, 0f);
			_portrait.SetActive(true);
		}
		
		private void SetColor(string character_id)
		{
			// Only names that contain "blue" change; character_id indexes
			// Constants.characterColorStringList.
			_left.spriteName = _left.spriteName.Replace ("blue", Constants.characterColorStringList [int.Parse (character_id)]);
			_right.spriteName = _right.spriteName.Replace ("blue", Constants.characterColorStringList [int.Parse (character_id)]);
		}
		
		public void SetCurrentPanel(int index)
		{
			// -1 marks the prologue: only the current strip shows, placed one step to the left.
			if (0 > index)
			{
				_left.enabled = false;
				_current.enabled = true;
				_right.enabled = false;
				// += moves black relative to where it already is, so each call with an index of 0
				// or less shifts it another 355 to the left.
				_black.transform.localPosition += Vector3.left * 355;
				_current.transform.localPosition = Vector3.left * 355;
			}
			else if (0 == index)
			{
				_left.enabled = false;
				_current.enabled = true;
				_right.enabled = true;
				_black.transform.localPosition += Vector3.left * 355;
				// A left pivot makes the current strip start at the black band's new position.
				_current.pivot = UIWidget.Pivot.Left;
				_current.transform.localPosition = _black.transform.localPosition;
			}
			// Center
			else if (1 == index)
			{
				_left.enabled = false;
				_current.enabled = true;
				_right.enabled = true;
				_current.transform.localPosition = Vector3.zero;	
			}
			// rest
			else
			{
				// Example: index 3 gives a left width of 710 and places current at x = 710;
				// _left.enabled is not changed here.
				_left.width = 355 * (index - 1);
				_current.enabled = true;
				_right.enabled = true;
				_current.transform.localPosition = Vector3.right * 355 * (index - 1);
			}
		}

		public void SetCurrentAsNull()
		{
			_current.enabled = false;
			_right.enabled = false;
			// A width of 10000 lets the left strip cover the whole route when no chapter is
			// current.
			_left.width = 10000;
		}
		
		public void SetAsPrologue()
		{
			_left.enabled = false;
			_right.enabled = false;
			_current.transform.localPosition = Vector3.left * 355 * 1f;
			// These are absolute positions, unlike the += steps in SetCurrentPanel.
			_black.transform.localPosition = Vector3.left * 355 * 1.5f;
		}



        public void NewtralTransition(float duration)
        {
            // _transition stays null until Init has run.
            _transition.NewtralTransition(duration);
        }

        public void FocusTransition(float duration)
        {
            _transition.FocusTransition(duration);
        }

        public void HideTransition(float duration)
        {
            _transition.HideTransition(duration);
        }
	}
}
