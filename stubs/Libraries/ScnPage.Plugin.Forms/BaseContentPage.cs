// Stand-in for ScnPage.Plugin.Forms: the base page of the side-menu pages, whose content is one
// vertical stack the app fills.
using Xamarin.Forms;

namespace ScnPage.Plugin.Forms
{
    public class BaseContentPage : ContentPage
    {
        public BaseContentPage()
        {
            ContentLayout = new StackLayout { Spacing = 0, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand };
            Content = ContentLayout;
        }

        /// <summary>The page's main vertical stack: the app adds its header, content and footer here.</summary>
        public StackLayout ContentLayout { get; }
    }
}
