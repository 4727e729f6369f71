using System.Collections.Generic;

namespace IxroMex.ELRANIX
{
    /// <summary>
    /// One leave row. The same class is filled from the entitlement list, the leave types of
    /// compose_leave, the applications to approve and my own applications, so each payload only
    /// sets some of these. Dates stay strings in dd/MM/yyyy.
    /// </summary>
    public class CLeave
    {
        public string leaveno { get; set; }
        public string staffno { get; set; }
        public string staffname { get; set; }
        public string appstaffno { get; set; }
        public string appstaffname { get; set; }

        public string leavetype { get; set; }
        public string leavetypecode { get; set; }
        public string leavetypedesc { get; set; }
        public string description { get; set; }
        public string mobiledescription { get; set; }

        public string startdate1 { get; set; }
        public string enddate1 { get; set; }
        public string halfdayleave { get; set; }
        public string halfdaytype { get; set; }
        public string duration { get; set; }

        public string status { get; set; }
        public int appstatus { get; set; }
        public string reason { get; set; }
        public string appcomment { get; set; }
        public string filename { get; set; }
        public string contenttype { get; set; }

        /// <summary>
        /// Dates of an application to approve; the keys hold "start", "end" or "halfdaytype".
        /// </summary>
        public Dictionary<string, string> leave { get; set; }

        /// <summary>
        /// A number in the JSON; kept as its text since it is only shown.
        /// </summary>
        public string balance { get; set; }
        public int showbalance { get; set; }

        /// <summary>
        /// 0 means the type is for everyone.
        /// </summary>
        public int gender { get; set; }
        /// <summary>
        /// 0 means the type is offered.
        /// </summary>
        public int accesscontrol { get; set; }
        /// <summary>
        /// Empty means every staff type.
        /// </summary>
        public List<string> stafftypelist { get; set; }

        public int hidereason { get; set; }
        public int attachmentmandatory { get; set; }
        public int reasoncompulsory { get; set; }
        public int showattachment { get; set; }
        public bool halfdayaccess { get; set; }

        public int issick { get; set; }
        public int illnessmandatory { get; set; }
        public int isbackuppersonmandatory { get; set; }
        public int oworkmandatory { get; set; }
        public int showmedicalchitno { get; set; }
    }
}
