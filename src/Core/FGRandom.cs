using UnityEngine;

/// <summary>
/// The game's random numbers, drawn from the engine's generator. Int ranges include their max
/// unless the name says otherwise.
/// </summary>
public static class FGRandom
{
	/// <summary>
	/// True or false with even chance.
	/// </summary>
	public static bool GetRandomBool()
	{
		return Random.Range(0, 2) == 0;
	}

	/// <summary>
	/// A value in [0, 1].
	/// </summary>
	public static float GetRandomFloat()
	{
		return Random.value;
	}

	/// <summary>
	/// A value in [min, max].
	/// </summary>
	public static float GetRandomFloat(float min, float max)
	{
		return Random.Range(min, max);
	}

	/// <summary>
	/// A value in [-1, 1].
	/// </summary>
	public static float GetRandomFloatPlusMinus()
	{
		return Random.Range(-1f, 1f);
	}

	/// <summary>
	/// An int in [0, max].
	/// </summary>
	public static int GetRandomInt(int max)
	{
		return GetRandomInt(0, max);
	}

	/// <summary>
	/// An int in [min, max].
	/// </summary>
	public static int GetRandomInt(int min, int max)
	{
		return Random.Range(min, max + 1);
	}

	/// <summary>
	/// An int in [0, max), or 0 when max is 0 or less.
	/// </summary>
	public static int GetRandomIntExcludingMax(int max)
	{
		return GetRandomIntExcludingMax(0, max);
	}

	/// <summary>
	/// An int in [min, max), or min when the range is empty.
	/// </summary>
	public static int GetRandomIntExcludingMax(int min, int max)
	{
		if (max <= min)
		{
			return min;
		}
		return Random.Range(min, max);
	}
}
