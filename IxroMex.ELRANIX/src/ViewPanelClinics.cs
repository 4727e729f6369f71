/*
 * Builds a page that lists the clinics passed to its constructor, with a platform-specific header,
 * scrolling body, footer and left side menu, and holds two async handlers that call the server.
 * Each clinic becomes a text block followed by a thin separator line. The profile handler asks the
 * server for the user's profile, fills in display defaults for empty fields and opens a Profile
 * page. The logout handler deletes the stored token and profile rows, tells the server, then makes
 * a new login page the application's root. Both requests are signed the same way: a hash of token,
 * action name, timestamp and access key, keyed with the secret key plus the token.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Xamarin;
using Xamarin.Forms;
using ScnSideMenu.Forms;
using FreshEssentials;
using Xamarin.Forms.Maps;
using Newtonsoft.Json;
using SQLite;
using Syncfusion.SfCalendar.XForms;
using Syncfusion.SfChart.XForms;
using Plugin.Media;

using Plugin.Media.Abstractions;
using Plugin.Connectivity.Abstractions;
using IxroMex.ELRANIX.RSAExtensions;
namespace IxroMex.ELRANIX
{
    public class ViewPanelClinics : SideBarPage
    {
        /// <summary>
        /// Shared by the profile handler, which overwrites every field of param on each call before
        /// sending it.
        /// </summary>
        GETWebRequest gtr = new GETWebRequest();
        Parameter param = new Parameter();
        int zyear;

        Image bAnnouncement { get; set; }
        Image bProfile { get; set; }
        Image bSearch { get; set; }
        Image bCalendar { get; set; }

        public List<CClinic> ListPanelClinicObj { get; set; }

        /// <summary>
        /// Builds the entire layout once from c, which is only read here. A null list throws when
        /// the loop below runs over it.
        /// </summary>
        public ViewPanelClinics(List<CClinic> c) : base(PanelSetEnum.psLeftRight)
        {
            DateTime now = DateTime.Now;
            zyear = now.Year;

            Title = main.pageTitle;
            if (Device.RuntimePlatform == Device.iOS)
                NavigationPage.SetBackButtonTitle(this, "Back");

            // The system navigation bar is hidden because HeaderStack supplies its own header,
            // including the back button wired further down.
            NavigationPage.SetHasNavigationBar(this, false);
            BackgroundColor = Color.White;

            #region Header Bar
            Grid headerbar = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0
            };
            headerbar.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            headerbar.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50, GridUnitType.Absolute) });

            Label bartitle = new Label
            {
                FontSize = 16,
                Text = "Clinic/Hospital List",
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
            };

            AdvancedFrame barframe = new AdvancedFrame
            {
                BackgroundColor = Color.FromHex("2a2a2b"),
                Content = bartitle,
                Padding = new Thickness(10, 0, 0, 0),
            };

            headerbar.Children.Add(barframe, 0, 0);
            #endregion

            StackLayout content = new StackLayout();

            #region Clinic List
            // One label and one separator are added per clinic, in list order, so an empty list
            // leaves the scroll area blank.
            foreach (CClinic clinic in c)
            {
                // The text is built from the name, then the phone line, then a four-line address
                // only when address is non-empty. For example, name "A", phone "123" and empty
                // address give "A", a newline and "123". The checks compare only with "", so a
                // null field still adds its line break.
                string address = "";
                address += clinic.clinicname;
                if(clinic.clinicphone!="")
                    address += Environment.NewLine + clinic.clinicphone;
                
                // Postcode, city, state and country are shown only together with a non-empty
                // address and are never checked themselves.
                if (clinic.address != "")
                    address += Environment.NewLine + clinic.address + Environment.NewLine + clinic.postcode + " " + clinic.city + Environment.NewLine + clinic.state + " " + clinic.country;

                Label lbl_address = new Label
                {
                    Text = address,
                    TextColor = Color.Black
                };
                lbl_address.Margin = new Thickness(10, 5, 10, 5);

                BoxView separator = new BoxView
                {
                    HeightRequest = 1,
                    WidthRequest = 360,
                    Color = main.separatorColor
                };

                content.Children.Add(lbl_address);
                content.Children.Add(separator);
            }
            #endregion

            #region Pane Stack
            LeftSwipeSize = 10;
            TransparentSize = new Thickness(50, 0, 50, 20);

            var headermenu = new TapGestureRecognizer();
            // Tapping the header's menu icon toggles the left panel open or closed.
            headermenu.Tapped += delegate { IsShowLeftPanel = !IsShowLeftPanel; };

            HeaderStack head = new HeaderStack((int)MenuEnum.PageInner, false);
            head.hSideMenu.GestureRecognizers.Add(headermenu);
            head.headerTitle.Text = "Clinics/Hospitals List".ToUpper();

            ScrollView scbody = new ScrollView
            {
                Content = content
            };

            FooterStack foot = new FooterStack();

            if (Device.RuntimePlatform == Device.iOS)
                foot.Padding = new Thickness(0, 0, 0, 30);

            Grid mainGrid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            // On iOS the grid has five rows: top bar, header, a 0.5-star spacer, a 5.3-star body
            // and a footer. Elsewhere it has four rows and no top bar. The body gets 5.3/5.8 of
            // the star height, about 91%.
            if (Device.RuntimePlatform == Device.iOS)
                mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(main.TopBarHeight, GridUnitType.Absolute) });

            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(main.headerfooterBarHeight, GridUnitType.Absolute) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.5, GridUnitType.Star) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(5.3, GridUnitType.Star) });

            if (Device.RuntimePlatform == Device.iOS)
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(main.FooterHeight, GridUnitType.Absolute) });
            else
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) });

            // The child row indices must match the rows added above. The body sits in row 3 on iOS
            // and row 2 elsewhere, and the spacer row is left empty on both.
            if (Device.RuntimePlatform == Device.iOS)
            {
                mainGrid.Children.Add(new TopBarStack(), 0, 0);
                mainGrid.Children.Add(head, 0, 1);
                mainGrid.Children.Add(scbody, 0, 3);
                mainGrid.Children.Add(foot, 0, 4);
            }
            else
            {
                mainGrid.Children.Add(head, 0, 0);
                mainGrid.Children.Add(scbody, 0, 2);
                mainGrid.Children.Add(foot, 0, 3);
            }
            #endregion

            #region Left Side Menu
            SideBarPanel sidebar = new SideBarPanel(main.headerfooterBarHeight);

            var sltap = new TapGestureRecognizer();
            sltap.Tapped += delegate
            {
                this.ClosePanel();
            };
            sidebar.headerMenu.GestureRecognizers.Add(sltap);
            sidebar.BackgroundColor = main.sideMenuBgColor;
            // The panel starts invisible. OnAppearing shows it, and the back tap hides it again
            // before popping.
            LeftPanel.Opacity = 0;
            SpeedAnimatePanel = 200;
            LeftPanel.Content = sidebar;

            var backMenupTap = new TapGestureRecognizer();
            backMenupTap.Tapped += async delegate
            {
                LeftPanel.Opacity = 0;
                await Navigation.PopAsync();
            };
            head.hBackMenu.GestureRecognizers.Add(backMenupTap);
            #endregion

            ContentLayout.Children.Add(mainGrid);
        }
        /// <summary>
        /// Runs on every appearance, including a return from a pushed page, so the left panel
        /// becomes visible again after the back handler hid it.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            LeftPanel.Opacity = 1;
        }
        async void OnProfileButtonClicked(object sender, EventArgs e)
        {
            #region Get Profile Data
            param.action_name = "personnel.view_profile";
            param.tokenid = App.token;
            param.access_key_id = main.access_key_id;
            param.timestamp = DateTime.Now.ToString();
            // The timestamp is regenerated on each call, so the signature changes with every
            // request.
            param.signature = Encode.GenerateHash(param.tokenid + param.action_name + param.timestamp + param.access_key_id, main.secretkey + App.token);
            param.input = new Dictionary<string, object>();

            try
            {
                // The response must have a "results" entry whose JSON holds an "object" entry. A
                // missing key or bad JSON throws and lands in the catch below as an alert.
                var dt = gtr.sendRequest(param);
                var dt2 = JsonConvert.DeserializeObject<Dictionary<string, object>>(dt["results"].ToString());

                object val = dt2["object"];
                CProfile p = JsonConvert.DeserializeObject<CProfile>(val.ToString());
                HRHelper.printMsg(val.ToString());

                #region Null Checker
                // An empty photo name is replaced by a bundled image chosen by gender: 1 gives the
                // male image, any other value the female one. A non-empty name is prefixed with
                // the base URL in main.photourl, so "a.jpg" becomes main.photourl followed by
                // "a.jpg".
                if (p.photourl == "")
                {
                    if (p.gender == 1)
                    {
                        p.genderdesc = "Male";
                        p.photourl = "profilepic.png";
                    }
                    else
                    {
                        p.genderdesc = "Female";
                        p.photourl = "profilefemale.png";
                    }
                }
                else
                {
                    p.photourl = main.photourl + p.photourl;
                }

                // Empty contact and identity fields are shown as "-" on the profile page.
                if (p.homephone == "")
                    p.homephone = "-";

                if (p.handphone == "")
                    p.handphone = "-";

                if (p.officephone == "")
                    p.officephone = "-";

                if (p.postcode == "")
                    p.postcode = "-";

                if (p.city == "")
                    p.city = "-";

                if (p.icold == "")
                    p.icold = "-";

                // The three address parts are joined with no separator, so "No 1" and "Road"
                // become "No 1Road".
                p.address = p.address1 + p.address2 + p.address3;
                #endregion

                var profilePage = new Profile(p);

                await Navigation.PushAsync(profilePage);
            }
            catch (Exception ex)
            {
                string errmsg = "";
                // errmsg is passed by reference to be filled with the message shown in the alert.
                ex.GetOriginalException(ref errmsg);

                await DisplayAlert("Error!", errmsg + Environment.NewLine + "Please try again!", "OK");
                return;
            }
            #endregion
        }
        /// <summary>
        /// Choosing "No" does nothing. On "Yes", local data is deleted before the server call, so
        /// it is gone even if that call fails.
        /// </summary>
        async void OnLogoutButtonClicked(object sender, EventArgs e)
        {
            var answer = await DisplayAlert("Logout", "Do you want to logout?", "Yes", "No");
            if (answer)
            {
                App.IsUserLoggedIn = false;

                //Token Deletion
                SQLite.SQLiteConnection db = DependencyService.Get<SQLiteInterface>().GetConnection();
                // CreateTable makes sure the table exists, so the query below also works on a
                // fresh database.
                db.CreateTable<Token>();

                // Only the first stored row is removed, both here and for the profile below.
                Token tk = db.Table<Token>().FirstOrDefault();
                if (tk != null)
                    db.Delete(tk);

                //Profile Deletion
                SQLite.SQLiteConnection profileDb = DependencyService.Get<SQLiteInterface>().GetConnection();
                profileDb.CreateTable<UserProfile>();
                UserProfile profile = profileDb.Table<UserProfile>().FirstOrDefault();
                if (profile != null)
                    profileDb.Delete(profile);

                // These locals hide the fields of the same names. The request is still signed with
                // App.token, which is cleared only after the call.
                Parameter param = new Parameter();
                param.action_name = "logout";
                param.tokenid = App.token;
                param.access_key_id = main.access_key_id;
                param.timestamp = DateTime.Now.ToString();
                param.signature = Encode.GenerateHash(param.tokenid + param.action_name + param.timestamp + param.access_key_id, main.secretkey + App.token);
                GETWebRequest gtr = new GETWebRequest();

                try
                {
                    var dt = gtr.sendRequest(param);
                    bool isSuccess = false;
                    // Logout counts as successful when the "status" value's text contains
                    // "success". Any other response only changes which alert is shown.
                    foreach (KeyValuePair<string, object> pair in dt)
                    {
                        if (pair.Key.ToString().Equals("status"))
                        {
                            if (pair.Value.ToString().Contains("success"))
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

                    // After either alert the token is cleared and a new login page replaces the
                    // root. A thrown exception skips this, leaving the token and the page as they
                    // were.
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
                    string errmsg = "";
                    ex.GetOriginalException(ref errmsg);

                    await DisplayAlert("Error!", errmsg + Environment.NewLine + "Please try again!", "OK");
                    return;
                }
            }
        }
    }
}
