/// <summary>
/// Carries a hero index and the trigger of a hero button input.
/// </summary>
public class HeroButtonInputArgs
{
    public int heroIndex;
    public HeroButtonTrigger trigger;
}
