/*
 * Returns the local time zone's UTC offset in minutes for a given time, adding the daylight saving
 * delta when that time is in daylight time.
 */
using System;

namespace StudioLineDB
{
    public class SLTimeUtils
    {
        public SLTimeUtils()
        {
        }

        public double GetUtcOffsetMinutes(DateTime tm)
        {
            double dDiffTime = 0.0;
            try
            {
                TimeZoneInfo local = TimeZoneInfo.Local;
                dDiffTime = local.BaseUtcOffset.TotalMinutes;

                var isDaylight = local.SupportsDaylightSavingTime && local.IsDaylightSavingTime(tm);
                if (isDaylight)
                {
                    var rules = local.GetAdjustmentRules();
                    foreach (var rule in rules)
                    {
                        // Each rule whose date range covers tm adds its delta: a base of 60 plus a
                        // 60-minute delta gives 120. On an exception, whatever was summed so far
                        // is returned.
                        if (rule.DateStart <= tm && rule.DateEnd >= tm)
                        {
                            dDiffTime += rule.DaylightDelta.TotalMinutes;
                        }
                    }
                }
            }
            catch (System.Exception)
            {
            }

            return dDiffTime;
        }
    }
}
