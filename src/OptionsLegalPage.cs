/*
 * Legal options page whose handlers open support, policy and legal pages in the browser, the legal
 * one taken from its label's text; the build version label is cleared at start.
 */
using UnityEngine;

public class OptionsLegalPage : MonoBehaviour
{
	[SerializeField] private UILabel m_buildVersion;
	[SerializeField] private UILabel m_legalLinkLbl;

	[SerializeField] private UIDraggablePanel m_draggablePanel;
	private bool m_hasStarted;

#region Legal

	private void Start()
	{
		m_buildVersion.text = string.Empty;
		
		m_hasStarted = true;
	}

	private void OnSupportLink()
	{
		Application.OpenURL("http://www.studio.example/support/");
	}

	private void OnPolicyLink()
	{
		Application.OpenURL("http://policy.example/?a=PrivacyPolicyAU");
	}
	
	private void OnLegalLink()
	{
		Application.OpenURL(m_legalLinkLbl.text);
	}

	private void OnEnable()
	{
		if(m_hasStarted){
			m_draggablePanel.ResetPosition();
		}
	}

#endregion
}
