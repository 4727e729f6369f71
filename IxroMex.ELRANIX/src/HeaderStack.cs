/*
 * Builds the header bar once, in the constructor: a horizontal StackLayout holding a single-row
 * grid with three star columns in a 1:3:1 ratio. The back image sits on the left, the title in the
 * centre and the menu image on the right. The colour, height, image files, title text and font
 * size are read from static members of main at construction time, so later changes to those
 * members do not reach a bar that already exists.
 */
using Xamarin.Forms;

namespace IxroMex.ELRANIX
{
    /// <summary>
    /// The blue bar at the top of every page: the back arrow, the page title and the menu icon.
    /// Pages attach their own taps to hBackMenu and hSideMenu and set headerTitle's text. The home
    /// page (currentPageName 1) has nowhere to go back to, so its arrow is hidden.
    /// </summary>
    public class HeaderStack : StackLayout
    {
        /// <summary>
        /// These properties are public and settable. A page that replaces one of them changes only
        /// the property: the view already added to the grid stays on screen.
        /// </summary>
        public Image hSideMenu { get; set; }
        public Image hBackMenu { get; set; }
        public Label headerTitle { get; set; }

        public HeaderStack(int currentPageName, bool option = false, Page page = null)
        {
            Orientation = StackOrientation.Horizontal;
            HorizontalOptions = LayoutOptions.FillAndExpand;
            BackgroundColor = main.headerBarColor;
            HeightRequest = main.headerfooterBarHeight;
            // With zero padding, the grid and its margins alone decide the spacing.
            Padding = new Thickness(0, 0, 0, 0);

            // The star widths split the width into fifths. On a 360-wide bar the columns come out
            // at 72, 216 and 72, so the title stays centred whether or not the side images show.
            var headerGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    }
            };

            // The arrow is shown for any value other than (int)MenuEnum.PageHome, including 2, 3
            // or a number outside the enum. When it is hidden, its star column still takes its
            // fifth of the width, so the title does not shift.
            hBackMenu = new Image
            {
                Source = ImageSource.FromFile(main.backImage),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Aspect = Aspect.AspectFit,
                Margin = new Thickness(10, 5, 0, 5),
                IsVisible = currentPageName != (int)MenuEnum.PageHome
            };

            // The text is copied from main.pageTitle when the bar is built. A page that needs
            // another title sets headerTitle.Text afterwards.
            headerTitle = new Label
            {
                Text = main.pageTitle,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                FontSize = main.menu_font,
                TextColor = Color.White,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };

            hSideMenu = new Image
            {
                Source = ImageSource.FromFile(main.menuImage),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Aspect = Aspect.AspectFit,
                Margin = new Thickness(0, 5, 10, 5)
            };

            // Children.Add takes the column and then the row, so the three views land in columns
            // 0, 1 and 2 of row 0.
            headerGrid.Children.Add(hBackMenu, 0, 0);
            headerGrid.Children.Add(headerTitle, 1, 0);
            headerGrid.Children.Add(hSideMenu, 2, 0);

            Children.Add(headerGrid);
        }
    }
}
