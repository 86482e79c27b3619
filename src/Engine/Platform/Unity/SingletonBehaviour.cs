using UnityEngine;

namespace Engine.Platform.Unity
{
	/// <summary>
	///  シーンに一つだけ置くコンポーネントの基底クラスです。
	/// </summary>
	/// <remarks>
	///  Awake stores the instance before OnAwake runs, so code called from OnAwake can already use
	///  instance. Reading instance before any Awake finds the component in the scene, or creates a
	///  GameObject that carries it. Start and OnDestroy are left to the subclasses.
	/// </remarks>
	public abstract class SingletonBehaviour<T> : MonoBehaviour where T : MonoBehaviour
	{
		private static T _instance = null;

		/// <summary>
		///  インスタンスを取得します。
		/// </summary>
		public static T instance
		{
			get
			{
				// A destroyed instance compares equal to null, so a new one is looked up then.
				if ( _instance == null )
				{
					T[] found = Object.FindObjectsOfType<T>();
					if ( found != null && found.Length > 0 )
					{
						_instance = found[0];
					}
					else
					{
						// AddComponent runs Awake at once, which stores the instance as well.
						_instance = new GameObject( typeof(T).Name ).AddComponent<T>();
					}
				}
				return _instance;
			}
		}

		protected virtual void Awake()
		{
			_instance = this as T;
			OnAwake();
		}

		/// <summary>
		///  Awake の後に呼び出される初期化処理です。
		/// </summary>
		protected virtual void OnAwake()
		{
		}
	}	//	SingletonBehaviour
}	//	Engine.Platform.Unity
