/*
 * Supplies reference dates for consumption views from the UTC clock, lagging behind today, unless
 * CurrentDay has been set. Once it is set, that single stored value is returned by CurrentDay,
 * CurrentMonth and CurrentYear alike, and each Previous property steps back from whichever value
 * is in effect.
 */
using System;

namespace Dinghy.Common
{
    public static class DateTimeHelper
    {
        private static DateTime? _currentDay;
        private static DateTime _currentMonth;

        public static DateTime CurrentDay
        {
            get
            {
                if (_currentDay != null)
                {
                    return (DateTime)_currentDay;
                }
                // Hours 0 through 13 UTC give two days back and hour 14 onward gives one day back,
                // with the time of day kept. At 10:00 UTC the result is the day before yesterday;
                // at 14:00 it is yesterday.
                if (DateTime.UtcNow.Hour <= 13)
                {
                    return DateTime.UtcNow.AddDays(-2);
                }
                return DateTime.UtcNow.AddDays(-1);
            }
            set => _currentDay = value;
        }

        public static DateTime PreviousDay => CurrentDay.AddDays(-1);

        public static DateTime CurrentMonth
        {
            get
            {
                if (_currentDay != null)
                {
                    return (DateTime)_currentDay;
                }
                // Days 1 to 3 give a date one month earlier; from the 4th on, now is returned.
                if (DateTime.UtcNow.Day <= 3)
                {
                    return DateTime.UtcNow.AddMonths(-1);
                }
                return DateTime.UtcNow;
            }
            set => _currentMonth = value;
        }

        public static DateTime PreviousMonth => CurrentMonth.AddMonths(-1);

        public static DateTime CurrentYear
        {
            get
            {
                if (_currentDay != null)
                {
                    return (DateTime)_currentDay;
                }
                var today = DateTime.UtcNow;
                // Only the first of January maps to the previous year.
                if (today.Month == 1 && today.Day == 1)
                {
                    return today.AddYears(-1);
                }
                return today;
            }
        }

        public static DateTime PreviousYear => CurrentYear.AddYears(-1);
    }
}
