/*
 * Builds a page that shows a two-column table of leave codes and their descriptions, taken from
 * the fixed legendList dictionary. The constructor does all the work. It makes a header row of two
 * framed labels, then adds one row of code and description labels for each dictionary entry. It
 * places the table in a scroll view under a header bar and a title row, and layers all of it over
 * a full-size background image. Colors, the page title and the background image are read from
 * main, and displayCLeave only shows an alert with the text it is given.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;

namespace IxroMex.ELRANIX
{
	public class LeaveTypeLegend : ContentPage
	{
		public string leaveType { get; set; }
		public string leaveDesc { get; set; }
		public int balance { get; set; }

        /// <summary>
        /// Maps each leave code to the description shown beside it. Each entry becomes one table
        /// row, so adding an entry here adds a row with no other change. The initializer calls Add,
        /// so a duplicate code throws when the page is constructed.
        /// </summary>
        Dictionary<string, string> legendList = new Dictionary<string, string>
        {
            {"CR", "Cuti Rehat" },
            {"CS", "Cuti Sakit" },
            {"CG", "Cuti Gantian" },
            {"CTG", "Cuti Tanpa Gaji" },
            {"CK", "Cuti Kecemasan" },
            {"CB", "Cuti Bersalin" },
        };

		public LeaveTypeLegend()
		{
            // The title is read once here, so a later change to main.pageTitle does not update a
            // page that already exists.
            Title = main.pageTitle;

            // This sets the back button text that iOS shows on pages pushed on top of this one.
            if (Device.RuntimePlatform == "iOS")
                NavigationPage.SetBackButtonTitle(this, "Back");

			BackgroundColor = Color.White;

            var grid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
            };

            // The star widths split the grid 1:2 with this second definition, so on a grid 360
            // units wide the code column gets 120 and the description column gets 240.
            grid.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(1, GridUnitType.Star),
            });

            grid.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(2, GridUnitType.Star),
            });

            // Only row 0, the header, has a definition, fixed at 50 units. The data rows placed in
            // the loop have no RowDefinition of their own.
            grid.RowDefinitions.Add(new RowDefinition
            {
                Height = new GridLength(50, GridUnitType.Absolute)
            });

            grid.BackgroundColor = main.gridBackgroundColor;

            var labelCode = new Label
            {
                FontSize = 18,
                Text = "Code",
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };

            // The left margin of 10, matched by the right margin on labelDescFrame, keeps the
            // header frames off the screen edges, because ColumnSpacing is 0.
            var labelCodeFrame = new FreshEssentials.AdvancedFrame
            {
                WidthRequest = 100,
                Corners = FreshEssentials.RoundedCorners.All,
                CornerRadius = 20,
                OutlineColor = Color.White,
                BackgroundColor = main.darkGreyColor,
                Content = labelCode,
                Margin = new Thickness(10, 0, 0, 0)
            };

            var labelDesc = new Label
            {
                FontSize = 18,
                Text = "Description",
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };

            var labelDescFrame = new FreshEssentials.AdvancedFrame
            {
                WidthRequest = 100,
                Corners = FreshEssentials.RoundedCorners.All,
                CornerRadius = 20,
                OutlineColor = Color.White,
                BackgroundColor = main.darkGreyColor,
                Content = labelDesc,
                Margin = new Thickness(0, 0, 10, 0)
            };

            var labelReference = new Label{
                FontSize = 22,
                Text = "Leave",
                TextColor = Color.White,
                HeightRequest = 50,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };

            var iconLogoELRANIX = new Image
            {
                Aspect = Aspect.AspectFit,
                Source = ImageSource.FromFile("leavelogoicon.png"),
            };

            var imgTitleLeave = new Image
            {
                Aspect = Aspect.AspectFit,
                Source = ImageSource.FromFile("leavemenutitle6.png"),
            };

            var labelScreenTitle = new Label
            {
                FontSize = 22,
                Text = "Leave References",
                TextColor = Color.Black,
                HeightRequest = 40,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold
            };

            var topSeparator = new BoxView
            {
                HeightRequest = 1,
                WidthRequest = 360,
                Color = main.separatorColor
            };

            // The header frames go in row 0, with the code header in column 0 and the description
            // header in column 1.
            grid.Children.Add(labelCodeFrame, 0, 0);
            grid.Children.Add(labelDescFrame, 1, 0);

            // Counting starts at 1 because row 0 holds the header frames, so the six entries fill
            // rows 1 to 6.
            var count = 1;

            // Each pass adds the code in column 0 and its description in column 1 of the same row,
            // then moves to the next row.
            foreach (var leave in legendList){

                var leaveCode = new Label
                {
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Text = leave.Key,
                    TextColor = Color.Black,
                    BackgroundColor = main.gridBackgroundColor,
                    Margin = new Thickness(20, 5, 20, 0)
                };

                // The row index comes from count, so the code and description labels of one entry
                // always share a row.
                grid.Children.Add(leaveCode, 0, count);

                var resultLabel = new Label
                {
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Start,
                    Text = leave.Value,
                    TextColor = Color.Black,
                    BackgroundColor = main.gridBackgroundColor,
                    Margin = new Thickness(20, 5, 20, 0)
                };

                grid.Children.Add(resultLabel, 1, count);

                count++;
            }

            // The grid is wrapped in a stack layout so that the scroll view has a single child to
            // measure.
            StackLayout StackLayoutMain = new StackLayout{
                Children =
                {
                    grid,
                }
            };

            // The scroll view lets the table scroll when its rows are taller than the space left
            // under the header bar and title row.
            var scrollView = new ScrollView
            {
                Content = StackLayoutMain
            };

            // Stacks the header bar, the title row, the separator and the scrollable table from
            // top to bottom.
            StackLayout stackLayoutContent = new StackLayout {
                Children =
                {
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        BackgroundColor = main.headerBarColor,
                        HeightRequest = 60,
                        Padding = new Thickness(10, 0, 0, 0),
                        Children =
                        {
                            iconLogoELRANIX,
                            labelReference
                        }
                    },
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Padding = new Thickness(10, 0, 0, 0),
                        Children =
                        {
                            imgTitleLeave,
                            labelScreenTitle
                        }
                    },
                    topSeparator,
                    scrollView
                }
            };

            var contentGrid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                Children =
                {
                    stackLayoutContent
                }
            };

            // AspectFill covers the whole area and crops the image where needed to keep its
            // proportions.
            var imgBackground = new Image
            {
                Source = main.contentBgImage,
                Aspect = Aspect.AspectFill
            };

            // Both children are pinned at the origin and sized to the parent's full width and
            // height, so the content grid lies exactly over the background. The image is added
            // first, so it is drawn underneath the content.
            var relativeLayout = new RelativeLayout();
            relativeLayout.Children.Add(imgBackground,
                                        Constraint.Constant(0),
                                        Constraint.Constant(0),
                                        Constraint.RelativeToParent((parent) =>
                                        {
                                            return parent.Width;
                                        }),
                                        Constraint.RelativeToParent((parent) =>
                                        {
                                            return parent.Height;
                                        }));

            relativeLayout.Children.Add(contentGrid,
                                        Constraint.Constant(0),
                                        Constraint.Constant(0),
                                        Constraint.RelativeToParent((parent) =>
                                        {
                                            return parent.Width;
                                        }),
                                        Constraint.RelativeToParent((parent) =>
                                        {
                                            return parent.Height;
                                        }));

            Content = relativeLayout;
		}

        /// <summary>
        /// Shows a modal alert titled Bla, with c as the message and one OK button. Because the
        /// method is async void, it returns before the alert is dismissed and gives callers no task
        /// to await.
        /// </summary>
        public async void displayCLeave(String c){
            await DisplayAlert("Bla", c, "OK");
        }
	}
}
