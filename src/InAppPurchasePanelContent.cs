using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Store panel that fetches pack prices once, shows a retry button after 15 seconds without data,
/// and runs one purchase at a time.
/// </summary>
public class InAppPurchasePanelContent : PanelContent {
    [SerializeField]
    private UIGrid m_contentGrid;
    [SerializeField]
    private GameObject m_itemPrefab;

    [SerializeField]
    private GameObject m_connection;

    [SerializeField]
    private GameObject m_retryDownloadGO;

    [SerializeField]
    private Collider m_backgroundCollider;

    private List<IAPServerPackage> m_packages = new List<IAPServerPackage>();
    private bool m_initItems = true;
    private bool m_isPopupPending;

    private bool m_isPurchasing;
    private string m_purchasingPackID;
    private bool m_hasTriggeredPurchaseOperation;

    private ServerIAPProcess m_serverProcess;

    private float m_timeoutStartTime;
    
    protected override bool OnMenuLoaded() {
        // Restore stays off while the store is shown and is turned back on in OnMenuClosed.
        TreeState.m_EnableRestore = false;
        m_purchasingPackID = string.Empty;
        m_hasTriggeredPurchaseOperation = false;

        //re-orders items in uigrid.
        m_contentGrid.Reposition();

        DownloadPackages();

        return false;
    }

    private void DownloadPackages() {
        //get products
        if (m_initItems) {
            m_retryDownloadGO.SetActive(false);
            m_connection.SetActive(true);

            List<IAPPackageData> packages = MonoSingleton<App>.Instance.GameDB.GetAllIAPPackages();

            string[] packagesId = new string[packages.Count];
            for (int i = 0; i < packages.Count; ++i) {
                packagesId[i] = packages[i].id;
            }

            m_timeoutStartTime = Time.realtimeSinceStartup;

            // Unsubscribed once packages arrive or on destroy; without billing support no data
            // comes and the timeout in Update shows retry.
            InAppPurchase.Instance.OnIAPPackageReceived += OnIAPPackageReceived;
            if (InAppPurchase.Instance.BillingSupported) {
                InAppPurchase.Instance.RetrievePackageData(packagesId);
            }
        }
    }

    private void FakeProductRetrieve()
    {
        List<IAPPackageData> packages = MonoSingleton<App>.Instance.GameDB.GetAllIAPPackages();
        IAPServerPackage[] packagesArray = new IAPServerPackage[packages.Count];
        for (int i = 0; i < packages.Count; ++i)
        {
            packagesArray[i] = new IAPServerPackage(packages[i].id, packages[i].priceUSD.ToString(), packages[i].priceUSD, string.Empty);
        }
        OnIAPPackageReceived(packagesArray);
    }

    void OnDestroy() {
        if (InAppPurchase.Instance != null) {
            InAppPurchase.Instance.OnIAPPackageReceived -= OnIAPPackageReceived;
        }
    }

    private void OnIAPPackageReceived(IAPServerPackage[] packages) {
        //only once //if we got stuck there and user go back then into again, you need to keep track somehow
        if (!m_initItems || m_packages.Count > 0) {
            return;
        }

        m_retryDownloadGO.SetActive(false);

        if (packages != null) {
            m_packages = new List<IAPServerPackage>(packages);
        } else {
            m_packages = new List<IAPServerPackage>();
        }

        m_initItems = false; //it could be made true below if no packages come from the server
        m_connection.SetActive(false);
        InAppPurchase.Instance.OnIAPPackageReceived -= OnIAPPackageReceived;
        
        // An empty response leaves the grid empty and m_packages empty, so the timeout in Update
        // offers a retry.
        if (packages == null || packages.Length == 0) {
            return;
        }
        //eof only once

        //here products are retrieved (1 at least) so call the GameDB we need positionOrder, nameSprite, etc...
        //we need the lowest priced item as a base to calculate the discount on the other packages
        double basePrice = double.MaxValue;
        IAPPackageData packageData = null;
        IAPServerPackage packageServerData = null;
        for (int i = 0; i < packages.Length; ++i) {
            if (packages[i].Price < basePrice) {
                packageData = MonoSingleton<App>.Instance.GameDB.GetIAPackage(packages[i].Id);
                basePrice = packages[i].Price;
                packageServerData = packages[i];
            }
        }

        // Price per currency unit of the cheapest pack, e.g. 0.99 for 100 gives 0.0099.
        float priceBaseValue = packageServerData.FormattedPrice.ToFloat()/ packageData.virtualAmount;
        
        //create items from server repsonse
        for (int i = 0; i < packages.Length; ++i) {
            //get data from our DB
            packageData = MonoSingleton<App>.Instance.GameDB.GetIAPackage(packages[i].Id);//just in case for now until all packages are in sync with server use the db of packages not the ones that came from the server

            // Share of the pack's value that is free, e.g. price 4.99 for 600 at 0.0099 per unit
            // gives 1 - 4.99/5.94 = 16%.
            float freeGemsPercent = 1f - ((float) packages[i].Price/((float) priceBaseValue * packageData.virtualAmount));
            freeGemsPercent = Mathf.Round(freeGemsPercent * 100f);

            GameObject item = CreateItem(packages[i].Id, packages[i].FormattedPrice, packageData.virtualAmount, i,
                                        StringLocalisation.Localise(packageData.packageName), packageData.spriteName, freeGemsPercent);

            // UIGrid sorts children by name, so the name sets display order.
            item.name = packageData.positionOrder.ToString();//just so the UIGrid re-positions according to the positionOrder
            item.transform.parent = m_contentGrid.transform;
            item.transform.localScale = Vector3.one;
            item.transform.localPosition = -Vector3.forward; //Z shild
        }

        m_contentGrid.Reposition();
    }

