using System;

namespace IxroMex.ELRANIX
{
    /// <summary>
    /// One of my leave applications as listed, built from a CLeave with its dates parsed, so the
    /// list can be sorted by start date.
    /// </summary>
    public class CViewLeave
    {
        public DateTime stDate { get; set; }
        public DateTime edDate { get; set; }
        public string leavetypedesc { get; set; }
        public string description { get; set; }
        public string appstaffname { get; set; }
        public string appcomment { get; set; }
        public string halfdayleave { get; set; }
        public string halfdaytype { get; set; }
        public string duration { get; set; }
        public string status { get; set; }
        public string reason { get; set; }
    }
}
