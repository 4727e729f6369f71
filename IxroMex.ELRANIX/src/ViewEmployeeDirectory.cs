/*
 * Builds a read-only detail page for one employee, taken from the CProfile handed to the
 * constructor. The page stacks a header, the photo, and three label grids (staff number and name,
 * contact details, organisation levels) inside a scroll view, with a footer and a left side panel.
 * Photos on the app's photo server are downloaded synchronously through a signed request, and the
 * office number and email labels open tel: and mailto: links when tapped. The class also has a
 * handler that fetches the signed-in user's profile and pushes a Profile page, and a logout
 * handler that clears the stored token and user rows, calls the logout action and resets the main
 * page to the login page. Every server call is signed the same way, and the shared param field is
 * reused by the photo download and the profile handler.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xamarin.Forms;
using ScnSideMenu.Forms;
using FreshEssentials;
using Newtonsoft.Json;
using Acr.UserDialogs;

namespace IxroMex.ELRANIX
{
	/// <summary>
	/// A side-bar page whose whole layout is built once in the constructor, so nothing on it
	/// refreshes after the page is created.
	/// </summary>
	public class ViewEmployeeDirectory : SideBarPage
    {
        /// <summary>
        /// Request helper and request parameters shared by the constructor's photo download and
        /// OnProfileButtonClicked; each use overwrites every field before sending.
        /// </summary>
        GETWebRequest gtr = new GETWebRequest();
        Parameter param = new Parameter();

        Image bAnnouncement { get; set; }
        Image bProfile { get; set; }
        Image bSearch { get; set; }
        Image bCalendar { get; set; }
        Image profilepicture { get; set; }

        /// <summary>
        /// Holds the year at the moment the page is constructed.
        /// </summary>
        int zyear;

        /// <summary>
        /// op must have non-null photourl, officeno, extno and email, because Contains, Equals and
        /// Replace are called on them directly and would throw NullReferenceException.
        /// </summary>
        public ViewEmployeeDirectory(CProfile op) : base(PanelSetEnum.psLeftRight)
        {
            Title = main.pageTitle;

            if (Device.RuntimePlatform == "iOS")
           {
                NavigationPage.SetBackButtonTitle(this, "Back");
            }
            // The platform navigation bar is hidden; HeaderStack draws the title and the back
            // arrow, which is wired to PopAsync near the end of the constructor.
            NavigationPage.SetHasNavigationBar(this, false);

            zyear = DateTime.Now.Year;

			BackgroundColor = Color.White;

            LeftSwipeSize = 10;
            TransparentSize = new Thickness(50, 0, 50, 20);
            // Tapping the header's side-menu icon toggles the left panel open or closed.
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += (s, e) =>
            {
                IsShowLeftPanel = !IsShowLeftPanel;
            };

            var hs = new HeaderStack((int)MenuEnum.PageInner, false); /* set page indicator for the header*/
            hs.hSideMenu.GestureRecognizers.Add(tapGestureRecognizer);
            hs.headerTitle.Text = "Employee Directory".ToUpper();

            var underLine1 = new BoxView { HeightRequest = 1, WidthRequest = 360, Color = main.separatorColor };
            var underLine2 = new BoxView { HeightRequest = 1, WidthRequest = 360, Color = main.separatorColor};

            StackLayout stackInfo = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
            };

            Image imgProfile = new Image
            {
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 130,
                WidthRequest = 100
            };

            // A URL containing the photo base address is fetched from the server with the signed
            // request below; any other value, such as a bundled "profilepic.png", is used directly
            // as an image source.
            if (op.photourl.Contains(main.photourl))
            {
                param.action_name = op.photourl;
                param.tokenid = App.token;
                param.access_key_id = main.access_key_id;
                param.timestamp = DateTime.Now.ToString();
                // The signature hashes token, action, timestamp and access key in that order,
                // keyed with secretkey plus token; the same concatenation order is used by every
                // request in this class.
                param.signature = Encode.GenerateHash(param.tokenid + param.action_name + param.timestamp + param.access_key_id, main.secretkey + App.token);
                param.input = new Dictionary<string, object>();
                // The download runs synchronously on the constructing thread, so the page is not
                // built until the bytes arrive or the call throws.
                var imageAsBytes = gtr.sendPhotoRequest(param);
                // The factory builds a fresh MemoryStream over the same bytes each time it is
                // called, so the image can be reloaded without reusing a consumed stream.
                imgProfile.Source = ImageSource.FromStream(() => new MemoryStream(imageAsBytes));
            }
            else
            {
                imgProfile.Source = op.photourl;
            }

            AdvancedFrame imageframe = new AdvancedFrame
            {
                HeightRequest = 120,
                WidthRequest = 120,
                OutlineColor = Color.White,
                BackgroundColor = Color.Transparent,
                Content = imgProfile,
            };
            // Image size is reset to the frame's 120 by 120, replacing the 130 by 100 set when the
            // image was created.
            imageframe.Content = imgProfile;
            imgProfile.HeightRequest = imageframe.HeightRequest;
            imgProfile.WidthRequest = imageframe.WidthRequest;

            stackInfo.Children.Add(imageframe);
            stackInfo.HorizontalOptions = LayoutOptions.Center;
            stackInfo.VerticalOptions = LayoutOptions.Center;
            stackInfo.Margin = new Thickness(0, 10, 0, 10);

            // Three star columns hold label, colon and value in a 1.1 : 0.5 : 3 ratio; for a
            // 360-wide page less 20 of margin, 340 / 4.6 gives about 81, 37 and 222.
            var gridContent = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 5,
                Margin = new Thickness(10, 10, 10, 10)
            };
            gridContent.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1.1, GridUnitType.Star) });
            gridContent.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0.5, GridUnitType.Star) });
            gridContent.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(3, GridUnitType.Star) });
            gridContent.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            gridContent.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });

            Label lblLbl1 = new Label();
            lblLbl1.Text = "Staff No";
            lblLbl1.TextColor = Color.Black;
            lblLbl1.FontAttributes = FontAttributes.Bold;

            Label lblLbl2 = new Label();
            lblLbl2.Text = ":";
            lblLbl2.TextColor = Color.Black;
            lblLbl2.FontAttributes = FontAttributes.Bold;

            Label lblLbl3 = new Label();
            lblLbl3.Text = op.staffno;
            lblLbl3.TextColor = Color.Black;
            lblLbl3.FontAttributes = FontAttributes.None;

            // Children.Add takes the view, then the column, then the row.
            gridContent.Children.Add(lblLbl1, 0, 0);
            gridContent.Children.Add(lblLbl2, 1, 0);
            gridContent.Children.Add(lblLbl3, 2, 0);

            Label lblLbl4 = new Label();
            lblLbl4.Text = "Name";
            lblLbl4.TextColor = Color.Black;
            lblLbl4.FontAttributes = FontAttributes.Bold;

            Label lblLbl5 = new Label();
            lblLbl5.Text = ":";
            lblLbl5.TextColor = Color.Black;
            lblLbl5.FontAttributes = FontAttributes.Bold;

            Label lblLbl6 = new Label();
            lblLbl6.Text = op.staffname;
            lblLbl6.TextColor = Color.Black;
            lblLbl6.FontAttributes = FontAttributes.None;

            gridContent.Children.Add(lblLbl4, 0, 1);
            gridContent.Children.Add(lblLbl5, 1, 1);
            gridContent.Children.Add(lblLbl6, 2, 1);

            Label lblLabel = new Label();
            lblLabel.Text = "Contact Directory";
            lblLabel.TextColor = Color.White;
            lblLabel.FontAttributes = FontAttributes.Bold;
            lblLabel.HorizontalTextAlignment = TextAlignment.Center;

            AdvancedFrame advFrame1 = new AdvancedFrame
            {
                Padding = new Thickness(6, 6, 6, 6),
                BackgroundColor = main.headerBarColor,
                Content = lblLabel,
				VerticalOptions = LayoutOptions.FillAndExpand
            };

            var gridContent1 = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 5,
                Margin = new Thickness(10, 10, 10, 10)
            };
            gridContent1.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1.1, GridUnitType.Star) });
            gridContent1.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0.5, GridUnitType.Star) });
            gridContent1.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(3, GridUnitType.Star) });
            gridContent1.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            gridContent1.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            gridContent1.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });

            Label lblLbl7 = new Label();
            lblLbl7.Text = "Location";
            lblLbl7.TextColor = Color.Black;
            lblLbl7.FontAttributes = FontAttributes.Bold;

            Label lblLbl8 = new Label();
            lblLbl8.Text = ":";
            lblLbl8.TextColor = Color.Black;
            lblLbl8.FontAttributes = FontAttributes.Bold;

            Label lblLbl9 = new Label();
            lblLbl9.Text = op.locationdesc;
            lblLbl9.TextColor = Color.Black;
            lblLbl9.FontAttributes = FontAttributes.None;

            gridContent1.Children.Add(lblLbl7, 0, 0);
            gridContent1.Children.Add(lblLbl8, 1, 0);
            gridContent1.Children.Add(lblLbl9, 2, 0);

            Label lblLbl10 = new Label();
            lblLbl10.Text = "Office No.";
            lblLbl10.TextColor = Color.Black;
            lblLbl10.FontAttributes = FontAttributes.Bold;

            Label lblLbl11 = new Label();
            lblLbl11.Text = ":";
            lblLbl11.TextColor = Color.Black;
            lblLbl11.FontAttributes = FontAttributes.Bold;

            Label lblLbl12 = new Label();
            lblLbl12.TextColor = Color.Black;
            lblLbl12.FontAttributes = FontAttributes.None;

            // contactnos is the shown text and contacttocall is the dialled number; only the
            // office number is dialled, and when it is empty the tap opens a bare "tel:" URI.
            string contactnos = "";
            string contacttocall = "";
            if (!op.officeno.Equals(""))
            {
                contactnos = op.officeno;
                contacttocall = op.officeno;
            }
            // The extension goes on a new line, so office "03-555 0100" with extension "12" shows
            // as "03-555 0100" and then "Ext No. 12".
            if (!op.extno.Equals(""))
            {
                contactnos = contactnos + Environment.NewLine + "Ext No. " + op.extno;
            }

            lblLbl12.Text = contactnos;

            lblLbl12.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    // Spaces and hyphens are removed before dialling, so "03-555 0100" becomes
                    // "tel:035550100".
                    Device.OpenUri(new Uri("tel:" + contacttocall.Replace(" ", "").Replace("-", "")));
                })
            });

            gridContent1.Children.Add(lblLbl10, 0, 1);
            gridContent1.Children.Add(lblLbl11, 1, 1);
            gridContent1.Children.Add(lblLbl12, 2, 1);

            Label lblLbl13 = new Label();
            lblLbl13.Text = "Email";
            lblLbl13.TextColor = Color.Black;
            lblLbl13.FontAttributes = FontAttributes.Bold;

            Label lblLbl14 = new Label();
            lblLbl14.Text = ":";
            lblLbl14.TextColor = Color.Black;
            lblLbl14.FontAttributes = FontAttributes.Bold;

            Label lblLbl15 = new Label();
            lblLbl15.Text = op.email;
            lblLbl15.TextColor = Color.Black;
            lblLbl15.FontAttributes = FontAttributes.None;

            lblLbl15.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    // Spaces are removed from the address before the mailto: URI is built.
                    Device.OpenUri(new Uri("mailto:" + op.email.Replace(" ", "")));
                })
            });

            gridContent1.Children.Add(lblLbl13, 0, 2);
            gridContent1.Children.Add(lblLbl14, 1, 2);
            gridContent1.Children.Add(lblLbl15, 2, 2);

            Label lblLabel1 = new Label();
            lblLabel1.Text = "Current Organization Info";
            lblLabel1.TextColor = Color.White;
            lblLabel1.FontAttributes = FontAttributes.Bold;
            lblLabel1.HorizontalTextAlignment = TextAlignment.Center;

            AdvancedFrame advFrame2 = new AdvancedFrame
            {
                Padding = new Thickness(6, 6, 6, 6),
                BackgroundColor = main.headerBarColor,
                Content = lblLabel1,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var gridContent2 = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 5,
                Margin = new Thickness(10, 10, 10, 10)
            };
            gridContent2.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1.1, GridUnitType.Star) });
            gridContent2.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0.5, GridUnitType.Star) });
            gridContent2.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(3, GridUnitType.Star) });

            HRHelper.printMsg("-----Populate Org Level into Dictionary-----");

            // Both dictionaries share keys 0 to 6, so orglevel_desc[i] names the level whose value
            // is org_desc[i]; org_desc[i] holds olevel(i+1).
            Dictionary<int, string> orglevel_desc = new Dictionary<int, string>() { { 0, "Company" }, { 1, "Division" }, { 2, "Dept" }, { 3, "Cost Center" }, { 4, "Unit" }, { 5, "Sub Unit" }, { 6, "Minor Unit" } };
            Dictionary<int, string> org_desc = new Dictionary<int, string>() { { 0, op.olevel1.ToString() }, { 1, op.olevel2.ToString() }, { 2, op.olevel3.ToString() }, { 3, op.olevel4.ToString() }, { 4, op.olevel5.ToString() }, { 5, op.olevel6.ToString() }, { 6, op.olevel7.ToString() } };

            int j = 0;

            // The loop starts at 1, so key 0 (Company, olevel1) is never shown, and it ends at 6
            // (Minor Unit, olevel7).
            for (int i = 1; i <= 6; i++)
            {
                // Empty levels are skipped without leaving a gap.
                if ((org_desc[i] != "") && (org_desc[i] != null))
                {
                    gridContent2.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });

                    Label lbl1 = new Label();
                    lbl1.Text = orglevel_desc[i].ToString();
                    lbl1.TextColor = Color.Black;
                    lbl1.FontAttributes = FontAttributes.Bold;

                    Label lbl2 = new Label();
                    lbl2.Text = ":";
                    lbl2.TextColor = Color.Black;
                    lbl2.FontAttributes = FontAttributes.Bold;

                    Label lbl3 = new Label();
                    lbl3.Text = org_desc[i];
                    lbl3.TextColor = Color.Black;
                    lbl3.FontAttributes = FontAttributes.None;

                    // j counts only the rows that were added. If olevel3 (Dept) is empty, Division
                    // lands on row 0 and Cost Center on row 1.
                    gridContent2.Children.Add(lbl1, 0, j);
                    gridContent2.Children.Add(lbl2, 1, j);
                    gridContent2.Children.Add(lbl3, 2, j);

                    j = j + 1;
                }
            }

            // Vertical order inside the scroll area: identity grid, separator, contact grid,
            // separator, organisation grid.
            StackLayout stackInfo1 = new StackLayout();
            stackInfo1.VerticalOptions = LayoutOptions.StartAndExpand;
            stackInfo1.Children.Add(gridContent);
            stackInfo1.Children.Add(underLine1);
            stackInfo1.Children.Add(gridContent1);
            stackInfo1.Children.Add(underLine2);
            stackInfo1.Children.Add(gridContent2);

            ScrollView scrollView = new ScrollView
            {
                Content = stackInfo1
            };

            FooterStack footerStack = new FooterStack();
            if (Device.RuntimePlatform == "iOS")
            {
                footerStack.Padding = new Thickness(0, 0, 0, 30);
            }

            // Outer page grid. iOS gets an extra top-bar row first and a footer row of
            // main.FooterHeight, while other platforms use a fixed 40 footer row.
            var pagetop = new Grid();
            pagetop.ColumnSpacing = 0;
            pagetop.RowSpacing = 0;
            pagetop.VerticalOptions = LayoutOptions.FillAndExpand;

            if (Device.RuntimePlatform == "iOS")
            {
                pagetop.RowDefinitions.Add(new RowDefinition { Height = new GridLength(main.TopBarHeight, GridUnitType.Absolute) });
            }
            
            pagetop.RowDefinitions.Add(new RowDefinition { Height = new GridLength(main.headerfooterBarHeight, GridUnitType.Absolute) });
            // The photo and scroll rows split the leftover height 1.5 : 3.8; with 530 left over
            // that gives 150 and 380.
            pagetop.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.5, GridUnitType.Star) });
            pagetop.RowDefinitions.Add(new RowDefinition { Height = new GridLength(3.8, GridUnitType.Star) });
            
            if (Device.RuntimePlatform == "iOS")
            {
                pagetop.RowDefinitions.Add(new RowDefinition { Height = new GridLength(main.FooterHeight, GridUnitType.Absolute) });
            }
            else
            {
                pagetop.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) });
            }

            // The row indices here must match the row definitions above, which is why the iOS
            // branch places every view one row lower.
            if (Device.RuntimePlatform == "iOS")
            {
                pagetop.Children.Add(new TopBarStack(), 0, 0);
                pagetop.Children.Add(hs, 0, 1);
                pagetop.Children.Add(stackInfo, 0, 2);
                pagetop.Children.Add(scrollView, 0, 3);
                pagetop.Children.Add(footerStack, 0, 4);
            }
            else
            {
                pagetop.Children.Add(hs, 0, 0);
                pagetop.Children.Add(stackInfo, 0, 1);
                pagetop.Children.Add(scrollView, 0, 2);
                pagetop.Children.Add(footerStack, 0, 3);
            }

            //sidemenu
            var leftPanel = new SideBarPanel(main.headerfooterBarHeight); /* set same height as the header*/
            // Tapping the side panel's header menu closes the panel.
            var tapGestureRecognizercross = new TapGestureRecognizer();
            tapGestureRecognizercross.Tapped += (s, e) =>
            {
                ClosePanel();
            };
            leftPanel.headerMenu.GestureRecognizers.Add(tapGestureRecognizercross);

            leftPanel.BackgroundColor = main.sideMenuBgColor;
            // The panel is kept invisible until OnAppearing sets its opacity to 1, and it is
            // hidden again just before the back arrow pops the page.
            LeftPanel.Opacity = 0;
            SpeedAnimatePanel = 200;

            LeftPanel.Content = leftPanel;
            //add gestures

            var backArrowgesture = new TapGestureRecognizer();
            backArrowgesture.Tapped += async (s, e) =>
            {
                LeftPanel.Opacity = 0;
                await Navigation.PopAsync();
            };
            hs.hBackMenu.GestureRecognizers.Add(backArrowgesture);

            // The finished grid goes into the base page's ContentLayout, the area the side panels
            // slide over.
            ContentLayout.Children.Add(pagetop);
        }

        /// <summary>
        /// Makes the left panel visible once the page is on screen; the constructor and the
        /// back-arrow handler set it to 0.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            LeftPanel.Opacity = 1;
        }

        /// <summary>
        /// Sends the signed "personnel.view_profile" action with empty input and reads the "object"
        /// entry inside the response's "results" entry. It then fills defaults into that CProfile
        /// and pushes a Profile page built from it. Any exception, including a missing key, ends in
        /// an error alert.
        /// </summary>
        private async void OnProfileButtonClicked(object sender, EventArgs e)
        {
            param.action_name = "personnel.view_profile";
            param.tokenid = App.token;
            param.access_key_id = main.access_key_id;
            param.timestamp = DateTime.Now.ToString();
            param.signature = Encode.GenerateHash(param.tokenid + param.action_name + param.timestamp + param.access_key_id, main.secretkey + App.token);
            param.input = new Dictionary<string, object>();
            try
            {
                var res = gtr.sendRequest(param);
                var results = res["results"];
                // "results" is turned back into JSON text and parsed again so its "object" entry
                // can be read, and that entry is then deserialized into CProfile the same way.
                Dictionary<string, object> resultsDict = JsonConvert.DeserializeObject<Dictionary<string, object>>(results.ToString());
                var profile = resultsDict["object"];
                var userProfile = JsonConvert.DeserializeObject<CProfile>(profile.ToString());

                HRHelper.printMsg(profile.ToString());

                // An empty photo URL becomes a bundled default picked by gender, where 1 means
                // male and any other value female. A non-empty URL gets the main.photourl prefix,
                // which is the form this page's constructor downloads through a signed request.
                if (userProfile.photourl == "")
                {
                    if (userProfile.gender == 1)
                    {
                        userProfile.genderdesc = "Male";
                        userProfile.photourl = "profilepic.png";
                    }
                    else
                    {
                        userProfile.genderdesc = "Female";
                        userProfile.photourl = "profilefemale.png";
                    }
                }
                else
                {
                    userProfile.photourl = main.photourl + userProfile.photourl;
                }

                // Each empty phone, postcode, city or icold field is shown as "-".
                if (userProfile.homephone == "")
                {
                    userProfile.homephone = "-";
                }

                if (userProfile.handphone == "")
                {
                    userProfile.handphone = "-";
                }

                if (userProfile.officephone == "")
                {
                    userProfile.officephone = "-";
                }

                if (userProfile.postcode == "")
                {
                    userProfile.postcode = "-";
                }

                if (userProfile.city == "")
                {
                    userProfile.city = "-";
                }

                if (userProfile.icold == "")
                {
                    userProfile.icold = "-";
                }

                // The three address lines are joined with no separator, so "12 Road" and "Town"
                // give "12 RoadTown".
                userProfile.address = userProfile.address1 + userProfile.address2 + userProfile.address3;

                var _profile = new Profile(userProfile);
                await this.Navigation.PushAsync(_profile);
            }
            catch (Exception ex)
            {
                string errmsg = "";
                // errmsg is filled by GetOriginalException through its ref parameter before the
                // alert shows it.
                ExceptionExtensions.GetOriginalException(ex, ref errmsg);

                await DisplayAlert("Error!", errmsg + Environment.NewLine + "Please try again!", "OK");
            }
        }

        /// <summary>
        /// Does nothing unless the user confirms. Local state is cleared before the server is
        /// called, so the stored token and profile rows are gone and IsUserLoggedIn is false even
        /// if the logout request later throws.
        /// </summary>
        private async void OnLogoutButtonClicked(object sender, EventArgs e)
        {
            var answer = await DisplayAlert("Logout", "Do you want to logout?", "Yes", "No");

            if (answer == true)
            {
                App.IsUserLoggedIn = false;

                //logout
                var connection0 = DependencyService.Get<SQLiteInterface>().GetConnection();
                // CreateTable runs before each query so the Table<T>() lookup has a table to read
                // on first run; only the first row of each table is deleted.
                connection0.CreateTable<Token>();
                Token _token = connection0.Table<Token>().FirstOrDefault();
                if (_token != null)
                    connection0.Delete(_token);

                var connection1 = DependencyService.Get<SQLiteInterface>().GetConnection();
                connection1.CreateTable<UserProfile>();
                UserProfile up = connection1.Table<UserProfile>().FirstOrDefault();
                if (up != null)
                {
                    connection1.Delete(up);
                }

                // This local Parameter and GETWebRequest shadow the shared fields, so logout
                // leaves the page's param untouched.
                Parameter param = new Parameter();
                param.action_name = "logout";
                param.tokenid = App.token;
                param.access_key_id = main.access_key_id;
                param.timestamp = DateTime.Now.ToString();
                param.signature = Encode.GenerateHash(param.tokenid + param.action_name + param.timestamp + param.access_key_id, main.secretkey + App.token);

                GETWebRequest r = new GETWebRequest();
                try
                {
                    var rsp = r.sendRequest(param);
                    bool logoutSucceeded = false;
                    // Logout counts as successful when any response entry has the key "status" and
                    // a value containing "success".
                    foreach (var p in rsp)
                    {
                        if (p.Key.ToString().Equals("status") && (p.Value.ToString().Contains("success")))
                        {
                            logoutSucceeded = true;
                        }
                    }

                    if (logoutSucceeded == true)
                    {
                        await DisplayAlert("Success", "Logout successful!", "OK");
                    }
                    else
                    {
                        await DisplayAlert("Error", "Logout unsuccessful!", "OK");
                    }

                    // The token is cleared and the login page installed after either alert, but
                    // not when sendRequest throws; in that case the catch only shows an alert.
                    App.token = null;
                    Application.Current.MainPage = new NavigationPage(new LoginPage { }) { BarBackgroundColor = main.darkGreyColor, BarTextColor = Color.White };

                    // PopToRootAsync runs after MainPage has already been replaced with a new
                    // NavigationPage.
                    await this.Navigation.PopToRootAsync();
                }
                catch (Exception ex)
                {
                    string errmsg = "";
                    ExceptionExtensions.GetOriginalException(ex, ref errmsg);

                    await DisplayAlert("Error!", errmsg + Environment.NewLine + "Please try again!", "OK");
                }
            }            
        }
    }
}
