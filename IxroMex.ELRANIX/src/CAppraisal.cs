/*
 * A CAppraisal is one staff member with a list of yearly appraisal entries, and each entry holds
 * score rows. Year is an int on an entry but a string on a score row.
 */
using System.Collections.Generic;

namespace IxroMex.ELRANIX
{
    public class CAppraisal
    {
        /// <summary>
        /// Static, so one value is shared by every CAppraisal rather than kept per object.
        /// </summary>
        public static int index;
        public string staffno { get; set; }
        public string staffname { get; set; }
        public List<CAppraisalList> appraisallist { get; set; }
    }

    public class CAppraisalList
    {
        public int year { get; set; }
        public List<CAppraisalScoreList> scorelist { get; set; }
    }

    public class CAppraisalScoreList
    {
        public string year { get; set; }
        public string score { get; set; }
        public string rating { get; set; }
    }   
}