    protected override void OnMenuOpened() {

		// Visit count is kept as a string in PlayerPrefs and saved at once.
		string timesVisitedRaw = PlayerPrefs.GetString("PRIM_STORE_VISIT", "0");
		int timesVisited = timesVisitedRaw.ToInt();
		timesVisited++;
		PlayerPrefs.SetString("PRIM_STORE_VISIT", timesVisited.ToString());
		PlayerPrefs.Save();

        m_isPurchasing = false;
		TreeState.m_EnableRestore = false;
        IAPItemController.OnPurchaseIAPItem += OnPuchaseIAPItem;
        InAppPurchase.Instance.OnItemPurchaseSuccessful += OnItemPurchaseSuccessful;
        InAppPurchase.Instance.OnItemPurchaseFail += OnItemPurchaseFail;
        InAppPurchase.Instance.OnItemPurchaseCancelled += OnItemPurchaseCancelled;

        // An active confirm popup is suspended while the store is open and brought back by Back.
        m_isPopupPending = ConfirmPopup.EnableActivePopup;
        if(m_isPopupPending) {
            ConfirmPopup.EnableActivePopup = false;
        }

        //refresh in case we re-opened this menu button and refreshed items.
        if(!m_initItems) {
            m_contentGrid.Reposition();
        }

        m_backgroundCollider.enabled = MonoSingleton<App>.Instance.IsInState("InGame");
    }

    protected override bool OnMenuClosed() {
		TreeState.m_EnableRestore = true;
        IAPItemController.OnPurchaseIAPItem -= OnPuchaseIAPItem;
        if (InAppPurchase.Instance != null) {
            InAppPurchase.Instance.OnItemPurchaseSuccessful -= OnItemPurchaseSuccessful;
            InAppPurchase.Instance.OnItemPurchaseFail -= OnItemPurchaseFail;
            InAppPurchase.Instance.OnItemPurchaseCancelled -= OnItemPurchaseCancelled;
        }
        return base.OnMenuClosed();
    }

    private GameObject CreateItem(string id, string price, int amount, int index, string desc, string icon, float freeGemsPercent) {
        GameObject gameObject = (GameObject)GameObject.Instantiate(m_itemPrefab);
        gameObject.SetActive(true);
        IAPItemController item = gameObject.GetComponent(typeof(IAPItemController)) as IAPItemController;
        item.Setup(id, amount, price, index, desc, icon, freeGemsPercent);

        return gameObject;
    }

    private void OnPuchaseIAPItem(IAPItemController selectedItem) {
        // Only one purchase runs at a time; the flag is cleared by the purchase callbacks or by
        // MenuManager.m_enablePurchase.
        if (m_isPurchasing) {
            return;
        }

        m_purchasingPackID = selectedItem.Id;

        // create the req process for server aswell as a callback for accounting for cancellations and such
        m_serverProcess = new ServerIAPProcess(InAppPurchase.Instance.ProcessPurchase, m_purchasingPackID, 1, OnPopupCancelClick);
        m_isPurchasing = true;
        // Marks that a purchase was tried, so Close does not report a refusal to buy.
        m_hasTriggeredPurchaseOperation = true;

        // send off process to App manager
        MonoSingleton<App>.Instance.TriggerProcess(m_serverProcess);
    }

