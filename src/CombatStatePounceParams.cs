/// <summary>
/// Holds pounce settings that are fixed at construction and read-only afterwards: the landing hit's
/// radius and daze length, the charge time, the multiplier on the Damage stat, and the charge and
/// pounce animation names. The four leading floats are positional, so swapping two of them still
/// compiles.
/// </summary>
public class CombatStatePounceParams : CombatStateParams
{
	private float m_damageRadius;

	private float m_dazeTime;

	private float m_chargeTime;

	private float m_damageModifier;

	private string m_chargeAnimation;

	private string m_pounceAnimation;

	public CombatStatePounceParams(float damageRadius, float dazeTime, float chargeTime, float damageModifier, string chargeAnimation, string pounceAnimation)
	{
		this.m_damageRadius = damageRadius;
		this.m_damageModifier = damageModifier;
		this.m_chargeTime = chargeTime;
		this.m_dazeTime = dazeTime;
		this.m_chargeAnimation = chargeAnimation;
		this.m_pounceAnimation = pounceAnimation;
	}

	public float DamageRadius
	{
		get
		{
			return this.m_damageRadius;
		}
	}

	public float DazeTime
	{
		get
		{
			return this.m_dazeTime;
		}
	}

	public float ChargeTime
	{
		get
		{
			return this.m_chargeTime;
		}
	}

	public float DamageModifier
	{
		get
		{
			return this.m_damageModifier;
		}
	}

	public string ChargeAnimation
	{
		get
		{
			return this.m_chargeAnimation;
		}
	}

	public string PounceAnimation
	{
		get
		{
			return this.m_pounceAnimation;
		}
	}
}
