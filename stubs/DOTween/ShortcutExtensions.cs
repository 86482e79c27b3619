// Stand-in for DOTween's shortcut extensions (DOTween is not available here): Transform moves, scales and
// rotations, and DOKill on any component. The target of a shortcut tween is the transform, so
// DOTween.Kill(transform) and transform.DOKill() find it. Start values are read when the tween starts;
// the single-axis shortcuts change only their axis and leave the others as they are at each update.
using UnityEngine;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		// ---- position ----

		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
		{
			Vector3 start = default(Vector3);
			return Make(target, duration,
				() => start = target.position,
				e => target.position = Lerp(start, endValue, e));
		}

		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
		{
			Vector3 start = default(Vector3);
			return Make(target, duration,
				() => start = target.localPosition,
				e => target.localPosition = Lerp(start, endValue, e));
		}

		public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
		{
			float start = 0f;
			return Make(target, duration,
				() => start = target.localPosition.x,
				e =>
				{
					Vector3 p = target.localPosition;
					target.localPosition = new Vector3(DOTween.Lerp(start, endValue, e), p.y, p.z);
				});
		}

		public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
		{
			float start = 0f;
			return Make(target, duration,
				() => start = target.localPosition.y,
				e =>
				{
					Vector3 p = target.localPosition;
					target.localPosition = new Vector3(p.x, DOTween.Lerp(start, endValue, e), p.z);
				});
		}

		// ---- scale ----

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			Vector3 start = default(Vector3);
			return Make(target, duration,
				() => start = target.localScale,
				e => target.localScale = Lerp(start, endValue, e));
		}

		public static Tweener DOScale(this Transform target, float endValue, float duration)
		{
			return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
		}

		public static Tweener DOScaleX(this Transform target, float endValue, float duration)
		{
			float start = 0f;
			return Make(target, duration,
				() => start = target.localScale.x,
				e =>
				{
					Vector3 s = target.localScale;
					target.localScale = new Vector3(DOTween.Lerp(start, endValue, e), s.y, s.z);
				});
		}

		public static Tweener DOScaleY(this Transform target, float endValue, float duration)
		{
			float start = 0f;
			return Make(target, duration,
				() => start = target.localScale.y,
				e =>
				{
					Vector3 s = target.localScale;
					target.localScale = new Vector3(s.x, DOTween.Lerp(start, endValue, e), s.z);
				});
		}

		// ---- rotation ----

		/// <summary>Rotates the world rotation to (or, for the *AxisAdd modes, by) the given euler angles.</summary>
		public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			return Rotate(target, false, endValue, duration, mode);
		}

		/// <summary>Rotates the local rotation to (or, for the *AxisAdd modes, by) the given euler angles.</summary>
		public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			return Rotate(target, true, endValue, duration, mode);
		}

		static Tweener Rotate(Transform target, bool local, Vector3 endValue, float duration, RotateMode mode)
		{
			Quaternion startRotation = Quaternion.identity;
			Vector3 startEuler = default(Vector3);
			Vector3 change = default(Vector3);
			return Make(target, duration,
				() =>
				{
					startRotation = local ? target.localRotation : target.rotation;
					startEuler = startRotation.eulerAngles;
					switch (mode)
					{
						case RotateMode.Fast:
							change = new Vector3(
								ShortWay(endValue.x - startEuler.x),
								ShortWay(endValue.y - startEuler.y),
								ShortWay(endValue.z - startEuler.z));
							break;
						case RotateMode.FastBeyond360:
							change = new Vector3(endValue.x - startEuler.x, endValue.y - startEuler.y, endValue.z - startEuler.z);
							break;
						default:
							change = endValue;
							break;
					}
				},
				e =>
				{
					Quaternion r;
					Quaternion step = Quaternion.Euler(change.x * e, change.y * e, change.z * e);
					if (mode == RotateMode.LocalAxisAdd) r = startRotation * step;
					else if (mode == RotateMode.WorldAxisAdd) r = step * startRotation;
					else r = Quaternion.Euler(startEuler.x + change.x * e, startEuler.y + change.y * e, startEuler.z + change.z * e);
					if (local) target.localRotation = r;
					else target.rotation = r;
				});
		}

		/// <summary>The same angle change taken the short way round (within -180..180).</summary>
		static float ShortWay(float degrees)
		{
			degrees %= 360f;
			if (degrees > 180f) degrees -= 360f;
			else if (degrees < -180f) degrees += 360f;
			return degrees;
		}

		// ---- control ----

		/// <summary>Kills the tweens whose target is this component; with complete = true they end first.</summary>
		public static int DOKill(this Component target, bool complete = false)
		{
			return DOTween.Kill(target, complete);
		}

		// ---- helpers ----

		static Tweener Make(Transform target, float duration, System.Action startup, System.Action<float> apply)
		{
			var t = new Tweener(duration, startup, apply);
			t.target = target;
			return DOTween.Register(t);
		}

		static Vector3 Lerp(Vector3 a, Vector3 b, float e)
		{
			return new Vector3(DOTween.Lerp(a.x, b.x, e), DOTween.Lerp(a.y, b.y, e), DOTween.Lerp(a.z, b.z, e));
		}
	}
}
