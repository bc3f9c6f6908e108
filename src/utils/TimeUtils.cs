/*
 * Provides the current UTC time as milliseconds or whole days since the Unix epoch, and turns a
 * past millisecond timestamp into a short age string.
 */
using System;

namespace chat.utils
{
    public class TimeUtils
    {
        public TimeUtils()
        {
        }

        public static long GetTimestampinMS()
        {
            // Unix timestamp is seconds past epoch
            DateTime origin = new DateTime(1970, 1, 1);
            // Subtracting DateTime values ignores their Kind, so the unspecified-kind origin acts
            // as UTC midnight at the epoch.
            long timestampInMs = (long)(DateTime.UtcNow - origin).TotalMilliseconds;
            return timestampInMs;
        }

        public static int GetDayTimestamp()
        {
            DateTime origin = new DateTime(1970, 1, 1);
            // Days counts whole days only, so the value changes at UTC midnight.
            int timestampInDay = (DateTime.UtcNow - origin).Days;
            return timestampInDay;
        }

        public static string TimestampToFormattedString(long timestamp)
        {
            int secondsPassed = (int)((GetTimestampinMS() - timestamp) / 1000);
            int hourPassed = secondsPassed / 3600;
            secondsPassed %= 3600;
            int minutesPassed = secondsPassed / 60;
            secondsPassed %= 60;

            // Only the largest non-zero unit is shown: 5400 s gives "1 h" and 90 s gives "1 m". A
            // future timestamp gives negative counts, which fall through to the seconds branch.
            if (hourPassed > 0)
                return $"{hourPassed} h";
            else if (minutesPassed > 0)
                return $"{minutesPassed} m";
            else
                return $"{secondsPassed} s";
        }
    }
}
