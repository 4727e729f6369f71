/*
 * Shows a read-only table of leave balances from the CLeave list the constructor receives, sorted
 * by leave description, inside the app's standard page frame of header, scrolling body, footer and
 * a swipeable left side panel. The constructor builds everything at once, and the page has no call
 * that refreshes the table afterwards. The profile handler sends a signed "personnel.view_profile"
 * request through the shared gtr and param fields, unpacks the nested JSON into a CProfile, fills
 * display defaults and pushes a Profile page. The logout handler deletes the stored Token and
 * UserProfile rows, sends a signed "logout" request and replaces the app's main page with the
 * login page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Newtonsoft.Json;
using ScnSideMenu.Forms;
using SQLite;
using FreshEssentials;

namespace IxroMex.ELRANIX
{
    /// <summary>
    /// Panel set psLeftRight is passed to the base SideBarPage, which provides LeftPanel,
    /// ContentLayout, IsShowLeftPanel and ClosePanel used below.
    /// </summary>
    public class ViewLeaveBalance : SideBarPage
    {
        /// <summary>
        /// The web client and request parameter are kept per page instance and reused, then
        /// overwritten field by field, on each profile request.
        /// </summary>
        GETWebRequest gtr;
        Parameter param;
        public string leaveType { get; set; }
        public string leaveDesc { get; set; }
        public int balance { get; set; }
        public List<CLeave> ListCLeaveObj { get; set; }
        private Image bAnnouncement { get; set; }
        private Image bProfile { get; set; }
        private Image bSearch { get; set; }
        private Image bCalendar { get; set; }
        /// <summary>
        /// Current year taken once at construction, so a page kept open past New Year keeps the old
        /// year.
        /// </summary>
        int zyear;
        /// <summary>
        /// c must not be null, because it is enumerated without a check; an empty list yields a
        /// grid with only its fixed first row.
        /// </summary>
        public ViewLeaveBalance(List<CLeave> c) : base(PanelSetEnum.psLeftRight)
        {

            gtr = new GETWebRequest();
            param = new Parameter();
            DateTime d = DateTime.Now;
            zyear = d.Year;

            Title = main.pageTitle;

            if (Device.RuntimePlatform == Device.iOS)
            {
                NavigationPage.SetBackButtonTitle(this, "Back");
            }
            // The page draws its own HeaderStack, so the navigation bar is hidden; the iOS back
            // title set above affects only pages pushed from here.
            NavigationPage.SetHasNavigationBar(this, false);

            BackgroundColor = Color.White;

            Grid MainGrid = new Grid();

            MainGrid.ColumnSpacing = 0;
            MainGrid.RowSpacing = 0;

            // Two star columns at 2:1 give the leave type two thirds of the width and the balance
            // one third.
            MainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            MainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            // Only row 0 gets an explicit 40-unit height; the data rows added from index 1 rely on
            // the labels' own HeightRequest of 40.
            MainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) });

            MainGrid.BackgroundColor = main.gridBackgroundColor;

            Label leaveTypeHeader = new Label
            {
                FontSize = 18,
                Text = "Leave Type",
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,

            };

            AdvancedFrame afleaveTypeHeader = new AdvancedFrame
            {
                WidthRequest = 100,
                Corners = RoundedCorners.TopLeft | RoundedCorners.BottomLeft,
                CornerRadius = 20,
                OutlineColor = Color.White,
                BackgroundColor = main.darkGreyColor,
                Content = leaveTypeHeader,
                Margin = new Thickness(10, 0, 0, 0),
            };

            Label balanceHeader = new Label
            {
                FontSize = 18,
                Text = "Balance",
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center, 

            };

            AdvancedFrame afbalanceHeader = new AdvancedFrame
            {
                WidthRequest = 100,
                Corners = RoundedCorners.TopRight | RoundedCorners.BottomRight,
                CornerRadius = 20,
                OutlineColor = Color.White,
                BackgroundColor = main.darkGreyColor,
                Content = balanceHeader,
                Margin = new Thickness(0, 0, 10, 0),
            };

            // Starts at 1 because row 0 is the fixed header row.
            var rowIndex = 1;
            // Sorting by description sets display order: with "Sick" and "Annual" in c, ANNUAL
            // goes in row 1 and SICK in row 2, whatever the input order.
            foreach (var r in c.OrderBy(r => r.leavetypedesc).ToList())
            {
                var leaveTypeLabel = new Label { Text = r.leavetypedesc.ToUpper(), TextColor = Color.Black };
                leaveTypeLabel.BackgroundColor = main.gridBackgroundColor;
                leaveTypeLabel.VerticalTextAlignment = TextAlignment.Center;
                leaveTypeLabel.Margin = new Thickness(20, 5, 0, 0);
                leaveTypeLabel.HeightRequest = 40;
                MainGrid.Children.Add(leaveTypeLabel, 0, rowIndex);

                var balanceLabel = new Label { TextColor = Color.Black, VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center };
                balanceLabel.BackgroundColor = main.platinumColor;
                balanceLabel.Margin = new Thickness(0, 5, 20, 0);
                balanceLabel.HeightRequest = 40;
                // Only entries with showbalance equal to 1 show their real balance; any other
                // value shows "0.0" even if balance is non-zero.
                if (r.showbalance == 1)
                {
                    balanceLabel.Text = r.balance.ToString();
                }
                else
                {
                    balanceLabel.Text = "0.0";
                }

                MainGrid.Children.Add(balanceLabel, 1, rowIndex);

                rowIndex++;
            }

            HeaderStack header = new HeaderStack((int)MenuEnum.PageInner, false);

            // LeftSwipeSize and TransparentSize are passed to the SideBarPage base, which handles
            // the swipe gesture and the panel overlay.
            LeftSwipeSize = 10;
            TransparentSize = new Thickness(50, 0, 50, 20);

            var sideMenuTap = new TapGestureRecognizer();
            sideMenuTap.Tapped += (s, e) =>
            {
                IsShowLeftPanel = !IsShowLeftPanel;
            };
            header.hSideMenu.GestureRecognizers.Add(sideMenuTap);

            header.headerTitle.Text = "View Leave Balance".ToUpper();

            var maincontent = new StackLayout
            {
                Children = { MainGrid }
            };

            ScrollView scroll = new ScrollView
            {
                Content = maincontent,
            };

            var FooterStackObj = new FooterStack();

            // The extra bottom padding on iOS pairs with the main.FooterHeight footer row chosen
            // further down.
            if (Device.RuntimePlatform == Device.iOS)
            {
                FooterStackObj.Padding = new Thickness(0, 0, 0, 30);
            }

            var pageGrid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand
            };


            // iOS gets an extra top-bar row, so every later row index is shifted by one on that
            // platform.
            if (Device.RuntimePlatform == Device.iOS)
            {
                pageGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(main.TopBarHeight, GridUnitType.Absolute) });
            }
            pageGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(main.headerfooterBarHeight, GridUnitType.Absolute) });
            pageGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            // The footer row height differs by platform: main.FooterHeight on iOS and a fixed 40
            // elsewhere.
            if (Device.RuntimePlatform == Device.iOS)
            {
                pageGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(main.FooterHeight, GridUnitType.Absolute) });
            }
            else {
                pageGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) });
            }

            // These Children.Add row indexes must match the rows defined above: the star row
            // holding the scroll view is 2 on iOS and 1 elsewhere; a mismatch puts content in a
            // fixed-height row.
            if (Device.RuntimePlatform == Device.iOS)
            {
                pageGrid.Children.Add(new TopBarStack(), 0, 0);
                pageGrid.Children.Add(header, 0, 1);
                pageGrid.Children.Add(scroll, 0, 2);
                pageGrid.Children.Add(FooterStackObj, 0, 3);
            }
            else {
                pageGrid.Children.Add(header, 0, 0);
                pageGrid.Children.Add(scroll, 0, 1);
                pageGrid.Children.Add(FooterStackObj, 0, 2);
            }

            var panel = new SideBarPanel(main.headerfooterBarHeight);
            var paneldisMiss = new TapGestureRecognizer(); paneldisMiss.Tapped += (s, e) => { ClosePanel(); };
            panel.headerMenu.GestureRecognizers.Add(paneldisMiss);
            panel.BackgroundColor = main.sideMenuBgColor;
            // The panel stays invisible until OnAppearing sets opacity to 1, and the back handler
            // sets it to 0 again before popping, so it is hidden while the page is entering or
            // leaving.
            LeftPanel.Opacity = 0;

            SpeedAnimatePanel = 200;

            LeftPanel.Content = panel;

            var backclicked = new TapGestureRecognizer();
            // Pops only this page off the navigation stack and does not close the side panel
            // first.
            backclicked.Tapped += async (s, e) =>
            {
                LeftPanel.Opacity = 0;
                await Navigation.PopAsync();
            };
            header.hBackMenu.GestureRecognizers.Add(backclicked);

            ContentLayout.Children.Add(pageGrid);

        }

        /// <summary>
        /// Makes the left panel visible again each time the page appears, undoing the opacity of 0
        /// set in the constructor and by the back handlers.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            LeftPanel.Opacity = 1;

        }

        /// <summary>
        /// Same toggle as the lambda attached to the header's side menu icon in the constructor.
        /// </summary>
        void OnSideMenuTapped(object s, EventArgs e)
        {
            IsShowLeftPanel = !IsShowLeftPanel;
        }

        void OnPanelDismissTapped(object s, EventArgs e) { ClosePanel(); }

        /// <summary>
        /// Mirrors the constructor's back lambda: hides the panel, then pops this page.
        /// </summary>
        async void OnBackTapped(object s, EventArgs e)
        {
            LeftPanel.Opacity = 0;
            await Navigation.PopAsync();
        }

        /// <summary>
        /// Builds the request on the shared param field, so all of its values come from this call,
        /// with an empty input dictionary.
        /// </summary>
        async void OnProfileButtonClicked(object sender, EventArgs e)
        {
            param.action_name = "personnel.view_profile";
            param.tokenid = App.token;
            param.access_key_id = main.access_key_id;
            param.timestamp = DateTime.Now.ToString();
            // The signature hashes token, action name, timestamp and access key in that order,
            // keyed with main.secretkey plus the token; the order of concatenation must match what
            // the server expects.
            param.signature = Encode.GenerateHash(param.tokenid + param.action_name + param.timestamp + param.access_key_id, (main.secretkey + App.token));
            param.input = new Dictionary<string, Object>();

            try
            {

                // sendRequest is synchronous here, so the UI thread waits for the response.
                Dictionary<string, Object> jsonResults = gtr.sendRequest(param);

                // The response is nested: "results" holds JSON whose "object" key holds the
                // profile; a missing key throws and ends in the error alert below.
                var results = jsonResults["results"].ToString();
                var res = JsonConvert.DeserializeObject<Dictionary<String, Object>>(results);
                var results2 = res["object"]; ;
                CProfile prf = JsonConvert.DeserializeObject<CProfile>(results2.ToString());

                HRHelper.printMsg(results2.ToString());

                // An empty photourl picks a bundled image by gender: 1 gives profilepic.png and
                // "Male", any other value gives profilefemale.png and "Female"; a non-empty one is
                // made absolute by prefixing main.photourl.
                if (prf.photourl == "")
                {
                    if (prf.gender == 1)
                    {
                        prf.genderdesc = "Male";
                        prf.photourl = "profilepic.png";
                    }
                    else
                    {
                        prf.genderdesc = "Female";
                        prf.photourl = "profilefemale.png";
                    }
                }
                else
                {
                    prf.photourl = (main.photourl) + prf.photourl;
                }

                // Empty contact and address fields become "-" so the profile page shows a
                // placeholder; null values are left as they are.
                if (prf.homephone == "") { prf.homephone = "-"; }
                if (prf.handphone == "") { prf.handphone = "-"; }
                if (prf.officephone == "") { prf.officephone = "-"; }
                if (prf.postcode == "") { prf.postcode = "-"; }
                if (prf.city == "") { prf.city = "-"; }
                if (prf.icold == "") { prf.icold = "-"; }

                // The three address parts are joined with no separator, for example "1 Main St"
                // and "Block A" become "1 Main StBlock A".
                prf.address = prf.address1 + prf.address2 + prf.address3;

                var Info = new Profile(prf);
                await Navigation.PushAsync(Info);

            }
            catch (Exception ex)
            {
                string errorMsg = "";

                // GetOriginalException fills errorMsg by reference, and that text is shown to the
                // user with a retry hint.
                ex.GetOriginalException(ref errorMsg);
                await DisplayAlert("Error!", errorMsg + Environment.NewLine + "Please try again!", "OK");
            }

        }

        /// <summary>
        /// Local session data is cleared before the server call, so the device is logged out
        /// locally even if the request fails or reports an error.
        /// </summary>
        async void OnLogoutButtonClicked(object sender, EventArgs e)
        {

            bool answer = await DisplayAlert("Logout", "Do you want to logout?", "Yes", "No");
            if (answer)
            {

                App.IsUserLoggedIn = false;

                // CreateTable makes sure the table exists before it is queried; only the first
                // Token row is deleted, as is the first UserProfile row below.
                var connection = DependencyService.Get<SQLiteInterface>().GetConnection();
                connection.CreateTable<Token>();

                var uToken = connection.Table<Token>().FirstOrDefault();

                if (uToken != null)
                    connection.Delete(uToken);

                var connection1 = DependencyService.Get<SQLiteInterface>().GetConnection();
                connection1.CreateTable<UserProfile>();

                var uProfile = connection1.Table<UserProfile>().FirstOrDefault();

                if (uProfile != null)
                {
                    connection1.Delete(uProfile);
                }

                // These local param and gtr variables hide the page's fields, so logout leaves the
                // shared profile request state untouched.
                Parameter param = new Parameter();

                param.action_name = "logout";
                param.tokenid = App.token;
                param.access_key_id = main.access_key_id;
                param.timestamp = DateTime.Now.ToString();
                param.signature = Encode.GenerateHash(param.tokenid + param.action_name + param.timestamp + param.access_key_id, (main.secretkey + App.token));

                GETWebRequest gtr = new GETWebRequest();

                try
                {
                    Dictionary<string, Object> jsonResults = gtr.sendRequest(param);

                    Boolean b = false;
                    // Success means any "status" key whose value contains "success"; a missing
                    // status or any other value counts as failure.
                    foreach (KeyValuePair<string, Object> kvp in jsonResults)
                    {
                        if (kvp.Key.ToString().Equals("status") && (kvp.Value.ToString().Contains("success")))
                        {
                            b = true;
                        }
                    }

                    if (b != true)
                    {
                        await DisplayAlert("Error", "Logout unsuccessful!", "OK");
                    }
                    else
                    {
                        await DisplayAlert("Success", "Logout successful!", "OK");
                    }

                    // The token is cleared and the login page installed whatever the server
                    // reported, but this is skipped if sendRequest throws, in which case only the
                    // error alert is shown.
                    App.token = null;
                    Application.Current.MainPage = new NavigationPage(new LoginPage()) { BarBackgroundColor = main.darkGreyColor, BarTextColor = Color.White };
                    await Navigation.PopToRootAsync();


                }
                catch (Exception ex)
                {
                    string errorMsg = "";

                    ex.GetOriginalException(ref errorMsg);
                    await DisplayAlert("Error!", errorMsg + Environment.NewLine + "Please try again!", "OK");
                }
            }

        }

        /// <summary>
        /// Shows the given text in an alert titled "Bla" with a single OK button.
        /// </summary>
        public async void displayCLeave(string c)
        {
            await DisplayAlert("Bla", c, "OK");
        }

    }
}
