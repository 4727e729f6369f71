/*
 * Flat clinic record. Every field is a string, including clinicid and postcode, so nothing here
 * checks their format or converts them.
 */
namespace IxroMex.ELRANIX
{
    public class CClinic
    {
        public string clinicid { get; set; }
        public string cliniccode { get; set; }
        public string clinicname { get; set; }
        public string address { get; set; }
        public string postcode { get; set; }
        public string city { get; set; }
        public string state { get; set; }
        public string country { get; set; }
        public string clinicphone { get; set; }
    }
}
