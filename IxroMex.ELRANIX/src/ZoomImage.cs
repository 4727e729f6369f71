using Xamarin.Forms;

namespace IxroMex.ELRANIX
{
    /// <summary>
    /// An attachment picture that the user can zoom into.
    /// </summary>
    public class ZoomImage : Image
    {
    }
}
