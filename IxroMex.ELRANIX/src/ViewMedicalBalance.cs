/*
 * Builds a side-menu page that lists a medical balance row for each `CMedicalBalance` passed in,
 * sorted by type code, with a button that opens a clinic search page. The constructor builds the
 * whole layout once, using an extra top-bar row and a taller footer on iOS. The left panel's
 * opacity is set to 0 during construction and before popping, and back to 1 in `OnAppearing`. It
 * also has a profile handler and a logout handler that send requests through `GETWebRequest` with
 * a signature from `Encode.GenerateHash`, and a logout path that also deletes the locally stored
 * token and user profile.
 */
using System;
using Newtonsoft.Json;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ScnSideMenu.Forms;
using SQLite;
using System.Net.Http;
using Acr.UserDialogs;
using Plugin.Connectivity.Abstractions;
using Plugin.Connectivity;
using IxroMex.ELRANIX.RSAExtensions;
using System.Linq;

namespace IxroMex.ELRANIX
{
    public class ViewMedicalBalance : SideBarPage
    {
        /// <summary>
        /// `OnProfileButtonClicked` reuses these two field instances; `OnLogoutButtonClicked`
        /// declares its own local ones with the same names.
        /// </summary>
        GETWebRequest gtr = new GETWebRequest();
        Parameter param = new Parameter();
        /// <summary>
        /// Set to the current year in the constructor.
        /// </summary>
        private int zyear;
        public string leaveType { get; set; }
        public string leaveDesc { get; set; }
        public int balance { get; set; }
        private Image bAnnouncement { get; set; }
        private Image bProfile { get; set; }
        private Image bSearch { get; set; }
        private Image bCalendar { get; set; }
        public List<CMedicalBalance> ListCLeaveObj { get; set; }
        /// <summary>
        /// The constructor needs a non-null list `c`, and each item needs a non-null
        /// `medicaltypedesc`, because the loop calls `ToUpper` on it. An empty list gives a grid
        /// with no balance rows, but the clinic button, header and footer still appear.
        /// </summary>
        public ViewMedicalBalance(List<CMedicalBalance> c) : base(PanelSetEnum.psLeftRight)
        {
            Xamarin.Forms.BoxView bxView = new Xamarin.Forms.BoxView();
            bxView.HeightRequest = 1;
            bxView.WidthRequest = 360;
            bxView.Color = main.separatorColor;

            DateTime current = DateTime.Now;
            zyear = current.Year;
            Title = main.pageTitle;
            if (Device.RuntimePlatform == Device.iOS)
            {
                NavigationPage.SetBackButtonTitle(this, "Back");
            }
            // The stock navigation bar is hidden; the `HeaderStack` built below provides the
            // title, side-menu icon and back control.
            NavigationPage.SetHasNavigationBar(this, false);
            this.BackgroundColor = Xamarin.Forms.Color.White;

            Grid gTrans = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0
            };
            gTrans.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            gTrans.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50, GridUnitType.Absolute) });

            Label tHeader = new Label
            {
                FontSize = 18,
                Text = "Medical Balance List",
                TextColor = Xamarin.Forms.Color.White,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };

            FreshEssentials.AdvancedFrame af = new FreshEssentials.AdvancedFrame()
            {
                WidthRequest = 100,
                Corners = FreshEssentials.RoundedCorners.none,
                CornerRadius = 20,
                OutlineColor = Color.White,
                BackgroundColor = Color.FromHex("2a2a2b"),
                Content = tHeader,
                Margin = new Thickness(1, 0, 1, 0)
            };

            gTrans.Children.Add(af, 0, 0);

            StackLayout gSchedule = new StackLayout();

            Grid gHistory = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 5
            };
            // The 2:1 star split gives the description two thirds of the width and the balance one
            // third; for example, 360 units of width becomes 240 and 120.
            gHistory.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            gHistory.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            // Rows are placed from index 1 up, so this first Auto row has no children; the grid
            // adds rows for the higher indexes as children are placed.
            gHistory.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            gHistory.BackgroundColor = main.gridBackgroundColor;

            // Sorts ascending by `medicaltypecode`; `OrderBy` is a stable sort, so items with
            // equal codes keep their order from the input list.
            var sortedBalances = c.OrderBy(r => r.medicaltypecode).ToList();

            int rowIndex = 1;
            foreach (CMedicalBalance cl in sortedBalances)
            {
                string box1Text = "";

                // The match is an exact, case-sensitive string comparison. Only this description
                // gets fixed "0.00" amounts and "N/A" in the text, instead of the item's own
                // values.
                if (cl.medicaltypedesc == "EXECUTIVE PROFILE/SCREENING")
                {
                    box1Text += "Medical Type : " + cl.medicaltypecode + " - " + cl.medicaltypedesc + System.Environment.NewLine;
                    box1Text += "Year : " + cl.zyear.ToString() + System.Environment.NewLine;
                    box1Text += "Cover For : " + cl.coverfor + System.Environment.NewLine;
                    box1Text += "Entitlement : 0.00" + System.Environment.NewLine;
                    box1Text += "Spent : 0.00" + System.Environment.NewLine;
                    box1Text += "Balance : N/A";
                }
                else
                {
                    box1Text += "Medical Type : " + cl.medicaltypecode + " - " + cl.medicaltypedesc + System.Environment.NewLine;
                    box1Text += "Year : " + cl.zyear.ToString() + System.Environment.NewLine;
                    box1Text += "Cover For : " + cl.coverfor + System.Environment.NewLine;
                    box1Text += "Entitlement : " + cl.entitlement + System.Environment.NewLine;
                    box1Text += "Spent : " + cl.spent + System.Environment.NewLine;
                    box1Text += "Balance : " + cl.balance;
                }


                // `ToUpper` throws if `medicaltypedesc` is null, which ends the constructor.
                Label label1 = new Xamarin.Forms.Label
                {
                    Text = cl.medicaltypedesc.ToUpper(),
                    TextColor = Color.Black,
                    VerticalTextAlignment = TextAlignment.Center
                };
                label1.Margin = new Thickness(20, 5, 0, 0);
                label1.VerticalOptions = LayoutOptions.CenterAndExpand;

                // The balance cell shows `cl.balance` as-is for every type, with no formatting.
                Label label2 = new Xamarin.Forms.Label
                {
                    Text = cl.balance,
                    TextColor = Color.Black,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    BackgroundColor = main.platinumColor
                };
                label2.Margin = new Thickness(0, 5, 20, 0);
                label2.HeightRequest = 40;

                BoxView bxView2 = new Xamarin.Forms.BoxView();
                bxView2.HeightRequest = 1;
                bxView2.WidthRequest = 360;
                bxView2.Color = main.separatorColor;

                // Column 0 holds the description and column 1 holds the balance. Both go in the
                // same `rowIndex`, which increases once per item.
                gHistory.Children.Add(label1, 0, rowIndex);
                gHistory.Children.Add(label2, 1, rowIndex);
                rowIndex++;
            }
            gSchedule.Children.Add(gHistory);

            // The button width is three times `main.menu_image_width`, and it is pinned to the
            // bottom of its stack.
            Button btnClinics = new Button()
            {
                BackgroundColor = main.buttonOrangeColor,
                Text = "Clinic/Hospital List".ToUpper(),
                TextColor = Xamarin.Forms.Color.White,
                VerticalOptions = LayoutOptions.End,
                HeightRequest = main.buttonHeight,
                WidthRequest = main.menu_image_width * 3,
                Margin = new Thickness(10, 0, 10, 0)
            };
            btnClinics.Clicked += BtnSearchClinic_Clicked;

            StackLayout sLayout = new StackLayout();
            sLayout.BackgroundColor = Color.White;
            sLayout.Children.Add(btnClinics);
            sLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
            sLayout.VerticalOptions = LayoutOptions.FillAndExpand;
            sLayout.Margin = new Thickness(0, 0, 0, 0);

            this.LeftSwipeSize = 10;
            this.TransparentSize = new Thickness(50, 0, 50, 20);

            var headerStackTapGesture = new TapGestureRecognizer();
            // Tapping the header's side-menu icon toggles the left panel open or closed.
            headerStackTapGesture.Tapped += (s, e) =>
            {
                this.IsShowLeftPanel = !this.IsShowLeftPanel;
            };

            HeaderStack hStack = new HeaderStack((int)MenuEnum.PageInner, false);
            hStack.hSideMenu.GestureRecognizers.Add(headerStackTapGesture);
            hStack.headerTitle.Text = "Medical Balance".ToUpper();

            ScrollView sv = new ScrollView { Content = gSchedule };

            FooterStack footer = new FooterStack();
            // On iOS the footer gets 30 units of bottom padding on top of its own row height.
            if (Device.RuntimePlatform == Device.iOS)
            {
                footer.Padding = new Thickness(0, 0, 0, 30);
            }

            Grid gMain = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // On iOS the rows are: top bar, header, scroll area, button, footer (indexes 0–4).
            // Elsewhere the top bar row is missing, so the rows are indexes 0–3. The scroll row is
            // the only Star row and takes whatever height remains.
            if (Device.RuntimePlatform == Device.iOS)
            {
                gMain.RowDefinitions.Add(new RowDefinition { Height = new GridLength(main.TopBarHeight, GridUnitType.Absolute) });
            }
            gMain.RowDefinitions.Add(new RowDefinition { Height = new GridLength(main.headerfooterBarHeight, GridUnitType.Absolute) });
            gMain.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            gMain.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60, GridUnitType.Absolute) });
            if (Device.RuntimePlatform == Device.iOS)
            {
                gMain.RowDefinitions.Add(new RowDefinition { Height = new GridLength(main.FooterHeight, GridUnitType.Absolute) });
            }
            else
            {
                gMain.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) });
            }

            // These row indexes must match the row definitions added above. Adding or removing a
            // row means renumbering both branches.
            if (Device.RuntimePlatform == Device.iOS)
            {
                gMain.Children.Add(new TopBarStack(), 0, 0);
                gMain.Children.Add(hStack, 0, 1);
                gMain.Children.Add(sv, 0, 2);
                gMain.Children.Add(sLayout, 0, 3);
                gMain.Children.Add(footer, 0, 4);
            }
            else
            {
                gMain.Children.Add(hStack, 0, 0);
                gMain.Children.Add(sv, 0, 1);
                gMain.Children.Add(sLayout, 0, 2);
                gMain.Children.Add(footer, 0, 3);
            }

            SideBarPanel cPanel = new SideBarPanel(main.headerfooterBarHeight);

            var sidebarMenuTapGesture = new TapGestureRecognizer();
            // Tapping the panel's own header closes the panel.
            sidebarMenuTapGesture.Tapped += (s, e) =>
            {
                this.ClosePanel();
            };
            cPanel.headerMenu.GestureRecognizers.Add(sidebarMenuTapGesture);
            cPanel.BackgroundColor = main.sideMenuBgColor;
            // The panel starts fully transparent and is made visible in `OnAppearing`.
            LeftPanel.Opacity = 0;
            SpeedAnimatePanel = 200;
            LeftPanel.Content = cPanel;

            var backHeaderStackTapGesture = new TapGestureRecognizer();
            // Opacity drops to 0 before the pop, so the panel is not drawn while the page leaves
            // the stack.
            backHeaderStackTapGesture.Tapped += async (s, e) =>
            {
                LeftPanel.Opacity = 0;
                await Navigation.PopAsync();
            };
            hStack.hBackMenu.GestureRecognizers.Add(backHeaderStackTapGesture);

            ContentLayout.Children.Add(gMain);
        }

        /// <summary>
        /// Runs on first display and again each time this page reappears after a pushed page is
        /// popped, so the panel is visible again after both.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            LeftPanel.Opacity = 1;
        }

        async void BtnSearchClinic_Clicked(object sender, EventArgs e)
        {
            // Pushes a new clinic search page on top of this one; the back handler pops it to
            // return.
            SearchPanelClinics panel = new SearchPanelClinics(1);
            await Navigation.PushAsync(panel);
        }

        /// <summary>
        /// The request signature is a hash of token, action name, timestamp and access key id
        /// joined in that order, keyed with `main.secretkey` plus the token. The timestamp is
        /// `DateTime.Now.ToString()`, so its format follows the device culture.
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
                // The `"results"` value is itself JSON text and is parsed a second time; its
                // `"object"` entry is parsed once more into `CProfile`. A missing key throws
                // `KeyNotFoundException`, and the catch below reports it.
                Dictionary<string, object> jo = gtr.sendRequest(param);

                Dictionary<string, object> viewProfile;

                viewProfile = JsonConvert.DeserializeObject<Dictionary<string, object>>(jo["results"].ToString());

                object v = viewProfile["object"];

                CProfile cProfile = JsonConvert.DeserializeObject<CProfile>(v.ToString());

                HRHelper.printMsg(v.ToString());

                // Only an empty string selects a bundled picture. A null `photourl` goes to the
                // else branch and is appended to `main.photourl`. A gender of 1 gives the male
                // defaults; any other value gives the female ones. `genderdesc` is set only in
                // this branch.
                if (cProfile.photourl == "")
                {
                    if (cProfile.gender == 1)
                    {
                        cProfile.genderdesc = "Male";
                        cProfile.photourl = "profilepic.png";
                    }
                    else
                    {
                        cProfile.genderdesc = "Female";
                        cProfile.photourl = "profilefemale.png";
                    }
                }
                else
                {
                    cProfile.photourl = main.photourl + cProfile.photourl;
                }

                // Empty contact and address fields are shown as "-". Null values are left
                // unchanged, because they do not equal "".
                if (cProfile.homephone == "")
                {
                    cProfile.homephone = "-";
                }

                if (cProfile.handphone == "")
                {
                    cProfile.handphone = "-";
                }

                if (cProfile.officephone == "")
                {
                    cProfile.officephone = "-";
                }

                if (cProfile.postcode == "")
                {
                    cProfile.postcode = "-";
                }

                if (cProfile.city == "")
                {
                    cProfile.city = "-";
                }

                if (cProfile.icold == "")
                {
                    cProfile.icold = "-";
                }

                // The three address lines are joined with no separator. For example, "Block A" and
                // "Level 2" become "Block ALevel 2".
                cProfile.address = cProfile.address1 + cProfile.address2 + cProfile.address3;


                Profile pfPage = new Profile(cProfile);
                await Navigation.PushAsync(pfPage);
            }
            catch (Exception ex)
            {
                // The text filled in by `GetOriginalException` is shown with a retry prompt, and
                // the page stays where it is.
                string exception = "";

                ex.GetOriginalException(ref exception);

                await DisplayAlert("Error!", exception + Environment.NewLine + "Please try again!", "OK");
            }
        }

        /// <summary>
        /// Local sign-out happens before the server call. `IsUserLoggedIn` is cleared and the
        /// stored token and profile rows are deleted, even if the request later fails.
        /// </summary>
        async void OnLogoutButtonClicked(object sender, EventArgs e)
        {
            if (await DisplayAlert("Logout", "Do you want to logout?", "Yes", "No"))
            {
                App.IsUserLoggedIn = false;

                SQLiteConnection cT = DependencyService.Get<SQLiteInterface>().GetConnection();
                // `CreateTable` runs before each query so the query works on a database where the
                // table was never created. Only the first row of each table is deleted.
                cT.CreateTable<Token>();
                var s = cT.Table<Token>().FirstOrDefault();
                if (s != null)
                    cT.Delete(s);

                SQLiteConnection db = DependencyService.Get<SQLiteInterface>().GetConnection();
                db.CreateTable<UserProfile>();
                UserProfile userInfo = db.Table<UserProfile>().FirstOrDefault();
                if (userInfo != null)
                {
                    db.Delete(userInfo);
                }

                Parameter param = new Parameter();
                param.action_name = "logout";
                param.tokenid = App.token;
                param.access_key_id = main.access_key_id;
                param.timestamp = DateTime.Now.ToString();
                param.signature = Encode.GenerateHash(param.tokenid + param.action_name + param.timestamp + param.access_key_id, main.secretkey + App.token);
                GETWebRequest gtr = new GETWebRequest();

                try
                {
                    Dictionary<string, object> finalResults = gtr.sendRequest(param);

                    bool isSuccess = false;
                    // Logout counts as successful when a `"status"` entry's value contains the
                    // text "success". Any other response only changes which alert is shown.
                    foreach (var dict in finalResults)
                    {
                        if (dict.Key.ToString().Equals("status"))
                        {
                            if (dict.Value.ToString().Contains("success"))
                            {
                                isSuccess = true;
                            }
                        }
                    }

                    if (isSuccess)
                    {
                        await DisplayAlert("Success", "Logout successful!", "OK");
                    }
                    else
                    {
                        await DisplayAlert("Error", "Logout unsuccessful!", "OK");
                    }

                    // The token is cleared and a fresh login page becomes the main page whatever
                    // the status was; only an exception skips these steps.
                    App.token = null;

                    Application.Current.MainPage = new NavigationPage(new LoginPage())
                    {
                        BarBackgroundColor = main.darkGreyColor,
                        BarTextColor = Color.White
                    };

                    await Navigation.PopToRootAsync();
                }
                catch (Exception ex)
                {
                    string exception = "";

                    ex.GetOriginalException(ref exception);

                    await DisplayAlert("Error!", exception + Environment.NewLine + "Please try again!", "OK");
                }
            }
        }

        /// <summary>
        /// Shows the given text in a one-button alert.
        /// </summary>
        public async void displayCLeave(string c)
        {
            await DisplayAlert("Bla", c, "OK");
        }
    }
}
