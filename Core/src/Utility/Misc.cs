/*
 * Stateless interpolation and easing helpers for floats, vectors and colors, plus a recursive
 * activation helper. Every interpolator clamps its parameter first: above 1 it returns the end
 * value, below 0 the start value. The public cubic easings feed a fraction eased by a private
 * curve helper into LinearStep.
 */
using UnityEngine;

namespace Core.Utility {
	public static class Misc {
		public static void UnusedVariable(object variable) {}

		/// <summary>
		/// Example: a = 2, b = 6 and fraction 0.25 give 2 + 4 * 0.25 = 3, while fraction 1.5 gives
		/// 6.
		/// </summary>
		public static float LinearStep(float a, float b, float fraction) {
			if (fraction > 1)
				return b;

			if (fraction < 0)
				return a;

			return (a + (b - a) * fraction);
		}

		public static Vector2 LinearStep(Vector2 a, Vector2 b, float fraction) {
			if (fraction > 1)
				return b;

			if (fraction < 0)
				return a;

			return (a + (b - a) * fraction);
		}

		public static Vector3 LinearStep(Vector3 a, Vector3 b, float fraction) {
			if (fraction > 1)
				return b;

			if (fraction < 0)
				return a;

			return (a + (b - a) * fraction);
		}

		public static float SmoothStep(float a, float b, float fraction) {
			if (fraction > 1)
				return b;

			if (fraction < 0)
				return a;

			float delta = b - a;

			// Weights by 3f² - 2f³, which is flat at both ends; fraction 0.25 moves 0.0625 * 2.5 =
			// 0.15625 of the way, and 0.5 moves exactly half.
			return a + delta * (fraction * fraction * (3 - 2 * fraction));
		}

		public static float SmoothStep(float fraction) {
			if (fraction > 1)
				return 1;

			if (fraction < 0)
				return 0;

			return fraction * fraction * (3 - 2 * fraction);
		}

		public static Vector2 SmoothStep(Vector2 start, Vector2 end, float fraction) {
			// Starts slow, picks up, and then ends slow again.
			if (fraction > 1)
				return end;

			if (fraction < 0)
				return start;

			// Sharing the float curve keeps the vector overloads on the same timing as the float
			// ones.
			float adjusted = SmoothStep(fraction);

			return start + (end - start) * adjusted;
		}

		public static Vector3 SmoothStep(Vector3 start, Vector3 end, float fraction) {
			// Starts slow, picks up, and then ends slow again.
			if (fraction > 1)
				return end;

			if (fraction < 0)
				return start;

			float adjusted = SmoothStep(fraction);

			return start + (end - start) * adjusted;
		}

		public static Color SmoothStep(Color a, Color b, float fraction) {
			if (fraction > 1)
				return b;

			if (fraction < 0)
				return a;

			// Color.Lerp receives the same 3f² - 2f³ weight that the float overload computes
			// inline.
			return Color.Lerp(a, b, fraction * fraction * (3 - 2 * fraction));
		}

		public static float QuadraticBezierCurve(float f1, float f2, float f3, float t) {
			if (t > 1)
				return f3;

			if (t < 0)
				return f1;

			// The weights (1-t)², 2t(1-t) and t² sum to 1; at t = 0.5 the result is 0.25 f1 + 0.5
			// f2 + 0.25 f3.
			float fA = (1 - t)*(1 - t)*f1;
			float fB = 2*t*(1 - t)*f2;
			float fC = t*t*f3;

			return fA + fB + fC;
		}

		public static Vector2 QuadraticBezierCurve(Vector2 p1, Vector2 p2, Vector2 p3, float t) {
			if (t > 1)
				return p3;

			if (t < 0)
				return p1;

			Vector2 fA = (1 - t)*(1 - t)*p1;
			Vector2 fB = 2*t*(1 - t)*p2;
			Vector2 fC = t*t*p3;

			return fA + fB + fC;
		}

		public static Vector3 QuadraticBezierCurve(Vector3 p1, Vector3 p2, Vector3 p3, float t) {
			if (t > 1)
				return p3;

			if (t < 0)
				return p1;

			Vector3 fA = (1 - t)*(1 - t)*p1;
			Vector3 fB = 2*t*(1 - t)*p2;
			Vector3 fC = t*t*p3;

			return fA + fB + fC;
		}

		static float cubicEaseOut (float t) {
			if (t > 1)
				return 1;

			if (t < 0)
				return 0;

			// The assignment inside the expression runs first, so all three factors use t - 1 and
			// the result is (t - 1)³ + 1. t = 0.5 gives -0.125 + 1 = 0.875: fast at the start,
			// slow at the end.
			return ((t = t - 1) * t * t + 1);
		}

		static float cubicEaseIn (float t) {
			if (t > 1)
				return 1;

			if (t < 0)
				return 0;
			// t = 0.5 gives 0.125: slow at the start, fast at the end.
			return t * t * t;
		}

		public static float CubicEaseIn(float start, float end, float t) {
			if (t > 1)
				return end;

			if (t < 0)
				return start;

			// The clamp is repeated here so that out-of-range t returns the endpoints exactly.
			return LinearStep(start, end, cubicEaseIn(t));
		}

		public static Vector2 CubicEaseIn(Vector2 start, Vector2 end, float t) {
			if (t > 1)
				return end;

			if (t < 0)
				return start;

			return LinearStep(start, end, cubicEaseIn(t));
		}

		public static Vector3 CubicEaseIn(Vector3 start, Vector3 end, float t) {
			if (t > 1)
				return end;

			if (t < 0)
				return start;

			return LinearStep(start, end, cubicEaseIn(t));
		}

		public static float CubicEaseOut(float start, float end, float t) {
			if (t > 1)
				return end;

			if (t < 0)
				return start;

			return LinearStep(start, end, cubicEaseOut(t));
		}

		public static Vector2 CubicEaseOut(Vector2 start, Vector2 end, float t) {
			if (t > 1)
				return end;

			if (t < 0)
				return start;

			return LinearStep(start, end, cubicEaseOut(t));
		}

		public static Vector3 CubicEaseOut(Vector3 start, Vector3 end, float t) {
			if (t > 1)
				return end;

			if (t < 0)
				return start;

			return LinearStep(start, end, cubicEaseOut(t));
		}

		/// <summary>
		/// Recurses depth-first, setting each child's whole subtree before the object itself, over
		/// the child count taken before the loop.
		/// </summary>
		public static void SetActiveRecursively(GameObject gameObject, bool active) {
			int count = gameObject.transform.childCount;

			for (int i = 0; i < count; i++) {
				SetActiveRecursively(gameObject.transform.GetChild(i).gameObject, active);
			}

			gameObject.active = active;
		}
	}
}
