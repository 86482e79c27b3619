// Stand-in for DOTween's easing maths (DOTween is not available here): the usual closed-form ease curves
// (sine, power, exponential, circular, elastic, back with overshoot 1.70158, bounce), mapping progress
// 0..1 to an eased factor that is 0 at the start and 1 at the end.
using System;

namespace DG.Tweening
{
	internal static class Eases
	{
		const double HalfPi = Math.PI / 2.0;
		const double Back = 1.70158;
		const double BackInOut = Back * 1.525;
		const double ElasticStep = 2.0 * Math.PI / 3.0;      // period 0.3
		const double ElasticStepInOut = 2.0 * Math.PI / 4.5; // period 0.45

		/// <summary>The ease used when none is set (and for Unset).</summary>
		internal const Ease Default = Ease.OutQuad;

		/// <summary>
		/// Takes only the ease and a progress value, so the overshoot, amplitude and period are
		/// fixed constants here. In DOTween, SetEase overloads let each tween set these values.
		/// </summary>
		internal static float Evaluate(Ease ease, float progress)
		{
			double t = progress;
			if (t <= 0.0) t = 0.0;
			if (t >= 1.0) return 1f;
			if (t == 0.0) return 0f;
			if (ease == Ease.Unset) ease = Default;
			switch (ease)
			{
				case Ease.Linear: return (float)t;

				case Ease.InSine: return (float)(1.0 - Math.Cos(t * HalfPi));
				case Ease.OutSine: return (float)Math.Sin(t * HalfPi);
				case Ease.InOutSine: return (float)(-(Math.Cos(Math.PI * t) - 1.0) / 2.0);

				case Ease.InQuad: return PowerIn(t, 2);
				case Ease.OutQuad: return PowerOut(t, 2);
				case Ease.InOutQuad: return PowerInOut(t, 2);
				case Ease.InCubic: return PowerIn(t, 3);
				case Ease.OutCubic: return PowerOut(t, 3);
				case Ease.InOutCubic: return PowerInOut(t, 3);
				case Ease.InQuart: return PowerIn(t, 4);
				case Ease.OutQuart: return PowerOut(t, 4);
				case Ease.InOutQuart: return PowerInOut(t, 4);
				case Ease.InQuint: return PowerIn(t, 5);
				case Ease.OutQuint: return PowerOut(t, 5);
				case Ease.InOutQuint: return PowerInOut(t, 5);

				case Ease.InExpo: return (float)Math.Pow(2.0, 10.0 * t - 10.0);
				case Ease.OutExpo: return (float)(1.0 - Math.Pow(2.0, -10.0 * t));
				case Ease.InOutExpo:
					return (float)(t < 0.5
						? Math.Pow(2.0, 20.0 * t - 10.0) / 2.0
						: (2.0 - Math.Pow(2.0, -20.0 * t + 10.0)) / 2.0);

				case Ease.InCirc: return (float)(1.0 - Math.Sqrt(1.0 - t * t));
				case Ease.OutCirc: return (float)Math.Sqrt(1.0 - (t - 1.0) * (t - 1.0));
				case Ease.InOutCirc:
					return (float)(t < 0.5
						? (1.0 - Math.Sqrt(1.0 - (2.0 * t) * (2.0 * t))) / 2.0
						: (Math.Sqrt(1.0 - (-2.0 * t + 2.0) * (-2.0 * t + 2.0)) + 1.0) / 2.0);

				case Ease.InElastic:
					return (float)(-Math.Pow(2.0, 10.0 * t - 10.0) * Math.Sin((10.0 * t - 10.75) * ElasticStep));
				case Ease.OutElastic:
					return (float)(Math.Pow(2.0, -10.0 * t) * Math.Sin((10.0 * t - 0.75) * ElasticStep) + 1.0);
				case Ease.InOutElastic:
					return (float)(t < 0.5
						? -(Math.Pow(2.0, 20.0 * t - 10.0) * Math.Sin((20.0 * t - 11.125) * ElasticStepInOut)) / 2.0
						: Math.Pow(2.0, -20.0 * t + 10.0) * Math.Sin((20.0 * t - 11.125) * ElasticStepInOut) / 2.0 + 1.0);

				case Ease.InBack: return (float)((Back + 1.0) * t * t * t - Back * t * t);
				case Ease.OutBack:
				{
					double u = t - 1.0;
					return (float)(1.0 + (Back + 1.0) * u * u * u + Back * u * u);
				}
				case Ease.InOutBack:
					return (float)(t < 0.5
						? ((2.0 * t) * (2.0 * t) * ((BackInOut + 1.0) * 2.0 * t - BackInOut)) / 2.0
						: ((2.0 * t - 2.0) * (2.0 * t - 2.0) * ((BackInOut + 1.0) * (2.0 * t - 2.0) + BackInOut) + 2.0) / 2.0);

				case Ease.InBounce: return (float)(1.0 - BounceOut(1.0 - t));
				case Ease.OutBounce: return (float)BounceOut(t);
				case Ease.InOutBounce:
					return (float)(t < 0.5
						? (1.0 - BounceOut(1.0 - 2.0 * t)) / 2.0
						: (1.0 + BounceOut(2.0 * t - 1.0)) / 2.0);
			}
			return PowerOut(t, 2);
		}

		static float PowerIn(double t, int n) { return (float)Math.Pow(t, n); }

		static float PowerOut(double t, int n) { return (float)(1.0 - Math.Pow(1.0 - t, n)); }

		static float PowerInOut(double t, int n)
		{
			return (float)(t < 0.5
				? Math.Pow(2.0, n - 1) * Math.Pow(t, n)
				: 1.0 - Math.Pow(-2.0 * t + 2.0, n) / 2.0);
		}

		static double BounceOut(double t)
		{
			const double n = 7.5625;
			const double d = 2.75;
			if (t < 1.0 / d) return n * t * t;
			if (t < 2.0 / d) { t -= 1.5 / d; return n * t * t + 0.75; }
			if (t < 2.5 / d) { t -= 2.25 / d; return n * t * t + 0.9375; }
			t -= 2.625 / d;
			return n * t * t + 0.984375;
		}
	}
}
