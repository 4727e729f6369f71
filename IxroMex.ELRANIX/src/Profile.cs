/*
 * Builds a "My Profile" page from an already-loaded CProfile: a photo, staff, contact and
 * organisation details in grids, an update button and a Next Of Kin link, all inside a side-menu
 * page. Profile data reaches the page only through the constructor; the update handler fetches a
 * fresh profile from the web API with a signed Parameter and opens the edit page with it. Each API
 * call signs tokenid, action_name, timestamp and access_key_id with a key built from
 * main.secretkey plus App.token, so App.token must be set before any request is built. The logout
 * handler clears the stored Token and UserProfile rows, calls the API logout and swaps the app's
 * main page for the login page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Acr.UserDialogs;

using Xamarin.Forms;
using ScnSideMenu.Forms;

using Xamarin.Forms.Xaml;
using SQLite;
using Newtonsoft.Json;

using System.Net.Http.Headers;
using Plugin.Media;
using Plugin.Media.Abstractions;
using FreshEssentials;

namespace IxroMex.ELRANIX
{
    /// <summary>
    /// Side-menu page whose visible content is built entirely in the constructor; the handlers
    /// below either reload the profile from the API or navigate away.
    /// </summary>
    public class Profile : SideBarPage
    {
        /// <summary>
        /// Declared but never assigned in this class, so these stay null unless set from elsewhere.
        /// </summary>
        Image bAnnouncement { get; set; }
        Image bProfile { get; set; }
        Image bSearch { get; set; }
        Image bCalendar { get; set; }

        public SideBarPanel sideBar { get; set; }
        /// <summary>
        /// Shared request helper; the constructor's photo request and OnProfileButtonClicked both
        /// go through this instance.
        /// </summary>
        GETWebRequest gtr;
        /// <summary>
        /// Shared request parameters, filled in by the photo request in the constructor and
        /// overwritten by OnProfileButtonClicked; the update and logout handlers build their own
        /// local Parameter instead.
        /// </summary>
        Parameter param;
        /// <summary>
        /// Set once to the current calendar year when the page is constructed.
        /// </summary>
        int zyear;
        /// <summary>
        /// Expects op to be fully populated, because photourl, staffno, staffname, the address
        /// parts and the olevel names are read directly and photourl.Contains is called without a
        /// null check.
        /// </summary>
        public Profile(CProfile op) : base(PanelSetEnum.psLeftRight)
        {
            gtr = new GETWebRequest();
            param = new Parameter();

            DateTime now = DateTime.Now;

            zyear = now.Year;

            Title = main.pageTitle;

            // On iOS the back button label shown on the next page pushed over this one is forced
            // to "Back"; the system navigation bar itself is then hidden because HeaderStack draws
            // its own header.
            if (Device.RuntimePlatform == Device.iOS)
                NavigationPage.SetBackButtonTitle(this, "Back");
            NavigationPage.SetHasNavigationBar(this, false);

            BackgroundColor = Color.White;
            // LeftSwipeSize and TransparentSize are settings of the SideBarPage base that control
            // how the swipe-in side panel is triggered and how much margin stays uncovered.
            LeftSwipeSize = 10;
            TransparentSize = new Thickness(50, 0, 50, 20);


            // Tapping the header's menu icon flips IsShowLeftPanel, so the same tap opens the
            // panel when closed and closes it when open.
            TapGestureRecognizer ShowMenuClickedRecognizer = new TapGestureRecognizer();
            ShowMenuClickedRecognizer.Tapped += (s, e) =>
            {
                IsShowLeftPanel = !IsShowLeftPanel;
            };

            HeaderStack headerStack = new HeaderStack((int)MenuEnum.PageInner, false);
            headerStack.hSideMenu.GestureRecognizers.Add(ShowMenuClickedRecognizer);
            headerStack.headerTitle.Text = "My Profile".ToUpper();

            var separator1 = new BoxView { HeightRequest = 1, WidthRequest = 360, Color = main.separatorColor };
            var separator2 = new BoxView { HeightRequest = 1, WidthRequest = 360, Color = main.separatorColor };

            StackLayout profileStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
            };


            Image profilepicture = new Image { Aspect = Aspect.AspectFit, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, HeightRequest = 130, WidthRequest = 100 };

            // A photourl containing main.photourl is a server path (OnProfileButtonClicked
            // prefixes server photos with main.photourl); anything else is treated as a local
            // bundled image name such as "profilepic.png".
            if (op.photourl.Contains(main.photourl))
            {
                param.action_name = op.photourl;
                param.tokenid = App.token;
                param.access_key_id = main.access_key_id;
                param.timestamp = DateTime.Now.ToString();

                // Signature covers tokenid + action_name + timestamp + access_key_id in that
                // order, keyed by secretkey + token; here the photo URL itself is sent as the
                // action name.
                param.signature = Encode.GenerateHash(param.tokenid + param.action_name + param.timestamp + param.access_key_id, main.secretkey + App.token);

                param.input = new Dictionary<string, object>();

                // ImageSource.FromStream only stores the lambda, so sendPhotoRequest runs when the
                // image loader opens the stream and its returned bytes are wrapped in a
                // MemoryStream; the Source assignment is marshalled back to the main thread.
                Task.Run(() =>
                {
                    Device.BeginInvokeOnMainThread(() => profilepicture.Source = ImageSource.FromStream(() => new MemoryStream(gtr.sendPhotoRequest(param))));
                });
            }
            else
            {
                // A plain string assigned to Source is converted by Xamarin.Forms into a file or
                // URI image source.
                profilepicture.Source = op.photourl;


            }

            // The frame and the image are both sized to 120x120, so the 130x100 request given when
            // the image was created is replaced.
            var profile = new AdvancedFrame { HeightRequest = 120, WidthRequest = 120, OutlineColor = Color.White, BackgroundColor = Color.Transparent, Content = profilepicture };

            profile.Content = profilepicture;
            profilepicture.HeightRequest = profile.HeightRequest;
            profilepicture.WidthRequest = profile.WidthRequest;
            profileStack.Children.Add(profile);

            profileStack.HorizontalOptions = LayoutOptions.Center;
            profileStack.VerticalOptions = LayoutOptions.Center;
            profileStack.Margin = new Thickness(0, 10, 0, 10);


            Grid staffGrid = new Grid()
            {
                ColumnSpacing = 0,
                RowSpacing = 5,
                Margin = new Thickness(10, 10, 10, 10),
            };

            // Three columns in a 1.1 : 0.5 : 3 star ratio hold caption, colon and value; the same
            // ratio is reused by the contact and organisation grids so their columns line up.
            staffGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.1, GridUnitType.Star) });
            staffGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) });
            staffGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            staffGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            staffGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            //Staff No

            Label staffnoTitle = new Label
            {
                Text = "Staff No",
                TextColor = Color.Black,
                FontAttributes = FontAttributes.Bold,
            };


            Label colonLabel = new Label
            {
                Text = ":",
                TextColor = Color.Black,
                FontAttributes = FontAttributes.Bold
            };


            Label staffNoLabel = new Label
            {
                Text = op.staffno,
                TextColor = Color.Black,
                FontAttributes = FontAttributes.None

            };

            // Children.Add(view, column, row) places each label; row 0 is staff number and row 1
            // is name.
            staffGrid.Children.Add(staffnoTitle, 0, 0);
            staffGrid.Children.Add(colonLabel, 1, 0);
            staffGrid.Children.Add(staffNoLabel, 2, 0);


            //Name

            Label nameLabel = new Label
            {
                Text = "Name",
                TextColor = Color.Black,
                FontAttributes = FontAttributes.Bold
            };


            Label colonLabel2 = new Label
            {
                Text = ":",
                TextColor = Color.Black,
                FontAttributes = FontAttributes.Bold
            };


            Label nameLabel2 = new Label
            {
                Text = op.staffname,
                TextColor = Color.Black,
                FontAttributes = FontAttributes.None

            };

            staffGrid.Children.Add(nameLabel, 0, 1);
            staffGrid.Children.Add(colonLabel2, 1, 1);
            staffGrid.Children.Add(nameLabel2, 2, 1);

            //New Grid
            
            Label contactdirectoryLabel = new Label
            {
                Text = "Contact Directory",
                TextColor = Color.White,
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center
            };

            var contactDirectoryFrame = new AdvancedFrame { Padding = new Thickness(6, 6, 6, 6), BackgroundColor = main.headerBarColor, Content = contactdirectoryLabel, VerticalOptions = LayoutOptions.FillAndExpand };


            Grid contactGrid = new Grid()
            {
                ColumnSpacing = 0,
                RowSpacing = 5,
                Margin = new Thickness(10, 10, 10, 10),
            };

            contactGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.1, GridUnitType.Star) });
            contactGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) });
            contactGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            // The address row gets twice the star height of the phone and email rows because the
            // address text spans up to four lines.
            contactGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2, GridUnitType.Star) });
            contactGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            contactGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            //Address

            Label addressLabel = new Label
            {
                Text = "Address",
                TextColor = Color.Black,
                FontAttributes = FontAttributes.Bold,
            };


            Label colon2Label = new Label
            {
                Text = ":",
                TextColor = Color.Black,
                FontAttributes = FontAttributes.Bold
            };


            Label addressLabel2 = new Label
            {

                Text = op.address1 + ", " + op.address2 + ", " + op.address3 + Environment.NewLine + op.postcode + " " + op.city + "," + Environment.NewLine + op.statedesc + "," + Environment.NewLine + op.countrydesc,
                TextColor = Color.Black,
                FontAttributes = FontAttributes.None

            };

            contactGrid.Children.Add(addressLabel, 0, 0);
            contactGrid.Children.Add(colon2Label, 1, 0);
            contactGrid.Children.Add(addressLabel2, 2, 0);

            //Office Phone

            Label officephoneLabel = new Label
            {
                Text = "Office No.",
                TextColor = Color.Black,
                FontAttributes = FontAttributes.Bold,
            };


            Label colon3Label = new Label
            {
                Text = ":",
                TextColor = Color.Black,
                FontAttributes = FontAttributes.Bold
            };


            Label officephoneLabel2 = new Label
            {
                Text = op.officephone,
                TextColor = Color.Black,
                FontAttributes = FontAttributes.None

            };

            contactGrid.Children.Add(officephoneLabel, 0, 1);
            contactGrid.Children.Add(colon3Label, 1, 1);
            contactGrid.Children.Add(officephoneLabel2, 2, 1);

            //Email

            Label emailLabel = new Label
            {
                Text = "Email",
                TextColor = Color.Black,
                FontAttributes = FontAttributes.Bold,
            };


            Label colon5Label = new Label
            {
                Text = ":",
                TextColor = Color.Black,
                FontAttributes = FontAttributes.Bold
            };


            Label emailLabel2 = new Label
            {
                Text = op.email,
                TextColor = Color.Black,
                FontAttributes = FontAttributes.None

            };

            contactGrid.Children.Add(emailLabel, 0, 2);
            contactGrid.Children.Add(colon5Label, 1, 2);
            contactGrid.Children.Add(emailLabel2, 2, 2);


            //New Grid

            Label curOrgInfoLabel = new Label
            {
                Text = "Current Organization Info",
                TextColor = Color.White,
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center
            };

            var orgInfoFrame = new AdvancedFrame { Padding = new Thickness(6, 6, 6, 6), BackgroundColor = main.headerBarColor, Content = curOrgInfoLabel, VerticalOptions = LayoutOptions.FillAndExpand };


            Grid orgGrid = new Grid()
            {
                ColumnSpacing = 0,
                RowSpacing = 5,
                Margin = new Thickness(10, 10, 10, 10),
            };

            orgGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.1, GridUnitType.Star) });
            orgGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) });
            orgGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });

            // Org grid rows are not predefined; one row is added per organisation level that has a
            // name.
            HRHelper.printMsg("-----Populate Org Level into Dictionary-----");

            //Populate the org level to dictionary
            var orgLevel = new Dictionary<int, string> { { 0, "Company" }, { 1, "Division" }, { 2, "Dept" }, { 3, "Cost Center" }, { 4, "Unit" }, { 5, "Sub Unit" }, { 6, "Minor Unit" } };
            // Keys 0-6 of orgUnit line up with orgLevel so that olevel(N+1)name is labelled with
            // orgLevel[N], e.g. olevel2name under "Division".
            var orgUnit = new Dictionary<int, string> { { 0, op.olevel1name }, { 1, op.olevel2name }, { 2, op.olevel3name }, { 3, op.olevel4name }, { 4, op.olevel5name }, { 5, op.olevel6name }, { 6, op.olevel7name } };


            // rowStart counts rows actually added, so skipped levels leave no gaps in the grid.
            int rowStart = 0;
            // The loop starts at key 1, so only levels 1-6 (Division to Minor Unit) are
            // candidates; key 0 is never displayed.
            for (int i = 1; i <= 6; i++)
            {
                // Levels whose name is empty or null get no row; for example olevel2name "Sales",
                // olevel3name "" and olevel4name "CC1" produce Division in row 0 and Cost Center
                // in row 1.
                if (orgUnit[i] != "" && orgUnit[i] != null)
                {

                    orgGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                    //Org Unit

                    Label orgLabel = new Label
                    {
                        Text = orgLevel[i].ToString(),
                        TextColor = Color.Black,
                        FontAttributes = FontAttributes.Bold,
                    };


                    Label colon4Label = new Label
                    {
                        Text = ":",
                        TextColor = Color.Black,
                        FontAttributes = FontAttributes.Bold
                    };


                    Label orgLabel2 = new Label
                    {
                        Text = orgUnit[i].ToString(),
                        TextColor = Color.Black,
                        FontAttributes = FontAttributes.None
                    };

                    orgGrid.Children.Add(orgLabel, 0, rowStart);
                    orgGrid.Children.Add(colon4Label, 1, rowStart);
                    // rowStart++ is post-increment, so this value label goes in the same row as
                    // its caption and the counter moves on only afterwards.
                    orgGrid.Children.Add(orgLabel2, 2, rowStart++);
                }
            }


            

            var updateProfileButton = new Button
            {
                BackgroundColor = main.buttonOrangeColor,
                Text = "Update My Profile".ToUpper(),
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.End,
                HeightRequest = main.buttonHeight,
                WidthRequest = main.menu_image_width * 3,
                Margin = new Thickness(10, 0, 10, 0),
            };
            // The update button reloads the profile from the API instead of reusing op, so the
            // edit page gets current server data.
            updateProfileButton.Clicked += OnUpdateMyProfileButtonClicked;

            var nextOfKinLabel = new Label { Text = "Next Of Kin", TextColor = main.headerBarColor, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };

            var nextOfKinTapGesture = new TapGestureRecognizer();
            // The lambda is marked async but does not await; OnStaffNextOfKinButtonClicked starts
            // the navigation and the tap handler returns immediately.
            nextOfKinTapGesture.Tapped += async (s, e) => {
                OnStaffNextOfKinButtonClicked(s, e);
            };

            nextOfKinLabel.GestureRecognizers.Add(nextOfKinTapGesture);

            var buttonStack = new StackLayout
            {
                BackgroundColor = Color.White,
                Children = { updateProfileButton, nextOfKinLabel },
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 0, 0),
            };

            // Only the three detail grids and their separators scroll; the photo, buttons, header
            // and footer sit in fixed rows of the outer grid.
            var containerInfo = new StackLayout
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                Children = {
                    staffGrid,
                    separator1,
                    contactGrid,
                    separator2,
                    orgGrid
                }
            };

            var scrollView = new ScrollView { Content = containerInfo};

            var footerStack = new FooterStack();

            // On iOS the footer gets 30 units of bottom padding.
            if (Device.RuntimePlatform == "iOS")
                footerStack.Padding = new Thickness(0, 0, 0, 30);

            Grid content = new Grid()
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // iOS gets an extra first row for TopBarStack, which shifts every later row index by
            // one in the placement block below.
            if (Device.RuntimePlatform == "iOS")
                content.RowDefinitions.Add(new RowDefinition { Height = new GridLength(main.TopBarHeight, GridUnitType.Absolute) });

            content.RowDefinitions.Add(new RowDefinition { Height = new GridLength(main.headerfooterBarHeight, GridUnitType.Absolute) });
            // The star rows split the remaining height 1.5 : 3 : 0.8 among photo, scrolling
            // details and buttons; for example 530 units left over gives about 150, 300 and 80.
            content.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.5, GridUnitType.Star) });
            content.RowDefinitions.Add(new RowDefinition { Height = new GridLength(3, GridUnitType.Star) });
            content.RowDefinitions.Add(new RowDefinition { Height = new GridLength(.8, GridUnitType.Star) });


            // The footer row is main.FooterHeight tall on iOS and a fixed 40 units elsewhere.
            if (Device.RuntimePlatform == "iOS")
                content.RowDefinitions.Add(new RowDefinition { Height = new GridLength(main.FooterHeight, GridUnitType.Absolute) });
            else
                content.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) });


            // Both branches place the same five views in the same order; iOS just starts one row
            // lower to make room for the top bar in row 0.
            if (Device.RuntimePlatform == "iOS")
            {
                content.Children.Add(new TopBarStack(), 0, 0);
                content.Children.Add(headerStack, 0, 1);

                content.Children.Add(profileStack, 0, 2);
                content.Children.Add(scrollView, 0, 3);

                content.Children.Add(buttonStack, 0, 4);
                content.Children.Add(footerStack, 0, 5);
            }
            else
            {
                content.Children.Add(headerStack, 0, 0);
                content.Children.Add(profileStack, 0, 1);
                content.Children.Add(scrollView, 0, 2);

                content.Children.Add(buttonStack, 0, 3);
                content.Children.Add(footerStack, 0, 4);
            }


            // Side panel contents; tapping its header menu closes the panel through the base class
            // ClosePanel.
            sideBar = new SideBarPanel(main.headerfooterBarHeight);

            TapGestureRecognizer HideMenuClickedRecognizer = new TapGestureRecognizer();
            HideMenuClickedRecognizer.Tapped += (s, e) =>
            {
                ClosePanel();
            };

            sideBar.headerMenu.GestureRecognizers.Add(HideMenuClickedRecognizer);

            sideBar.BackgroundColor = main.sideMenuBgColor;

            // The left panel is kept invisible during construction and is only made visible in
            // OnAppearing; the back gesture hides it again before popping.
            LeftPanel.Opacity = 0;
            // Animation speed setting of the SideBarPage base for opening and closing the panel.
            SpeedAnimatePanel = 200;
            LeftPanel.Content = sideBar;

            TapGestureRecognizer backMenuTapGestureRecognizer = new TapGestureRecognizer();
            // Hides the side panel before the pop so it does not show during the back transition.
            backMenuTapGestureRecognizer.Tapped += async (s, e) =>
            {
                LeftPanel.Opacity = 0;
                await Navigation.PopAsync();
            };

            headerStack.hBackMenu.GestureRecognizers.Add(backMenuTapGestureRecognizer);

            // ContentLayout is the base page's content area; the built grid is the only child
            // added.
            ContentLayout.Children.Add(content);

        }

        /// <summary>
        /// Runs each time the page becomes visible, including when returning from a pushed page,
        /// and re-shows the side panel hidden in the constructor.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            LeftPanel.Opacity = 1;
        }

        /// <summary>
        /// Fetches the logged-in user's profile, fills display defaults and pushes a new Profile
        /// page built from it; failures in the request or JSON parsing end up in the error alert.
        /// </summary>
        async void OnProfileButtonClicked(object sender, EventArgs e)
        {
            param.action_name = "personnel.view_profile";
            param.tokenid = App.token;
            param.access_key_id = main.access_key_id;
            param.timestamp = DateTime.Now.ToString();

            param.signature = Encode.GenerateHash(param.tokenid + param.action_name + param.timestamp + param.access_key_id, main.secretkey + App.token);

            param.input = new Dictionary<string, object>();
            try
            {
                // The response is expected to hold a "results" entry whose JSON has an "object"
                // entry that deserialises to CProfile; a missing key throws and goes to the catch
                // block.
                var raw_message = gtr.sendRequest(param);
                var wrapper = JsonConvert.DeserializeObject<Dictionary<string, object>>(raw_message["results"].ToString());
                var profile = wrapper["object"];

                var profileJSON = JsonConvert.DeserializeObject<CProfile>(profile.ToString());
                HRHelper.printMsg(profile.ToString());

                // An empty photourl is replaced by a bundled image chosen by gender: 1 means male,
                // and any other value, including 0, falls to the female image and description.
                if (profileJSON.photourl == "")
                {
                    if (profileJSON.gender == 1)
                    {
                        profileJSON.genderdesc = "Male";
                        profileJSON.photourl = "profilepic.png";
                    }
                    else
                    {
                        profileJSON.genderdesc = "Female";
                        profileJSON.photourl = "profilefemale.png";
                    }
                }
                else { profileJSON.photourl = main.photourl + profileJSON.photourl; }

                // Empty contact and location fields become "-" so their labels show a placeholder
                // instead of blank space; null values are left as they are.
                if (profileJSON.homephone == "") { profileJSON.homephone = "-"; }
                if (profileJSON.handphone == "") { profileJSON.handphone = "-"; }
                if (profileJSON.officephone == "") { profileJSON.officephone = "-"; }
                if (profileJSON.postcode == "") { profileJSON.postcode = "-"; }
                if (profileJSON.city == "") { profileJSON.city = "-"; }
                if (profileJSON.icold == "") { profileJSON.icold = "-"; }

                // The combined address joins the three parts with no separator, e.g. "12 Jalan A"
                // and "Taman B" become "12 Jalan ATaman B"; the constructor builds its own
                // formatted address from the parts instead.
                profileJSON.address = profileJSON.address1 + profileJSON.address2 + profileJSON.address3;


                // A new Profile is pushed on top of the current one rather than refreshing it in
                // place.
                Profile gotoProfile = new Profile(profileJSON);
                await Navigation.PushAsync(gotoProfile);
            }
            catch (Exception ex)
            {
                string errorMsg = "";
                ex.GetOriginalException(ref errorMsg);
                await DisplayAlert("Error!", errorMsg + Environment.NewLine + "Please try again!" , "OK");
            }
        
        }
        /// <summary>
        /// Asks for confirmation, clears local login state, then tells the API and returns to the
        /// login page.
        /// </summary>
        async void OnLogoutButtonClicked(object sender, EventArgs e)
        {


            if (await DisplayAlert("Logout", "Do you want to logout?", "Yes", "No"))
            {
        

                // Local state is cleared before the API call, so the user counts as logged out on
                // this device even if the server call fails.
                App.IsUserLoggedIn = false;

                //remove token
                var connection1 = DependencyService.Get<SQLiteInterface>().GetConnection();
                // CreateTable makes sure the table exists so the query below does not fail on a
                // fresh database; only the first stored row of each table is deleted.
                connection1.CreateTable<Token>();
                var ct = connection1.Table<Token>().FirstOrDefault();
                if (ct != null)
                    connection1.Delete(ct);

                //remove user profile
                var connection2 = DependencyService.Get<SQLiteInterface>().GetConnection();
                connection2.CreateTable<UserProfile>();
                var cuf = connection2.Table<UserProfile>().FirstOrDefault();
                if (cuf != null)
                {
                    connection2.Delete(cuf);
                }

                //log out from API
                Parameter param = new Parameter();
                param.action_name = "logout";
                param.tokenid = App.token;
                param.access_key_id = main.access_key_id;
                param.timestamp = DateTime.Now.ToString();

                // The signature still uses App.token, which is why the token is only cleared after
                // the request has been sent.
                param.signature = Encode.GenerateHash(param.tokenid + param.action_name + param.timestamp + param.access_key_id, main.secretkey + App.token);
                GETWebRequest gtrLogout = new GETWebRequest();
                try
                {
                    Dictionary<string, object> raw_message = gtrLogout.sendRequest(param);

                    bool checkstatus = false;

                    // Success means the response has a "status" key whose value contains
                    // "success"; any other outcome is reported as unsuccessful, but the app still
                    // moves on to the login page.
                    foreach (KeyValuePair<string, object> kvp in raw_message)
                    {
                        if (kvp.Key.ToString().Equals("status"))
                        {
                            if (kvp.Value.ToString().Contains("success"))
                            {
                                checkstatus = true;
                            }
                        }
                    }

                    if (checkstatus)
                    {
                        await DisplayAlert("Success", "Logout successful!", "OK");
                    }
                    else
                    {
                        await DisplayAlert("Error", "Logout unsuccessful!", "OK");
                    }

                    //remove token
                    App.token = null;
                    // Replacing MainPage with a new NavigationPage around LoginPage discards the
                    // whole current navigation stack.
                    Application.Current.MainPage = new NavigationPage(new LoginPage())
                    {
                        BarBackgroundColor = main.darkGreyColor,
                        BarTextColor = Color.White,
                    };
                    // Runs on this page's navigation, which belongs to the stack just replaced
                    // above.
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
        /// Loads a fresh profile and opens UpdateMyProfile with it; unlike OnProfileButtonClicked
        /// it leaves photourl and gender as returned by the server.
        /// </summary>
        private async void OnUpdateMyProfileButtonClicked(object sender, EventArgs e)
        {

            // Local param and gtr shadow the page's fields, so this request cannot overwrite the
            // Parameter used by the photo request.
            Parameter param = new Parameter();
            param.action_name = "personnel.view_profile";
            param.tokenid = App.token;
            param.access_key_id = main.access_key_id;
            param.timestamp = DateTime.Now.ToString();

            param.signature = Encode.GenerateHash(param.tokenid + param.action_name + param.timestamp + param.access_key_id, main.secretkey + App.token);

            param.input = new Dictionary<string, object>();
            GETWebRequest gtr = new GETWebRequest();
            try
            {
                // Same response shape as OnProfileButtonClicked: "results" wraps an "object"
                // holding the profile JSON, and any missing key lands in the catch block.
                var raw_message = gtr.sendRequest(param);
                var wrapper = JsonConvert.DeserializeObject<Dictionary<string, object>>(raw_message["results"].ToString());
                var profile = wrapper["object"];

                var profileJSON = JsonConvert.DeserializeObject<CProfile>(profile.ToString());
                HRHelper.printMsg(profile.ToString());

                // Empty phone, postcode, city and icold values become "-" before the edit page
                // receives them.
                if (profileJSON.homephone == "") { profileJSON.homephone = "-"; }
                if (profileJSON.handphone == "") { profileJSON.handphone = "-"; }
                if (profileJSON.officephone == "") { profileJSON.officephone = "-"; }
                if (profileJSON.postcode == "") { profileJSON.postcode = "-"; }
                if (profileJSON.city == "") { profileJSON.city = "-"; }
                if (profileJSON.icold == "") { profileJSON.icold = "-"; }



                UpdateMyProfile gotoProfile = new UpdateMyProfile(profileJSON);
                await Navigation.PushAsync(gotoProfile);
            }
            catch (Exception ex)
            {
                string errorMsg = "";
                ex.GetOriginalException(ref errorMsg);
                await DisplayAlert("Error!", errorMsg + Environment.NewLine + "Please try again!", "OK");
            }

        }

        /// <summary>
        /// Opens the next-of-kin page with no data passed in; StaffNextOfKin gets what it needs on
        /// its own.
        /// </summary>
        private async void OnStaffNextOfKinButtonClicked(object sender, EventArgs e)
        {
            StaffNextOfKin gotoNextOfKin = new StaffNextOfKin();
            await Navigation.PushAsync(gotoNextOfKin);
        }

        /// <summary>
        /// Hides the side panel before popping, the same as the header back gesture.
        /// </summary>
        private async void CancelButton_Clicked(object sender, EventArgs e)
        {
            LeftPanel.Opacity = 0;
            await Navigation.PopAsync();
        }



    }
}
