using UnityEngine;

public static class MathsUtility
{
	/// <summary>
	/// S curve over [0..1]: slow at both ends, 0 gives 0, 0.5 gives 0.5 and 1 gives 1.
	/// </summary>
	public static float SmoothInOut(float t)
	{
		t = Mathf.Clamp01(t);
		return t * t * (3f - 2f * t);
	}
}
