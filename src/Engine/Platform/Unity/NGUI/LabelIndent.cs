/*
 * Rewraps a UILabel's text once, on Awake, so that paragraphs opening with a full-width bracketed
 * tag get a hanging indent on every wrapped line. All other lines are copied unchanged. Afterwards
 * the label is set to grow in height to fit.
 */
namespace Engine.Platform.Unity.NGUI {
	using UnityEngine;
	using System.Collections.Generic;

	/// <summary>
	/// 【ローカライズ用】改行時にインデントをつけるスクリプト（やっつけ）
	/// </summary>
	public class LabelIndent : MonoBehaviour {
		void	Awake() {
			UILabel	label	= GetComponent<UILabel>();
			// Without a UILabel the component removes itself and does nothing.
			if ( null == label ) {
				GameObject.Destroy(this);
				return;
			}

			var	defaultSize	= label.fontSize;
			var	size		= label.width;
			// Characters per line, by integer division: a width of 200 and a font size of 20 give
			// 10.
			var	line		= size / defaultSize;
			var	texts		= new List<string>(label.text.Split("\n"[0]));
			
			label.text = string.Empty;
			for ( var lineIndex = 0; lineIndex < texts.Count; ++lineIndex ) {
				if ( texts[lineIndex].StartsWith("（") && texts[lineIndex].Contains("）") ) {
					var	text	= texts[lineIndex];
					var	begin	= "　　";
					// Indent is two full-width spaces plus one per character inside the tag; for a
					// one-character tag, IndexOf gives 2 and the loop adds one space, making
					// three.
					for ( var index = 1; index < text.IndexOf("）"); ++index ) {
						begin += "　";
					}
					
					var	splitLine	= line;
					
					var	indent		= string.Empty;
					var	i = 0;
					while( i < text.Length ) {
						label.text		+= indent;
						
						// Continuation lines lose as many characters as the indent takes up. If
						// the indent reaches the line length, splitLine is kept at one character.
						splitLine	= Mathf.Max(1, line - indent.Length);
						if ( text.Length < i + splitLine ) {
							// The final chunk takes the rest of the line; each chunk ends with a
							// newline.
							label.text		= label.text + text.Substring(i) + "\n";
						} else {
							label.text		= label.text + text.Substring(i, splitLine) + "\n";
						}
						indent		= begin;

						i		+= splitLine;
					}
				} else {
					label.text		= label.text + texts[lineIndex] + "\n";
				}
			}
			label.overflowMethod	= UILabel.Overflow.ResizeHeight;
		}
	}
}
