/*
 * Fills one item-pack page from an ItemPackModel. Init sets the title and end description and
 * splits the pack label into a big and a small part through DualResizableLabel. It then clones one
 * ItemPackCell per item into the cell grid. Every frame, Update checks that the small label still
 * sits right against the big one and repositions the label table when they drift apart by more
 * than a pixel.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

using Game.Model;

namespace Game.Bacon.View.ItemShop {
	
	public class ItemPackContainer : MonoBehaviour {
		
		// Pack top
		[SerializeField] private UILabel _packName;
		[SerializeField] private UITable _packLabelTable;
		[SerializeField] private UILabel _packLabelBig;
		[SerializeField] private UILabel _packLabelSmall;
		private DualResizableLabel _dualLabel;
		
		// Pack bottom
		[SerializeField] private ItemPackCell _cellTemplate;
		[SerializeField] private UIGrid _cellGrid;
		
		// Pack end
		[SerializeField] private UILabel _paclEndDesc;

		/// <summary>
		/// Turns one label string into alternating size and text entries and writes them onto two
		/// labels. Entries 0 and 1 go to the left label and any later entries go to the right
		/// label, which stays hidden if there are none.
		/// </summary>
		private class DualResizableLabel {
			
			private const int DefaultFontSize = 18;
			
			private UILabel _left;
			private UILabel _right;

			private List<string> _parsedStrings;

			public DualResizableLabel(UILabel left, UILabel right, string unparsed) {
				_left = left;
				_right = right;
				
				_parsedStrings = ParseLabelText(unparsed);
			}

			/// <summary>
			/// Keeps every capture group of every regex match except group 0 (the whole match), so
			/// a pattern with size and text groups yields [size, text, size, text, ...]. With no
			/// match, the whole string comes back as a single text entry at DefaultFontSize.
			/// </summary>
			private List<string> ParseLabelText(string original) {
				List<string> results = new List<string>();
				string originalCopy = original;
				
				Regex regexPattern = new Regex(Constants.TextRegex.OneLineResizePattern);
				MatchCollection matchCollection = regexPattern.Matches(originalCopy);

				if (matchCollection.Count < 1) {
					results.Add(DefaultFontSize.ToString());
					results.Add(original);
					return results;
				}

				foreach (Match match in matchCollection) {
					for (int g = 0; g < match.Groups.Count; g++) {
						if (0 < g) {
							results.Add(match.Groups[g].Value);
						}
					}
				}

				return results;
			}
			
			public void ApplyStrings() {

				_left.text = string.Empty;
				_right.text = string.Empty;
				
				UILabel current = _left;
				_right.gameObject.SetActive(false);
				// While only the left label is shown, its child sprite keeps an 8-unit right
				// anchor; the anchor drops to 0 once the right label appears.
				_left.GetComponentInChildren<UISprite>().rightAnchor.absolute = 8;
				
				for (int i = 0; i < _parsedStrings.Count; i++) {
					int defaultSize = DefaultFontSize;
					if (2 <= i) {
						_left.GetComponentInChildren<UISprite>().rightAnchor.absolute = 0;
						_right.gameObject.SetActive(true);
						current = _right;
					}

					// Even entries are font sizes and odd entries are text:
					// ["24","Big","14","small"] gives the left label size 24 with "Big" and the
					// right label size 14 with "small". A non-numeric size entry throws
					// ArgumentException.
					if (i % 2 == 0) {
						if (!int.TryParse(_parsedStrings[i], out defaultSize)) {
							throw new ArgumentException("ItemPackContainer: Found unparsable size in label string -- " + _parsedStrings[i]);
						}
						current.fontSize = defaultSize;
					} else {
						current.text += _parsedStrings[i];
					}
				}

				// Puts the right label at the same height as the left one.
				_right.transform.LocalPositionY(_left.transform.localPosition.y);
			}
		}

		public ItemPackContainer Init(ItemPackModel packModel) {
			if (packModel == null) {
				throw new ArgumentNullException("ItemPackContainer: Cannot init details with a null pack model.");
			}

			_packName.text = packModel.title;

			_dualLabel = new DualResizableLabel(_packLabelBig, _packLabelSmall, packModel.label);
			_dualLabel.ApplyStrings();

			_paclEndDesc.text = packModel.endDesc;
			
			for (int i = 0; i < packModel.items.Count; i++) {
				// Each cell is an activated clone of the template, named by its index. The grid is
				// repositioned once, after all cells are added.
				ItemPackCell cell = NGUITools.AddChild(_cellGrid.gameObject, _cellTemplate.gameObject).GetComponent<ItemPackCell>();
				cell.gameObject.SetActive(true);
				cell.name = "Item #" + i;
				cell.Init(packModel.items[i]);
			}

			_cellGrid.Reposition();

			return this;
		}

		private void Update() {
			if (!AreLabelsTouching()) {
				_packLabelTable.Reposition();
			}
		}

		/// <summary>
		/// Checks whether the small label sits directly next to the big label, within a 1px error margin.
		/// </summary>
		private bool AreLabelsTouching() {
			
			// Distance between the label centers when they touch at 0px padding
			float maxBigEndToSmallStart = _packLabelBig.width / 2f + _packLabelSmall.width / 2f;
			
			// Actual distance between the label centers
			float bigEndToSmallStart = _packLabelSmall.transform.localPosition.x - _packLabelBig.transform.localPosition.x;

			// Widths 100 and 40 expect centers 70 apart. An actual gap of 72 differs by 2, so this
			// returns false and Update repositions the table.
			if (1f < Mathf.Abs(maxBigEndToSmallStart - bigEndToSmallStart)) {
				return false;
			}

			return true;
		}

	}

}
