/*
 * Builds a fixed-height horizontal header bar with a back arrow, a centred title and a forward
 * arrow laid out in a three-column grid. Both arrows start hidden and the title starts empty, so
 * the bar shows nothing until code holding it sets the label text or makes an arrow visible
 * through the exposed properties.
 */
using Xamarin.Forms;

namespace IxroMex.ELRANIX
{
    public class PaginationStack : StackLayout
    {
        /// <summary>
        /// These properties point at the same instances placed in the grid during construction;
        /// assigning a new Image or Label later does not change what the grid displays.
        /// </summary>
        public Image hPreviousBtn { get; set; }
        public Label headerTitle { get; set; }
        public Image hNextBtn { get; set; }

        public PaginationStack() {

            Orientation = StackOrientation.Horizontal;
            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.Center;
            BackgroundColor = Color.Transparent;
            HeightRequest = 60;
            Padding = new Thickness(0, 0, 0, 0);

            // Star widths split the row 1:3:1, so a 300-unit-wide bar gives 60 units per arrow
            // column and 180 for the title.
            var historyHeaderGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    },
                RowDefinitions =
                    {
                        new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
                    }
            };


            // Hidden at start; the star-sized columns keep their share of the width, so the title
            // stays centred whether or not an arrow is shown.
            var arrow_previous = new Image()
            {
                Source = ImageSource.FromFile(main.arrow_previous),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Aspect = Aspect.AspectFit,
                Margin = new Thickness(5, 5, 0, 5),
                IsVisible = false
            };

            hPreviousBtn = arrow_previous;

            // No Text is assigned here, so the label renders empty until a caller sets
            // headerTitle.Text.
            var headerLabel = new Label
            {
                Margin = new Thickness(10, 0, 10, 0),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                FontSize = main.menu_font,
                TextColor = Color.Black,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };

            headerTitle = headerLabel;


            var arrow_next = new Image()
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Aspect = Aspect.AspectFit,
                Margin = new Thickness(5, 5),
                Source = ImageSource.FromFile(main.arrow_next),
                IsVisible = false
            };


            hNextBtn = arrow_next;


            // Adding through the properties keeps the grid's children identical to the objects
            // callers reach through those properties.
            historyHeaderGrid.Children.Add(hPreviousBtn, 0, 0);
            historyHeaderGrid.Children.Add(headerTitle, 1, 0);
            historyHeaderGrid.Children.Add(hNextBtn, 2, 0);

            Children.Add(historyHeaderGrid);

        }
    }
}
