/*
 * Shows one trade request at the trading post: up to six wanted items with held-versus-required
 * counts, craft buttons, costs, rewards and a remaining-time countdown. Setup stores the request
 * and craft callback and fills the labels. RefreshItemView recounts completed items, and that
 * count gates the send button through RequestCanBeSubmitted. Pressing send raises the static
 * OnSendRequestButtonPressed. A listener can then start TriggerSendRequestAnimation, whose end
 * handler raises OnSendRequest if the request can still be submitted. Update refreshes the
 * countdown each frame, and CraftItem1 to CraftItem6 pass one request item to the craft callback.
 */
using System;
using UnityEngine;

public class TradingPostItemController : MonoBehaviour
{  
    /// <summary>
    /// Six item widgets, one per request item index; CraftItem1 to CraftItem6 map to the same six
    /// indices.
    /// </summary>
    [SerializeField]
	private TradingPostItem[]   m_tradingPostItems       = new TradingPostItem[6];
	
	[SerializeField]
	private GameObject          m_activeRequestViewOBJ;
	
	[SerializeField]
	private GameObject          m_waitRequestViewOBJ;
	
	[SerializeField]
    private UILabel             m_custumerLabel;
	
	[SerializeField]
    private UILabel             m_remaingTimeLabel;
	
	[SerializeField]
    private UILabel             m_waitRemaingTimeLabel;
	
	[SerializeField]
    private UILabel             m_fameRewardLabel;
	
	[SerializeField]
    private UILabel             m_craftCostLabel;
	
	[SerializeField]
    private UILabel             m_totalCraftTimeLabel;
	
	[SerializeField]
    private UISprite            m_rawardIcon;
	
	[SerializeField]
    private UILabel             m_rewardAmountLabel;
	
	[SerializeField]
    private GameObject          m_mainButtonOBJ;
	
	[SerializeField]
    private GameObject          m_disabledMainButtonOBJ;
	
	[SerializeField]
    private TweenScale          m_sendItemAnimation;
	
	[SerializeField]
    private UISprite            m_customerIcon;
	
	public TradeRequest TradeRequest
	{
		get
		{
			return m_tradeRequest;
		}
	}
	
    /// <summary>
    /// Both actions are static, so every controller raises them to the same subscribers and passes
    /// itself so they can tell controllers apart.
    /// </summary>
    public static Action<TradingPostItemController>    OnSendRequestButtonPressed;
	public static Action<TradeRequest, TradingPostItemController> OnSendRequest;
	
	/// <summary>
	/// Public alongside the read-only property; TradingPostPanelContent compares this field to find
	/// the controller whose request was replaced.
	/// </summary>
	public TradeRequest m_tradeRequest;
	
	private bool RequestCanBeSubmitted
	{
		get
		{
			if(m_tradeRequest == null)
				return false;
			
			// completedRequestItemsCount is recounted only in RefreshItemView, so this reflects
			// the last refresh; with three request items, all completed, and no submit yet, it is
			// true.
			return completedRequestItemsCount == m_tradeRequest.requestItems.Count && !m_tradeRequest.hasBeenSubmitted;
		}
	}
	
	private bool                  m_requestIsBeingSubmitted 			 = false;
	
	private int                   completedRequestItemsCount             = 0;
	
	private Action<GameItem> 	m_craftRequestAction;
	
