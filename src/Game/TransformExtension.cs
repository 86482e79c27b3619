using UnityEngine;

namespace Game
{
	/// <summary>
	///  Transform の拡張メソッドです。
	/// </summary>
	public static class TransformExtension
	{
		/// <summary>
		///  parent の子にして、ローカルの位置・回転・スケールを初期値に戻します。
		/// </summary>
		public static void ResetTo(this Transform transform, GameObject parent)
		{
			transform.ResetTo(null == parent ? null : parent.transform);
		}

		/// <summary>
		///  parent の Transform の子にして、ローカルの位置・回転・スケールを初期値に戻します。
		/// </summary>
		public static void ResetTo(this Transform transform, Component parent)
		{
			transform.parent = null == parent ? null : parent.transform;
			transform.localPosition = Vector3.zero;
			transform.localRotation = Quaternion.identity;
			transform.localScale = Vector3.one;
		}

		/// <summary>
		///  ローカル座標の X だけを変更します。
		/// </summary>
		public static void LocalPositionX(this Transform transform, float x)
		{
			Vector3 p = transform.localPosition;
			p.x = x;
			transform.localPosition = p;
		}

		/// <summary>
		///  ローカル座標の Y だけを変更します。
		/// </summary>
		public static void LocalPositionY(this Transform transform, float y)
		{
			Vector3 p = transform.localPosition;
			p.y = y;
			transform.localPosition = p;
		}
	}
}
