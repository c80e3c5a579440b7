/*
 * Draws a debug panel that plays test animations on three scene objects found by name. Start sets
 * the static flag and initialises the controller on "TestCharacter". Each OnGUI pass redraws a
 * column of text fields bound to static strings, then three buttons. A click finds its target
 * object, turns the typed direction into an index, applies the relevant strings and plays the
 * typed animation name.
 */
using System;
using UnityEngine;

public class CombatTestGUI : MonoBehaviour
{
	/// <summary>
	/// Set to true in Start; being static, other code can read it without a reference to this
	/// component.
	/// </summary>
	public static bool testGUIActive = false;
	
	private static string animalName = "Animal Base";
	private static string baseName = "Generic/Heavy";
	private static string hairName = "Hair";
    private static string clothesName = "Clothes";
	private static string limbsName = "Limbs";
	private static string aniName= "Ani";
	private static string dirStr = "N";
	/// <summary>
	/// FindDir returns a position in this array, and OnGUI casts it to OscarDirection; for example,
	/// "E" gives 2.
	/// </summary>
	private static string[] dirLookup = new string[] { "N", "NE", "E", "SE", "S", "SW", "W", "NW" };
	private static string weaponStr = "06Shortsword";
	private static string shieldStr = "OakShield";
	
	/// <summary>
	/// Every control is cWidth by cHeight pixels, stacked down from this left edge.
	/// </summary>
	private static int cLeftMargin = 0;
	private static int cWidth = 150;
    private static int cHeight = 30;
	
	// Use this for initialization
	void Start ()
	{
		testGUIActive = true;
		
		// Start needs the scene to contain an object named TestCharacter that carries an
		// OscarCharacterController.
		GameObject oscarCharacter = GameObject.Find("TestCharacter");
		OscarCharacterController x = oscarCharacter.GetComponent<OscarCharacterController>();
		x.Initialise(true);
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
	
	/// <summary>
	/// Exact, case-sensitive linear match; unmatched text such as "n" or " N" falls back to 0, the
	/// index of "N".
	/// </summary>
	int FindDir(string _dir)
	{
		for (int i = 0; i < dirLookup.Length; i++)
		{
			if (_dir == dirLookup[i])
				return i;
		}
		
		return 0;
	}
	
	void OnGUI()
	{
		// Resets to 20 every GUI pass and grows by cHeight after each control, so control n (from
		// 0) sits at y = 20 + 30n.
		int cTopMargin = 20;
		
		// Base animal name
		animalName = GUI.TextArea(new Rect(cLeftMargin, cTopMargin, cWidth, cHeight), animalName);
		cTopMargin += cHeight;
		
		// Base name
		baseName = GUI.TextArea(new Rect(cLeftMargin, cTopMargin, cWidth, cHeight), baseName);
		cTopMargin += cHeight;
		
		// Hair name
		hairName = GUI.TextArea(new Rect(cLeftMargin, cTopMargin, cWidth, cHeight), hairName);
		cTopMargin += cHeight;
		
        // Clothes name
        clothesName = GUI.TextArea(new Rect(cLeftMargin, cTopMargin, cWidth, cHeight), clothesName);
        cTopMargin += cHeight;

		// Limbs name
		limbsName = GUI.TextArea(new Rect(cLeftMargin, cTopMargin, cWidth, cHeight), limbsName);
		cTopMargin += cHeight;
		
		// Animation name
		aniName = GUI.TextArea(new Rect(cLeftMargin, cTopMargin, cWidth, cHeight), aniName);
		cTopMargin += cHeight;
		
		// Direction Name
		dirStr = GUI.TextArea(new Rect(cLeftMargin, cTopMargin, cWidth, cHeight), dirStr);
		cTopMargin += cHeight;
		
		// Weapon name
		weaponStr = GUI.TextArea(new Rect(cLeftMargin, cTopMargin, cWidth, cHeight), weaponStr);
		cTopMargin += cHeight;
		
		// Shield name
		shieldStr = GUI.TextArea(new Rect(cLeftMargin, cTopMargin, cWidth, cHeight), shieldStr);
		cTopMargin += cHeight;
		
		int dir = 0;
		
		if (GUI.Button(new Rect(cLeftMargin, cTopMargin, cWidth, cHeight), "Animate Character"))
		{
			dir = FindDir(dirStr);
			GameObject oscarCharacter = GameObject.Find("TestCharacter");
			if (oscarCharacter != null)
			{
				OscarCharacterController x = oscarCharacter.GetComponent<OscarCharacterController>();
                if (x != null)
                {
					// Customisations are cleared first, then re-applied from all five fields.
					x.ResetCustomisations();
					// Only the base name is trimmed; the other strings are passed exactly as
					// typed.
					x.animationBaseName = baseName.Trim();
					x.SetCustomisation(BodyPart.PrimaryWeapon, weaponStr);
					x.SetCustomisation(BodyPart.SecondaryWeapon, shieldStr);
					x.SetCustomisation(BodyPart.Hair, hairName);
                    x.SetCustomisation(BodyPart.Clothes, clothesName);
					x.SetCustomisation(BodyPart.Limbs, limbsName);
					
					x.OverrideDirection((OscarDirection)dir);
					x.StopAnimation();
					x.PlayAnimation(aniName);
				}
			}
		}
		
		cTopMargin += cHeight;
		if (GUI.Button(new Rect(cLeftMargin, cTopMargin, cWidth, cHeight), "Animate Animal"))
		{
			dir = FindDir(dirStr);
			GameObject oscarCharacter = GameObject.Find("TestAnimal");
			if (oscarCharacter != null)
			{
				AnimalController x = oscarCharacter.GetComponent<AnimalController>();
                if (x != null)
                {
					// Unlike the character path, no customisations are set and animalName is not
					// trimmed.
					x.animationBaseName = animalName;
					
					x.OverrideDirection((OscarDirection)dir);
					x.PlayAnimation(aniName, 1f);
				}
			}
		}
		
		cTopMargin += cHeight;
		if (GUI.Button(new Rect(cLeftMargin, cTopMargin, cWidth, cHeight), "Animate Dark Knight"))
		{
			dir = FindDir(dirStr);
			GameObject oscarCharacter = GameObject.Find("TestDarkKnight");
			if (oscarCharacter != null)
			{
				OscarCharacterController x = oscarCharacter.GetComponent<OscarCharacterController>();
				if (x != null)
				{
					// Only direction and animation are applied, so this object keeps its existing
					// base name and parts.
					x.OverrideDirection((OscarDirection)dir);
					x.PlayAnimation(aniName);
				}
			}
		}
	}
}