	public void Setup(TradeRequest tradeRequest, Action<GameItem> craftRequestAction)
	{
		m_tradeRequest = tradeRequest;
		
		if (tradeRequest.hasBeenSubmitted)
		{
			m_activeRequestViewOBJ.SetActive(false);
			m_waitRequestViewOBJ.SetActive(true);
		}
		
		m_activeRequestViewOBJ.SetActive(true);
		m_waitRequestViewOBJ.SetActive(false);
		
		m_craftRequestAction = craftRequestAction;
		
		// RefreshItemView chooses the active or waiting view from hasBeenSubmitted, recounts
		// completed items and sets the send buttons, so it must run after m_tradeRequest is
		// assigned.
		RefreshItemView();
		m_craftCostLabel.text = m_tradeRequest.RequestItemsTotalCraftCost.ToString();
		m_totalCraftTimeLabel.text = TimeString.GetFormatedTimeString(m_tradeRequest.ReqestItemsTotalCraftTime);
		
		m_custumerLabel.text = StringLocalisation.Localise(tradeRequest.customerName);
		m_customerIcon.spriteName = tradeRequest.Icon;
		
		m_rewardAmountLabel.text = m_tradeRequest.RewardAmount.ToString();
		m_rawardIcon.spriteName = MissionReward.GetRewardIconName(m_tradeRequest.reward);
		
		// The fame bonus depends on the current quest mission's map section and the request's
		// difficulty; OnSendRequest in the panel awards the same value.
		int section = App.Instance.MissionManager.CurrentQuestMission.GetMapSection(); 
		MapSectionData data = App.Instance.GameDB.GetMapSection(section); 		
		m_fameRewardLabel.text    = "[fame]+" + data.GetTradeFame(tradeRequest.difficulty).ToString();		
	}
	
	private void RefreshItemView()
	{
		if(m_requestIsBeingSubmitted)
			return;
		
		if (m_tradeRequest.hasBeenSubmitted)
		{
			m_activeRequestViewOBJ.SetActive(false);
			m_waitRequestViewOBJ.SetActive(true);
			return;
		}
		else
		{
			m_activeRequestViewOBJ.SetActive(true);
			m_waitRequestViewOBJ.SetActive(false);
		}
		
		
		// Resetting to zero on each refresh keeps repeated calls from accumulating.
		completedRequestItemsCount = 0;
		for (int i = 0; i < m_tradingPostItems.Length; ++i)
		{
			bool isCompleted = SetupTradingPostItem(i);
			if (isCompleted) { ++completedRequestItemsCount; }
			
			if (i < m_tradeRequest.requestItems.Count)
			{
				// Check if we need to display the craft button.
				TradeRequestItem item = m_tradeRequest.requestItems[i];
				// The craft button reflects demand across all current requests, not only this one.
				bool isFurtherCraftingOfThisItemNeeded = MonoSingleton<TreeManager>.Instance.BuildingGraph.TradingPost.IsFurtherCraftingOfThisItemNeededByAnyCurrentRequest(item.GameItem);
				m_tradingPostItems[i].m_craftButton.SetActive(isFurtherCraftingOfThisItemNeeded);
			}
		}
		
		UILabel mainLabel = m_mainButtonOBJ.GetComponentInChildren<UILabel>();
		if (mainLabel != null)
		{
			mainLabel.text = StringLocalisation.Localise("STRING_TRADINGPOST_SEND");			
		}
		
		UILabel disabledMainLabel = m_disabledMainButtonOBJ.GetComponentInChildren<UILabel>();
		if (disabledMainLabel != null)
		{
			disabledMainLabel.text = StringLocalisation.Localise("STRING_TRADINGPOST_SEND");			
		}
		
		m_mainButtonOBJ.SetActive(RequestCanBeSubmitted);
		m_disabledMainButtonOBJ.SetActive(!RequestCanBeSubmitted);
	}
	
	private bool SetupTradingPostItem(int index)
	{
		TradingPostItem tradingPostItem = m_tradingPostItems[index];
		bool isCompleted = false;
		
		// Widgets beyond the request's item count are hidden and never count as completed.
		if (index >= m_tradeRequest.requestItems.Count)
		{
			tradingPostItem.m_itemGO.SetActive(false);
		}
		else
		{
			TradeRequestItem item = m_tradeRequest.requestItems[index];
			GameItem gameItem = App.Instance.GameDB.QueryItem<GameItem>(item.itemID);
			tradingPostItem.m_itemGO.SetActive(true);
			tradingPostItem.m_itemSprite.spriteName = gameItem.hiResPicture;
			
			// The held count is capped at the required amount: holding 5 of 3 shows 3/3 and
			// completes the item, while holding 1 of 3 shows 1/3.
			int howManySlots = Mathf.Min(App.Instance.PlayerInventory.GetAllItems(item.itemID).Count, item.requiredAmount);
			tradingPostItem.m_quantityLabel.text = howManySlots.ToString() + "/" + item.requiredAmount.ToString();
			
			isCompleted = (howManySlots >= item.requiredAmount);
			tradingPostItem.m_completedMarkerGO.SetActive(isCompleted);
		}
		
		return isCompleted;
	}
	
