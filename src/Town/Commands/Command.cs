/// <summary>
/// A player action. Whoever raises it fills in its fields and calls Execute; the command manager
/// hands it to the listeners registered for its type (or to the tutorial hook while one is set).
/// </summary>
public abstract class Command
{
	public abstract string GetCommandType();

	public void Execute()
	{
		MonoSingleton<App>.Instance.CommandManager.ExecuteCommand(this);
	}
}
