/*
 * Subclass of CharacterSelectModel that adds no members, so it carries the same charaId payload.
 */
using UnityEngine;
using ModelSuite;

namespace Game.Model {
	public class SingleCharacterSelectModel : CharacterSelectModel {
		
	}
}
