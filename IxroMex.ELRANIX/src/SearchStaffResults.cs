/*
 * Builds a read-only page that lists the staff profiles passed to its constructor. Two header
 * rows, a separator and a dark "Staff Information" banner sit above a scrollable stack with one
 * entry per profile. Each entry shows the name, the job, the contact text, and the organisation
 * levels joined with commas. All content is layered over a full-size background image through a
 * RelativeLayout. displayCPersonnel is separate from the constructor and shows its string in an
 * alert.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FreshEssentials;

namespace IxroMex.ELRANIX
{
    public class SearchStaffResults : ContentPage
    {
        /// <summary>
        /// Builds the whole view tree at once from the given list; an empty list still produces the
        /// headers and banner, with an empty scroll area below.
        /// </summary>
        public SearchStaffResults(List<CProfile> c)
        {
            Title = main.pageTitle;

            // The back button title is set only on iOS.
            if (Device.RuntimePlatform == "iOS")
            {
                NavigationPage.SetBackButtonTitle(this, "Back");
            }
            BackgroundColor = Color.White;

            // White text, because it sits on the header bar colour set on headerLine1.
            Label lheader = new Label
            {
                FontSize = 22,
                Text = "Employee Directory",
                TextColor= Color.White,
                HeightRequest = 60,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };

            Image ilogo = new Image()
            {
                Source = ImageSource.FromFile("personnellogoicon.png"),
                Aspect = Aspect.AspectFit
            };

            Image ititle = new Image()
            {
                Source = ImageSource.FromFile("personnelmenutitle3.png"),
                Aspect = Aspect.AspectFit
            };

            Label lEmployeeDir = new Label
            {
                FontSize = 22,
                Text = "Search Staff Results",
                TextColor = Color.Black,
                HeightRequest = 40,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold

            };


            BoxView bv = new BoxView
            {
                HeightRequest = 1,
                Color = main.separatorColor
            };


            //create header for employee information
            Grid gridLineEmployeeInformation = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
            //1 column
            gridLineEmployeeInformation.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            //1 row
            gridLineEmployeeInformation.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50, GridUnitType.Absolute) });


            Label lEmployeeInformation = new Label
            {
                FontSize = 16,
                Text = "Staff Information",
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };

            // The dark frame behind the white banner label; only horizontal padding is set, so the
            // label fills the 50-unit row height.
            AdvancedFrame frameEmployeeInformation = new FreshEssentials.AdvancedFrame
            {
                BackgroundColor = Color.FromHex("2a2a2b"),
                Content = lEmployeeInformation,
                Padding = new Thickness(10, 0, 10, 0)
            };

            gridLineEmployeeInformation.Children.Add(frameEmployeeInformation, 0, 0);



            //create main grid
            Grid mainGrid = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            mainGrid.Children.Add(gridLineEmployeeInformation, 0, 0);


            var gridDataValue = new Grid { RowSpacing = 5, ColumnSpacing = 0 };

            gridDataValue.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });



            var databaseContents = new StackLayout();


            var loop = 0;


            // Each profile adds two children to databaseContents, its entry and a 2-unit
            // separator, so N profiles give 2N children.
            foreach (CProfile cprofile in c)
            {
                Label contactText = new Label();
                // Picks the contact text: email alone when officeno is null or empty, officeno
                // alone when email is null or empty, otherwise officeno and email on separate
                // lines. If both are empty, the first branch applies and the text is the email.
                if (cprofile.officeno == null || cprofile.officeno == "")
                {
                    contactText.Text =  cprofile.email;
                    contactText.TextColor = Color.Black;
                }
                else
                    if (cprofile.email == null || cprofile.email == "")
                {
                    contactText.Text = cprofile.officeno;
                    contactText.TextColor = Color.Black;
                }
                else
                {
                    contactText.Text = cprofile.officeno + System.Environment.NewLine + cprofile.email;
                    contactText.TextColor = Color.Black;
                }


                /*----------Populate Org Level into Dictionary-----*/
                HRHelper.printMsg("-----Populate Org Level into Dictionary-----");
                // Keys 0 to 6 hold olevel1 to olevel7, upper-cased, so later comparisons are
                // between upper-case strings.
                Dictionary<int, string> orgLvlList = new Dictionary<int, string>
                {
                    { 0, cprofile.olevel1.ToString().ToUpper() },
                    { 1, cprofile.olevel2.ToString().ToUpper() },
                    { 2, cprofile.olevel3.ToString().ToUpper() },
                    { 3, cprofile.olevel4.ToString().ToUpper() },
                    { 4, cprofile.olevel5.ToString().ToUpper() },
                    { 5, cprofile.olevel6.ToString().ToUpper() },
                    { 6, cprofile.olevel7.ToString().ToUpper() }

                };

                /*----------Compare Org Level value-----*/
                Label lorg = new Label() { Text = "", TextColor = Color.Black, FontAttributes = FontAttributes.None, Margin = new Thickness(20, 0, 5, 20) };
                String org ="";
                String org_old = "";


                /*----------Start Check for empty Org Level-----*/
                HRHelper.printMsg("-----Start Check for empty Org Level-----");
                // Reads keys 1 through 6, that is olevel2 to olevel7, in order.
                for (var i = 1; i <= 6; i++)
                {                    
                    // Skips empty levels and any level equal to the last one appended, so only
                    // runs of adjacent duplicates collapse. For example, levels A, A, "", B, B
                    // give "A,\nB"; A, B, A gives "A,\nB,\nA" because org_old holds only the
                    // previous value.
                    if (orgLvlList[i] != "" && orgLvlList[i] != null && orgLvlList[i].ToUpper() != org_old)
                    {
                        /*----------captured data-----*/
                        org = orgLvlList[i].ToUpper();

                        /*----------Display captured and previous captured data-----*/
                        if (org_old == "")
                        {
                            // org_old is empty only before the first level is appended, so the
                            // first level gets no leading comma.
                            lorg.Text = lorg.Text + org;
                        }
                        else
                        {
                            lorg.Text = lorg.Text + "," + System.Environment.NewLine + org;
                        }

                        /*----------Assign data to previous captured variable-----*/
                        org_old = orgLvlList[i];
                    }
                }
                HRHelper.printMsg(lorg.Text.ToString());

                Label nameLabel = new Label() { Text =  cprofile.staffname, TextColor = Color.Black, FontAttributes = FontAttributes.Bold, HorizontalTextAlignment=TextAlignment.Start, VerticalTextAlignment=TextAlignment.Start, Margin = new Thickness(10, 0, 5, 0) };
                Label ljob = new Label() { Text = cprofile.job, TextColor = Color.Black, FontAttributes = FontAttributes.None, HorizontalTextAlignment = TextAlignment.Start, VerticalTextAlignment = TextAlignment.Start, Margin = new Thickness(10, 0, 5, 0) };
                // Carries the joined organisation text built in lorg into the entry.
                Label lposition = new Label() { Text = lorg.Text, TextColor = Color.Black, HorizontalTextAlignment = TextAlignment.Start, VerticalTextAlignment = TextAlignment.Start, Margin = new Thickness(10, 0, 5, 0) };
                Label lcontact = new Label() { Text = contactText.Text, TextColor = Color.Black, HorizontalTextAlignment = TextAlignment.Start, VerticalTextAlignment = TextAlignment.Start, Margin = new Thickness(10, 0, 5, 0) };


                StackLayout staffEntry = new StackLayout{BackgroundColor=main.gridBackgroundColor};
                staffEntry.Children.Add(nameLabel);
                // The job label is left out only for an empty string; a null job still passes this
                // check and the label is added.
                if (cprofile.job != "")
                {
                    staffEntry.Children.Add(ljob);
                }



                // Entry order is name, optional job, contact, then organisation levels.
                staffEntry.Children.Add(lcontact);
                staffEntry.Children.Add(lposition);

                BoxView boxViewSplitLine = new BoxView();
                boxViewSplitLine.HeightRequest = 2;
                boxViewSplitLine.Color = main.separatorColor;
                // Pins the line to the bottom of its slot when it is given extra height.
                boxViewSplitLine.VerticalOptions = LayoutOptions.End;

                databaseContents.Children.Add(staffEntry);
                databaseContents.Children.Add(boxViewSplitLine);
                loop++;
            }


            // Logo and white title on the header bar colour, with left padding only.
            StackLayout headerLine1 = new StackLayout { Orientation = StackOrientation.Horizontal, BackgroundColor = main.headerBarColor, Padding = new Thickness(10, 0, 0, 0) }; //headerLogo

            headerLine1.Children.Add(ilogo);
            headerLine1.Children.Add(lheader);

            // Title image and bold black caption on the page background.
            StackLayout headerLine2 = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(10, 0, 0, 0) }; //headerTitle

            headerLine2.Children.Add(ititle);
            headerLine2.Children.Add(lEmployeeDir);


            // Only the staff entries scroll; the header rows and the banner above stay fixed in
            // mainStackLayout.
            var scroll = new ScrollView { Content = databaseContents };

            // Children stack top to bottom in the order listed.
            StackLayout mainStackLayout = new StackLayout
            {
                Children = { headerLine1, headerLine2, bv, gridLineEmployeeInformation, scroll }
            };



            var contentGrid = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
            contentGrid.Children.Add(mainStackLayout);

            var contentBgImage = new Image
            {
                Source = main.contentBgImage,
                Aspect = Aspect.Fill,
            };


            var rl = new RelativeLayout();

            // Added first so it is drawn beneath contentGrid; both children are placed at the
            // origin and sized to the parent's full width and height.
            rl.Children.Add(contentBgImage,
                Constraint.Constant(0),
                Constraint.Constant(0),
                Constraint.RelativeToParent((parent) => { return parent.Width; }),
                Constraint.RelativeToParent((parent) => { return parent.Height; }));

            rl.Children.Add(contentGrid,
                Constraint.Constant(0),
                Constraint.Constant(0),
                Constraint.RelativeToParent((parent) => { return parent.Width; }),
                Constraint.RelativeToParent((parent) => { return parent.Height; }));
            // Becomes the page content only after every child is in place.
            Content = rl;

        }




        /// <summary>
        /// The method is async void, so callers cannot await it; it returns when DisplayAlert is
        /// first awaited, and the alert shows c with a single OK button.
        /// </summary>
        public async void displayCPersonnel(string c)
        {
            await DisplayAlert("Bla", c, "OK");
        }
    }
}
