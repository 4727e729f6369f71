/*
 * Extends Xamarin.Forms.Label with plain auto-properties rather than bindable properties, so
 * setting them changes neither the shown Text nor any binding. The code that builds the label must
 * copy each field from the profile by hand, and the code that reads them back gets only what was
 * copied.
 */
namespace IxroMex.ELRANIX
{
    /// <summary>
    /// A label that holds a copy of a staff profile from the search results, so a tap handler can
    /// find the person again.
    /// </summary>
    public class ProfileLabelWId : Xamarin.Forms.Label
    {
        /// <summary>
        /// Until set, id and gender stay 0 and every string property stays null, so a reader cannot
        /// tell an unset label from one copied from an empty record.
        /// </summary>
        public int id { get; set; }
        public string staffno { get; set; }
        public string staffname { get; set; }
        public string photourl { get; set; }
        public int gender { get; set; }
        public string genderdesc { get; set; }
        public string icnew { get; set; }
        public string icold { get; set; }
        public string email { get; set; }
        public string officeno { get; set; }
        public string extno { get; set; }
        public string officephone { get; set; }
        public string homephone { get; set; }
        public string handphone { get; set; }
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
        /// The seven numbered olevel properties pair by number with olevel1name to olevel7name
        /// further down.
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
    }
}
