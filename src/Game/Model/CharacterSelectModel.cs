/*
 * REST request model carrying a single character id for character selection.
 */
using UnityEngine;
using ModelSuite;

namespace Game.Model {
	public class CharacterSelectModel : RESTModel {
		public int charaId;
	}
}
