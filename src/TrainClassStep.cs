/*
 * Step that finishes when the number of villagers of one class reaches a target, checked on each
 * completed training. The handler adds one to the current count when the trained item's class
 * matches. A count below the target sends the step back to incomplete.
 */
using OBROFEN.Save;
using UnityEngine;

public class TrainClassStep : ObjectiveStepBase
{
    private ECharacterClass m_characterClass;
    private int m_numberOfClassType;

    #region Init

    public override void Activate()
    {
        TrainingBuilding.OnTrainingCompleted += OnTrainingComplete;
    }

    public override void OnDestroy()
    {
        TrainingBuilding.OnTrainingCompleted -= OnTrainingComplete;
    }

    public override string Description
    {
        get
        {
            string className = MonoSingleton<App>.Instance.CharacterManager.GetCharacterClassString(m_characterClass, (m_numberOfClassType > 1));
            // Formatted with the target count, then the class name, plural when more than one is
            // required.
            return string.Format(base.Description, m_numberOfClassType, className);
        }
    }

    #endregion

    #region Callbacks

    public override bool StepCompleteConditionMet()
    {
        return MonoSingleton<App>.Instance.CharacterManager.NumVillagersOfClass(m_characterClass) >= m_numberOfClassType;
    }

    private void OnTrainingComplete( Building b, TrainingItem item )
    {
        int num = MonoSingleton<App>.Instance.CharacterManager.NumVillagersOfClass(m_characterClass);

        // A matching class adds one to the count read from the manager; e.g. target 3 with 2
        // counted gives 3 and finishes, while a different class leaves 2 and unfinishes.
        if (item.characterClass == m_characterClass)
        {
            ++ num;
        }

        if (num >= m_numberOfClassType)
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
