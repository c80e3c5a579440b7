using System.Collections.Generic;

/// <summary>
/// The battlefield part of an outro: its shots, played in the order they were added.
/// </summary>
public class OutroOrthographicCamera
{
	private List<OutroAction> m_actions = new List<OutroAction>();

	public List<OutroAction> Actions { get { return m_actions; } }

	public void Add(OutroAction action)
	{
		m_actions.Add(action);
	}
}
