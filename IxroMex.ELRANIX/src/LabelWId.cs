namespace IxroMex.ELRANIX
{
    /// <summary>
    /// A label that holds a leave application's staff, date, type and duration text, so a tap
    /// handler can find the application again.
    /// </summary>
    public class LabelWId : Xamarin.Forms.Label
    {
        public int id { get; set; }
        public string staffno { get; set; }
        public string staffname { get; set; }
        public string leaveDate { get; set; }
        public string leaveType { get; set; }
        public string duration { get; set; }
    }
}
