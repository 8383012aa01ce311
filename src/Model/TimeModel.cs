/*
 * Builds a new dictionary on each call that maps hour labels, one to six hours, to the matching
 * TimeValue members, so each caller gets its own copy to list or change.
 */
using System.Collections.Generic;
using TransCommand;

namespace TelroNor.Model
{
    public class TimeModel
    {
        public static Dictionary<string, TimeValue> GetTimes()
        {
            Dictionary<string, TimeValue> dicTimes = new Dictionary<string, TimeValue>()
            {
                {"1小时",TimeValue.OneTime},
                {"2小时",TimeValue.TwoTime},
                {"3小时",TimeValue.ThreeTime},
                {"4小时",TimeValue.FourTime},
                {"5小时",TimeValue.FiveTime},
                {"6小时",TimeValue.SixTime},
            };

            return dicTimes;
        }
    }
}
