using UnityEngine;

namespace Engine.Platform.Unity
{
	/// <summary>
	///  デバッグ用のログ出力です。
	/// </summary>
	public static class DebugUtils
	{
		/// <summary>
		///  メッセージをログに出します。
		/// </summary>
		public static void Log( string message )
		{
			Debug.Log( message );
		}
	}	//	DebugUtils
}	//	Engine.Platform.Unity
