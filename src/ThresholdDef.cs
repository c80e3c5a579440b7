/// <summary>
/// Decides whether an input reaches a threshold; when min and max differ, Test redraws that
/// threshold between them with FGRandom.GetRandomFloat on every call, otherwise it stays at min.
/// </summary>
public struct ThresholdDef
{
	private float m_fMin;
	private float m_fMax;
	private float m_fThreshold;
	private bool m_bFixed;
	public ThresholdDef(float min)
	{
		this.m_fThreshold = (this.m_fMin = (this.m_fMax = min));
		this.m_bFixed = true;
	}
	public ThresholdDef(float min, float max)
	{
		this.m_fThreshold = (this.m_fMin = min);
		this.m_fMax = max;
		// Equal bounds count as fixed, so Test skips the random draw.
		this.m_bFixed = (this.m_fMin == this.m_fMax);
	}
	public bool Test(float fInput)
	{
		if (!this.m_bFixed)
		{
			this.GenerateThreshold();
		}
		// The comparison is inclusive, so an input of 0.5 passes a threshold of 0.5.
		return fInput >= this.m_fThreshold;
	}
	private void GenerateThreshold()
	{
		this.m_fThreshold = this.m_fMin + (this.m_fMax - this.m_fMin) * FGRandom.GetRandomFloat();
	}
}
