/*
 * Unity behaviour that boots the game once on awake, then forwards each frame's Update so the
 * GameInstance task executor advances.
 */
using UnityEngine;
using Engine.Platform.Unity;
using Engine.Common;
using Game.Bootstrap;

namespace Game
{
	/// <summary>
	/// ゲーム
	/// </summary>
	public class GameMain : SingletonBehaviour<GameMain> {
		
		/// <summary>
		/// 初期化処理
		/// </summary>
		protected override void OnAwake () 
		{	
			//boot
			Singleton<Booter>.instance.Boot ();
		}



		void Update () {
			Singleton<GameInstance>.instance.Update ();
		}
	}
}
