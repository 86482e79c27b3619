using UnityEngine;


namespace Engine.Platform.Unity
{
	/// <summary>
	/// UnityのGameObjectのラップクラス。
	/// </summary>
	/// <remarks>
	///  MonoBehaviour + αを想定して作られていますが、
	///  GameObject を扱っているだけなので、純粋な GameObject のラップとして
	///  使う事もできます。
	/// </remarks>
	public abstract class VelroViaBehaviour : MonoBehaviour
	{
		protected VelroViaBehaviour()
		{}

		/// <summary>
		/// ゲームオブジェクトを有効化します。
		/// </summary>
		public virtual void Active()
		{
			gameObject.SetActive(true);
		}	//	Active()

		/// <summary>
		/// ゲームオブジェクトを無効化します。
		/// </summary>
		public virtual void Inactive()
		{
			gameObject.SetActive(false);
		}	//	Inactive()

		/// <summary>
		///  ゲームオブジェクトを複製し、新しいものを作成します。
		/// </summary>
		/// <returns>
		///  複製したゲームオブジェクト
		/// </returns>
		public static GameObject InstantiateTo(GameObject gameobject, GameObject parent)
		{
			GameObject obj = (GameObject)GameObject.Instantiate(gameobject);
			// Setting the parent keeps the world pose, so the source's local position, rotation
			// and scale are copied again below. With no parent they become world values at the
			// root.
			if ( parent != null ) obj.transform.parent = parent.transform;
			obj.transform.localPosition		= gameobject.transform.localPosition;
			obj.transform.localRotation		= gameobject.transform.localRotation;
			obj.transform.localScale		= gameobject.transform.localScale;

			return obj;
		}	//	InstantiateTo()

		/// <summary>
		///  Prefabを拡張したものを複製し、指定したゲームオブジェクトに配置します。
		/// </summary>
		/// <typeparam name="T">配置する拡張スクリプトの型</typeparam>
		/// <param name="parent">配置するゲームオブジェクト</param>
		/// <returns>配置したPrefabのイメージ</returns>
		/// <remarks>
		///  instantiate prefab that derived from this class.
		///  Normally, Unity cannot clone a prefab directly that attached derived component.
		/// </remarks>
		public virtual T Clone<T>(GameObject parent) where T : Component
		{
			// Returns the T on the clone's root, or null if the root has none.
			GameObject obj	= InstantiateTo(gameObject, parent);
			T ret			= obj.GetComponent<T>();

			return ret;
		}	//	Clone()

		/// <summary>
		///  Prefabを拡張したものを複製し、指定したコンポーネントの直下に配置します。
		/// </summary>
		public virtual T Clone<T>(Component parent) where T : Component
		{
			// parent must not be null, since its gameObject is read.
			return Clone<T>(parent.gameObject);
		}	//	Clone()

		/// <summary>
		///  指定したコンポーネントを持つ新しいゲームオブジェクトを作り、指定したゲームオブジェクトに配置します。
		/// </summary>
		/// <typeparam name="T">新しいゲームオブジェクトに持たせるコンポーネントの型</typeparam>
		/// <param name="parent">新しいゲームオブジェクトを配置するゲームオブジェクト</param>
		/// <returns>作成したゲームオブジェクト</returns>
		public static T Create<T>(GameObject parent) where T : Component
		{
			GameObject obj = new GameObject();
			// The object is named after T and reset so it sits at the parent's origin with unit
			// scale.
			obj.name = typeof(T).Name;
			if ( parent != null ) obj.transform.parent	= parent.transform;
			obj.transform.localPosition	= Vector3.zero;
			obj.transform.localRotation	= Quaternion.identity;
			obj.transform.localScale	= Vector3.one;

			// The component is added last, so its Awake, which runs inside AddComponent, already
			// sees the parent and the reset transform.
			T ret	= obj.AddComponent<T>();
			
			return ret;
		}	//	Create()
	}	//	VelroViaBehaviour
}	//	Engine.Platform.Unity
