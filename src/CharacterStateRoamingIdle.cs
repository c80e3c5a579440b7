/// <summary>
/// Timed idle that exits once the timer expires and the character is free.
/// </summary>
public class CharacterStateRoamingIdle : CharacterStateTimed
{
    public override void OnUpdate()
    {
        base.OnUpdate();

        if (HasTimerExpired() && Char.IsFreeToContinueBehaviour())
        {
            DefaultExit();
        }
    }
}
