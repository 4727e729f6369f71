using System.Collections.Generic;

namespace IxroMex.ELRANIX
{
    /// <summary>
    /// One signed request to the HR portal. The fields go out under exactly these names, and
    /// input carries the action's own values.
    /// </summary>
    public class Parameter
    {
        public string action_name { get; set; }
        public string tokenid { get; set; }
        public string access_key_id { get; set; }
        public string timestamp { get; set; }
        public string signature { get; set; }
        public Dictionary<string, object> input { get; set; }
    }

    /// <summary>
    /// The same request as Parameter, used for the bulk approval.
    /// </summary>
    public class Parameter2 : Parameter
    {
    }
}
