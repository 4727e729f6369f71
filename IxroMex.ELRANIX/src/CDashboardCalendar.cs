/*
 * Calendar data held as three independent lists: leave, training and public holidays. The
 * container does not relate the three lists to each other. All dates are strings, so any parsing
 * or comparison is left to whoever reads them.
 */
using System.Collections.Generic;

namespace IxroMex.ELRANIX
{
    public class CDashboardCalendar
    {
        public List<CDashboardCalendarLeave> leavelist { get; set; }
        public List<CDashboardCalendarTraining> traininglist { get; set; }
        public List<CDashboardCalendarPublicHoliday> publicholidaylist { get; set; }
    }

    /// <summary>
    /// One leave entry for one staff member. The start and end dates are kept as strings.
    /// </summary>
    public class CDashboardCalendarLeave
    {
        public string staffno { get; set; }
        public string staffname { get; set; }
        public string startdate { get; set; }
        public string enddate { get; set; }
        public string leavetype { get; set; }
        public string leavetypedesc { get; set; }
        /// <summary>
        /// status and isfullday are plain ints, and halfday is a string. This class does not limit
        /// them to any range.
        /// </summary>
        public int status { get; set; }
        public int isfullday { get; set; }
        public string halfday { get; set; }
    }

    /// <summary>
    /// One training entry for one staff member, shaped like a leave entry but with a training code
    /// and description instead of a leave type.
    /// </summary>
    public class CDashboardCalendarTraining
    {
        public string staffno { get; set; }
        public string staffname { get; set; }
        public string startdate { get; set; }
        public string enddate { get; set; }
        public string trainingcode { get; set; }
        public string trainingdesc { get; set; }
        public int status { get; set; }
    }

    /// <summary>
    /// One public holiday. It has both a holidaydescription and a publicholidaydesc, and
    /// holidaytype is an int that is not checked here.
    /// </summary>
    public class CDashboardCalendarPublicHoliday
    {
        public string holidaydate { get; set; }
        public string holidaydescription { get; set; }
        public string publicholidaydesc { get; set; }
        public int holidaytype { get; set; }
        public string holidayprofilecode { get; set; }
    }
    
}
