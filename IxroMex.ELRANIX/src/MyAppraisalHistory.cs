/*
 * Builds a Xamarin.Forms page that shows appraisal history as a table with a Year column, an
 * optional Score column and an Overall Rating column. The constructor gathers every appraisal list
 * from the CAppraisal objects it is given, sorts them newest year first, and adds one grid row for
 * each score entry that is not entirely zero. The column count comes from main.showAppraisalScore,
 * which is read both for the header grid and for every row, so the columns line up. Colours, the
 * title and the background image come from static members of main.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using FreshEssentials;
using Xamarin.Forms;

namespace IxroMex.ELRANIX
{
    /// <summary>
    /// The whole layout is built once in the constructor, so changing capplist later does not
    /// update the rows on screen.
    /// </summary>
    public class MyAppraisalHistory : ContentPage
    {
        List<CAppraisal> l { get; set; }

        /// <summary>
        /// Holds the flattened appraisal lists from every element of the constructor argument,
        /// refilled each time the constructor runs.
        /// </summary>
        List<CAppraisalList> capplist { get; set; }
        
        public int currentYear { get; set; }

        public StackLayout masterStack { get; set; }

        public MyAppraisalHistory(List<CAppraisal> lst)
        {
           
            this.Title = main.pageTitle;
            // On iOS this sets the back button text that pages pushed on top of this one will
            // show.
            if (Device.RuntimePlatform == "iOS")
            {
                NavigationPage.SetBackButtonTitle(this, "Back");
            }

            this.BackgroundColor = Color.White;
           
            Label lblPageTile = new Label()
            {
                FontSize = 22,
                Text = "Appraisal",
                TextColor = Color.White,
                HeightRequest = 50,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };

            Image imgAppraisalMenuIcon = new Image()
            {
                Aspect = Aspect.AspectFit
            };
            imgAppraisalMenuIcon.Source = ImageSource.FromFile("appraisallogoicon.png");

            Image imgAppraisalTitle = new Image()
            {
                Aspect = Aspect.AspectFit,
                Source = ImageSource.FromFile("appraisalmenutitle1.png")
            };

            Label lblGoalHist = new Label()
            {
                FontSize = 22,
                Text = "My Appraisal History",
                TextColor = Color.Black,
                HeightRequest = 40,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };
            // Bold is set after the initializer, but the effect is the same as setting it inside
            // it.
            lblGoalHist.FontAttributes = FontAttributes.Bold;

            BoxView HeaderSeparator = new BoxView
            {
                HeightRequest = 1,
                WidthRequest = 360,
                Color = main.separatorColor
            };

            Grid SummaryHeaderGrid = new Grid()
            {
                ColumnSpacing = 0,
                RowSpacing = 0
            };

            // With score off the grid has two equal star columns, and with score on it has three;
            // each one gets the same share of the width.
            SummaryHeaderGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            SummaryHeaderGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            if (main.showAppraisalScore) { SummaryHeaderGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) }); }

            // This is the only row, so its star weight has no other rows to be compared with.
            SummaryHeaderGrid.RowDefinitions.Add(new RowDefinition() { Height = new  GridLength (50,GridUnitType.Star) });


            Label lblYr = new Label()
            {
                FontSize = 18,
                Text = "Year",
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };

            // Header cells pair a dark background with white text; every header cell uses the same
            // settings so the column headings look the same.
            AdvancedFrame Yr = new AdvancedFrame()
            {
                BackgroundColor = Color.FromHex("2a2a2b"),
                Content = lblYr,
                Margin = new Thickness(0, 0, 0, 0),
            };

            Label lblScr = new Label()
            {
                FontSize = 18,
                Text = "Score",
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };

            AdvancedFrame Scr = new AdvancedFrame()
            {
                BackgroundColor = Color.FromHex("2a2a2b"),
                Content = lblScr,
                Margin = new Thickness(0, 0, 0, 0),
            };

            Label lblRat  = new Label()
            {
                FontSize = 18,
                Text = "Overall Rating",
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };

            AdvancedFrame Rat = new AdvancedFrame()
            {
                BackgroundColor = Color.FromHex("2a2a2b"),
                Content = lblRat,
                Margin = new Thickness(0, 0, 0, 0),
            };

            // With score off, Rating goes in column 1; with score on, Score takes column 1 and
            // Rating moves to column 2. The row grids below must place their cells the same way.
            SummaryHeaderGrid.Children.Add(Yr, 0, 0);
            if (!main.showAppraisalScore)
            {
                SummaryHeaderGrid.Children.Add(Rat, 1, 0);
            }
            else
            {
                SummaryHeaderGrid.Children.Add(Scr, 1, 0);
                SummaryHeaderGrid.Children.Add(Rat, 2, 0);
            }





            // StartAndExpand keeps the rows packed at the top when there are few of them.
            StackLayout summaryList = new StackLayout()
            {
                VerticalOptions = LayoutOptions.StartAndExpand
            };


            // Every element's appraisallist is gathered; an empty lst leaves capplist empty.
            capplist = new List<CAppraisalList>();
            foreach (var a  in lst)
            {
                capplist.AddRange(a.appraisallist);

            }


            // OrderByDescending is a stable sort, so lists from the same year keep the order in
            // which they were gathered; years 2019, 2021, 2020 are shown as 2021, 2020, 2019.
            foreach (var appl in capplist.OrderByDescending(r => r.year).ToList())
            {
                // Each score entry becomes its own row, so a year with two qualifying entries
                // shows two rows with the same year.
                foreach (var score in appl.scorelist.ToList())
                {
                    // A row is skipped only when the rating is exactly "0" and the score is
                    // exactly "0.0". Rating "0" with score "3.5" is shown, and so is rating "0"
                    // with score "0", because only an exact text match counts as empty.
                    if (score.rating != "0" || score.score != "0.0")
                    {
                        // A new grid is built for each row so its column count can follow
                        // main.showAppraisalScore in the same way as the header grid.
                        Grid summaryRow = new Grid()
                        {
                            ColumnSpacing = 0,
                            RowSpacing = 0,
                            BackgroundColor = main.gridBackgroundColor
                        };

                        summaryRow.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                        summaryRow.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                        if (main.showAppraisalScore) { summaryRow.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) }); }


                        Label yr = new Label()
                        {
                            Text = appl.year.ToString(),
                            TextColor = Color.Black,
                            HorizontalTextAlignment = TextAlignment.Center,
                            VerticalTextAlignment = TextAlignment.Center
                        };

                        // The score label is created even when the score column is hidden; it is
                        // simply never added in that case.
                        Label scr = new Label()
                        {
                            Text = score.score.ToString(),
                            TextColor = Color.Black,
                            HorizontalTextAlignment = TextAlignment.Center,
                            VerticalTextAlignment = TextAlignment.Center
                        };

                        Label rat = new Label()
                        {
                            Text = score.rating.ToString(),
                            TextColor = Color.Black,
                            HorizontalTextAlignment = TextAlignment.Center,
                            VerticalTextAlignment = TextAlignment.Center
                        };

                        // Cells are placed the same way as the header at 133, so each value sits
                        // under its heading.
                        summaryRow.Children.Add(yr, 0, 0);
                        if (!main.showAppraisalScore)
                        {
                            summaryRow.Children.Add(rat, 1, 0);
                        }
                        else
                        {
                            summaryRow.Children.Add(scr, 1, 0);
                            summaryRow.Children.Add(rat, 2, 0);
                        }

                        // A separator follows every row, including the last one.
                        BoxView rowSeparator = new BoxView
                        {
                            HeightRequest = 1,
                            Color = main.separatorColor
                        };

                        summaryList.Children.Add(summaryRow);
                        summaryList.Children.Add(rowSeparator);
                    }
                }
            }

            // The rows are wrapped in masterList, and that goes inside the ScrollView at 253. Only
            // the data rows scroll, while the header bar, title and column header stay fixed above
            // them.
            StackLayout masterList = new StackLayout();



            masterList.Children.Add(summaryList);

            StackLayout spcHeader = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = main.headerBarColor,
                HeightRequest = 60,
                Padding = new Thickness(10, 0, 0, 0),
            };

            spcHeader.Children.Add(imgAppraisalMenuIcon);
            spcHeader.Children.Add(lblPageTile);

            StackLayout pageInnerHeader = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(10, 0, 0, 0),
            };
            pageInnerHeader.Children.Add(imgAppraisalTitle);
            pageInnerHeader.Children.Add(lblGoalHist);

            ScrollView mainList = new ScrollView()
            {
                Content = masterList
            };

            StackLayout bodyLayout = new StackLayout() { };
            // The order of these children sets the vertical order on screen: header bar, title
            // row, separator, column header, then the scrolling rows.
            bodyLayout.Children.Add(spcHeader);
            bodyLayout.Children.Add(pageInnerHeader);
            bodyLayout.Children.Add(HeaderSeparator);
            bodyLayout.Children.Add(SummaryHeaderGrid);
            bodyLayout.Children.Add(mainList);

            Grid bodyGrid = new Grid()
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                Children = { bodyLayout }
            };


            Image imgMainBG = new Image()
            {
                Source = main.contentBgImage,
                Aspect = Aspect.AspectFill
            };

            RelativeLayout bgLayout = new RelativeLayout();

            // The background image is stretched to the parent's full width and height, and
            // AspectFill crops it rather than distorting it.
            bgLayout.Children.Add(imgMainBG, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToParent(parent => { return parent.Width; }), Constraint.RelativeToParent(parent => { return parent.Height; }));

            // The body grid is added after the image and uses the same full-size constraints, so
            // it is drawn on top of the background.
            bgLayout.Children.Add(bodyGrid, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToParent(parent => { return parent.Width; }), Constraint.RelativeToParent(parent => { return parent.Height; }));


            Content = bgLayout;


            }

        /// <summary>
        /// Shows an alert with the given text as its message. Because the method is async void,
        /// callers cannot await the alert being dismissed, and any exception is not returned to
        /// them.
        /// </summary>
        async public void displayCLeave(string c)
        {
            await DisplayAlert("Bla", c, "OK");
        }



    }
       
    }
