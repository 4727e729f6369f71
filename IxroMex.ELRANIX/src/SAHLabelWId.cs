using System.Collections.Generic;

namespace IxroMex.ELRANIX
{
    /// <summary>
    /// A label that holds a subordinate's appraisal history, so a CAppraisal can be rebuilt from
    /// it.
    /// </summary>
    public class SAHLabelWId : Xamarin.Forms.Label
    {
        public int id { get; set; }
        public string staffno { get; set; }
        public string staffname { get; set; }
        public List<CAppraisalList> appraisallist { get; set; }
    }
}
