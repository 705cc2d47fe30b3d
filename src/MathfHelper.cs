/*
 * Rounds a float in place to the given number of decimal digits.
 */
using UnityEngine;


public static class MathfHelper {
	public static void Round(ref float f, int digit) {
		var pow = Mathf.Pow(10f, digit);
		f = f * pow;
		f = Mathf.Round(f);
		f = f / pow;
	}
}
