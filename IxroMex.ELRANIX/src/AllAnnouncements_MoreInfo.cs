/*
 * Shows the detail screen for one announcement inside a side-bar page. One grid stacks a header,
 * the scrollable description, an optional "View Attachment" row and a footer, and its rows change
 * with the platform and with whether the announcement has a file name. Each time the page appears
 * it sends a read marker for the announcement. The shared gtr and param fields are reused for that
 * request and for the profile request, and each of those calls sets the action name, token, key,
 * timestamp, signature and input again before sending. The logout handler instead clears local
 * rows, signs its own request and replaces the main page with the login page.
 */
using System;
using System.Collections.Generic;
using SQLite;
using System.Linq;
using Newtonsoft.Json;
using ScnSideMenu.Forms;
using System.Net.Http;
using FreshEssentials;
using Xamarin.Forms;

namespace IxroMex.ELRANIX
{
	public class AllAnnouncements_MoreInfo : SideBarPage
	{
		GETWebRequest gtr;
		/// <summary>
		/// Shared request envelope, refilled by OnAppearing and OnProfileButtonClicked right before
		/// each send.
		/// </summary>
		Parameter param;
        int zyear;

        /// <summary>
        /// The announcement being shown. Its title, description, file name and content type shape
        /// the layout, and its ann_no is sent when the page appears. The constructor rewrites its
        /// ann_desc in place.
        /// </summary>
        public LabelAnnouncementsWId l { get; set; }

        public Editor commentsEditor { get; set; }
        private ActivityIndicator indicator { get; set; }

        private Image bAnnouncement { get; set; }
        private Image bProfile { get; set; }
        private Image bSearch { get; set; }
        private Image bCalendar { get; set; }

