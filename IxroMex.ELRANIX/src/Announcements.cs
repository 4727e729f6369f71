/*
 * Builds a list page from the announcements passed in. A fixed heading block (image, red title and
 * separator) sits above a scrollable grid, and each announcement fills three rows in a row: title,
 * description and an empty spacer. The whole page is built once in the constructor.
 */
using System.Collections.Generic;

using Xamarin.Forms;

namespace IxroMex.ELRANIX
{
    public class Announcements : ContentPage
    {
        private List<CAnnouncements> cannouncements { get; set; }
        public Announcements(List<CAnnouncements> lst)
        {
            Title = main.pageTitle;

            BackgroundColor = Color.White;

            Label Lcataction = new Label
            {
                FontSize = 22,
                Text = "Announcements",
                TextColor = Color.Red,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
            };

            Image Iann = new Image { Aspect = Aspect.AspectFit };
            Iann.Source = ImageSource.FromFile("announcement.png");

            BoxView seperatorView = new BoxView()
            {
                HeightRequest = 1,
                WidthRequest = 360,
                Color = main.separatorColor,
            };

            // Both star columns split the width, but children are only placed in column 0.
            Grid grid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                ColumnDefinitions =
                            {
                          new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)},
                          new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)},
                          
                        },
                RowDefinitions =
                            {
                                new RowDefinition {Height = new GridLength(1,GridUnitType.Auto)}
                            }
            };

            // r1 is the 1-based row where the current announcement starts, and x1 counts the rows
            // placed so far plus one. y1 runs from r1 to r1 + 2, and each label goes in row y1 -
            // 1. For example, the first announcement uses rows 0, 1 and 2. x1 is then 4, so the
            // second one starts at r1 = 4 and uses rows 3, 4 and 5.
            int y1 = 1;
            int x1 = 1, r1 = 1;

            foreach (CAnnouncements cann in lst)
            {
                y1 = r1;

                // The offset from r1 picks the label: r1 gives the title (height 20), r1 + 1 the
                // description (height 60), and r1 + 2 a blank spacer (height 10).
                for (; y1 <= (r1 + 2); y1++)
                {
                    if (y1 == r1)
                    {
                        Label LannTitle = new Label
                        {
                            Text = cann.ann_title,
                            HeightRequest = 20,
                            TextColor = Color.Black,
                            HorizontalTextAlignment = TextAlignment.Start,
                            VerticalTextAlignment = TextAlignment.Start,
                            Margin = new Thickness(10, 0, 10, 0),
                        };

                        grid.Children.Add(LannTitle, 0, y1 - 1);
                    }
                    else if (y1 == (r1 + 1))
                    {
                        Label LannDesc = new Label
                        {
                            Text = cann.ann_desc,
                            HeightRequest = 60,
                            TextColor = Color.Black,
                            HorizontalTextAlignment = TextAlignment.Start,
                            VerticalTextAlignment = TextAlignment.Start,
                            Margin = new Thickness(10, 0, 10, 0),
                        };

                        grid.Children.Add(LannDesc, 0, y1 - 1);

                    }
                    else
                    {
                        Label Lann = new Label
                        {
                            Text = "",
                            HeightRequest = 10,
                            TextColor = Color.Black,
                            HorizontalTextAlignment = TextAlignment.Start,
                            VerticalTextAlignment = TextAlignment.Start,
                            Margin = new Thickness(10, 0, 10, 0),
                        };

                        grid.Children.Add(Lann, 0, y1 - 1);
                    }

                    x1++;
                }

                // x1 moved forward three times in the inner loop, so the next block starts right
                // after this one. An empty list adds no rows, leaving only the heading.
                r1 = x1;
            }

            // StackLayout
            var stack = new StackLayout
            {
                Children = {
                            Iann,
                            Lcataction,
                            seperatorView
                }
            };

            var stack1 = new StackLayout
            {

                Children = {
                    grid
                }
            };

            //ScrollView
            var scroll0 = new ScrollView
            {
                Content = stack1
            };

            // The heading stays fixed above the scroll view, so only the grid scrolls.
            var pageStack = new StackLayout
            {
                Children = {stack,scroll0}
            };

            Content = pageStack;
        }
    }
}
