/*
 * Page that lists subordinates sorted by staff number, one row each with a detail label and a
 * "More Info" button. Both get the same row id, and the label also keeps that staff member's
 * appraisal list. On a tap, the handler finds the label whose id matches the tapped button's id.
 * It rebuilds a CAppraisal from that label and pushes SubAppraisalHistory. The layout stacks a
 * header bar, a title, a separator, a rounded caption bar and a scrolling list. It sits over a
 * full-page background image, with a hidden activity indicator layered on top.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using IxroMex.ELRANIX;
using Xamarin.Forms;

namespace IxroMex.ELRANIX
{
    public class SubAppraisalHistoryMain : ContentPage
    {
        /// <summary>
        /// Sorted copy of the constructor's list. Rows are built in this order, so row id i matches
        /// c[i].
        /// </summary>
        public List<CAppraisal> c { get; set; }
        /// <summary>
        /// Filled in the same loop as lblList, so the two lists run in parallel and entry i in each
        /// has id i.
        /// </summary>
        public List<ButtonWId> btnList { get; set; }
        public List<SAHLabelWId> lblList { get; set; }
        /// <summary>
        /// Row counter used as the id for both the label and the button. After the constructor it
        /// equals the number of rows built.
        /// </summary>
        public int row { get; set; }
        private ActivityIndicator indicator { get; set; }
        private Grid contentGrid { get; set; }

        /// <summary>
        /// lst must not be null, because OrderBy throws ArgumentNullException on null. An empty
        /// list gives a page with only the headers and caption bar.
        /// </summary>
        public SubAppraisalHistoryMain(List<CAppraisal> lst)
        {
            Title = main.pageTitle;

            // On iOS, pages pushed from this one show "Back" as the back button text.
            if (Device.RuntimePlatform == "iOS")
            {
                NavigationPage.SetBackButtonTitle(this, "Back");
            }

            BackgroundColor = Color.White;
            int currentYear = DateTime.Now.Year;


            btnList = new List<ButtonWId>();
            lblList = new List<SAHLabelWId>();

            // OrderBy is a stable sort, so entries with the same staffno keep their input order.
            // The default string comparer puts a null staffno first.
            c = lst.OrderBy(r => r.staffno).ToList();

            BackgroundColor = Color.White;

            Label lblHeader = new Label
            {
                FontSize = 22,
                Text = "Appraisal",
                HeightRequest = 50,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
            };

            Image iconHeader = new Image { Aspect = Aspect.AspectFit };
            iconHeader.Source = ImageSource.FromFile(("appraisallogoicon.png"));

            Image iconTitle = new Image { Aspect = Aspect.AspectFit };
            iconTitle.Source = ImageSource.FromFile(("appraisalmenutitle2.png"));

            Label lblSubordinate = new Label
            {
                FontSize = 22,
                Text = "Subordinates Appraisal History",
                HeightRequest = 40,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.Black,
                FontAttributes = FontAttributes.Bold
            };

            BoxView separater = new BoxView
            {
                HeightRequest = 1,
                WidthRequest = 360,
                Color = main.separatorColor
            };

            // One star column and one fixed 50-unit row, which holds only the rounded caption
            // frame.
            contentGrid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0
            };

            contentGrid.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(1, GridUnitType.Star)
            });
            contentGrid.RowDefinitions.Add(new RowDefinition
            {
                Height = new GridLength(50)
            });

            Label lblSubCount = new Label
            {
                FontSize = 16,
                Text = "List of Subordinate(s)",
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };

            // Only the top corners are rounded, so the dark bar caps the list below it.
            var frmSubCount = new FreshEssentials.AdvancedFrame
            {
                OutlineColor = Color.White,
                BackgroundColor = Color.FromHex("2a2a2b"),
                Corners = FreshEssentials.RoundedCorners.Top,
                CornerRadius = 20,
                Content = lblSubCount,
                Margin = new Thickness(0, 0, 0, 0),
            };
            contentGrid.Children.Add(frmSubCount, 0, 0);

            StackLayout listLayout = new StackLayout();

            btnList = new List<ButtonWId>();
            // Reset before the loop so the ids run from 0 to n-1 with no gaps.
            row = 0;

            // If building a row throws, the catch discards the exception. The rows already added
            // stay on the page and later subordinates are not shown.
            try
            {
                foreach (var item in c)
                {
                    Grid g = new Grid
                    {
                        ColumnSpacing = 0,
                        RowSpacing = 0
                    };

                    // With weights 3 and 1, the label gets three quarters of the row width and the
                    // button gets one quarter.
                    g.ColumnDefinitions.Add(new ColumnDefinition
                    {
                        Width = new GridLength(3, GridUnitType.Star)
                    });
                    g.ColumnDefinitions.Add(new ColumnDefinition
                    {
                        Width = new GridLength(1, GridUnitType.Star)
                    });

                    // With staffno "S01" and a null staffname, this gives "Staff No: S01", a
                    // newline, and then "Staff Name: ", because null adds nothing when
                    // concatenated.
                    string detail = "Staff No: " + item.staffno + System.Environment.NewLine +
                        "Staff Name: " + item.staffname;
                    

                    // The label is also the data carrier the click handler reads. appraisallist is
                    // assigned by reference, so the label and item share the same list object.
                    SAHLabelWId lbldetail = new SAHLabelWId
                    {
                        Text = detail,
                        staffno = item.staffno,
                        staffname = item.staffname,
                        appraisallist = item.appraisallist,
                        FontSize = 14,
                        TextColor = Color.Black,
                        Margin = new Thickness(10, 5, 10, 50),
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.Center,
                        id = row
                    };

                    BoxView separator = new BoxView
                    {
                        HeightRequest = 1,
                        WidthRequest = 360,
                        Color = main.separatorColor
                    };

                    ////detailInfo - More Info
                    ButtonWId btn = new ButtonWId
                    {
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        Text = "More Info".ToUpper(),
                        FontSize = 14,
                        BorderRadius = 15,
                        HeightRequest = lbldetail.HeightRequest,
                        WidthRequest = 100,
                        BackgroundColor = main.outlineColor,
                        TextColor = Color.White,
                        Margin = new Thickness(0, 0, 5, 0),
                        id = row
                    };
                    // Every button shares this one handler, which tells them apart only by id.
                    btn.Clicked += Button_Clicked;

                    // Label goes in column 0 and button in column 1 of the row grid.
                    g.Children.Add(lbldetail, 0, 0);
                    g.Children.Add(btn, 1, 0);

                    listLayout.Children.Add(g);
                    // Each row is followed by its own separator line.
                    listLayout.Children.Add(separator);

                    // Incremented only after the label and button have taken the current value, so
                    // both share the same id.
                    row++;
                    lblList.Add(lbldetail);
                    btnList.Add(btn);
                }
            }
            catch (Exception x)
            {
                x.ToString();
            }



            StackLayout headerLayout = new StackLayout
            {
                BackgroundColor = main.headerBarColor,
                HeightRequest = 60,
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(10, 0, 0, 0),
                Children = { iconHeader, lblHeader }
            };

            StackLayout titleLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(10, 0, 0, 0),
                Children = { iconTitle, lblSubordinate }
            };

            StackLayout subCountLayout = new StackLayout
            {
                Children = { contentGrid }
            };

            StackLayout innerLayout = new StackLayout
            {
                Children = { listLayout }
            };

            ScrollView scrollview = new ScrollView
            {
                Content = innerLayout
            };

            StackLayout mainLayout = new StackLayout
            {
                Children = { headerLayout, titleLayout, separater, subCountLayout, scrollview }
            };

            // Created hidden but already running, so it spins as soon as IsVisible is set.
            indicator = new ActivityIndicator
            {
                Color = main.activityIndicatorColor,
                HeightRequest = 100,
                WidthRequest = 100,
                IsVisible = false,
                IsRunning = true,
                IsEnabled = true,
                BindingContext = this
            };

            Grid rootGrid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0
            };

            rootGrid.Children.Add(mainLayout);

            Image bgImage = new Image {
                Source = main.contentBgImage,
                Aspect = Aspect.AspectFill
            };

            var relativeImageLayout = new RelativeLayout();

            // The background is added before rootGrid, so it draws underneath the content.
            relativeImageLayout.Children.Add(bgImage,
                Constraint.Constant(0),
                Constraint.Constant(0),
                Constraint.RelativeToParent(parent => parent.Width),
                Constraint.RelativeToParent(parent => parent.Height)
            );

            relativeImageLayout.Children.Add(rootGrid,
                Constraint.Constant(0),
                Constraint.Constant(0),
                Constraint.RelativeToParent(parent => parent.Width),
                Constraint.RelativeToParent(parent => parent.Height)
            );

            // On iOS the indicator is stretched over the whole page. Elsewhere it keeps its own
            // size and is centred by subtracting half its size. For example, a 400-wide page with
            // a 100-wide indicator gives x = 150.
            if (Device.RuntimePlatform == "iOS")
            {
                relativeImageLayout.Children.Add(indicator,
                    Constraint.Constant(0),
                    Constraint.Constant(0),
                    Constraint.RelativeToParent(parent => parent.Width),
                    Constraint.RelativeToParent(parent => parent.Height)
                );
            }

            else
            {
                relativeImageLayout.Children.Add(indicator,
                    Constraint.RelativeToParent(parent => parent.Width / 2 - indicator.Width / 2),
                    Constraint.RelativeToParent(parent => parent.Height / 2 - indicator.Height / 2)
                );
            }

            Content = relativeImageLayout;

        }

        /// <summary>
        /// Nothing in this handler is awaited, including PushAsync, so it returns before the
        /// navigation finishes.
        /// </summary>
        async void Button_Clicked(object sender, EventArgs e)
        {
            // The cast holds because only ButtonWId instances subscribe this handler.
            ButtonWId b = (ButtonWId)sender;
            SAHLabelWId lbl = new SAHLabelWId();
            CAppraisal re = new CAppraisal();

            // Finds the button whose id matches the sender's, then the label with that id,
            // comparing ids as strings. Ids are unique, so at most one label matches. If none
            // matches, re keeps null fields and the page is still pushed.
            foreach (var item in btnList)
            {
                if (item.id.ToString().Equals(b.id.ToString()))
                {
                    foreach (var lblsah in lblList)
                    {
                        if (lblsah.id.ToString().Equals(item.id.ToString()))
                        {
                            re.staffno = lblsah.staffno;
                            re.staffname = lblsah.staffname;
                            re.appraisallist = lblsah.appraisallist;
                        }
                    }
                }
            }
           
            // The detail page receives a new CAppraisal whose appraisallist is the same list
            // object the label holds.
            SubAppraisalHistory SAH = new SubAppraisalHistory(re);
            Navigation.PushAsync(SAH);
        }
    }
}
