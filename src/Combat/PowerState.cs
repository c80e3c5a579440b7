/// <summary>
/// A special power charges, then discharges while in use, then stays finished until reset.
/// </summary>
public enum PowerState
{
	CHARGING,
	DISCHARGING,
	FINISHED
}
