namespace IxroMex.ELRANIX
{
    /// <summary>
    /// A button with the id of its row, so a click handler can find the row's label.
    /// </summary>
    public class ButtonWId : Xamarin.Forms.Button
    {
        public int id { get; set; }
    }
}
