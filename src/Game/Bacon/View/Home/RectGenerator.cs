/*
 * Every 0.5 to 1.5 seconds, chosen at random, clones a random HomeRect template under this object,
 * activates it and places it at integer x -300..299, y -500..499.
 */
using UnityEngine;
using Engine.Platform.Unity;
using System.Collections.Generic;

namespace Game.Bacon.View.Home {
	public class RectGenerator : MonoBehaviour {
		public List<HomeRect> rect;

		float _t = 0;

		void Update() {
			_t -= Time.deltaTime;
			if (_t < 0) {
				_t = Random.Range(0.5f, 1.5f);
				var r = GameObject.Instantiate(rect[Random.Range(0, rect.Count)].gameObject).GetComponent<HomeRect>();
				r.gameObject.transform.ResetTo(transform);
				r.gameObject.SetActive(true);
				r.transform.localPosition = new Vector3(Random.Range(-300, 300), Random.Range(-500, 500), 0);
			}
		}
	}
}
