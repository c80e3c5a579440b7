/*
 * Spawns the character's skeleton prefab at a fixed position and wires up its AnimalController and
 * a new CharacterStateMachine. It then sets the animation base name, starts Idle and hides the
 * health bar. Afterwards only requests for the Eat animation reach the base Avatar; all others are
 * ignored.
 */
using UnityEngine;

public class WakabaAvatar : Avatar
{

	public WakabaAvatar( Character c ) : base( c )
	{
		Vector3 pos = new Vector3(0.0f, -100.0f, -5.0f);
		
		GameObject skel = CombatSkeletonDB.Instance.GetSkeletonData(Char.CharacterData.Data.skeletonPrefab).skeleton;
		GameObject _new = GameObject.Instantiate(skel, pos, skel.transform.rotation) as GameObject;
		_new.SetActive(true);
		
		m_Controller = _new.GetComponent<AnimalController>();
		
		CharacterStateMachine stateMachine = _new.AddComponent<CharacterStateMachine>();
		Char.SetStateMachine(stateMachine);
		
		// The base name must be set before PlayAnimation so that Idle resolves to this character's
		// clips.
		WakabaController.animationBaseName = c.CharacterData.Data.animationBaseName;
		WakabaController.PlayAnimation( "Idle" );
		
		WakabaController.HideHealthBar();
		
		if (!SocialManager.Instance.IsSpectatorMode)
		{
		}
	}
	
	private AnimalController WakabaController
	{
		get { return m_Controller as AnimalController; }
	}
	
	public override void PlayAnimation(string strAnim)
	{
		if( strAnim == "Eat" )
		{
			base.PlayAnimation(strAnim);
		}
	}
}
