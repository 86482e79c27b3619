/*
 * Builds the board decoration on Start by cloning template sprites under this object. The clones
 * are cross marks at the interior grid points, a base tile for every cell, edge pieces on all four
 * sides and a row of looping animated circles. The grid is a fixed 7 by 7 with 85-unit spacing.
 */
using UnityEngine;
using System.Collections.Generic;
using Engine.Platform.Unity;
using Game.Bacon.Puzzle.Block;
using Game.Bacon.Puzzle.Effect;

namespace Game.Bacon.Puzzle.Common
{
	public class StageController : MonoBehaviour
	{
		private const string circleSpriteName = "puzzle_sprite_circle";
		public UISprite crossSprite;
		public UISprite totsuSprite;
		public UISprite baseSprite;
		public SpriteEffect circleEffect;

		void Start() {
			CreateGrids(this.gameObject);
			CreateCircles(this.gameObject);
		}
		
		public void CreateGrids(GameObject parent = null)
		{
			// If any template is missing, no decoration at all is built.
			if (crossSprite == null || totsuSprite == null || baseSprite == null) return;

			int x = 7;
			int y = 7;
			float springW = 85;
			float springH = 85;
			
			// The negative y step makes j run downward. The 6 by 6 crosses span x from -213 to 212
			// and y from 212 to -213.
			var gridIntervalCross = new Vector2(springW, -springH);
			var gridOriginCross = new Vector2(-213f, 212f);
			for (int i = 0; i < x - 1; i++) {
				for (int j = 0; j < y - 1; j++) {
					var pro = GameObject.Instantiate(crossSprite.gameObject) as GameObject;
					pro.transform.ResetTo(parent);
					pro.SetActive(true);
					
					Vector2 gridInterval = gridIntervalCross;
					Vector2 gridOrigin = gridOriginCross;
					var pos = Vector3.zero;
					pos.x = gridOrigin.x + i * gridInterval.x;
					pos.y = gridOrigin.y + j * gridInterval.y;
					pro.transform.localPosition = pos;
				}
			}
			
			var gridIntervalBase = new Vector2(springW, springH);
			// This centres the tiles: 85 * 7 / 2 - 42.5 = 255, so the tiles span -255 to 255 on
			// both axes.
			var gridOriginBase = new Vector2(gridIntervalBase.x * x /2 - gridIntervalBase.x /2 , gridIntervalBase.y * y /2 - gridIntervalBase.y /2);
			for (int i = 0; i < x; i++) {
				for (int j = 0; j < y; j++) {
					var bg = GameObject.Instantiate(baseSprite.gameObject) as GameObject;
					bg.transform.ResetTo(parent);
					bg.SetActive(true);
					
					Vector2 gridInterval = gridIntervalBase;
					Vector2 gridOrigin = gridOriginBase;
					var pos = Vector3.zero;
					pos.x = -gridOrigin.x + i * gridInterval.x;
					pos.y = -gridOrigin.y + j * gridInterval.y;
					bg.transform.localPosition = pos;
				}
			}
			
			// Two rows of 6 edge pieces are placed, the top at y 296 and the bottom at 296 - 593 =
			// -297.
			var gridIntervalTotsu = new Vector2(springW, -593f);
			var gridOriginTotsu = new Vector2(-213f, 296f);
			for (int k = 0; k < 2; k++) {
				for (int i = 0; i < x - 1; i++) {
					var tsu = GameObject.Instantiate(totsuSprite.gameObject) as GameObject;
					tsu.transform.ResetTo(parent);
					tsu.SetActive(true);
					
					Vector2 gridInterval = gridIntervalTotsu;
					Vector2 gridOrigin = gridOriginTotsu;
					var pos = Vector3.zero;
					pos.x = gridOrigin.x + i * gridInterval.x;
					pos.y = gridOrigin.y + k * gridInterval.y;
					tsu.transform.localPosition = pos;
					if (k == 0) {
						tsu.transform.localScale = new Vector2(1, 1);
					} else {
						// A negative y scale mirrors the bottom row so that it faces inward.
						tsu.transform.localScale = new Vector2(1, -1);
					}
				}
			}
			
			// These are the same pieces turned 90 degrees for the left and right sides, at x
			// -296.5 and 296.5.
			var gridIntervalTotsuTate = new Vector2(593f, -springH);
			var gridOriginTotsuTate = new Vector2(-296.5f, 212f);
			for (int k = 0; k < 2; k++) {
				for (int i = 0; i < y - 1; i++) {
					var bg = GameObject.Instantiate(totsuSprite.gameObject) as GameObject;
					bg.transform.ResetTo(parent);
					bg.transform.localEulerAngles = new Vector3(0, 0, 90);
					bg.SetActive(true);
					
					Vector2 gridInterval = gridIntervalTotsuTate;
					Vector2 gridOrigin = gridOriginTotsuTate;
					var pos = Vector3.zero;
					pos.x = gridOrigin.x + k * gridInterval.x;
					pos.y = gridOrigin.y + i * gridInterval.y;
					bg.transform.localPosition = pos;
					
					if (k == 0) {
						bg.transform.localScale = new Vector2(1, 1);
					} else {
						bg.transform.localScale = new Vector2(1, -1);
					}
				}
			}

			// The templates are hidden only after all cloning, so the clones keep the templates'
			// original alpha.
			crossSprite.alpha = 0;
			totsuSprite.alpha = 0;
			baseSprite.alpha = 0;
		}
		
		/// <summary>
		/// Seven circles sit at y -288 with x from -255 to 255, under the base tile columns. They
		/// loop through the four frames suffixed 00 to 03.
		/// </summary>
		public void CreateCircles(GameObject parent = null)
		{
			if (circleEffect == null) return;
			
			int x = 7;
			float springW = 85;
			var gridInterval = new Vector2(springW, 0);
			var gridOrigin = new Vector2(-255, -288);
			var spriteNames = new List<string>();
			for (int i = 0; i < 4; i++) {
				spriteNames.Add(circleSpriteName + "_" + i.ToString().PadLeft(2, '0'));
			}

			for (int i = 0; i < x; i++) {
				var circle = GameObject.Instantiate(circleEffect.gameObject) as GameObject;
				circle.transform.ResetTo(parent);
				circle.SetActive(true);
				
				var pos = Vector3.zero;
				pos.x = gridOrigin.x + i * gridInterval.x;
				pos.y = gridOrigin.y;
				circle.transform.localPosition = pos;
				
				var sprite = circle.GetComponent<SpriteEffect>();
				// Returning here stops the creation of any remaining circles.
				if (sprite == null) return;
				
				sprite.SetSpriteNames(spriteNames);
				sprite.loop = true;
				sprite.onStop = null;
				sprite.Play();
			}
		}
	}
}
