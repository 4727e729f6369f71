namespace IxroMex.ELRANIX.Custom_Renderers
{
    /// <summary>
    /// A check box that carries the number of the row it belongs to.
    /// </summary>
    public class Checkbox : XLabs.Forms.Controls.CheckBox
    {
        public int id { get; set; }
    }
}
