/*
 * Keeps a tavern-like building in step with the player's social state. Outside spectator mode it
 * sends its tavern level to SocialManager, with -1 while under construction. It listens for mail
 * and shows a collect icon when tree-visit mails are waiting. Collecting opens a reward popup, and
 * dismissing that popup pays the tokens and consumes the mails. The primary action invites friends
 * when the player is logged in and connected, reconnects first when not connected, and otherwise
 * starts a login.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SocialBuilding : Building
{
    /// <summary>
    /// Raised right after InviteFriends, whether the invite happens directly or after a successful
    /// reconnection.
    /// </summary>
    public static Action OnInvitedFriend;

    /// <summary>
    /// Holds the mails behind the current collect icon and popup; it is replaced on every check and
    /// emptied once the mails are consumed.
    /// </summary>
    private List<Mail> m_mailsToCollect = new List<Mail>();
    /// <summary>
    /// Set while a login started from the primary action is still running, so that repeated taps do
    /// not start a second one.
    /// </summary>
    private bool m_logginIn = false;
    /// <summary>
    /// Tokens worked out when the popup opens and granted only when it is dismissed; reset to 0
    /// after payment.
    /// </summary>
    private int m_pendingTokenReward = 0;

    public SocialBuilding(BuildingDescription desc, string strName)
        : base(desc, strName)
    {
    }

    public override void Initialise()
    {
        base.Initialise();
        if (!SocialManager.Instance.IsSpectatorMode)
        {
            SocialManager.Instance.TavernLevel = (IsUnderConstruction()) ? -1 : Desc.UpgradeLevel; //Update social tavern state
            EnableBuildingAnim(SocialManager.Instance.LoggedInWithFacebookAccount);

            // Finalise removes this handler again; without that, a finalised building would keep
            // reacting to new mail.
            Mailbox.OnMailReceived += OnMailReceived;
            CheckForNewMails();
        }
    }

    public override void Finalise()
    {
        base.Finalise();
        Mailbox.OnMailReceived -= OnMailReceived;
    }

    protected override void OnBuildingWorkBeginPre(Building.eState state)
    {
        base.OnBuildingWorkBeginPre(state);

        if (state == Building.eState.eStateUnderConstruction)
            SocialManager.Instance.TavernLevel = -1; //As the building is under construction, reset the tavern state
    }

    private void CheckForNewMails()
    {
        // Re-reads the whole list of tree-visit mails rather than appending, so each new mail
        // refreshes the full set to collect.
        m_mailsToCollect = App.Instance.MailBox.GetMails(MailType.TreeVisit);

        // The icon appears only if wishing is enabled, the building is not under construction and
        // at least one mail is waiting; otherwise the icon is left as it is.
        if (MonoSingleton<TreeManager>.Instance.BuildingGraph.WishingWell.WishingEnabled && !IsUnderConstruction())
            if (m_mailsToCollect.Count > 0)
                DisplayCollectIcon();
    }

    private void OnMailReceived(Mailbox mailbox)
    {
        CheckForNewMails();
    }

    protected override void CollectSpecific()
    {
        //Count unique mail senders
        Hashtable senders = new Hashtable();
        foreach (Mail mail in m_mailsToCollect)
            if (!senders.ContainsKey(mail.From))
                senders.Add(mail.From, string.Empty);

        // Assumes at least one mail; with an empty list the index throws. A sender not among the
        // loaded friends gives an empty name.
        var firstFriend = SocialManager.Instance.FacebookFriends.Find(x => (x.UserId == m_mailsToCollect[0].From));
        string firstName = (firstFriend != null) ? firstFriend.Name : string.Empty;
        // Example: mails from A, A and B give 2 unique senders, so the two-or-more text is used
        // with A's name and the count 1.
        string giftString = (senders.Count == 1) ? string.Format(StringLocalisation.Localise("STRING_GIFT_NOTIFICATION_ONE"), firstName) : string.Format(StringLocalisation.Localise("STRING_GIFT_NOTIFICATION_TWOPLUS"), firstName, senders.Count - 1);

        //Give reward
        m_pendingTokenReward = App.Instance.GameDB.TreeCollectableData.tokenGiftAmount * m_mailsToCollect.Count;

        // The reward counts every mail, not unique senders: 3 mails with a tokenGiftAmount of 5
        // give 15 tokens.
        GameObject popupGo = UnityEngine.Object.Instantiate(GUIMenuDatabase.Instance.PopupPanelRewardCongratsPrefab) as GameObject;
        ToastPanel panel = popupGo.GetComponent<ToastPanel>();
        panel.Setup("ui_map_miss_token", RewardType.Token, m_pendingTokenReward, string.Empty);
        panel.Setup(StringLocalisation.Localise("STRING_TRAINING_CONGRATS_HEADER"), giftString);
        // Payment and consumption wait for the popup to close, so the mail list must stay
        // untouched until then.
        panel.OnPanelDismiss += ConsumeMails;

        // Hides the icon until a later check finds mails again.
        m_overlayIcon.SetActive(false);
    }

    void ConsumeMails(ToastPanel popup)
    {
        App.Instance.LRPlayer.Currencies.GainCurrency(Currencies.Type.Tokens, m_pendingTokenReward, Currencies.IncomeContext.Social, "TreeVisit");
        m_pendingTokenReward = 0;
        App.Instance.MailBox.ConsumeMails(m_mailsToCollect);

        m_mailsToCollect.Clear();
    }

    protected void DisplayCollectIcon()
    {
        // The first display attaches a new icon; later displays reconfigure the existing one and
        // show it again.
        if (m_overlayIcon == null)
            AttachOverlayingIcon(CollectFxType.TavernToken);
        else
        {
            m_overlayIcon = FxManager.Instance.SetUpBuildingCollectFx(CollectFxType.TavernToken, m_overlayIcon, false);
            m_overlayIcon.SetActive(true);
        }
    }

    protected override void OnBuildingWorkCompletedPost()
    {
        base.OnBuildingWorkCompletedPost();
        // Sets the real level again now that construction has finished, and rechecks mails because
        // the icon stays hidden during construction.
        SocialManager.Instance.TavernLevel = Desc.UpgradeLevel; //Update social tavern state
        CheckForNewMails();
    }

    protected override bool CanBeVisited()
    {
        // Visiting needs a login with the social account; CanUpgrade below uses the same rule.
        return SocialManager.Instance.LoggedInWithFacebookAccount;
    }

    public override bool OnPrimaryFunction()
    {
        if (SocialManager.Instance.LoggedInWithFacebookAccount)
        {
            if (RaidersServer.instance.Connected)
            {
                if (SocialManager.Instance.HasFacebookPermission("user_friends"))
                {
                    SocialManager.Instance.InviteFriends();
                    if (OnInvitedFriend != null) OnInvitedFriend();
                }
            }
            else
            {
                // Reconnects first; friends are invited only if reconnection succeeds and the
                // friends permission is granted.
                App.Instance.TriggerReconnectionProcess(true, delegate(bool success)
                {
                    if (success)
                    {
                        if (SocialManager.Instance.HasFacebookPermission("user_friends"))
                        {
                            SocialManager.Instance.InviteFriends();
                            if (OnInvitedFriend != null) OnInvitedFriend();
                        }
                    }
                });
            }
        }
        else
        {
            if (!m_logginIn)
            {
                m_logginIn = true;
                // When the login attempt finishes, the guard is cleared and the building animation
                // follows the result.
                App.Instance.TriggerReconnectionProcess(true, delegate(bool succes) { 
                    m_logginIn = false;
                    EnableBuildingAnim(succes);
                });
            }
            return true;
        }


        // Every path returns true, whatever happens to the invite or the login.
        return true;
    }

    override public bool CanUpgrade()
    {
        return SocialManager.Instance.LoggedInWithFacebookAccount;
    }
}
