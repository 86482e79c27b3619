/*
 * Spreads text one character per label, rotating brackets and dashes by -90 degrees and shifting
 * commas and periods by (30, 30), then blanks unused labels.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Game.Bacon.Novel {
	public class AppealTextView : MonoBehaviour {
		public List<UILabel> labelList;
		List<string> _rotate = new List<string>{"「", "―", "─", "…", "ー", "」", "（", "）"};
		List<string> _offset = new List<string>{"、", "。"};

		public void Init(string text){
			for(int i = 0; i < text.Length; i++){
				// text must be no longer than labelList, or the index fails.
				labelList[i].text = text.Substring(i, 1);
				if(_rotate.Contains(labelList[i].text)){
					labelList[i].transform.localRotation = Quaternion.Euler(new Vector3(0, 0, -90));
				}else if(_offset.Contains(labelList[i].text)){
					labelList[i].transform.localPosition += new Vector3(30, 30, 0);
				}
			}
			for(int i = text.Length; i < labelList.Count; i++){
				labelList[i].text = string.Empty;
			}
		}
	}
}
