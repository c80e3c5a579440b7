/*
 * Craft tip for a resource production building that triggers only when three things hold: the
 * building cannot craft a new item, every production building has exactly three locked slots, and
 * the building's resource plus twice its largest craft cost is under 75% of capacity.
 */
using System.Collections.Generic;

public class ResourceProductionTip : CraftTipBase
{
    public ResourceProductionTip(string key) : base(key)
    {
    }
    
    protected override bool CanTrigger(object dataObject)
    {
        List<ResourceProductionBuilding> productionBuildings = MonoSingleton<TreeManager>.Instance.BuildingGraph.GetAllBuildings<ResourceProductionBuilding>();
        int lockedBuildingCount = 0;
        for (int index = 0; index < productionBuildings.Count; ++index)
        {
            // Counts buildings with exactly three locked slots. The trigger needs every building
            // counted, which also holds when there are none.
            if (productionBuildings[index].lockedProductionSlots == 3)
                lockedBuildingCount++;
        }
            
        ResourceProductionBuilding pd = dataObject as ResourceProductionBuilding;

        int maxCost = 0;
        // maxCost becomes the largest amount across all craftable items in every list.
        foreach (List<GameItem> list in pd.CraftableItems.Values)
        {
            for (int i = 0; i < list.Count; ++i)
            {
                ResourcesItem item = list[i] as ResourcesItem;
                if (item.amount > maxCost)
                    maxCost = item.amount;
            }
        }
        // Double it in case of situation at end wave where you have extra wood coming in.
        maxCost *= 2;
        

        float percentResLeft = 0.0f;
        // Categories other than food, wood and stone leave the ratio at 0, which passes the 0.75
        // test. Example: Wood 100, doubled maxCost 100 and MaxWood 400 give 0.5.
        switch(pd.Desc.Category)
        {
            case BuildingCategory.FoodProduction:
                percentResLeft = (float)(MonoSingleton<App>.Instance.LRPlayer.Currencies.Food + maxCost) / (float)MonoSingleton<App>.Instance.LRPlayer.Currencies.MaxFood;
                break;
            case BuildingCategory.WoodProduction:
                percentResLeft = (float)(MonoSingleton<App>.Instance.LRPlayer.Currencies.Wood + maxCost) / (float)MonoSingleton<App>.Instance.LRPlayer.Currencies.MaxWood;                
                break;
            case BuildingCategory.StoneProduction:
                percentResLeft = (float)(MonoSingleton<App>.Instance.LRPlayer.Currencies.Stone + maxCost) / (float)MonoSingleton<App>.Instance.LRPlayer.Currencies.MaxStone;                
                break;
        }

        return (!pd.CanCraftNewItem() && (lockedBuildingCount == productionBuildings.Count) && percentResLeft < 0.75f);
    }
    
    
}