        /// <summary>
        /// psLeftRight asks the base page for both side panels. The label is stored in l before any
        /// view is built, because the title, description and attachment views all read from it.
        /// lbl, its ann_title and its ann_desc must not be null, or ToString and Replace throw
        /// here.
        /// </summary>
        public AllAnnouncements_MoreInfo(LabelAnnouncementsWId lbl) : base(PanelSetEnum.psLeftRight)
		{
			gtr = new GETWebRequest();
			param = new Parameter();
            zyear = DateTime.Now.Year;

            Title = main.pageTitle;

            NavigationPage.SetHasNavigationBar(this, false);

            l = lbl;

            BackgroundColor = Color.White;

            Image limageAnnouncements = new Image
            {
                Aspect = Aspect.AspectFit,
                Source = ImageSource.FromFile("announcementmenutitle.png"),
            };

            Label lmenuTitle = new Label
            {
                FontSize = 22,
                Text = l.ann_title.ToString().ToUpper(),
                TextColor = Color.Black,
                HeightRequest = 40,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold,
            };

            BoxView seperatorView = new BoxView()
            {
                HeightRequest = 1,
                WidthRequest = 360,
                Color = main.separatorColor,
            };

            Grid gridHeader = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                ColumnDefinitions = new ColumnDefinitionCollection
                            {
                                new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)},
                            },
                RowDefinitions = new RowDefinitionCollection
                            {
                                new RowDefinition {Height = new GridLength(50,GridUnitType.Absolute)},
                            }
            };
            Label labelTitle = new Label
            {
                FontSize = 16,

                Text = "Announcements",
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
            };
            AdvancedFrame advancedFrameHeader = new AdvancedFrame
            {
                Corners = RoundedCorners.none,
                CornerRadius = 20,
                OutlineColor = Color.White,
                BackgroundColor = Color.FromHex("2a2a2b"),
                Content = labelTitle,
                Margin = new Thickness(0, 0, 0, 00),
            };
            gridHeader.Children.Add(advancedFrameHeader, 0, 0);


            // Line breaks are taken out of the description before the label below shows it.
            l.ann_desc = l.ann_desc.Replace("\r\n", "");
            Label LlannDesc = new Label
            {
                Text = l.ann_desc,
                FontSize = 16,
                TextColor = Color.Black,
                Margin = new Thickness(10, 0, 10, 0),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,

            };
            Label LbtnViewAttachment = new Label
            {
                Text = "View Attachment",
                FontSize = 14,
                TextColor = Color.Blue,
                FontAttributes = FontAttributes.Italic,
                Margin = new Thickness(0, 0, 0, 0),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
            };
            TapGestureRecognizer AnnView = new TapGestureRecognizer();
            // Opens the attachment viewer under the ANNOUNCEMENT category with this announcement's
            // file name and content type. Any exception from building or pushing the page is
            // rethrown.
            AnnView.Tapped += async (s, e) =>
            {
                try
                {
                    var vpage = new ViewAttachmentPage("ANNOUNCEMENT", l.ann_filename, l.ann_contenttype);
                    await Navigation.PushAsync(vpage);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            };
            LbtnViewAttachment.GestureRecognizers.Add(AnnView);

            LeftSwipeSize = 10;
            TransparentSize = new Thickness(50, 0, 50, 20);
            TapGestureRecognizer TapGestureRecognizerSideMenu = new TapGestureRecognizer();
            // Each tap on the header's side-menu icon flips the left panel, so a second tap closes
            // it again.
            TapGestureRecognizerSideMenu.Tapped += (s, e) =>
            {
                IsShowLeftPanel = !IsShowLeftPanel;
            };
            HeaderStack Hs = new HeaderStack((int)MenuEnum.PageInner, false);
            Hs.hSideMenu.GestureRecognizers.Add(TapGestureRecognizerSideMenu);
            Hs.headerTitle.Text = "Announcements".ToUpper();
            var announcementDetailsStack = new StackLayout
            {
                
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Children = { LlannDesc },
            };
            var scrollContent = new ScrollView
            {
                Content = announcementDetailsStack
            };

            var attachment = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Children = { LbtnViewAttachment }
            };

            FooterStack fs = new FooterStack();
            // On iOS the footer gets 30 units of bottom padding. The grid below also gets an extra
            // first row of main.TopBarHeight that holds a TopBarStack.
            if (Device.RuntimePlatform == Device.iOS)
            {
                fs.Padding = new Thickness(0, 0, 0, 30);
            }
            Grid gridMaster = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            if (Device.RuntimePlatform == Device.iOS)
            {
                gridMaster.RowDefinitions.Add(new RowDefinition { Height = new GridLength(main.TopBarHeight, GridUnitType.Absolute) });
            }
            // Rows are added in display order, and the indexes used when placing children below
            // must match them. On iOS the order is top bar 0, header 1, content 2, attachment 3
            // when present, and footer last. Elsewhere every index is one lower. For example, on
            // Android with no file name the rows are header, content (star) and footer, so the
            // footer goes in row 2.
            gridMaster.RowDefinitions.Add(new RowDefinition { Height = new GridLength(main.headerfooterBarHeight, GridUnitType.Absolute) });
            gridMaster.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            // The attachment row exists only when ann_filename is neither null nor empty. The same
            // test is repeated when children are placed, and the two must agree or the footer
            // lands in a missing or wrong row.
            if (l.ann_filename != null && l.ann_filename != "")
            {
                gridMaster.RowDefinitions.Add(new RowDefinition { Height = new GridLength(main.headerfooterBarHeight, GridUnitType.Absolute) });
            }
            // The last row holds the footer: main.FooterHeight on iOS and a fixed 40 elsewhere.
            if (Device.RuntimePlatform == Device.iOS)
            {
                gridMaster.RowDefinitions.Add(new RowDefinition { Height = new GridLength(main.FooterHeight, GridUnitType.Absolute) });
            }
            else { gridMaster.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) }); }

            if (Device.RuntimePlatform == Device.iOS)
            {
                gridMaster.Children.Add(new TopBarStack(), 0, 0);
                gridMaster.Children.Add(Hs, 0, 1);
                gridMaster.Children.Add(scrollContent, 0, 2);
                if (l.ann_filename != null && l.ann_filename != "")
                {
                    gridMaster.Children.Add(attachment, 0, 3);
                    gridMaster.Children.Add(fs, 0, 4);
                }
                else
                {
                    gridMaster.Children.Add(fs, 0, 3);
                }
            }
            else
            {
                gridMaster.Children.Add(Hs, 0, 0);
                gridMaster.Children.Add(scrollContent, 0, 1);
                if (l.ann_filename != null && l.ann_filename != "")
                {
                    gridMaster.Children.Add(attachment, 0, 2);
                    gridMaster.Children.Add(fs, 0, 3);
                }
                else
                {
                    gridMaster.Children.Add(fs, 0, 2);
                }
            }
            //====Side menu====

            var sidemenu = new SideBarPanel(main.headerfooterBarHeight);
            TapGestureRecognizer TapGestureRecognizerProfile = new TapGestureRecognizer();
            // Tapping the side menu's header closes the panel.
            TapGestureRecognizerProfile.Tapped += (s, e) =>
            {
                ClosePanel();
            };
            sidemenu.headerMenu.GestureRecognizers.Add(TapGestureRecognizerProfile);

            sidemenu.BackgroundColor = main.sideMenuBgColor;
            // The left panel starts fully transparent, OnAppearing makes it visible, and the back
            // handler hides it again before popping. As a result it is shown only while this page
            // is the one on screen.
            LeftPanel.Opacity = 0;
            SpeedAnimatePanel = 200;
            this.LeftPanel.Content = sidemenu;

            TapGestureRecognizer TapGestureRecognizerBackButton = new TapGestureRecognizer();
            TapGestureRecognizerBackButton.Tapped += async (s, e) =>
            {
                LeftPanel.Opacity = 0;
                await Navigation.PopAsync();
            };

            Hs.hBackMenu.GestureRecognizers.Add(TapGestureRecognizerBackButton);

            //===End sideMenu====
            ContentLayout.Children.Add(gridMaster);

        }

        /// <summary>
        /// Runs on every appearance, including a return from the attachment page, so the read
        /// marker can be sent more than once. The signature is Encode.GenerateHash over tokenid +
        /// action_name + timestamp + access_key_id, keyed with main.secretkey followed by
        /// App.token. Failures are only logged, so the page still shows when the request fails.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            LeftPanel.Opacity = 1;

            Dictionary<string, object> param1 = new Dictionary<string, object>
            {
                {"ann_no",l.ann_no.ToString()}
            };

            param.action_name = "announcement.save_announcement_as_read";
            param.tokenid = App.token;
            param.access_key_id = main.access_key_id;
            // The same timestamp string goes both into the hash input and into the sent
            // parameters.
            param.timestamp = DateTime.Now.ToString();
            param.signature = Encode.GenerateHash(param.tokenid + param.action_name + param.timestamp + param.access_key_id, main.secretkey + App.token);

            param.input = param1;

            try
            {
                IDictionary<string, object> results = gtr.sendRequest(param);
                HRHelper.printMsg(results.ToString());

                // status becomes true only when the response has a "status" key whose value text
                // contains "success". For example, "success" counts, and so does any longer text
                // that includes it.
                bool status = false;
                foreach (KeyValuePair<string, object> kvp in results)
                {
                    if (kvp.Key.ToString().Equals("status"))
                    {
                        if (kvp.Value.ToString().Contains("success"))
                        {
                            status = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                string emsg = "";
                ex.GetOriginalException(ref emsg);
                HRHelper.printMsg(emsg);
            }
        }

        /// <summary>
        /// Requests the logged-in user's profile with an empty input, then fills in display
        /// defaults and opens the Profile page. Any exception, including a missing "results" or
        /// "object" key, is shown in an error alert instead.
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
                IDictionary<string, object> results = gtr.sendRequest(param);

                // The "results" value is turned back into text and parsed as a dictionary. Its
                // "object" entry is then parsed the same way into a CProfile.
                Dictionary<string, object> IDictPersonnel = JsonConvert.DeserializeObject<Dictionary<string, object>>(results["results"].ToString());

                object profileJson = IDictPersonnel["object"];

                CProfile c_prof = JsonConvert.DeserializeObject<CProfile>(profileJson.ToString());

                HRHelper.printMsg(profileJson.ToString());

                // An empty photo URL picks a default picture by gender: 1 gives Male and
                // profilepic.png, and any other value gives Female and profilefemale.png.
                // genderdesc is set only in this branch. A non-empty URL is prefixed with
                // main.photourl.
                if (c_prof.photourl == "")
                {
                    if (c_prof.gender == 1)
                    {
                        c_prof.genderdesc = "Male";
                        c_prof.photourl = "profilepic.png";
                    }
                    else
                    {
                        c_prof.genderdesc = "Female";
                        c_prof.photourl = "profilefemale.png";
                    }
                }
                else
                {
                    c_prof.photourl = main.photourl + c_prof.photourl;
                }

                // Empty contact fields are shown as "-". A null value is left as it is, because
                // the tests compare only against "".
                if (c_prof.homephone == "") { c_prof.homephone = "-"; }
                if (c_prof.handphone == "") { c_prof.handphone = "-"; }
                if (c_prof.officephone == "") { c_prof.officephone = "-"; }
                if (c_prof.postcode == "") { c_prof.postcode = "-"; }
                if (c_prof.city == "") { c_prof.city = "-"; }
                if (c_prof.icold == "") { c_prof.icold = "-"; }

                // The address lines are joined with no separator, so "A", "B" and "C" become
                // "ABC".
                c_prof.address = c_prof.address1 + c_prof.address2 + c_prof.address3;

                var p = new Profile(c_prof);
                await Navigation.PushAsync(p);

            }
            catch (Exception ex)
            {
                string emsg = "";
                ex.GetOriginalException(ref emsg);
                await this.DisplayAlert("Error!", emsg + System.Environment.NewLine + "Please try again!", "OK");
            }
        }

        /// <summary>
        /// After the user confirms, local state is cleared first: IsUserLoggedIn is set to false,
        /// and the first Token row and the first UserProfile row are deleted. CreateTable makes
        /// sure each table exists before it is queried. The logout action is sent only after that.
        /// If the request throws, the rows are already gone, an error alert is shown, and App.token
        /// and the main page stay as they were.
        /// </summary>
        private async void OnLogoutButtonClicked(object sender, EventArgs e)
        {

            bool answer = await DisplayAlert("Logout", "Do you want to logout?", "Yes", "No");
            if (answer == true)
            {
                App.IsUserLoggedIn = false;
                var connection = DependencyService.Get<SQLiteInterface>().GetConnection();
                // load user data
                connection.CreateTable<Token>();
                // FirstOrDefault returns null when the Token table is empty, and then there is
                // nothing to delete, as with the UserProfile row below.
                var lisoftoken = connection.Table<Token>().FirstOrDefault();

                // delete user data
                if (lisoftoken != null)
                    connection.Delete(lisoftoken);

                var connection2 = DependencyService.Get<SQLiteInterface>().GetConnection();
                // load user data
                connection2.CreateTable<UserProfile>();
                var lisofsetting = connection2.Table<UserProfile>().FirstOrDefault();

                if (lisofsetting != null)
                {
                    // delete user data
                    connection2.Delete(lisofsetting);
                }

                // A fresh Parameter and GETWebRequest are used here rather than the shared fields,
                // and no input is set.
                Parameter param1 = new Parameter();
                param1.action_name = "logout";
                param1.tokenid = App.token;
                param1.access_key_id = main.access_key_id;
                param1.timestamp = DateTime.Now.ToString();
                param1.signature = Encode.GenerateHash(param1.tokenid + param1.action_name + param1.timestamp + param1.access_key_id, main.secretkey + App.token);
                GETWebRequest gwr = new GETWebRequest();

                try
                {
                    IDictionary<string, object> results = gwr.sendRequest(param1);
                    bool logoutSucceeded = false;
                    foreach (KeyValuePair<string, object> kvp in results)
                    {
                        if (kvp.Key.ToString().Equals("status"))
                        {
                            if (kvp.Value.ToString().Contains("success"))
                            {
                                logoutSucceeded = true;
                            }
                        }
                    }


                    // Whatever the outcome, the user is sent to the login page afterwards. The
                    // alert only reports which status the server returned.
                    if (logoutSucceeded == true)
                    {
                        await DisplayAlert("Success", "Logout successful!", "OK");
                    }
                    else
                    {
                        await DisplayAlert("Error", "Logout unsuccessful!", "OK");
                    }
                    // The token is cleared only after its value has signed the logout request
                    // above.
                    App.token = null;
                    //=====Push User Back to Login Page=====
                    App.Current.MainPage = new NavigationPage(new LoginPage())
                    {

                        BarBackgroundColor = main.darkGreyColor,
                        BarTextColor = Color.White,
                    };
                    // Runs after the main page has already been replaced, and pops this page's own
                    // navigation stack back to its root.
                    await Navigation.PopToRootAsync();

                }
                catch (Exception ex)
                {
                    string emsg = "";
                    ex.GetOriginalException(ref emsg);
                    await this.DisplayAlert("Error!", emsg + System.Environment.NewLine + "Please try again!", "OK");
                }
            }
        }

        /// <summary>
        /// Does the same as the AnnView tap handler set up in the constructor.
        /// </summary>
        private async void OnViewAttachmentTapped(object s, EventArgs e)
        {
            try
            {

                var vpage = new ViewAttachmentPage("ANNOUNCEMENT", l.ann_filename, l.ann_contenttype);
                await Navigation.PushAsync(vpage);
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// This handler and the two below have the same behaviour as the side-menu, profile-header
        /// and back tap lambdas set up in the constructor.
        /// </summary>
        private void OnSideMenuTapped(object s, EventArgs e)
        {
            IsShowLeftPanel = !IsShowLeftPanel;
        }

        private void OnProfileMenuTapped(object s, EventArgs e)
        {
            ClosePanel();
        }

        private async void OnBackButtonTapped(object s, EventArgs e)
        {
            LeftPanel.Opacity = 0;
            await Navigation.PopAsync();
        }
    }
}
