/*
 * Points an arrow at the mission info panel's raid button and completes when the player issues a
 * go-to-combat command. OnStart disables the panel's back button and parents a text-less UI arrow
 * 120 units above the raid button with z scale 1. After base.OnStart, it hides the Anchor child of
 * the tutorial manager's highlight item. ProcessCommand clears the highlight and hands the command
 * to the map controller before completing.
 */
using UnityEngine;

namespace Tutorial
{
	public class TutorialActionSelectRaidButton : TutorialAction
	{
		public TutorialActionSelectRaidButton()
		{
		}
		
		public override void OnStart()
		{
			// A MapMissionInfoPanel must exist in the scene, because FindObjectOfType returns null
			// otherwise and the next line would throw.
			MapMissionInfoPanel mapMissionInfoPanel = Object.FindObjectOfType(typeof(MapMissionInfoPanel)) as MapMissionInfoPanel;
			mapMissionInfoPanel.EnableBackButton = false;
			GameObject arrow = Object.Instantiate(MonoSingleton<App>.Instance.TutorialManager.m_arrowUIPrefab) as GameObject;
			arrow.transform.parent = mapMissionInfoPanel.RaidButtonTransform;
			arrow.transform.localScale = new Vector3(arrow.transform.localScale.x,arrow.transform.localScale.y,1);
			arrow.transform.localPosition = new Vector3(0,120,0);
			arrow.GetComponentInChildren<UILabel>().text = string.Empty; //need just the arrow, we will have no text
			base.OnStart();
			//Locked icon should be invisible
			MonoSingleton<App>.Instance.TutorialManager.HighlightItem.transform.Find("Anchor").gameObject.SetActive(false);
		}
		
		public override void ProcessCommand(Command cmd)
		{
			base.ProcessCommand(cmd);
			
			if (cmd.GetCommandType() == CmdGoToCombat.COMMAND_TYPE)
			{
				MonoSingleton<App>.Instance.TutorialManager.DisableHighlight();
				MapController.GetInstance().GoToCombat(cmd);
				CompleteAction();
			}
		}
		
	}
}
