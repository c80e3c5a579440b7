using System;
using System.Collections.Generic;

/// <summary>
/// Routes executed commands to the listeners registered for their type. While a hook is set (the
/// tutorial does so for a step) every command goes to the hook instead, which decides what runs;
/// while commands are disabled they are dropped.
/// </summary>
public class CommandManager
{
	private Dictionary<string, List<Action<Command>>> m_listeners = new Dictionary<string, List<Action<Command>>>();
	private Action<Command> m_hook = null;

	public CommandManager()
	{
		EnableCommands = true;
	}

	public bool EnableCommands { get; set; }

	public void AddCommandListener(string commandType, Action<Command> listener)
	{
		List<Action<Command>> listeners;
		if (!m_listeners.TryGetValue(commandType, out listeners))
		{
			listeners = new List<Action<Command>>();
			m_listeners.Add(commandType, listeners);
		}
		if (!listeners.Contains(listener))
		{
			listeners.Add(listener);
		}
	}

	public void RemoveCommandListener(string commandType, Action<Command> listener)
	{
		List<Action<Command>> listeners;
		if (m_listeners.TryGetValue(commandType, out listeners))
		{
			listeners.Remove(listener);
		}
	}

	/// <summary>
	/// Null releases the hook.
	/// </summary>
	public void HookCommands(Action<Command> hook)
	{
		m_hook = hook;
	}

	public void ExecuteCommand(Command command)
	{
		if (!EnableCommands || command == null)
		{
			return;
		}

		if (m_hook != null)
		{
			m_hook(command);
			return;
		}

		List<Action<Command>> listeners;
		if (m_listeners.TryGetValue(command.GetCommandType(), out listeners))
		{
			// A listener may add or remove listeners while it runs.
			foreach (Action<Command> listener in listeners.ToArray())
			{
				listener(command);
			}
		}
	}
}