    void FakePurchase() {
        OnItemPurchaseCancelled (MonoSingleton<App>.Instance.GameDB.GetAllIAPPackages () [0].id);
    }

    private void OnItemPurchaseSuccessful(string packageId, string transactionReceipt) {
        m_isPurchasing = false;
        CmdIAPPurchase cmd = new CmdIAPPurchase();
        cmd.PackageId = packageId;
        cmd.TransactionReceipt = transactionReceipt;
        cmd.Execute();
        MonoSingleton<App>.Instance.SavegameManager.SaveLocal(false);
        // Queued save uploads are dropped right after the local save of the purchase.
        MonoSingleton<App>.Instance.RemoveQueuedProcesses(ServerProcessType.UploadSave);

        // close purchase popup loader and deregister
        if(m_serverProcess != null) {
            m_serverProcess.ClosePopup();
            m_serverProcess.Finalise();
            m_serverProcess = null;
        }

        // When the store was opened over a popup, it closes after the purchase so the popup can
        // continue.
        if(m_isPopupPending) {
            Back();
        }
    }

    private void OnItemPurchaseCancelled(string error) {
        m_isPurchasing = false;

        // hide loading popup
        if(m_serverProcess != null) {
            m_serverProcess.ClosePopup();
        }

        // analytics
        IAPPackageData packageData = MonoSingleton<App>.Instance.GameDB.GetIAPackage(m_purchasingPackID);
        LittleRaidersAnalytics.Instance.LR_PurchaseIAP(0, m_purchasingPackID, packageData.priceUSD, packageData.virtualAmount, string.Empty, MenuManager.s_IAPExpenditureContext, IAPCompletionStatus.IAP_BankCancelled);

        // deregister process
        if(m_serverProcess != null) {
            m_serverProcess.Finalise();
            m_serverProcess = null;
        }

        if(m_isPopupPending) {
            Back();
        }
    }

    private void OnItemPurchaseFail(string error) {
        m_isPurchasing = false;

        // close purchase popup loader and deregister
        if(m_serverProcess != null) {
            m_serverProcess.ClosePopup();
            m_serverProcess.Finalise();
            m_serverProcess = null;
        }

        IAPPackageData packageData = MonoSingleton<App>.Instance.GameDB.GetIAPackage(m_purchasingPackID);
        LittleRaidersAnalytics.Instance.LR_PurchaseIAP(0, m_purchasingPackID, packageData.priceUSD, packageData.virtualAmount, string.Empty, MenuManager.s_IAPExpenditureContext, IAPCompletionStatus.IAP_BankCancelled);


        if(m_isPopupPending) {
            Back();
        }
    }

    private void OnPopupCancelClick(ConfirmPopup popup) {
        // close purchase popup loader and deregister
        m_serverProcess.ClosePopup();
        m_serverProcess.Finalise();
        m_serverProcess = null;
    }

    protected override void Back() {
        base.Back();
        if(m_isPopupPending) {
            ConfirmPopup.EnableActivePopup = true;
        }
    }
    
    private void Close() {
        Back();

        if(!m_hasTriggeredPurchaseOperation && MenuManager.s_IAPExpenditureContext != Currencies.ExpenditureContext.Invalid) {
            LittleRaidersAnalytics.Instance.LR_PurchaseIAP(0, string.Empty, 0.0f, 0, string.Empty, MenuManager.s_IAPExpenditureContext, IAPCompletionStatus.IAP_RefuseToBuy);
        }
    }

    private void Update() {
        if (MenuManager.Instance.m_enablePurchase) {
            m_isPurchasing = false;
            MenuManager.Instance.m_enablePurchase = false;
        }

        //check if we got stuck in connection, show button
        if (m_packages.Count == 0 && (Time.realtimeSinceStartup - m_timeoutStartTime) > 15) {
            m_initItems = true; //so it will call DownloadPackages again when activated by user
            m_retryDownloadGO.SetActive(true);
            m_connection.SetActive(false);
        }
    }

    void OnApplicationPause(bool pause) {
        //Let the timeout start just when user minimize the game after 15s it check if still nto packages so display press to retry button again...
        m_timeoutStartTime = Time.realtimeSinceStartup;
    }
}
