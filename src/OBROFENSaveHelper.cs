/*
 * Saves timestamps as the seconds between a start date and the save time, and turns them back into
 * game-time dates on load. Reading adds the time since the last save and subtracts the total from
 * the current game time. When the new key is absent, reading falls back to legacy keys that hold
 * ticks or a binary DateTime. A stored 0 means no date and reads back as DateTime(0).
 */
using System;
using System.Security;

using Polenter.Serialization;

public class OBROFENSaveHelper
{
    public OBROFENSaveHelper()
    {
    }

    public static DateTime ReadElapsedTimeData(string key, string legacyKey = "", bool legacyWasBinary = false)
    {
        // -1.0 marks a missing key; 0.0 marks a date that was never set.
        double rtVS = OBROFENSaveData.Dico.GetValue(key, -1.0);
        if (!(rtVS.Equals(-1.0)))
        {
            if (rtVS.Equals(0.0))
            {
                return new DateTime(0);
            }

            // Example: a stored 30 s plus 100 s since the last save puts the start 130 s before
            // the current game time.
            rtVS += MonoSingleton<App>.Instance.GameTimer.SecondsSinceLastSave(false, MonoSingleton<App>.Instance.SavegameManager.DistributedFromCloudSavedData());
            return MonoSingleton<App>.Instance.GameTimer.GetTime().AddSeconds(-rtVS);
        }
        else
        {
            long ticks = -1;
            if (legacyKey != string.Empty)
            {
                if (legacyWasBinary)
                {
                    // The binary form is a DateTime.ToBinary value saved as a string. A missing
                    // key defaults to MinValue, which gives 0 ticks and so reads back as no date.
                    string strData = OBROFENSaveData.Dico.GetValue(legacyKey, DateTime.MinValue.ToBinary().ToString());
                    DateTime legacyTimeData = DateTime.FromBinary(System.Convert.ToInt64(strData));
                    ticks = legacyTimeData.Ticks;
                }
                else
                {
                    ticks = OBROFENSaveData.Dico.GetValue(legacyKey, -1L);
                }
            }
            // With no legacy key, ticks stay -1, which ReadLegacyTimeData turns into DateTime(0).
            return ReadLegacyTimeData(ticks);
        }
    }

    public static void WriteElapsedTimeData(string key, DateTime startDate)
    {
        // Elapsed game time since startDate. A startDate of 0 ticks is written as 0.0 so it still
        // reads back as no date.
        TimeSpan plus = MonoSingleton<App>.Instance.GameTimer.GetTime() - startDate;

        // 0 is read back as no date, so a start at this very moment is written as a millisecond ago.
        OBROFENSaveData.Dico.SetValue(key, startDate.Ticks > 0 ? (plus.Ticks != 0 ? plus.TotalSeconds : 0.001) : 0.0);
    }

    private static DateTime ReadLegacyTimeData(long savedTicks)
    {
        // Legacy ticks convert only while the server is connected and the value lies strictly
        // between 0 and DateTime.MaxValue ticks; otherwise the result is DateTime(0).
        if (RaidersServer.instance.Connected && savedTicks < DateTime.MaxValue.Ticks && savedTicks > 0)
        {
            DateTime dt = OBROFENSaveData.TimeStamp;
            if (dt.Ticks == 0L)
            {
                return new DateTime(0);
            }

            // Age of the legacy date at the saved header timestamp; the time since the last save
            // is then added to it.
            TimeSpan ts = dt - (new DateTime(savedTicks));
            double rtVS = ts.TotalSeconds + MonoSingleton<App>.Instance.GameTimer.SecondsSinceLastSave(true, true);
            return MonoSingleton<App>.Instance.GameTimer.GetTime().AddSeconds(-rtVS);
        }

        return new DateTime(0);
    }
}
