/// <summary>
/// The surfaces a combat entity moves on, as bits: damage given for a layer hits only entities
/// moving on it.
/// </summary>
public enum SurfaceLayer
{
	Ground = 1 << 0,
	Arena = 1 << 1
}
