namespace IxroMex.ELRANIX
{
    /// <summary>
    /// A grid with the id of its row, so a tap handler can find the row's label.
    /// </summary>
    public class GridWId : Xamarin.Forms.Grid
    {
        public int id { get; set; }
    }
}
