/*
 * Base for ring-shaped indicators. Subclasses override OnAwake and OnUserdataUpdate;
 * OnUserdataUpdate follows userDataListener from Awake until OnDestroy. They call InitRing once
 * and then SetRingFill to light the first segments.
 */
using UnityEngine;
using System.Collections.Generic;

using Game.Manager;
using Engine.Platform.Unity;

namespace Game.Bacon.View.Home{
	public class ButtonRingView : MonoBehaviour {

		[SerializeField] protected UISprite _ringSrc;

		protected List<UISprite> _ring;

		private void Awake(){
			
			_ring = new List<UISprite>();

			UserDataManager.instance.userDataListener += OnUserdataUpdate;

			OnAwake();
		}

		private void OnDestroy(){
			UserDataManager.instance.userDataListener -= OnUserdataUpdate;
		}


		protected void InitRing( int current, int max ){
			for( int i = 0; i < max; i++ ){
				GameObject go = GameObject.Instantiate(_ringSrc.gameObject);
				go.transform.ResetTo( gameObject );
				// Rotation uses integer degrees: with max 4, segments sit at 0, -90, -180 and
				// -270, each filled to 0.975 of a quarter to leave a gap.
				go.transform.localRotation = Quaternion.Euler( new Vector3(0, 0, -360 * i / max ) );

				var spr = go.GetComponent<UISprite>();
				spr.fillAmount = 1.0f / max * 0.975f;
				_ring.Add( spr );

				go.SetActive(true);

				if (current <= i) {
					spr.color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
				}
			}
		}

		protected void SetRingFill( int current ){
			for( int i = 0; i < _ring.Count; i++ ){
				if (i < current) {
					_ring[i].color = Color.white;
				} else {
					_ring[i].color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
				}
			}
		}

		protected virtual void OnAwake(){}
		protected virtual void OnUserdataUpdate(){}
	}
}
