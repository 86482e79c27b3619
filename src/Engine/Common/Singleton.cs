/*
 * Lazily builds one shared instance of T on first access by invoking T's parameterless non-public
 * constructor through reflection, with double-checked locking so concurrent first reads build it
 * only once.
 */
using System;
using System.Reflection;

namespace Engine.Common
{
	/// <summary>
	///  シングルトンクラスです。
	/// </summary>
	public class Singleton<T> where T : class
	{
		private static T	_instance = null;
		private static object _sync = new object();

		/// <summary>
		///  インスタンスを取得します。
		/// </summary>
		public static T instance
		{
			get
			{
				if ( _instance == null )
				{
					lock ( _sync )
					{
						if ( _instance == null )
						{
							var ci = typeof(T).GetConstructor(
								BindingFlags.NonPublic | BindingFlags.Instance,
								null,
								Type.EmptyTypes,
								null
							);
							// A type without a non-public parameterless constructor fails here on
							// first access.
							if ( ci == null ) throw new InvalidOperationException( "class must have a private constructor" );
							_instance = (T)ci.Invoke( null );
						}
					}
				}
				return _instance;
			}
		}
	}	// Singleton()
}	//	Engine.Common
