/*
 * Builds a side-menu page that lists announcements fetched from a web service, framed by a header,
 * a scrolling body and a footer in a grid whose rows differ on iOS. The constructor builds the
 * layout once, and OnAppearing refills the body each time the page shows: it sends a signed
 * request, turns each returned entry into a CAnnouncements, and adds a row holding a label and a
 * View button. The row's button and label share an id equal to the row index. Button_Clicked uses
 * that id to find the label, whose copied fields feed the detail page. Other handlers send signed
 * profile and logout requests, and logout also clears the stored Token and UserProfile rows from
 * SQLite.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;
using ScnSideMenu.Forms;
using SQLite;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Syncfusion.SfChart.XForms;
using Syncfusion.SfCalendar.XForms;
using Xamarin.Forms.Maps;

using System.Net.Http;
using Newtonsoft.Json;
using IxroMex.ELRANIX.RSAExtensions;
using static IxroMex.ELRANIX.AttSummaryCalendar;
using static IxroMex.ELRANIX.StaffIDForm;
using System.Runtime.CompilerServices;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using ScnPage.Plugin;

namespace IxroMex.ELRANIX
{
    public class AllAnnouncements : SideBarPage
    {
        /// <summary>
        /// Shared request helper and parameter object. Only OnProfileButtonClicked uses these
        /// fields; OnAppearing and OnProfileButtonClicked's neighbours create their own locals.
        /// </summary>
        GETWebRequest gtr = new GETWebRequest();
        Parameter param = new Parameter();
        int zyear;

        /// <summary>
        /// Announcements from the latest load, replaced as a whole on each OnAppearing.
        /// </summary>
        public List<CAnnouncements> c
        {
            get;
            set;
        }

        /// <summary>
        /// Buttons in display order; index i holds the button whose id is i, kept in step with
        /// lblList and row.
        /// </summary>
        public List<ButtonWId> btnList
        {
            get;
            set;
        } = new List<ButtonWId>();

        /// <summary>
        /// Labels in display order; each carries the full announcement fields, and its id matches
        /// the button of the same row.
        /// </summary>
        public List<LabelAnnouncementsWId> lblList
        {
            get;
            set;
        } = new List<LabelAnnouncementsWId>();

        ActivityIndicator indicator
        {
            get;
            set;
        }

        StackLayout contentGrid
        {
            get;
            set;
        }

        /// <summary>
        /// Next row index to hand out; reset to 0 before each rebuild so ids restart at 0.
        /// </summary>
        public int row
        {
            get;
            set;
        }

        Image bAnnouncement
        {
            get;
            set;
        }

        Image bProfile
        {
            get;
            set;
        }

        Image bSearch
        {
            get;
            set;
        }

        Image bCalendar
        {
            get;
            set;
        }
        public AllAnnouncements() : base(PanelSetEnum.psLeftRight)
        {
            DateTime ZDate = DateTime.Now;
            zyear = ZDate.Year;

            Title = main.pageTitle;
            NavigationPage.SetHasNavigationBar(this, false);

            BackgroundColor = Color.White;

            //main page setting
            Image ZimgHeaderTitle = new Image { Aspect= Aspect.AspectFit, Source= ImageSource.FromFile("announcementmenutitle.png") };

            Label ZLabelHeader = new Label
            {
                Text = "All Announcements",
                TextColor = Color.Black,
                FontSize = 22,
                HeightRequest = 40,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold
            };

            BoxView zseparator = new BoxView
            {
                HeightRequest = 1,
                WidthRequest = 360,
                Color = main.separatorColor
            };

            Grid zheaderGrid = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
            };

            zheaderGrid.ColumnDefinitions.Add(
                 new ColumnDefinition
                 {
                     Width = new GridLength(1, GridUnitType.Star)
                 }
             );

            zheaderGrid.RowDefinitions.Add(
               new RowDefinition
               {
                   Height = new GridLength(50, GridUnitType.Absolute)
               }
           );

            Label lblAnnouncement = new Label
            {
                Text = "Announcements",
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment= TextAlignment.Center,
                FontSize = 16,
            };

            FreshEssentials.AdvancedFrame advFrameannouncement = new FreshEssentials.AdvancedFrame
            {
                Corners = FreshEssentials.RoundedCorners.top,
                CornerRadius = 20,
                OutlineColor = Color.White,
                BackgroundColor= Color.FromHex("2a2a2b"),
                Content = lblAnnouncement,
                Margin = new Thickness(0, 0,0,0)
            };

            zheaderGrid.Children.Add(advFrameannouncement, 0, 0);

            // contentGrid must exist before OnAppearing runs, because OnAppearing clears and fills
            // it and the scroll view below wraps it.
            contentGrid = new StackLayout();
            row = 0;
            btnList = new List<ButtonWId>();

            LeftSwipeSize = 10;
            TransparentSize = new Thickness(50, 0, 50, 20);

            // Tapping the header's side-menu icon flips the left panel between shown and hidden.
            TapGestureRecognizer t = new TapGestureRecognizer();
            t.Tapped += (s, e) =>
            {
                this.IsShowLeftPanel = !this.IsShowLeftPanel;
            };

            //Content Page
            var scrollView = new ScrollView
            {
                Content = new StackLayout
                {
                    Children =
                    {
                        contentGrid
                    }
                },
            };

            //Header

            var headerStack1 = new HeaderStack((int)MenuEnum.PageInner, false);
            headerStack1.hSideMenu.GestureRecognizers.Add(t);

            //Add header title text here
            headerStack1.headerTitle.Text = "Announcements".ToUpper();

            var footer = new FooterStack();

            // Extra bottom padding for the footer on iOS only.
            if (Device.RuntimePlatform == "iOS")
            {
                footer.Padding = new Thickness(0, 0, 0, 30);
            }

            Grid grid = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            // On iOS an extra absolute-height top bar row comes first, so every later row index
            // shifts down by one.
            if (Device.RuntimePlatform == "iOS")
            {
                grid.RowDefinitions.Add(
                new RowDefinition
                {
                    Height = new GridLength(main.TopBarHeight, GridUnitType.Absolute)
                });
            }
            

            grid.RowDefinitions.Add(
                new RowDefinition
                {
                    Height = new GridLength(main.headerfooterBarHeight, GridUnitType.Absolute)
                });

            // This is the only star-sized row in either layout, so it takes all height left after
            // the absolute rows whatever the 5.3 factor is.
            grid.RowDefinitions.Add(
                new RowDefinition
                {
                    Height = new GridLength(5.3, GridUnitType.Star)

                });

            // Footer row height comes from main.FooterHeight on iOS and is a fixed 40 units
            // elsewhere.
            if (Device.RuntimePlatform == "iOS")
            {
                grid.RowDefinitions.Add(
                    new RowDefinition
                    {
                         Height = new GridLength(main.FooterHeight, GridUnitType.Absolute)
                    });
            }
            else {
                grid.RowDefinitions.Add(
                     new RowDefinition
                     {
                         Height = new GridLength(40, GridUnitType.Absolute)
                     });
            }
          

            // Child row indexes must match the rows added above: four rows (0 to 3) on iOS, three
            // (0 to 2) elsewhere.
            if (Device.RuntimePlatform == "iOS")
            {
                grid.Children.Add(new TopBarStack(), 0, 0);
                grid.Children.Add(headerStack1, 0, 1);
                grid.Children.Add(scrollView, 0, 2);
                grid.Children.Add(footer, 0, 3);
            }
            else {
                grid.Children.Add(headerStack1, 0, 0);
                grid.Children.Add(scrollView, 0, 1);
                grid.Children.Add(footer, 0, 2);
            }

            //Left Panel
            var lp = new SideBarPanel(main.headerfooterBarHeight);

            // Tapping the panel's own header menu closes the panel.
            TapGestureRecognizer l = new TapGestureRecognizer();
            l.Tapped += (s, e) =>
            {
                ClosePanel();
            };
            lp.headerMenu.GestureRecognizers.Add(l);

            lp.BackgroundColor = main.sideMenuBgColor;

            // The panel starts invisible and OnAppearing makes it visible; the back handlers set
            // it to 0 again before popping, so it only shows while this page is on screen.
            LeftPanel.Opacity = 0;

            SpeedAnimatePanel = 200;


            LeftPanel.Content = lp;


            // The header's back icon hides the panel and then pops this page.
            TapGestureRecognizer b = new TapGestureRecognizer();
            b.Tapped += async (s, e) =>
            {
                LeftPanel.Opacity = 0;
                await Navigation.PopAsync();
            };
            headerStack1.hBackMenu.GestureRecognizers.Add(b);

            ContentLayout.Children.Add(grid);
        }

        /// <summary>
        /// Runs on every appearance, including a return from the detail page, so it empties the
        /// body, both lists and the row counter first. Without that, rows would be duplicated and
        /// ids would no longer match list positions.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
           LeftPanel.Opacity = 1;

            contentGrid.Children.Clear();
            lblList.Clear();
            btnList.Clear();

            // The signature is a hash of tokenid + action_name + timestamp + access_key_id, keyed
            // with secretkey + token. The same recipe is repeated for the profile and logout
            // requests.
            Parameter param = new Parameter();
            Dictionary<string, object> kvpParameters = new Dictionary<string, object>();
            kvpParameters.Add("", "");
            param.action_name = "announcement.view_announcement";
            param.tokenid = App.token;
            param.access_key_id = main.access_key_id;
            param.timestamp = DateTime.Now.ToString();
            param.signature = Encode.GenerateHash(param.tokenid + param.action_name + param.timestamp + param.access_key_id, main.secretkey + App.token);
            param.input = kvpParameters;

            GETWebRequest gtr = new GETWebRequest();
            row = 0;

            try
            {
                // The reply's "results" value is used when present, otherwise its "error_msg". If
                // neither key exists, the indexer throws and control goes to the catch block.
                Dictionary<string, object> result = gtr.sendRequest(param);
                object response = "";
                if (result.TryGetValue("results", out response))
                {
                    response = result["results"];
                }
                else
                {
                    response = result["error_msg"];
                }

              HRHelper.printMsg(response.ToString());

                // this is our list of values
                List<CAnnouncements> cMaster = new List<CAnnouncements>();
                // this is our dictionary
                result = JsonConvert.DeserializeObject<Dictionary<string, Object>>(response.ToString());
                foreach (KeyValuePair<string, Object> aresult in result)
                {
                    CAnnouncements announcement = JsonConvert.DeserializeObject<CAnnouncements>(aresult.Value.ToString());
                    cMaster.Add(announcement);
                }
                int ZCountValue = cMaster.Count;
                HRHelper.printMsg(ZCountValue.ToString());
                // The new list replaces c only after every entry parsed, so a parse failure leaves
                // the earlier list in c.
                c = cMaster;

                if (c.Count > 0)
                {
                    foreach (var announcements in c)
                    {

                        // One grid per announcement, with a 3:1 star split: the label gets three
                        // quarters of the width and the button one quarter.
                        Grid zGrid = new Grid
                        {
                            ColumnSpacing = 0,
                            RowSpacing = 0,
                            BackgroundColor = main.gridBackgroundColor
                        };

                        zGrid.ColumnDefinitions.Add(
                            new ColumnDefinition
                            {
                                Width = new GridLength(3, GridUnitType.Star)
                            }
                        );
                        zGrid.ColumnDefinitions.Add(
                            new ColumnDefinition
                            {
                                Width = new GridLength(1, GridUnitType.Star)
                            }
                        );

                        String Zannouncementtitle = "Title: " + announcements.ann_title;
                        String Zannouncementcategory = "Announcement Type: " + announcements.ann_typedesc;
                        String zannouncementstartdate = "Start Date: " + announcements.ann_startdate;
                        String Zannouncementvaliduntil = "Date Valid: " + announcements.ann_validdate;

                        // Only the title and type are displayed, on two lines. The other fields
                        // are copied onto the label so Button_Clicked can hand them to the detail
                        // page without another lookup. id ties the label to its button.
                        LabelAnnouncementsWId announcementLabel = new LabelAnnouncementsWId
                        {
                            Text = Zannouncementtitle + Environment.NewLine + Zannouncementcategory,
                            ann_no = announcements.ann_no,
                            ann_title = announcements.ann_title,
                            ann_desc = announcements.ann_desc,
                            ann_startdate = announcements.ann_startdate,
                            ann_validdate = announcements.ann_validdate,
                            ann_filename = announcements.ann_filename,
                            ann_contenttype = announcements.ann_contenttype,
                            ann_hasread = announcements.ann_hasread,
                            id = row,
                            FontSize = 12,
                            TextColor = Color.Black,
                            Margin = new Thickness(10, 0, 10, 0),
                            HorizontalOptions = LayoutOptions.Start
                        };


                        StackLayout labelStack = new StackLayout
                        {
                            Margin = new Thickness(0),
                            Padding = 0,
                            HorizontalOptions = LayoutOptions.Start,
                            Orientation = StackOrientation.Vertical,
                            VerticalOptions = LayoutOptions.Center,
                            Children =
                                    {
                                       announcementLabel
                                    }
                        };

                        BoxView separatorView = new BoxView
                        {
                            HeightRequest = 1,
                            WidthRequest = 360,
                            Color = main.separatorColor
                        };



                        // The button gets the same id as its label, so a tap can be traced back to
                        // one announcement.
                        ButtonWId b = new ButtonWId
                        {
                            HorizontalOptions = LayoutOptions.CenterAndExpand,
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            Text = "View".ToUpper(),
                            FontSize = 12,
                            BorderRadius = 15,
                            HeightRequest = announcementLabel.HeightRequest,
                            WidthRequest = 100,
                            BackgroundColor = Color.Transparent,
                            BorderColor = Color.Transparent,
                            TextColor = main.headerBarColor,
                            Margin = new Thickness(0, 0, 5, 0),
                            id = row
                        };

                        // All View buttons share one handler, which tells them apart by id.
                        b.Clicked += Button_Clicked;

                        zGrid.Children.Add(labelStack, 0, 0);
                        zGrid.Children.Add(b, 1, 0);

                        // Entries whose ann_hasread is 0 show both label and button in bold; any
                        // other value keeps normal weight.
                        if (announcementLabel.ann_hasread == 0)
                        {
                            announcementLabel.FontAttributes = FontAttributes.Bold;
                            b.FontAttributes = FontAttributes.Bold;
                        }

                        contentGrid.Children.Add(zGrid);
                        contentGrid.Children.Add(separatorView);

                        // row is advanced after the id is assigned. For example, the third
                        // announcement gets id 2 and sits at index 2 in both lists.
                        row++;
                        btnList.Add(b);
                        lblList.Add(announcementLabel);

                    }
                }
            }
            catch (Exception e)
            {
                // Any failure while loading is reported, leaving whatever rows were added before
                // the failure.
                e.ToString();
                DisplayAlert("Error!", e.Message + Environment.NewLine + "Please try again!", "OK");
            }
        }




        /// <summary>
        /// Loads the signed-in user's profile and opens the Profile page. The reply's "results" is
        /// parsed as an object, its "object" entry becomes a CProfile, and missing keys or bad JSON
        /// fall into the catch block.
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

                Dictionary<string, object> result = gtr.sendRequest(param);

                Dictionary<String, object> profileResult = JsonConvert.DeserializeObject<Dictionary<String, Object>>(result["results"].ToString());

                Object resultObject = profileResult["object"];

                CProfile cStaff = JsonConvert.DeserializeObject<CProfile>(resultObject.ToString());

                HRHelper.printMsg(resultObject.ToString());

                // An empty photo URL is replaced by a bundled placeholder chosen by gender: 1
                // picks the male image and sets genderdesc to "Male", and any other value picks
                // the female one. A non-empty URL is treated as relative and prefixed with
                // main.photourl.
                if (cStaff.photourl == "")
                {
                    if (cStaff.gender == 1)
                    {
                        cStaff.genderdesc = "Male";
                        cStaff.photourl = "profilepic.png";
                    }
                    else
                    {
                        cStaff.genderdesc = "Female";
                        cStaff.photourl = "profilefemale.png";
                    }
                }
                else
                {
                    cStaff.photourl = main.photourl + cStaff.photourl;
                }
                // Empty contact and address fields are shown as "-" rather than blank.
                if (cStaff.homephone == "")
                {
                    cStaff.homephone = "-";
                }
                if (cStaff.handphone == "")
                {
                    cStaff.handphone = "-";
                }
                if (cStaff.officephone == "")
                {
                    cStaff.officephone = "-";
                }
                if (cStaff.postcode == "")
                {
                    cStaff.postcode = "-";
                }
                if (cStaff.city == "")
                {
                    cStaff.city = "-";
                }
                if (cStaff.icold == "")
                {
                    cStaff.icold = "-";
                }
                // The three address parts are joined with no separator; for example "A", "B" and
                // "C" give "ABC".
                cStaff.address = cStaff.address1 + cStaff.address2 + cStaff.address3;
                Profile toPage = new Profile(cStaff);
                await Navigation.PushAsync(toPage);

            }
            catch (Exception ex)
            {
                string errorMsg = "";
                // GetOriginalException fills errorMsg through the ref argument, and that text is
                // shown to the user.
                ExceptionExtensions.GetOriginalException(ex, ref errorMsg);
                await DisplayAlert("Error!", errorMsg + Environment.NewLine + "Please try again!", "OK");
                return;
            }


        }







        /// <summary>
        /// Finds the label for the tapped View button and opens the detail page with it. A button
        /// matching the tapped id is found in btnList, then the label with the same id in lblList;
        /// ids are compared as strings. If several labels matched, the last one wins. If none
        /// matches, an empty LabelAnnouncementsWId is passed on. Example: tapping the button with
        /// id 2 selects the label with id 2.
        /// </summary>
        private void Button_Clicked(object sender, EventArgs e)
        {
            ButtonWId b = (ButtonWId)sender;
            LabelAnnouncementsWId l2 = new LabelAnnouncementsWId();
            CAnnouncements c2 = new CAnnouncements();
            foreach (ButtonWId b2 in btnList)
            {

                if (b2.id.ToString().Equals(b.id.ToString()))
                {
                    foreach (LabelAnnouncementsWId l in lblList)
                    {
                        if (l.id.ToString().Equals(b2.id.ToString()))
                        {
                            l2 = l;

                        }
                    }
                }
            }

            AllAnnouncements_MoreInfo toPageMark = new AllAnnouncements_MoreInfo(l2);
            Navigation.PushAsync(toPageMark);

        }


        /// <summary>
        /// Logs out after the user confirms. Local state is cleared before the server is contacted:
        /// the login flag and the first stored Token and UserProfile rows. These stay cleared even
        /// if the request then throws.
        /// </summary>
        private async void OnLogoutButtonClicked(object sender, EventArgs e)
        {
            bool answer2 = await DisplayAlert("Logout", "Do you want to logout?", "Yes", "No");
            if (answer2 == true)
            {

                App.IsUserLoggedIn = false;

                SQLiteConnection theConnection0 = DependencyService.Get<SQLiteInterface>().GetConnection();
                // CreateTable makes sure the table exists before it is queried; only the first row
                // is deleted if present.
                theConnection0.CreateTable<Token>();
                Token tUser = theConnection0.Table<Token>().FirstOrDefault();
                if (tUser != null)
                    theConnection0.Delete(tUser);

                SQLiteConnection theConnection = DependencyService.Get<SQLiteInterface>().GetConnection();
                theConnection.CreateTable<UserProfile>();
                UserProfile zMark = theConnection.Table<UserProfile>().FirstOrDefault();
                if (zMark != null)
                {
                    theConnection.Delete(zMark);
                }

                // The same signature recipe as the other requests, with action "logout" and no
                // input.
                Parameter param = new Parameter();
                param.action_name = "logout";
                param.tokenid = App.token;
                param.access_key_id = main.access_key_id;
                param.timestamp = DateTime.Now.ToString();
                param.signature = Encode.GenerateHash(param.tokenid + param.action_name + param.timestamp + param.access_key_id, main.secretkey + App.token);
                GETWebRequest gtr = new GETWebRequest();

                try
                {
                    Dictionary<string, object> result = gtr.sendRequest(param);

                    bool logoutstatus = false;
                    // Logout counts as successful only if some "status" entry's text contains
                    // "success"; any other reply shows the failure alert.
                    foreach (KeyValuePair<string, Object> returnvalue in result)
                    {
                        if (returnvalue.Key.ToString().Equals("status") && returnvalue.Value.ToString().Contains("success"))
                        {
                            logoutstatus = true;
                        }
                    }

                    if (logoutstatus)
                    {
                        await this.DisplayAlert("Success", "Logout successful!", "OK");
                    }
                    else
                    {
                        await this.DisplayAlert("Error", "Logout unsuccessful!", "OK");
                    }

                    // The token is cleared and the root page replaced by a fresh login navigation
                    // page, whichever alert was shown. When the request throws, neither step runs.
                    App.token = null;

                    Application.Current.MainPage = new NavigationPage(new LoginPage()) { BarBackgroundColor = main.darkGreyColor, BarTextColor = Color.White };

                    await Navigation.PopToRootAsync(); //remove dashboard from nav stack
                }
                catch (Exception ex)
                {

                    string errorMsg = "";
                    ExceptionExtensions.GetOriginalException(ex, ref errorMsg);
                    await DisplayAlert("Error!", errorMsg + Environment.NewLine + "Please try again!", "OK");
                    return;
                }



            }

        }

      


        /// <summary>
        /// Same toggle as the side-menu tap handler in the constructor.
        /// </summary>
        private void ToggleLeftPanel(object s, EventArgs e)
        {
            this.IsShowLeftPanel = !this.IsShowLeftPanel;
        }

        /// <summary>
        /// Closes the side panel, as the panel header tap does.
        /// </summary>
        private void CloseSidePanel(object s, EventArgs e)
        {
            ClosePanel();
        }

        /// <summary>
        /// Mirrors the back-icon tap handler: hides the panel, then pops this page.
        /// </summary>
        private async void GoBack(object s, EventArgs e)
        {
            LeftPanel.Opacity = 0;
            await Navigation.PopAsync();
        }
    }
}
