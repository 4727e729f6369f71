using Xamarin.Forms;

namespace IxroMex.ELRANIX.Custom_Renderers
{
    /// <summary>
    /// The app's own image button; Approval.cs names it so that it is not taken for the Forms one.
    /// </summary>
    public class ImageButton : Image
    {
    }
}
