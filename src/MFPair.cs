/*
 * Keeps a mission ID with a frequency and a play count, and writes or reads all three as named
 * values between a Push and Pop on the shared save dictionary.
 */
using UnityEngine;

public class MFPair : ISavable
{
    public int freqency;
    public int playedHistory;
    /// <summary>
    /// -1 stands for no mission, and ReadSaveData falls back to it when no value is stored.
    /// </summary>
    public int missionID = -1;

    public MFPair(int mID, int freq)
    {
        missionID = mID;
        freqency = freq;
    }

    public MFPair() { }

    #region ISavable implementation

    public string Key
    {
        get
        {
            return "MFPair";
        }
    }

    public void WriteSaveData(string key, int index)
    {
        // ReadSaveData must push the same key and index to find these values.
        OBROFENSaveData.Dico.Push(key, index);

        OBROFENSaveData.Dico.SetValue("missionID", missionID);
        OBROFENSaveData.Dico.SetValue("freqency", freqency);
        OBROFENSaveData.Dico.SetValue("playedHistory", playedHistory);

        OBROFENSaveData.Dico.Pop();
    }
    public void ReadSaveData(string key, int index)
    {
        OBROFENSaveData.Dico.Push(key, index);

        // Missing values default to -1 for the mission and 0 for both counts.
        missionID = OBROFENSaveData.Dico.GetValue<int>("missionID", -1);
        freqency = OBROFENSaveData.Dico.GetValue<int>("freqency", 0);
        playedHistory = OBROFENSaveData.Dico.GetValue<int>("playedHistory", 0);

        OBROFENSaveData.Dico.Pop();

    }
    #endregion
}
