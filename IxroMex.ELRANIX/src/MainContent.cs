/*
 * Lays out a page as a one-column grid: a header bar, a white expanding area that wraps a
 * fixed-height horizontal content stack, and a footer bar, each in its own row. On iOS an extra
 * top row holding a TopBarStack comes first, so every other child moves down one row. Colors and
 * bar heights are read from static members of main.
 */
using Xamarin.Forms;

namespace IxroMex.ELRANIX
{
    public class MainContent : Grid
    {
        public MainContent()
        {

            var headerBar = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = main.headerBarColor,
                HeightRequest = main.headerfooterBarHeight,
                Padding = new Thickness(0, 0, 0, 0)
            };

            var contentStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Color.White,
                HeightRequest = main.contentStackHeight,
                Padding = new Thickness(0, 0, 0, 0)
            };

            var bottomcontentStack = new StackLayout
            {
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(0, 0, 0, 0),
                Children = { contentStack }

            };

            var bottomBar = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.End,
                BackgroundColor = main.headerBarColor,
                HeightRequest = main.headerfooterBarHeight,
                Padding = new Thickness(0, 0, 0, 0)

            };

            // Zero spacing lets the bars and the content area touch, with no gaps between rows.
            this.ColumnSpacing = 0;
            this.RowSpacing = 0;

            // This check must agree with the one below, because the extra row added here is what
            // gives the iOS children rows 0 to 3.
            if (Device.RuntimePlatform == "iOS")
            {
                this.RowDefinitions.Add(new RowDefinition { Height = new GridLength(main.TopBarHeight, GridUnitType.Absolute) });
            }

            this.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) });
            // The header and footer rows are fixed at 40 units, and this star row takes all the
            // height that is left.
            this.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            this.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) });

            var TopStack = new TopBarStack();

            // TopBarStack
            if (Device.RuntimePlatform == "iOS")
            {
                this.Children.Add(TopStack, 0, 0);
                this.Children.Add(headerBar, 0, 1);
                this.Children.Add(bottomcontentStack, 0, 2);
                this.Children.Add(bottomBar, 0, 3);
            }
            else
            {
                this.Children.Add(headerBar, 0, 0);
                this.Children.Add(bottomcontentStack, 0, 1);
                this.Children.Add(bottomBar, 0, 2);
            }

        }
    }
}