	private void MainButtonPressed()
	{
		if(RequestCanBeSubmitted)
		{
			// The press submits nothing itself; a listener decides whether to start the send
			// animation.
			if(OnSendRequestButtonPressed != null)
				OnSendRequestButtonPressed(this);
		}
	}
	
	public void TriggerItemRefreshAnimation()
	{
		m_sendItemAnimation.enabled 		  = true;
		// callWhenFinished names the handler to call when the forward tween ends.
		m_sendItemAnimation.callWhenFinished  = "OnItemRefreshAnimationEnd";
		m_sendItemAnimation.Reset();
		m_sendItemAnimation.Play(true);	
	}
	
	private void OnItemRefreshAnimationEnd()
	{
		// Clearing the callback name before playing in reverse keeps this handler from running
		// again when the reverse tween finishes.
		m_sendItemAnimation.callWhenFinished  = string.Empty;
		m_sendItemAnimation.Play(false);
	}
	
	public void TriggerSendRequestAnimation()
	{
		m_sendItemAnimation.enabled 		  = true;
		m_sendItemAnimation.callWhenFinished  = "OnSendRequestAnimationEnd";
		
		m_sendItemAnimation.Reset();
		m_sendItemAnimation.Play(true);	
	}
	
	private void OnSendRequestAnimationEnd()
	{
		// Submission is checked again here, after the animation, rather than relying only on the
		// check made at the button press.
		if(RequestCanBeSubmitted)
		{
			if(OnSendRequest != null)
				OnSendRequest(m_tradeRequest, this);
		}
		
		m_sendItemAnimation.callWhenFinished  = string.Empty;
		m_sendItemAnimation.Play(false);
	}
	
	void Update () 
	{
		if (m_tradeRequest == null)
			return;
		
		// Remaining time is clamped at zero: with duration 60 and 45 elapsed it shows 15, and with
		// 70 elapsed it shows 0.
		float remaingTime = Mathf.Max(0f, m_tradeRequest.duration - App.Instance.GameTimer.GetMinsSince(m_tradeRequest.startTime));

		if (m_tradeRequest.hasBeenSubmitted)
		{
			m_waitRemaingTimeLabel.text = TimeString.GetFormatedTimeString(remaingTime);
		}
		else
		{
			m_remaingTimeLabel.text = TimeString.GetFormatedTimeString(remaingTime);
		}			
	}
	
	/// <summary>
	/// Each CraftItemN passes request item N - 1, so it needs Setup to have run and at least N
	/// request items.
	/// </summary>
	void CraftItem1()
	{
		m_craftRequestAction(m_tradeRequest.requestItems[0].GameItem);
	}
	
	void CraftItem2()
	{
		m_craftRequestAction(m_tradeRequest.requestItems[1].GameItem);
	}
	
	void CraftItem3()
	{
		m_craftRequestAction(m_tradeRequest.requestItems[2].GameItem);
	}
	
	void CraftItem4()
	{
		m_craftRequestAction(m_tradeRequest.requestItems[3].GameItem);
	}
	
	void CraftItem5()
	{
		m_craftRequestAction(m_tradeRequest.requestItems[4].GameItem);
	}
	
	void CraftItem6()
	{
		m_craftRequestAction(m_tradeRequest.requestItems[5].GameItem);
	}
}
