namespace IxroMex.ELRANIX
{
    /// <summary>
    /// A label that holds a clinic's data, so the chosen clinic can be read back from it.
    /// </summary>
    public class ClinicLabelWId : Xamarin.Forms.Label
    {
        public int id { get; set; }
        public string clinicid { get; set; }
        public string cliniccode { get; set; }
        public string clinicname { get; set; }
        public string address { get; set; }
        public string clinicphone { get; set; }
    }
}
