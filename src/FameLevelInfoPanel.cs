/*
 * When enabled, shows the fame intro text and the progress within the current fame band. The
 * longer text is picked once a current quest mission exists with an ID above 11.
 */
using UnityEngine;

public class FameLevelInfoPanel : MonoBehaviour 
{
    [SerializeField]
    private UILabel m_fameInfo = null;
    [SerializeField]
    private UILabel m_fameLabel = null;

    void OnEnable()
    {
        var curFamePoints = MonoSingleton<App>.Instance.LRPlayer.FamePoints;
        var curFameLevel = MonoSingleton<App>.Instance.GameDB.FameLevelFromPoints(curFamePoints);

        var playerFameLevel = MonoSingleton<App>.Instance.LRPlayer.FameLevel;

        var curFameReqPoints = MonoSingleton<App>.Instance.GameDB.FameRequiredPoints(curFameLevel);
        var curFameLvlPoints = MonoSingleton<App>.Instance.GameDB.FameRequiredPoints(playerFameLevel + 1);

        var showAll = MonoSingleton<App>.Instance.MissionManager.CurrentQuestMission != null && MonoSingleton<App>.Instance.MissionManager.CurrentQuestMission.MissionData.MissionID > 11;
        m_fameInfo.text = StringLocalisation.Localise((showAll) ? "STRING_FAME_INFO2" : "STRING_FAME_INFO");

        // Points past the band start, over the band's width. For example, 130 points with
        // thresholds 100 and 250 gives "30/150".
        m_fameLabel.text = (curFamePoints - curFameReqPoints) + "/" + (curFameLvlPoints - curFameReqPoints);
    }
}
