/*
 * Builds the trader's avatar by spawning the character's skeleton prefab at the position of the
 * TraderSign object and taking its AnimalController. It also attaches a new CharacterStateMachine
 * to the character. Outside spectator mode it adds a CommandClick carrying a CmdSelectVillager for
 * this character. PlayAnimation is overridden to do nothing.
 */
using UnityEngine;

public class TraderAvatar : Avatar
{

	public TraderAvatar( Character c ) : base( c )
	{
		GameObject sign = GameObject.Find("TraderSign");
		Vector3 pos = sign.transform.position;
		
		GameObject prefab = CombatSkeletonDB.Instance.GetSkeletonData(Char.CharacterData.Data.skeletonPrefab).skeleton;
		GameObject _new = GameObject.Instantiate(prefab, pos, prefab.transform.rotation) as GameObject;
		_new.SetActive(true);
		
		m_Controller = _new.GetComponent<AnimalController>();

		CharacterStateMachine stateMachine = _new.AddComponent<CharacterStateMachine>();
		Char.SetStateMachine(stateMachine);
		
		if (!SocialManager.Instance.IsSpectatorMode)
		{
			CommandClick click = Controller.gameObject.AddComponent<CommandClick>();
			CmdSelectVillager command = new CmdSelectVillager();
			command.Character = Char;
			click.Command = command;
		}
	}
	
	private AnimalController WakabaController
	{
		get { return m_Controller as AnimalController; }
	}
	
	public override void PlayAnimation(string strAnim)
	{
	}
}
