/*
 * Spending tip that suggests more builders. It can trigger once the current quest location id is
 * above 6 and the builders yard level plus one is below the suggested count. It completes when the
 * yard has a free builder, and on confirmation it moves the camera to the yard and opens the
 * upgrade menu after the zoom.
 */
using UnityEngine;

public class ExtraBuilderTip : SpendingTip
{
    private int m_suggestedNumOfBuilders = 1;
    
    public ExtraBuilderTip(string key, int numOfBuiders) : base(key)
    {
        m_suggestedNumOfBuilders = numOfBuiders;
    }
    
    protected override bool CanTrigger(object dataObject)
    {

        if (MonoSingleton<TreeManager>.Instance.BuildingGraph.BuildersYard == null)
            return false;

        // Example: a suggested count of 2 with UpgradeLevel 0 gives 1, which is below 2, so the
        // level check passes.
        int bybLevel = MonoSingleton<TreeManager>.Instance.BuildingGraph.BuildersYard.Desc.UpgradeLevel + 1;

        return (MonoSingleton<App>.Instance.MissionManager.CurrentQuestMission.GetMapLocation().id.ToInt() > 6
            && bybLevel  < m_suggestedNumOfBuilders);
    }

    public override void Update()
    {
        if (MonoSingleton<TreeManager>.Instance.BuildingGraph.BuildersYard == null)
            return;

        if (MonoSingleton<TreeManager>.Instance.BuildingGraph.BuildersYard.HasFreeBuilder())
        {
            MarkAsCompleted();
        }
    }
    
    protected override void OnTipConfirmed()
    {
        MenuManager.Instance.Exit();
        
        // Move to builders yard        
        TreeCamera treeCamera = Camera.main.GetComponent<TreeCamera>();
        treeCamera.PointTo(MonoSingleton<TreeManager>.Instance.BuildingGraph.BuildersYard.UnityObject.transform.position);
        
        TreeCamera.OnZoomFinished += OnZoomFinished;
    }

    void OnZoomFinished()
    {
        // Removing the handler here means the upgrade menu opens only once per confirmation.
        TreeCamera.OnZoomFinished -= OnZoomFinished;
        
        // Open the upgrade menu
        MenuManager.Instance.ShowMenu(MenuManager.eMenus.eBuildersYardUpgrade, MenuManager.Instance.GetBuildingMenuData(MonoSingleton<TreeManager>.Instance.BuildingGraph.BuildersYard), false);
    }
}
