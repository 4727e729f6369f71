/*
 * Marital status lookup row scoped by companyregno, with two descriptions and a code. The rest are
 * int fields, which are flags or counters, and this class does not limit them to 0 or 1.
 */
namespace IxroMex.ELRANIX
{
    public class CMaritalStatus
    {
        public string description { get; set; }
        public string descriptionMalay { get; set; }
        public string companyregno { get; set; }

        public string marriedcode { get; set; }

        public int tcwocmale { get; set; }

        public int tcwcmale { get; set; }

        public int tcwocfemale { get; set; }
        public int tcwcfemale { get; set; }
        public int issingle { get; set; }
        public int recruitmentrankorder { get; set; }
        public int ismarried { get; set; }
        public int isdivorcee { get; set; }
        public int iswidow { get; set; }
        public int iswidower { get; set; }
    }
}
