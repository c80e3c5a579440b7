using System.Collections.Generic;

/// <summary>
/// Owns the fixed list of tips and routes triggering, per-frame updates and save data to them by
/// key.
/// </summary>
public class SpendingTipsManager : MonoSingleton<SpendingTipsManager>, ISavable
{
    List<SpendingTip> m_tips = new List<SpendingTip>();
    
    /// <summary>
    /// Triggers a spending tip given the key.  If a tip has not been triggered it
    /// is applied the the pending tips queue, which will then be displayed by the SpendingTipsOfferMenu.
    /// Returns true if a tip has been triggered and false if the tip has already been displayed.
    /// </summary>
    /// <param name="key">The key of the tip to trigger.</param>
    /// <param name="dataObject">An object containing data required to determine whether to trigger this tip or not. Can be null.</param>
    /// <param name="cancelTipCB">To be called if the user does not confirm to watch the ad.</param>
    public bool TriggerTip(string key, object dataObject, System.Action cancelTipCB, bool assertIfNotFound = true)
    {
        // Looks up the first tip whose key matches; an unknown key returns false and
        // assertIfNotFound is not consulted.
        SpendingTip tip = m_tips.Find(x =>x.Key == key);
        
        if (tip != null)
            return tip.Trigger(dataObject, cancelTipCB);        

        return false;
    }

    /// <summary>
    /// Unknown keys report false, the same as a known tip that has not been triggered.
    /// </summary>
    public bool HasTipBeenDisplayed(string key)
    {
        SpendingTip tip = m_tips.Find(x =>x.Key == key);
        if (tip != null)
            return tip.HasBeenTriggered;
        
        return false;
    }

    public override bool InitialiseMonoSingleton()
    {                                
        // Keys must stay unique and stable because lookups and save entries both use them;
        // renaming one loses its saved state.
        m_tips.Add(new WeaponCraftTip("WeaponCraftTip"));

        m_tips.Add(new ResourceProductionTip("ResourceProductionTip"));
        
        // The two builder tips suggest reaching 2 and 3 builders in turn.
        m_tips.Add(new ExtraBuilderTip("ExtraBuilderTip1", 2));
        
        m_tips.Add(new ExtraBuilderTip("ExtraBuilderTip2", 3));

        m_tips.Add(new TraderSpecialOfferTip("TraderSpecialOfferTip1"));


        
        return base.InitialiseMonoSingleton();
    }

    void Update()
    {
        for (int i = 0; i < m_tips.Count; ++i)
        {
            // Only triggered tips that are not yet completed get updates.
            if (m_tips[i].IsCompleted == false && m_tips[i].HasBeenTriggered)
                m_tips[i].Update();
        }
    }
    
    public override void FinaliseMonoSingleton()
    {
        m_tips.Clear();
    }
    
    /******************************** ISavable functionality ********************************/
    public string Key { get { return "SpendingTipsManager"; } }

    public void WriteSaveData(string key, int index)
    {
        // Each tip writes under its own key inside this manager's scope; Push and Pop must stay
        // paired so later savables are not nested here.
        OBROFENSaveData.Dico.Push(key, index);
        
        // Write data for all of the tips
        for (int i = 0; i < m_tips.Count; ++i)
        {
            m_tips[i].WriteSaveData(m_tips[i].Key, -1);
        }
        
        OBROFENSaveData.Dico.Pop();
    }

    public void ReadSaveData(string key, int index)
    {
        // Read mirrors write; tips are matched by key, so list order does not matter for loading.
        OBROFENSaveData.Dico.Push(key, index);
        
        // Read data for all of the tips
        for (int i = 0; i < m_tips.Count; ++i)
        {
            m_tips[i].ReadSaveData(m_tips[i].Key, -1);
        }
        
        OBROFENSaveData.Dico.Pop();
    }
}
