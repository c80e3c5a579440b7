/// <summary>
/// Holds an obstacle entity and a force-hide flag as hide-state parameters; both are set only by a
/// constructor and exposed read-only.
/// </summary>
public class CombatStateHideParams : CombatStateParams
{
    #region Fields
    #region Fields[PRIVATE]
    private CombatEntity m_obstacle;
    private bool m_forceHide;
    #endregion
    #endregion

    #region Constructors
    /// <summary>
    /// Chains to the two-argument constructor with forceHide false.
    /// </summary>
    public CombatStateHideParams(CombatEntity obstacle) : this(obstacle, false) { }
    public CombatStateHideParams(CombatEntity obstacle, bool forceHide)
    {
        // Stored as given, with no null check.
        m_obstacle = obstacle;
        m_forceHide = forceHide;
    }
    #endregion
    #region Properties
    public CombatEntity Obstacle { get { return m_obstacle; } }
    public bool ForceHide { get { return m_forceHide; } }
    #endregion
}
