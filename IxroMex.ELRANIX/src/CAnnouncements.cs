/*
 * Two announcement shapes with matching fields. CAnnouncements only holds data.
 * LabelAnnouncementsWId is a Xamarin.Forms Label that carries one announcement's fields and an
 * extra id, so a label on screen holds its own record. The label has no ann_typedesc.
 */
namespace IxroMex.ELRANIX
{
    public class CAnnouncements
    {
        public int ann_no { get; set; }
        public string ann_title { get; set; }
        public string ann_desc { get; set; }
        public string ann_typedesc { get; set; }
        public string ann_startdate { get; set; }
        public string ann_validdate { get; set; }
        public string ann_filename { get; set; }
        public string ann_contenttype { get; set; }
        public int ann_hasread { get; set; }
    }

    public class LabelAnnouncementsWId : Xamarin.Forms.Label
    {
        public int id { get; set; }
        public int ann_no { get; set; }
        public string ann_title { get; set; }
        public string ann_desc { get; set; }
        public string ann_startdate { get; set; }
        public string  ann_validdate { get; set; }
        public string ann_filename { get; set; }
        public string ann_contenttype { get; set; }
        public int ann_hasread { get; set; }
    }
}
