/*
 * Holds one staff profile as public settable properties with no behaviour of their own. The fields
 * are grouped as identity, contact numbers, the home address block, work placement across seven
 * organisation levels, and a last block of personal and second-address details. Everything is a
 * string except gender, so tests on other fields compare text.
 */
namespace IxroMex.ELRANIX
{
    /// <summary>
    /// A staff profile, every field a string except gender. address is not sent by the server;
    /// the pages join address1 to address3 into it.
    /// </summary>
    public class CProfile
    {
        public string staffno { get; set; }
        public string staffname { get; set; }
        public string photourl { get; set; }
        /// <summary>
        /// 1 is male, anything else female.
        /// </summary>
        public int gender { get; set; }
        /// <summary>
        /// This is the text shown for gender. Nothing here keeps it in step with the gender code.
        /// </summary>
        public string genderdesc { get; set; }

        public string icnew { get; set; }
        public string icold { get; set; }
        public string email { get; set; }
        public string officeno { get; set; }
        public string extno { get; set; }
        public string officephone { get; set; }
        public string homephone { get; set; }
        public string handphone { get; set; }

        public string address { get; set; }
        public string address1 { get; set; }
        public string address2 { get; set; }
        public string address3 { get; set; }
        public string postcode { get; set; }
        public string city { get; set; }
        public string statedesc { get; set; }
        public string countrydesc { get; set; }

        public string position { get; set; }
        public string job { get; set; }
        public string locationdesc { get; set; }
        /// <summary>
        /// Seven level codes are followed by seven names with the same numbers, so olevel3 goes
        /// with olevel3name. COLevel has the same code-and-name shape for a single level.
        /// </summary>
        public string olevel1 { get; set; }
        public string olevel2 { get; set; }
        public string olevel3 { get; set; }
        public string olevel4 { get; set; }
        public string olevel5 { get; set; }
        public string olevel6 { get; set; }
        public string olevel7 { get; set; }
        public string olevel1name { get; set; }
        public string olevel2name { get; set; }
        public string olevel3name { get; set; }
        public string olevel4name { get; set; }
        public string olevel5name { get; set; }
        public string olevel6name { get; set; }
        public string olevel7name { get; set; }

        // Not shown anywhere; the profile update sends these back as they came.
        public string height { get; set; }
        public string weight { get; set; }
        public string maritalstatus { get; set; }
        public string religion { get; set; }
        public string race { get; set; }
        public string bloodtype { get; set; }
        public string salutationcode { get; set; }
        /// <summary>
        /// The m-prefixed block has the same shape as the address fields above. Its state and
        /// country have no desc suffix, unlike statedesc and countrydesc, so the two blocks are not
        /// interchangeable when copied.
        /// </summary>
        public string maddress1 { get; set; }
        public string maddress2 { get; set; }
        public string maddress3 { get; set; }
        public string mpostcode { get; set; }
        public string mcity { get; set; }
        public string mstate { get; set; }
        public string mcountry { get; set; }
        public string mhomephone { get; set; }
    }
}
