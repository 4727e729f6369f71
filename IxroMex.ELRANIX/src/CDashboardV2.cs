/*
 * Dashboard tile data: an id, a title, int arrays for the current and previous year, and
 * sub-items. Each sub-item carries a count, a url string and a data string.
 */
using System.Collections.Generic;

namespace IxroMex.ELRANIX
{
    public class CDashboard
    {
        public int id {get; set;}
        public int[] curr_year { get; set; }
        public int[] prev_year { get; set; }
        public string title { get; set; }
        public List<CDashboardSub> sublist { get; set; }        
    }

    public class CDashboardSub
    {
        public string subtitle { get; set; }
        public int count { get; set; }
        public string url { get; set; }
        public string data { get; set; }
    }
}
