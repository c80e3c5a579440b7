/*
 * Holds a per-session effects flag, on by default.
 */
using ExtensionMethods;

public class SessionOptions
{
	public bool EffectsActive = true;
}
