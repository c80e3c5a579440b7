/*
 * Carries a store purchase request, a product id and quantity, as an IAP server process, and shows
 * a loading popup while connecting to the store.
 */
using UnityEngine;

public class ServerIAPProcess : ServerProcess
{
	private string m_productId;
	private int m_quantity;
	private System.Action<ConfirmPopup> m_popupCancelCallback;

	public ServerIAPProcess( System.Action<ServerProcess> function, string productId, int quantity, System.Action<ConfirmPopup> cancelCallback ) : base( ServerProcessType.IAP, function, false, false )
	{
		m_productId = productId;
		m_quantity = quantity;
		m_popupCancelCallback = cancelCallback;
	}
	
	public string ProductId	{	get{	return m_productId;	}		}
	public int Quantity	{ get{ return m_quantity;	}	}
	#region ShowConnectionPopup

	/// <summary>
	/// Builds the loading popup only when no shared popup exists, so the cancel callback given at
	/// construction takes effect only then; an existing popup is returned unchanged.
	/// </summary>
	public override ConfirmPopup ShowConnectionPopup()
	{
		if ( s_popup == null )
		{
			s_popup = ConfirmPopup.ShowLoadingPopup( StringLocalisation.Localise( "STRING_IAP_CONNECTING_TO_STORE_TITLE" ),
			                                          StringLocalisation.Localise( "STRING_IAP_CONNECTING_TO_STORE" ),
			                                          m_popupCancelCallback );
		}
		
		return s_popup;
	}
	#endregion
}
