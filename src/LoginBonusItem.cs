/*
 * Holds one login bonus entry's item sprite, day and count labels, and stamp.
 */
using UnityEngine;
using Game.Manager;
using Game.Model;

public class LoginBonusItem : MonoBehaviour {
	public UISprite itemSprite;

	public UILabel   day;
	public UILabel   count;

	public UISprite  stampSprite;
}
