using DG.Tweening;

using Engine.Common;

namespace Engine.Platform.Unity
{
	/// <summary>
	///  画面遷移用の Tween を生成します。
	/// </summary>
	public static class TransitionFactory
	{
		/// <summary>
		///  UISprite のアルファを alpha まで duration 秒で変化させます。
		/// </summary>
		public static ITweenObject UISpriteAlpha( UISprite sprite, float alpha, float duration, ITweenObject.Callback onStart, ITweenObject.Callback onComplete )
		{
			Tweener tweener = DOTween.To( () => sprite.alpha, ( float a ) => sprite.alpha = a, alpha, duration );
			return new DOTweenObject( tweener, onStart, onComplete );
		}
	}	//	TransitionFactory
}	//	Engine.Platform.Unity
