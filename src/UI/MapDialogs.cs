using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The map's quest dialogs: once the map has shown the current quest, its lines are told one
/// after another in dialog boxes; a quest still locked by fame tells its fame-locked lines.
/// </summary>
public class MapDialogs : MonoBehaviour
{
	[SerializeField]
	private List<MapDialog> m_questDialogs = new List<MapDialog>();

	[SerializeField]
	private List<MapDialog> m_fameLockedDialogs = new List<MapDialog>();

	private Tutorial.TutorialDialog[] m_lines;
	private int m_lineIndex;

	public void ShowDialogForQuest(int questId, bool isFameLocked)
	{
		List<MapDialog> dialogs = isFameLocked ? m_fameLockedDialogs : m_questDialogs;
		MapDialog dialog = dialogs.Find(x => x.questTrigger == questId);

		if (dialog == null)
		{
			return;
		}

		m_lines = dialog.dialogs;
		m_lineIndex = 0;
		ShowNextLine();
	}

	private void ShowNextLine()
	{
		if (m_lines == null || m_lineIndex >= m_lines.Length)
		{
			m_lines = null;
			return;
		}

		Tutorial.TutorialDialog line = m_lines[m_lineIndex++];

		if (string.IsNullOrEmpty(line.m_spriteName))
		{
			MenuManager.Instance.ShowDialogBox(StringLocalisation.Localise(line.m_text), line.m_charId, ShowNextLine, false, true, true);
		}
		else
		{
			MenuManager.Instance.ShowDialogBox(StringLocalisation.Localise(line.m_text), line.m_charId, line.m_spriteName, ShowNextLine, true, true, false, false);
		}
	}
}
