/*
 * Test screen that spawns a character from a typed id, lists its animations as radio checkboxes,
 * and plays the chosen one in a chosen orientation. It also equips weapons by item id.
 * CreateCharacter clears the previous instance and list, builds the character from database data,
 * and initialises its controller and CombatEntity. It then fills the list from either the prefab's
 * Unity Animation clips or the instance's sprite clips. OnActivate records which checkbox changed,
 * and PlayAnimation reads that checkbox and the orientation popup, so a checkbox must be activated
 * first. LateUpdate re-applies a fixed rotation every frame.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class AnimationTest : MonoBehaviour 
{
    [SerializeField]
    private UILabel m_characterId;

    [SerializeField]
    private GameObject m_checkBoxTemplate;

    [SerializeField]
    private GameObject m_dragPanel;

    [SerializeField]
    private UIPopupList m_orientationPopup;

    [SerializeField]
    private UILabel m_level;

    /// <summary>
    /// Set from UICheckbox.current whenever a checkbox fires; it stays null until then.
    /// </summary>
    private UICheckbox m_currentChkBx;
    private GameObject m_character;
    /// <summary>
    /// Assigned from the prefab rather than the spawned instance. Its presence decides which clip
    /// list is used.
    /// </summary>
    [SerializeField]
    private Animation m_skeletonAnim;

    [SerializeField]
    private UILabel m_primaryWeaponId;

    [SerializeField]
    private UILabel m_secondaryWeaponId;

    private void CreateCharacter()
    {
        if (m_character != null)
        {
            // Destroy is deferred to the end of the frame, so the old object can still exist while
            // the new one is being set up.
            GameObject.Destroy(m_character);
        }

        // DestroyImmediate is needed because the loop condition reads childCount. A deferred
        // Destroy would leave the count unchanged and the loop would never end.
        while (m_dragPanel.transform.childCount > 0)
        {
            Transform child = m_dragPanel.transform.GetChild(0);
            GameObject.DestroyImmediate(child.gameObject);
        }

        CharacterData characterData = MonoSingleton<App>.Instance.GameDB.QueryCharacterData(m_characterId.text);
        GameObject skeletonPrefab = CombatSkeletonDB.Instance.GetSkeletonData(characterData.skeletonPrefab).skeleton;
        m_skeletonAnim = skeletonPrefab.animation;
        m_character = GameObject.Instantiate( skeletonPrefab ) as GameObject;
        // This fixed pose matches the rotation that LateUpdate enforces.
        m_character.transform.position = new Vector3( 0.0f, 1.0f, -720.0f );
        m_character.transform.rotation = Quaternion.Euler(90.0f, 0.0f, 0.0f);
        
        BaseCharacterController controller = m_character.GetComponent<BaseCharacterController>();


        controller.animationBaseName = characterData.animationBaseName;
        // The base name is set before SetSkeletonName, and an empty name is replaced with
        // "Generic" only afterwards.
        controller.SetSkeletonName(characterData.skeletonPrefab);

        if (controller.animationBaseName == string.Empty)
        {
            controller.animationBaseName = "Generic";
        }

        
        CharacterCustomisationInstance customisations = null;
        if (characterData.entityType == CombatEntityType.Character)
        {
            // Only Character entities get customisations; every other entity type passes null.
            customisations = new CharacterCustomisationInstance(MonoSingleton<App>.Instance.GameDB.QueryCharacterCustomisation(characterData.charId, 1));
        }

        // int.Parse throws a FormatException when the level field is not a whole number.
        int level = int.Parse(m_level.text);


        CharacterCurrentData currentData = new CharacterCurrentData(string.Empty, string.Empty, string.Empty, characterData , customisations, level, 1.0f);


        // Customisations apply only to an OscarCharacterController. They are reset first so values
        // from an earlier setup do not carry over.
        OscarCharacterController charCont = controller as OscarCharacterController;
        if (charCont != null)
        {
            charCont.ResetCustomisations();

            charCont.SetCustomisation(currentData.Customisation);
        }

        // The entity is filled in before Initialise(true), which runs the combat-side setup.
        CombatEntity entity = m_character.GetComponent<CombatEntity>();
        entity.enabled = true;
        entity.Alliance = CombatAlliance.Ally;
        entity.Behaviour = CombatBehaviour.Basic;

        entity.CurrentData = currentData;
        entity.EntityType = characterData.entityType;
        
        controller.Initialise(true);
        exSpriteAnimation spriteAnim = m_character.GetComponent<exSpriteAnimation>();

        if (spriteAnim != null)
        {
            spriteAnim.enabled = true;
        }

        // The first animation name added to the list starts playing at once.
        bool firstAnim = true;
        List<String> files = new List<string>();

        if (m_skeletonAnim)
        {
            foreach (AnimationState state in m_skeletonAnim)
            {
                // This is a substring match, so any clip name containing the base name is
                // included.
                if (state.clip.name.Contains(controller.animationBaseName))
                {
                    // The Unity clip label is the text before the first underscore, for example
                    // "Run" from "Run_Wolf".
                    string fileName = state.clip.name.Split('_')[0];

                    // Duplicate labels are skipped, so each name gets exactly one checkbox.
                    if (files.Contains(fileName))
                    {
                        continue;
                    }
                    files.Add(fileName);

                    GameObject checkBox = GameObject.Instantiate(m_checkBoxTemplate) as GameObject;
                    checkBox.SetActive(true);

                    checkBox.GetComponentInChildren<UILabel>().text = fileName;

                    checkBox.transform.parent = m_dragPanel.transform;
                    checkBox.transform.localScale = Vector3.one;
                    checkBox.transform.localPosition = Vector3.zero;

                    // Giving every checkbox the same radioButtonRoot makes them mutually exclusive
                    // within the panel.
                    checkBox.GetComponent<UICheckbox>().radioButtonRoot = m_dragPanel.transform;

                    if (firstAnim)
                    {
                        firstAnim = false;
                        m_character.GetComponent<BaseCharacterController>().PlayAnimation(checkBox.GetComponentInChildren<UILabel>().text);
                    }
                }
            }
        }
        else
        {
            exSpriteAnimation skeletonAnim = m_character.GetComponent<exSpriteAnimation>();
            foreach (exSpriteAnimClip clip in skeletonAnim.animations)
            {
                if (clip.name.Contains(controller.animationBaseName))
                {
                    // Sprite clips follow the base_Generic_animation_direction scheme, so index 2
                    // is the animation name, for example "Run" from "Wolf_Generic_Run_N". A name
                    // with fewer than three parts throws.
                    string fileName = clip.name.Split('_')[2];

                    if (files.Contains(fileName))
                    {
                        continue;
                    }
                    files.Add(fileName);

                    GameObject checkBox = GameObject.Instantiate(m_checkBoxTemplate) as GameObject;
                    checkBox.SetActive(true);

                    checkBox.GetComponentInChildren<UILabel>().text = fileName;

                    checkBox.transform.parent = m_dragPanel.transform;
                    checkBox.transform.localScale = Vector3.one;
                    checkBox.transform.localPosition = Vector3.zero;

                    checkBox.GetComponent<UICheckbox>().radioButtonRoot = m_dragPanel.transform;

                    if (firstAnim)
                    {
                        firstAnim = false;
                        m_character.GetComponent<BaseCharacterController>().PlayAnimation(checkBox.GetComponentInChildren<UILabel>().text);
                    }
                }            
            }
        }
        
        // Lays the new checkboxes out in the grid; they were all placed at the zero position.
        m_dragPanel.GetComponent<UIGrid>().Reposition();
    }

    private void EquipPrimary()
    {
        EquipmentItem weapon = MonoSingleton<App>.Instance.GameDB.QueryItem<EquipmentItem>(m_primaryWeaponId.text);
        BaseCharacterController controller = m_character.GetComponent<BaseCharacterController>();
        // An unknown item id leaves the equipment unchanged. A character must already have been
        // created.
        if (weapon != null)
        {
            controller.SetPrimaryCustomisation(weapon);
        }
    }

    private void EquipSecondary()
    {
        EquipmentItem weapon = MonoSingleton<App>.Instance.GameDB.QueryItem<EquipmentItem>(m_secondaryWeaponId.text);
        BaseCharacterController controller = m_character.GetComponent<BaseCharacterController>();
        if (weapon != null)
        {            
            controller.SetSecondaryCustomisation(weapon);
        }
    }

    void Update()
    {
    }

    void LateUpdate()
    {
        if (m_character != null)
        {
            // Re-applied after every other update so the character stays in the fixed viewing
            // pose.
            m_character.transform.rotation = Quaternion.Euler(90.0f, 0.0f, 0.0f);
        }
    }

    private void PlayAnimation()
    {
        // The popup text must match an OscarDirection name, or Enum.Parse throws. The direction is
        // set before playing so the clip is chosen for that facing.
        m_character.GetComponent<BaseCharacterController>().OverrideDirection((OscarDirection)Enum.Parse(typeof(OscarDirection), m_orientationPopup.textLabel.text));

        m_character.GetComponent<BaseCharacterController>().PlayAnimation(m_currentChkBx.GetComponentInChildren<UILabel>().text);
    }

    private void OnActivate(bool activated)
    {
        m_currentChkBx = UICheckbox.current;
    }
}
