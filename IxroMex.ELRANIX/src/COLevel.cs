namespace IxroMex.ELRANIX
{
    /// <summary>
    /// Organisation level code paired with its name.
    /// </summary>
    public class COLevel
    {
        public string olevelcode { get; set; }
        public string olevelname { get; set; }
    }
}
