namespace IxroMex.ELRANIX
{
    /// <summary>
    /// The signed request for a document download. It is flat, with the file name in place of an
    /// input dictionary.
    /// </summary>
    public class PostReqObj
    {
        public string action_name { get; set; }
        public string tokenid { get; set; }
        public string access_key_id { get; set; }
        public string timestamp { get; set; }
        public string signature { get; set; }
        public string filename { get; set; }
    }
}
