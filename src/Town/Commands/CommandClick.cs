using UnityEngine;

/// <summary>
/// Executes its command when the object it sits on is clicked.
/// </summary>
public class CommandClick : MonoBehaviour
{
	public Command Command;

	void OnClick()
	{
		if (Command != null)
		{
			Command.Execute();
		}
	}
}
