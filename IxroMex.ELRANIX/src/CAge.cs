using System;

namespace IxroMex.ELRANIX
{
    /// <summary>
    /// The calendar age between a birth date and today, as whole years, then the months left,
    /// then the days left. Only the dates count, not the time of day.
    /// </summary>
    public class CAge
    {
        public int Years { get; private set; }
        public int Months { get; private set; }
        public int Days { get; private set; }

        public CAge(DateTime birthDate, DateTime today)
        {
            DateTime born = birthDate.Date;
            DateTime now = today.Date;

            // Whole months passed. When the day of the month is not reached yet, the last month
            // is not full. AddMonths stops at the last day of a shorter month, so a birthday on
            // the 31st counts from, say, the 29th of February, and the days left are counted from
            // there: born 31/01, today 01/03 gives 1 month and 1 day.
            int months = (now.Year - born.Year) * 12 + now.Month - born.Month;
            if (born.AddMonths(months) > now)
            {
                months--;
            }

            Years = months / 12;
            Months = months % 12;
            Days = (now - born.AddMonths(months)).Days;
        }
    }
}
