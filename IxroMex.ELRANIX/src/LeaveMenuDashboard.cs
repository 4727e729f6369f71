/*
 * Builds a leave dashboard on a side-bar page and routes the user to the leave screens. The
 * constructor takes a list of CLeave records, shows the "AL" and "SL" balances in a tappable
 * frame, and stacks three buttons under it, with header, scrolling content and footer rows in a
 * grid whose row count depends on the platform. On iOS, OnAppearing shrinks both balance numbers
 * to one shared font size that fits the frame. Each click handler fills a Parameter with an action
 * name, the current year, a token, a timestamp and a signature, sends it through GETWebRequest,
 * parses the "results" JSON into CLeave objects and pushes the next page. Any exception on that
 * path ends in an error alert instead of a page push.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ScnSideMenu.Forms;
using Newtonsoft.Json;

namespace IxroMex.ELRANIX
{
    public class LeaveMenuDashboard : SideBarPage
    {
        /// <summary>
        /// Shared request objects used by OnLeaveBalanceButtonClicked; the Apply Leave and Leave
        /// Status handlers declare local variables with the same names and never touch these
        /// fields.
        /// </summary>
        GETWebRequest gtr;
        Parameter param;
        /// <summary>
        /// Year fixed when the page is built; the leave-balance request sends this value, while the
        /// other handlers read DateTime.Now.Year again on each click.
        /// </summary>
        int zyear;
        Image bAnnouncement { get; set; }
        Image bProfile { get; set; }
        Image bSearch { get; set; }
        Image bCalendar { get; set; }

        Image profilepicture { get; set; }
        Label annualLeaveLbl { get; set; }
        Label alBalanceLbl { get; set; }
        Label sickLeaveLbl { get; set; }
        Label slBalanceLbl { get; set; }
        /// <summary>
        /// Public so OnAppearing can resize the balance grid, frame and stacks after construction;
        /// the frame's WidthRequest and HeightRequest also set the font-fitting limits there.
        /// </summary>
        public Grid showBalanceGrid { get; set; }
        public Frame showBalanceFrame { get; set; }
        public StackLayout annualLeaveStack { get; set; }
        public StackLayout sickLeaveStack { get; set; }

        /// <summary>
        /// The list must not be null, because OrderBy throws on a null source before any balance is
        /// shown.
        /// </summary>
        public LeaveMenuDashboard(List<CLeave> c) : base(ScnSideMenu.Forms.PanelSetEnum.psLeftRight)
        {
            gtr = new GETWebRequest();
            param = new Parameter();
            DateTime ddTime = DateTime.Now;
            zyear = ddTime.Year;

            Title = main.pageTitle;
            // Gives pages pushed from here a back button labelled "Back" on iOS, even though this
            // page's own navigation bar is hidden below.
            if (Device.RuntimePlatform == "iOS")
            {
                NavigationPage.SetBackButtonTitle(this, "Back");
            }

            NavigationPage.SetHasNavigationBar(this, false);

            BackgroundColor = Color.White;
            LeftSwipeSize = 10;
            TransparentSize = new Thickness(50, 0, 50, 20);

            // take Tapped event for button on header
            TapGestureRecognizer headerSideMenuButton_Tapped = new TapGestureRecognizer();
            // The header's menu icon toggles the left panel; a second tap while it is open closes
            // it again.
            headerSideMenuButton_Tapped.Tapped += (s, e) => {
                IsShowLeftPanel = !IsShowLeftPanel;
            };

            // The header is built in its inner-page mode, and its menu and back icons are wired
            // further down: the menu icon here and hBackMenu near the end of the constructor.
            HeaderStack headerStack = new HeaderStack(currentPageName: (int)MenuEnum.PageInner);
            headerStack.hSideMenu.GestureRecognizers.Add(headerSideMenuButton_Tapped);
            headerStack.headerTitle.Text = "Leave".ToUpper();

            BoxView horiLine1 = new BoxView()
            {
                HeightRequest = 1,
                WidthRequest = 360,
                Color = main.separatorColor
            };

            BoxView horiLine2 = new BoxView()
            {
                HeightRequest = 1,
                WidthRequest = 360,
                Color = main.separatorColor
            };

           

            // One full-width column with four rows sized to their content: the balance frame in
            // row 0, then Apply Leave, Leave Status and Pending My Approval in rows 1 to 3.
            Grid buttonGrid = new Grid();
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            buttonGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            buttonGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            buttonGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            buttonGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
          

            buttonGrid.Margin = new Thickness(20, 20, 20, 20);


            // Two equal star columns with no spacing, so the annual and sick balances each get
            // half of the frame width.
            showBalanceGrid = new Grid();
            showBalanceGrid.ColumnSpacing = 0;
            showBalanceGrid.RowSpacing = 0;
            showBalanceGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            showBalanceGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            showBalanceGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

            // Sorting matters only when several records share a code: the loop below overwrites
            // the label, so of two "AL" records the one whose leavetypedesc sorts last decides the
            // number shown.
            List<CLeave> getleaveDetails = c.OrderBy(r => r.leavetypedesc).ToList();

            // Two separate "Days" labels are needed because a Xamarin.Forms view can belong to
            // only one parent stack.
            Label daysunitLbl = new Label()
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                FontSize = 12,
                Text = "Days",
                TextColor = main.darkGreyColor,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
            };

            Label daysunitLbl1 = new Label()
            {
                Margin = new Thickness(10, 0, 10, 0),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                FontSize = 12,
                Text = "Days",
                TextColor = main.darkGreyColor,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
            };

            annualLeaveLbl = new Label()
            {
                Margin = new Thickness(10, 0, 10, 0),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                FontSize = 12,
                Text = "Annual Leave Balance",
                TextColor = main.darkGreyColor,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
            };

            // Text stays unset until the loop below finds an "AL" record; if none exists the label
            // keeps its default text.
            alBalanceLbl = new Label()
            {
                Margin = new Thickness(10, 0, 10, 0),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                FontSize = 50,
                TextColor = main.darkBlueColor,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
            };

            sickLeaveLbl = new Label()
            {
                Margin = new Thickness(10, 0, 10, 0),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                FontSize = 12,
                Text = "Sick Leave Balance",
                TextColor = main.darkGreyColor,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
            };

            slBalanceLbl = new Label()
            {
                Margin = new Thickness(10, 0, 10, 0),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                FontSize = 50,
                TextColor = main.redColor,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
            };
            foreach (CLeave leave in getleaveDetails)
            {
                // Codes are matched exactly and case-sensitively, so "al" is ignored; a record
                // with a null leavetypecode throws here and stops the constructor.
                if (leave.leavetypecode.Equals("AL"))
                {
                    // Only showbalance equal to 1 shows the real figure; with showbalance 0 and a
                    // balance of 12 the label still reads "0.0".
                    if (leave.showbalance == 1 && leave.balance.ToString() != null)
                    {
                        alBalanceLbl.Text = leave.balance.ToString();
                    }
                    else
                    {
                        alBalanceLbl.Text = "0.0";
                    }


                }
                // Same rule as the annual branch, applied to the sick leave label.
                if (leave.leavetypecode.Equals("SL"))
                {
                    if (leave.showbalance == 1 && leave.balance.ToString() != null)
                    {
                        slBalanceLbl.Text = leave.balance.ToString();
                    }
                    else
                    {
                        slBalanceLbl.Text = "0.0";
                    }

                }
            }
            // Each column stacks its caption, the large number and the "Days" unit top to bottom,
            // centred across the column.
            annualLeaveStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.Start,
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.Center,
                Children =
                {
                    annualLeaveLbl,
                    alBalanceLbl,
                    daysunitLbl
                }
            };

            sickLeaveStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.Start,
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.Center,
                Children =
                {
                    sickLeaveLbl,
                    slBalanceLbl,
                    daysunitLbl1
                }
            };
            // Annual balance goes to column 0 and sick balance to column 1 of the single row.
            showBalanceGrid.Children.Add(annualLeaveStack, 0, 0);
            showBalanceGrid.Children.Add(sickLeaveStack, 1, 0);

            // Width is three menu-image widths and height is 100; OnAppearing uses these two
            // requests to size the grid and limit the font.
            showBalanceFrame = new Frame()
            {
                Margin = new Thickness(0, 10, 0, 10),
                WidthRequest = main.menu_image_width * 3,
                HeightRequest = 100,
                BorderColor = main.semiTransparentColor,
                Content = showBalanceGrid


            };

            var click_Balance = new TapGestureRecognizer();
            // Tapping anywhere on the balance frame runs the same handler as bProfile_Tapped,
            // which requests the entitlement list and opens ViewLeaveBalance.
            click_Balance.Tapped += async (s, e) =>
            {
                OnLeaveBalanceButtonClicked(s, e);
            };
            showBalanceFrame.GestureRecognizers.Add(click_Balance);

            Button fldBtn = new Button()
            {
                BackgroundColor = main.buttonOrangeColor,
                TextColor = Color.White,
                Text = "Apply Leave".ToUpper(),
                FontSize = 12,
                WidthRequest = main.menu_image_width * 3,
                HeightRequest = 40,
                Margin = new Thickness(0, 10, 0, 10),
            };
            // The Apply Leave button fetches leave types with the compose action before opening
            // the ApplyLeave page.
            fldBtn.Clicked += OnFullDayLeaveButtonClicked;

            Button leaveStatusBtn = new Button()
            {
                BackgroundColor = Color.White,
                BorderColor = main.redColor,
                BorderWidth = 1,
                TextColor = main.redColor,
                Text = "Leave Status".ToUpper(),
                FontSize = 12,
                WidthRequest = main.menu_image_width * 3,
                HeightRequest = 40,
                Margin = new Thickness(0, 10, 0, 10),
            };
            leaveStatusBtn.Clicked += OnLeaveStatusButtonClicked;

            Button apvBtn = new Button()
            {
                BackgroundColor = Color.White,
                BorderColor = main.darkBlueColor,
                BorderWidth = 1,
                TextColor = main.darkBlueColor,
                Text = "Pending My Approval".ToUpper(),
                FontSize = 12,
                WidthRequest = main.menu_image_width * 3,
                HeightRequest = 40,
                Margin = new Thickness(0, 10, 0, 10),
            };
            apvBtn.Clicked += OnApprovalButtonClicked;

            // Grid row indices here must match the four row definitions added above; a fifth child
            // would need another RowDefinition.
            buttonGrid.Children.Add(showBalanceFrame, 0, 0);
            buttonGrid.Children.Add(fldBtn, 0, 1);
            buttonGrid.Children.Add(leaveStatusBtn, 0, 2);
            buttonGrid.Children.Add(apvBtn, 0, 3);

            StackLayout mainStack = new StackLayout
            {
                Children =
                {
                    buttonGrid
                }
            };

            // set the Content
            ScrollView mainStackScrol = new ScrollView { Content = mainStack };

            // footer stack
            FooterStack footerStack = new FooterStack();

            // Extra bottom padding keeps the iOS footer clear of the bottom edge of the screen.
            if (Device.RuntimePlatform == "iOS")
            {
                footerStack.Padding = new Thickness(0, 0, 0, 30);
            }

            // win all of above into grid
            Grid MainGrid = new Grid();
            MainGrid.ColumnSpacing = 0;
            MainGrid.RowSpacing = 0;
            MainGrid.VerticalOptions = LayoutOptions.FillAndExpand;
            // iOS gets an extra top-bar row first, so every later row index shifts by one: iOS
            // rows are top bar, header, content, footer, and the other platforms' rows are header,
            // content, footer.
            if (Device.RuntimePlatform == "iOS")
            {
                MainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(main.TopBarHeight, GridUnitType.Absolute) });
            }

            MainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(main.headerfooterBarHeight, GridUnitType.Absolute) });
            // The content row is the only star row, so it takes all height left after the fixed
            // header and footer rows.
            MainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(5.3, GridUnitType.Star) });
            if (Device.RuntimePlatform == "iOS")
            {
                MainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(main.FooterHeight, GridUnitType.Absolute) });
            }
            else
            {
                // Off iOS the footer row is a fixed 40 units instead of main.FooterHeight.
                MainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) });
            }


            // The child indices in both branches must match the row layout chosen above, or the
            // header and content would land in the wrong rows.
            if (Device.RuntimePlatform == "iOS")
            {
                MainGrid.Children.Add(new TopBarStack(), 0, 0);
                MainGrid.Children.Add(headerStack, 0, 1);
                MainGrid.Children.Add(mainStackScrol, 0, 2);
                MainGrid.Children.Add(footerStack, 0, 3);
            }
            else
            {
                MainGrid.Children.Add(headerStack, 0, 0);
                MainGrid.Children.Add(mainStackScrol, 0, 1);
                MainGrid.Children.Add(footerStack, 0, 2);
            }


            // add left panel
            SideBarPanel sideBarPanel = new SideBarPanel(main.headerfooterBarHeight);

            // headerMenu
            var headerMenu_Action = new TapGestureRecognizer();
            // Tapping the side panel's own header closes the panel.
            headerMenu_Action.Tapped += (s, e) =>
            {
                ClosePanel();
            };

            sideBarPanel.headerMenu.GestureRecognizers.Add(headerMenu_Action);
            sideBarPanel.BackgroundColor = main.sideMenuBgColor;

            // The left panel stays transparent until OnAppearing sets opacity to 1, and the back
            // action hides it again before popping.
            LeftPanel.Opacity = 0;

            SpeedAnimatePanel = 200;
            LeftPanel.Content = sideBarPanel;

            var headerBackMenu_Action = new TapGestureRecognizer();
            // Back arrow: hide the left panel, then pop this page off the navigation stack.
            headerBackMenu_Action.Tapped += async (s, e) =>
            {
                LeftPanel.Opacity = 0;
                await Navigation.PopAsync();
            };

            headerStack.hBackMenu.GestureRecognizers.Add(headerBackMenu_Action);

            // Add main stacklayout  
            ContentLayout.Children.Add(MainGrid);
        }


        #region Program flow

        /// <summary>
        /// Runs on every appearance, including a return from a pushed page, so on iOS the sizes and
        /// fonts are worked out again each time.
        /// </summary>
        protected override void OnAppearing()
        {  
            base.OnAppearing();

            LeftPanel.Opacity = 1;

            if (Device.RuntimePlatform == "iOS")
            {

                // With the frame at 100, the grid gets 80 and each stack 60, leaving room inside
                // the frame's border and padding.
                showBalanceGrid.HeightRequest = showBalanceFrame.HeightRequest - 20;
                annualLeaveStack.HeightRequest = showBalanceGrid.HeightRequest - 20;
                sickLeaveStack.HeightRequest = showBalanceGrid.HeightRequest - 20;
                // NoWrap keeps each number on one line, so only the font size below decides
                // whether it fits.
                alBalanceLbl.LineBreakMode = LineBreakMode.NoWrap;
                slBalanceLbl.LineBreakMode = LineBreakMode.NoWrap;



                // Binary search over font sizes for the annual number: the width limit is half the
                // frame minus 40 (a 300-wide frame gives 110), and a size fits when FontCalc's
                // TextHeight is at most the frame height minus 60 (40 for a 100-high frame).
                if (alBalanceLbl.Text != "")
                {
                    FontCalc minFont = new FontCalc(alBalanceLbl, 10, showBalanceFrame.WidthRequest / 2 - 40);
                    FontCalc maxFont = new FontCalc(alBalanceLbl, 90, showBalanceFrame.WidthRequest / 2 - 40);
                    // The bounds start at 10 and 90 and halve until they are at most 1 apart; for
                    // example 50 too tall sets max to 50, 30 fitting sets min to 30, 40 too tall
                    // sets max to 40, and so on.
                    while (maxFont.FontSize - minFont.FontSize > 1)
                    {
                        double newFontSize = (minFont.FontSize + maxFont.FontSize) / 2;
                        FontCalc newFont = new FontCalc(alBalanceLbl, newFontSize, showBalanceFrame.WidthRequest / 2 - 40);
                        if (newFont.TextHeight > showBalanceFrame.HeightRequest - 60)
                        {
                            maxFont = newFont;
                        }
                        else
                        {
                            minFont = newFont;
                        }
                    }
                    // minFont is the largest tested size that fitted, but it is never below 10,
                    // since 10 starts as the lower bound without being checked, and always below
                    // 90.
                    alBalanceLbl.FontSize = minFont.FontSize;
                }

                // Same search for the sick leave number, using the same width and height limits.
                if (slBalanceLbl.Text != "")
                {

                    FontCalc minFont1 = new FontCalc(slBalanceLbl, 10, showBalanceFrame.WidthRequest / 2 - 40);
                    FontCalc maxFont1 = new FontCalc(slBalanceLbl, 90, showBalanceFrame.WidthRequest / 2 - 40);
                    while (maxFont1.FontSize - minFont1.FontSize > 1)
                    {
                        double newFontSize = (minFont1.FontSize + maxFont1.FontSize) / 2;
                        FontCalc newFont = new FontCalc(slBalanceLbl, newFontSize, showBalanceFrame.WidthRequest / 2 - 40);
                        if (newFont.TextHeight > showBalanceFrame.HeightRequest - 60)
                        {
                            maxFont1 = newFont;
                        }
                        else
                        {
                            minFont1 = newFont;
                        }
                    }
                    slBalanceLbl.FontSize = minFont1.FontSize;
                }
                // Both numbers end at the smaller of the two fitted sizes, so annual 38 and sick
                // 44 both become 38 and the columns match.
                if (alBalanceLbl.FontSize < slBalanceLbl.FontSize)
                {
                    slBalanceLbl.FontSize = alBalanceLbl.FontSize;
                }
                else
                {
                    alBalanceLbl.FontSize = slBalanceLbl.FontSize;
                }

            }
        }


        #endregion
        #region All about buttons clicked

        /// <summary>
        /// Apply Leave: asks the server for this year's leave types with the compose action and
        /// opens ApplyLeave with them.
        /// </summary>
        private async void OnFullDayLeaveButtonClicked(object sender, EventArgs e)
        {
            int zyear = DateTime.Now.Year;
            Parameter param = new Parameter();

            Dictionary<string, object> inputdic = new Dictionary<string, object>();
            inputdic.Add("zyear", zyear.ToString());
            param.action_name = "leave.compose_leave";
            param.tokenid = App.token;
            param.access_key_id = main.access_key_id;
            param.timestamp = DateTime.Now.ToString();
            // The signature is computed over the same timestamp string that is sent, so the two
            // must come from one DateTime.Now call; that string follows the device's culture
            // format.
            param.signature = Encode.GenerateHash(param.tokenid + param.action_name + param.timestamp + param.access_key_id, main.secretkey + App.token);

            param.input = inputdic;
            GETWebRequest gtr = new GETWebRequest();
            try
            {
                // If the reply has no "results" key, "error_msg" is read; if neither exists the
                // indexer throws, and the catch shows the alert.
                var returnObjects = gtr.sendRequest(param);
                object results = "";
                if (returnObjects.TryGetValue("results", out results))
                {
                    results = returnObjects["results"];
                }
                else
                {
                    results = returnObjects["error_msg"];
                }


                HRHelper.printMsg(results.ToString());
                List<CLeave> getleaveDetails = new List<CLeave>();

                // The chosen text is parsed as a JSON object; an error message that is not a JSON
                // object makes this throw, which ends in the alert.
                returnObjects = JsonConvert.DeserializeObject<Dictionary<string, object>>(results.ToString());
                foreach (var obj in returnObjects)
                {
                    List<CLeave> getLeaveList = new List<CLeave>();
                    // Only the "leavetypelist" entry is used; if it is missing, ApplyLeave
                    // receives an empty list.
                    if (obj.Key == "leavetypelist")
                    {
                        getLeaveList = JsonConvert.DeserializeObject<List<CLeave>>(obj.Value.ToString());
                        getleaveDetails = getLeaveList;
                    }
                }


                ApplyLeave AL = new ApplyLeave(getleaveDetails);  
                await Navigation.PushAsync(AL);
            }
            catch (Exception ex)
            {
                string exMessage = "";
                // exMessage is filled through the ref argument and shown with a retry hint.
                ex.GetOriginalException(ref exMessage);
                await DisplayAlert("Error!", exMessage + Environment.NewLine + "Please try again!", "OK");
            }
       }
        private void OnHalfDayLeaveButtonClicked(object sender, EventArgs e)
        {
           
        }
        private void OnMedicalLeaveButtonClicked(object sender, EventArgs e)
        {
            
        }
        /// <summary>
        /// Leave balance: uses the shared param, gtr and zyear fields, so every call overwrites the
        /// same Parameter instance before sending the entitlement action.
        /// </summary>
        private async void OnLeaveBalanceButtonClicked(object sender, EventArgs e)
        {
           
            var inputdic = new Dictionary<string, object>();

            inputdic.Add("zyear", zyear.ToString());
            param.action_name = "leave.list_leave_entitlement";
            param.tokenid = App.token;
            param.access_key_id = main.access_key_id;
            param.timestamp = DateTime.Now.ToString();
            param.signature = Encode.GenerateHash(param.tokenid + param.action_name + param.timestamp + param.access_key_id, main.secretkey + App.token);

            param.input = inputdic;

            try
            {
                var returnObjects = gtr.sendRequest(param);
                object results = "";
                if (returnObjects.TryGetValue("results", out results))
                {
                    results = returnObjects["results"];
                }
                else
                {
                    results = returnObjects["error_msg"];
                }


                HRHelper.printMsg(results.ToString());
                List<CLeave> getleaveDetails = new List<CLeave>();

                returnObjects = JsonConvert.DeserializeObject<Dictionary<string, object>>(results.ToString());
                // Every property of the results object is parsed as one CLeave whatever its key;
                // results shaped like {"a":{…},"b":{…}} give two records in that order, and a
                // value that is not a CLeave-shaped object throws.
                foreach (var obj in returnObjects)
                {
                    CLeave att = JsonConvert.DeserializeObject<CLeave>(obj.Value.ToString());
                    
                    getleaveDetails.Add(att);
                }
               

                // ViewLeaveBalance receives the records in server order, without the sort applied
                // in the constructor.
                ViewLeaveBalance vlb = new ViewLeaveBalance(getleaveDetails);

              await Navigation.PushAsync(vlb);


            }
            catch (Exception ex)
            {
                string exMessage = "";
                ex.GetOriginalException(ref exMessage);
                await DisplayAlert("Error!", exMessage + Environment.NewLine + "Please try again!", "OK");
            }

        }
        /// <summary>
        /// Leave Status sends the same compose action and year as Apply Leave and takes the same
        /// "leavetypelist", but opens ViewLeaveStatus instead.
        /// </summary>
        private async void OnLeaveStatusButtonClicked(object sender, EventArgs e)
        {
            int zyear = DateTime.Now.Year;
            Parameter param = new Parameter();

            Dictionary<string, object> inputdic = new Dictionary<string, object>();
            inputdic.Add("zyear", zyear.ToString());
            param.action_name = "leave.compose_leave";
            param.tokenid = App.token;
            param.access_key_id = main.access_key_id;
            param.timestamp = DateTime.Now.ToString();
            param.signature = Encode.GenerateHash(param.tokenid + param.action_name + param.timestamp + param.access_key_id, main.secretkey + App.token);

            param.input = inputdic;
            GETWebRequest gtr = new GETWebRequest();
            try
            {
                var returnObjects = gtr.sendRequest(param);
                object results = "";
                if (returnObjects.TryGetValue("results", out results))
                {
                    results = returnObjects["results"];
                }
                else
                {
                    results = returnObjects["error_msg"];
                }


                HRHelper.printMsg(results.ToString());
                List<CLeave> getleaveDetails = new List<CLeave>();

                returnObjects = JsonConvert.DeserializeObject<Dictionary<string, object>>(results.ToString());
                foreach (var obj in returnObjects)
                {
                    List<CLeave> getLeaveList = new List<CLeave>();
                    if (obj.Key == "leavetypelist")
                    {
                        getLeaveList = JsonConvert.DeserializeObject<List<CLeave>>(obj.Value.ToString());
                        getleaveDetails = getLeaveList;
                    }
                }

                ViewLeaveStatus VLS = new ViewLeaveStatus(getleaveDetails);
                await Navigation.PushAsync(VLS);
            }
            catch (Exception ex)
            {
                string exMessage = "";
                ex.GetOriginalException(ref exMessage);
                await DisplayAlert("Error!", exMessage + Environment.NewLine + "Please try again!", "OK");
            }
        }

        /// <summary>
        /// Opens the approval page straight away, without any server request.
        /// </summary>
        private async void OnApprovalButtonClicked(object sender, EventArgs e)
        {
            Approval ap = new Approval();
            await Navigation.PushAsync(ap);
        }

        /// <summary>
        /// Opens the leave type legend page with no server request.
        /// </summary>
        private async void LeaveReferencesButtonClicked(object sender, EventArgs e)
        {
            LeaveTypeLegend ltl = new LeaveTypeLegend();
            await Navigation.PushAsync(ltl);
        }
        #endregion
        #region Misc things put here in order
        /// <summary>
        /// Toggles the left panel, the same as the header menu lambda in the constructor.
        /// </summary>
        void topSideMenuButton_Tapped(object s, EventArgs e)
        {
            IsShowLeftPanel = !IsShowLeftPanel;
        }
        /// <summary>
        /// Runs the leave-balance handler, so it sends the entitlement request and opens
        /// ViewLeaveBalance.
        /// </summary>
        private async void bProfile_Tapped(object s, EventArgs e)
        {
            OnLeaveBalanceButtonClicked(s, e);
        }
        void headerMenu_Action(object s, EventArgs e)
        {
            ClosePanel();
        }
        /// <summary>
        /// Hides the left panel before popping, the same as the constructor's back-arrow lambda.
        /// </summary>
        private async void headerBackMenu_Action(object s, EventArgs e)
        {
            LeftPanel.Opacity = 0;
            await Navigation.PopAsync();
        }
        #endregion
    }
}
