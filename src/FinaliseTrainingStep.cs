/*
 * Step tied to a target number of villagers of one character class, rechecked each time a
 * character is trained. It can move back to incomplete: a training event that leaves the count
 * below the target calls StepUnfinished. Description fills in the target count and a class name,
 * singular or plural depending on that count.
 */
using OBROFEN.Save;
using UnityEngine;

public class FinaliseTrainingStep : ObjectiveStepBase
{
    private ECharacterClass m_characterClass;
    private int m_numberOfClassType;

    #region Init

    public override void Activate()
    {
        TrainingBuilding.OnCharacterTrained += OnCharacterTrained;
    }

    public override void OnDestroy()
    {
        TrainingBuilding.OnCharacterTrained -= OnCharacterTrained;
    }

    public override string Description
    {
        get
        {
            // Asks for the plural class name when more than one is required.
            string className = MonoSingleton<App>.Instance.CharacterManager.GetCharacterClassString(m_characterClass, (m_numberOfClassType > 1));
            return string.Format(base.Description, m_numberOfClassType, className);
        }
    }

    #endregion

    #region Callbacks

    public override bool StepCompleteConditionMet()
    {
        int num = MonoSingleton<App>.Instance.CharacterManager.NumVillagersOfClass(m_characterClass);
        return num >= m_numberOfClassType;
    }

    private void OnCharacterTrained( Character character)
    {
        // The count is read from the character manager when the event fires.
        if (StepCompleteConditionMet())
        {
            StepFinished();
        }
        else
        {
            StepUnfinished();
        }
    }

    #endregion

    #region Serialisation

    public override bool SerialiseOut(OBROFENDictionary dict, int index)
    {
        dict.SetValue("number", m_numberOfClassType);
        dict.SetValue("classType", (int)m_characterClass);
        
        return base.SerialiseOut(dict, index);
    }

    public override void SerialiseIn(OBROFENDictionary dict, int index)
    {
        base.SerialiseIn(dict, index);

        // Target defaults to 1 and class to value 0 when the keys are absent.
        m_numberOfClassType = dict.GetValue<int>("number", 1);
        m_characterClass = (ECharacterClass)dict.GetValue<int>("classType", 0);
    }

    #endregion
}
