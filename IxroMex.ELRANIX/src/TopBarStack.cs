/*
 * A white stack that fills the width, shown only in the iOS top row of MainContent.
 */
using Xamarin.Forms;

namespace IxroMex.ELRANIX
{
    public class TopBarStack : StackLayout
    {
        public TopBarStack()
        {
            BackgroundColor = Color.White;
            HorizontalOptions = LayoutOptions.FillAndExpand;
        }
    }
}
