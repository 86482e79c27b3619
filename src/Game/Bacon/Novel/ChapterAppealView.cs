/*
 * Sets up a chapter appeal screen: title and still image, the two given objects moved under their
 * containers with ResetTo, and the right and left appeal texts.
 */
using UnityEngine;

using Engine.Platform.Unity;

namespace Game.Bacon.Novel {
	public class ChapterAppealView : MonoBehaviour {
		[SerializeField]
		UILabel _title;
		[SerializeField]
		UITexture _still;
		[SerializeField]
		Transform _chikaContainer;
		[SerializeField]
		Transform _targetContainer;
		public AppealTextView rightAppeal;
		public AppealTextView leftAppeal;
		public Animator anim;

		public void Init(string title, Texture still, GameObject chika, GameObject target, string right, string left){
			_title.text = title;
			_still.mainTexture = still;
			chika.transform.ResetTo(_chikaContainer);
			target.transform.ResetTo(_targetContainer);
			// Every UIWidget under both objects gets the same fixed depth, 2910.
			foreach(var widget in chika.GetComponentsInChildren<UIWidget>()){
				widget.depth = 2910;
			}
			foreach(var widget in target.GetComponentsInChildren<UIWidget>()){
				widget.depth = 2910;
			}
			rightAppeal.Init(right);
			leftAppeal.Init(left);
		}
	}
}
