// Stand-in for DOTween's enums and delegates (DOTween is not available here): the ease names the game
// uses (all of them, through DGEasingString), the rotate modes, the callback type and the getter/setter
// delegates of DOTween.To.

namespace DG.Tweening
{
	/// <summary>Shape of a tween's progress; Unset means the default (OutQuad). See Eases for the maths.</summary>
	public enum Ease
	{
		Unset,
		Linear,
		InSine,
		OutSine,
		InOutSine,
		InQuad,
		OutQuad,
		InOutQuad,
		InCubic,
		OutCubic,
		InOutCubic,
		InQuart,
		OutQuart,
		InOutQuart,
		InQuint,
		OutQuint,
		InOutQuint,
		InExpo,
		OutExpo,
		InOutExpo,
		InCirc,
		OutCirc,
		InOutCirc,
		InElastic,
		OutElastic,
		InOutElastic,
		InBack,
		OutBack,
		InOutBack,
		InBounce,
		OutBounce,
		InOutBounce
	}

	/// <summary>How DORotate/DOLocalRotate read their end value.</summary>
	public enum RotateMode
	{
		/// <summary>Absolute end angles, each axis taking the short way round (at most 180 degrees).</summary>
		Fast,
		/// <summary>Absolute end angles, turning the full difference (may exceed 360 degrees).</summary>
		FastBeyond360,
		/// <summary>The value is a rotation added around the world axes.</summary>
		WorldAxisAdd,
		/// <summary>The value is a rotation added around the object's own axes.</summary>
		LocalAxisAdd
	}

	/// <summary>Callback of a tween event (OnStart, OnComplete, sequence callbacks).</summary>
	public delegate void TweenCallback();
}

namespace DG.Tweening.Core
{
	/// <summary>Reads the current value of what a tween animates.</summary>
	public delegate T DOGetter<T>();

	/// <summary>Writes a new value to what a tween animates.</summary>
	public delegate void DOSetter<T>(T pNewValue);
}
