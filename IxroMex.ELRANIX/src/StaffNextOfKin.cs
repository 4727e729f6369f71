/*
 * Shows a staff member's next-of-kin records as a scrollable list and routes each row to an add,
 * update or view page after loading lookup lists from the server. The constructor builds a fixed
 * page grid once, and OnAppearing refills only the list area each time the page is shown: it
 * fetches the records, sorts them and rebuilds one row per shown record. Each row's label and
 * button share an integer id, so Button_Clicked can go from a tapped button to its label, and from
 * the label to the matching record in c. Every server call builds a Parameter with an action name,
 * token, access key id, timestamp and signature, sends it through GETWebRequest.sendRequest, and
 * reads the reply's results entry as a JSON object.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Linq;
using Newtonsoft.Json;
using Syncfusion.SfChart.XForms;
using Xamarin.Forms.Xaml;
using SQLite;

namespace IxroMex.ELRANIX
{   
    /// <summary>
    /// The side-panel behaviour comes from SideBarPage. LeftPanel, ContentLayout, ClosePanel,
    /// IsShowLeftPanel and the panel sizing properties set in the constructor all belong to that
    /// base.
    /// </summary>
    public class StaffNextOfKin : SideBarPage
    {
        /// <summary>
        /// Holds the records from the last personnel.view_nok call, ordered by relationship.
        /// OnAppearing clears and replaces this list. It is handed to both the add page and the
        /// update page, and Button_Clicked searches it for the record behind a tapped row.
        /// </summary>
        public List<CNextOfKin> c { get; set; }
        /// <summary>
        /// This list and the marital status list are replaced only when a lookup call returns at
        /// least one item. An empty reply therefore leaves them as they were, which is empty after
        /// OnAppearing or Button_Clicked has cleared them.
        /// </summary>
        public List<CRelationship> relationshipLst { get; set; }
        public List<CMaritalStatus> maritalStatusLst { get; set; }
        /// <summary>
        /// The buttons and labels of the rows on screen, kept in row order. Both lists are appended
        /// together and row advances only when a row is added, so the item at index i in each list
        /// has id i.
        /// </summary>
        public List<ButtonWId> btnList { get; set; }
        public List<NOKLabelWId> lblList { get; set; }

        StackLayout contentGrid;
        Image bAnnouncement, bProfile, bSearch, bCalendar;

        /// <summary>
        /// This request sender and Parameter are used only by OnProfileButtonClicked. The other
        /// handlers create their own local instances for each call.
        /// </summary>
        GETWebRequest gtr;
        Parameter param;
        int zyear;
        /// <summary>
        /// Counts the rows added during the current OnAppearing pass and supplies each new row's
        /// label and button with the same id.
        /// </summary>
        public int row { get; set; }
        public SideBarPanel sideBar { get; set; }
        
        ActivityIndicator indicator { get; set; }

        public static string dateFormat = "dd/MM/yyyy";

        /// <summary>
        /// Builds the page layout once. contentGrid starts empty here and is filled with record
        /// rows only in OnAppearing.
        /// </summary>
        public StaffNextOfKin() : base(PanelSetEnum.psLeftRight)
        {
            gtr = new GETWebRequest();
            param = new Parameter();
            zyear = DateTime.Now.Year;
            this.Title = main.pageTitle;
            if (Device.RuntimePlatform == Device.iOS)
            {
                NavigationPage.SetBackButtonTitle(this, "Back");
            }
            // The platform navigation bar is hidden. HeaderStack supplies the header on screen,
            // with its own back and side-menu icons wired up further down.
            NavigationPage.SetHasNavigationBar(this, false);
            this.BackgroundColor = Color.White;

            btnList = new List<ButtonWId>();
            lblList = new List<NOKLabelWId>();
            c = new List<CNextOfKin>();
            relationshipLst = new List<CRelationship>();
            maritalStatusLst = new List<CMaritalStatus>();

            var sNextOfKin = new Image()
            {
                Aspect = Aspect.AspectFit,
                Source = ImageSource.FromFile("personnelmenutitle4.png")
            };

            var lNextOfKin = new Label
            {
                FontSize = 22,
                Text = "Next of Kin",
                TextColor = Color.Black,
                HeightRequest = 40,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold
            };

            BoxView b37 = new BoxView()
            {
                HeightRequest = 1,
                WidthRequest = 360,
                Color = main.separatorColor
            };

            // Kept in a field because OnAppearing clears and refills its children each time the
            // page appears. The constructor never adds rows to it.
            contentGrid = new StackLayout() { };
            btnList = new List<ButtonWId>();

            Button AddBtn = new Button
            {
                BackgroundColor = main.buttonOrangeColor,
                Text = "Add New".ToUpper(),
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.End,
                HeightRequest = main.buttonHeight,
                WidthRequest = main.menu_image_width * 3,
                Margin = new Thickness(10,0,10,0),
            };
            AddBtn.Clicked += AddBtn_Clicked;

            Label cancelLabel = new Label { Text = "Cancel", TextColor = main.headerBarColor, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };

            var cancelTap = new TapGestureRecognizer();
            // Tapping Cancel does the same as the header back icon: it hides the left panel and
            // pops this page.
            cancelTap.Tapped += async (s, e) => {
                CancelButton_Clicked(s, e);
            };
            cancelLabel.GestureRecognizers.Add(cancelTap);

            StackLayout AddLayout = new StackLayout
            {
                BackgroundColor = Color.White,
                Children =
               {
                    AddBtn,
                    cancelLabel
              },

                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 0, 0),

            };

            LeftSwipeSize = 10;
            TransparentSize = new Thickness(50,00,50,20);

            var sideBarTapRecognizer = new TapGestureRecognizer();
            // Tapping the header's side-menu icon flips the left panel between shown and hidden.
            sideBarTapRecognizer.Tapped += (s, e) =>
            {
                this.IsShowLeftPanel = !this.IsShowLeftPanel;
            };

            HeaderStack HrHeader = new HeaderStack((int)MenuEnum.PageInner, false);
            HrHeader.hSideMenu.GestureRecognizers.Add(sideBarTapRecognizer);
            HrHeader.headerTitle.Text = "Next Of Kin".ToUpper();
            
            var contentStack = new StackLayout
            {
                Children = {
                    contentGrid
                }
            };
            var scroller = new ScrollView() { Content = contentStack };

            FooterStack HrFoot = new FooterStack();
            if (Device.RuntimePlatform == Device.iOS)
                HrFoot.Padding = new Thickness(0,0,0,30);
            // Build the page. 
            var grid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // On iOS an extra fixed-height row for TopBarStack comes first, so every later row
            // index is one higher than on other platforms. The two Children.Add blocks below must
            // keep the same offsets.
            if (Device.RuntimePlatform == Device.iOS)
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(main.TopBarHeight, GridUnitType.Absolute) });

            // Below the fixed-height header, the list and the add/cancel area share the leftover
            // height in a 4.5 : 0.8 ratio. For example, 530 units left over gives 450 to the list
            // and 80 to the buttons. The footer row is main.FooterHeight tall on iOS and 40 on
            // other platforms.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(main.headerfooterBarHeight, GridUnitType.Absolute) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(4.5, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.8, GridUnitType.Star) });
            if (Device.RuntimePlatform == Device.iOS)
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(main.FooterHeight, GridUnitType.Absolute) });
            else
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) });

            if (Device.RuntimePlatform == Device.iOS)
            {
                grid.Children.Add(new TopBarStack(), 0, 0);
                grid.Children.Add(HrHeader, 0, 1);
                grid.Children.Add(scroller, 0, 2);
                grid.Children.Add(AddLayout, 0, 3);
                grid.Children.Add(HrFoot, 0, 4);
            }
            else
            {
                grid.Children.Add(HrHeader, 0, 0);
                grid.Children.Add(scroller, 0, 1);
                grid.Children.Add(AddLayout, 0, 2);
                grid.Children.Add(HrFoot, 0, 3);
            }

             //sidebar panel
             sideBar = new SideBarPanel(main.headerfooterBarHeight);
             
             var sidebarHeaderTapRecognizer = new TapGestureRecognizer();
             // Tapping the sidebar's own header closes the panel through the base ClosePanel.
             sidebarHeaderTapRecognizer.Tapped += (s, e) =>
             {
                this.ClosePanel();
             };
            sideBar.headerMenu.GestureRecognizers.Add(sidebarHeaderTapRecognizer);
            sideBar.BackgroundColor = main.sideMenuBgColor;
            LeftPanel.Opacity = 0; //to prevent click thru
            SpeedAnimatePanel = 200;
            LeftPanel.Content = sideBar;
            
            var backTapRecognizer = new TapGestureRecognizer();
            // Opacity is set back to 0, the same state the constructor leaves, before the page is
            // popped. OnAppearing sets it to 1 again whenever this page shows.
            backTapRecognizer.Tapped += async (s, e) =>
            {
                LeftPanel.Opacity = 0;
                await this.Navigation.PopAsync();
                
            };
            HrHeader.hBackMenu.GestureRecognizers.Add(backTapRecognizer);
           
            // The finished grid becomes the page body through the base class's ContentLayout.
            ContentLayout.Children.Add(grid);
        }

        /// <summary>
        /// Fetches the signed-in user's profile, fills in display defaults and pushes a Profile
        /// page. A missing results or object key makes the dictionary indexer throw, and that
        /// failure, like any other here, ends in the error alert instead of navigation.
        /// </summary>
        private async void OnProfileButtonClicked(object sender, EventArgs e)
        {
            param.action_name = "personnel.view_profile";
            param.tokenid = App.token;
            param.access_key_id = main.access_key_id; ;
            param.timestamp = DateTime.Now.ToString();
            // The signature is Encode.GenerateHash over token, action name, timestamp and access
            // key id joined in that order, with main.secretkey followed by the token as the key
            // argument. Every request on this page uses this same order. The timestamp string that
            // is signed is also the one sent, so the two always match.
            param.signature = Encode.GenerateHash(param.tokenid + param.action_name + param.timestamp + param.access_key_id, main.secretkey + App.token);
            Dictionary<string, object> d = new Dictionary<string, object>();
            param.input = d;

            try
            {
                Dictionary<string, object> response = gtr.sendRequest(param);

                object results = response["results"];

                Dictionary<string, object> resultsDict = JsonConvert.DeserializeObject<Dictionary<string, object>>(results.ToString());

                object profileObject = resultsDict["object"];
                CProfile nProfile = JsonConvert.DeserializeObject<CProfile>(profileObject.ToString());
                HRHelper.printMsg(profileObject.ToString());

                // With no photo, the picture falls back to a bundled image by gender: 1 gives the
                // male picture, and any other value gives the female one. A stored photo path is
                // instead prefixed with main.photourl.
                if (nProfile.photourl == "")
                {
                    if (nProfile.gender == 1)
                    {
                        nProfile.genderdesc = "Male";
                        nProfile.photourl = "profilepic.png";
                    }
                    else
                    {
                        nProfile.genderdesc = "Female";
                        nProfile.photourl = "profilefemale.png";
                    }
                }
                else
                {
                    nProfile.photourl = main.photourl + nProfile.photourl;
                }

                // Only exactly empty strings become "-". A null field is not equal to "" and so is
                // left as it is.
                if (nProfile.homephone == "")
                    nProfile.homephone = "-";
                if (nProfile.handphone == "")
                    nProfile.handphone = "-";
                if (nProfile.officephone == "")
                    nProfile.officephone = "-";
                if (nProfile.postcode == "")
                    nProfile.postcode = "-";
                if (nProfile.city == "")
                    nProfile.city = "-";
                if (nProfile.icold == "")
                    nProfile.icold = "-";
                // The three address parts are joined with no separator, so "A", "B" and "C" give
                // "ABC".
                nProfile.address = nProfile.address1 + nProfile.address2 + nProfile.address3;
                Profile p = new Profile(nProfile);
                await this.Navigation.PushAsync(p);

            }
            catch (Exception ex)
            {
                string msg = "";
                ex.GetOriginalException(out msg);
                await this.DisplayAlert("Error!", msg + Environment.NewLine + "Please try again!", "OK");
            }
        }

        /// <summary>
        /// Loads the relationship list and then the marital status list, and opens the add page
        /// only after both calls succeed. The two calls run one after the other, each with a fresh
        /// signature and timestamp.
        /// </summary>
        private async void AddBtn_Clicked(object sender, EventArgs e)
        {

            Parameter param = new Parameter();
            Dictionary<string, object> emptyInput = new Dictionary<string, object>();
            List<CRelationship> rLst = new List<CRelationship>();
            List<CMaritalStatus> mLst = new List<CMaritalStatus>();
            param.action_name = "mobile.relationship_listing";
            param.tokenid = App.token;
            param.access_key_id = main.access_key_id; ;
            param.timestamp = DateTime.Now.ToString();
            param.signature = Encode.GenerateHash(param.tokenid + param.action_name + param.timestamp + param.access_key_id, main.secretkey + App.token);
            param.input = emptyInput;

            GETWebRequest gtr;

            gtr = new GETWebRequest();

            try
            {
                Dictionary<string, object> d = gtr.sendRequest(param);

                object results = "";
                // When the reply has no results key, error_msg is read instead and goes through
                // the same JSON parse. If neither key exists, the indexer throws and control moves
                // to the catch.
                if (d.TryGetValue("results", out results))
                {
                    results = d["results"];
                }
                else
                {
                    results = d["error_msg"];
                }
                

                HRHelper.printMsg(results.ToString());
                // The results text is parsed as a JSON object, and only its relationshiplist entry
                // is deserialized. Other keys are ignored, and with no such key rLst stays empty.
                d = JsonConvert.DeserializeObject<Dictionary<string, object>>(results.ToString());
                foreach (KeyValuePair<string, object> y in d)
                {
                    if (y.Key.ToString() == "relationshiplist")
                    {
                        rLst = JsonConvert.DeserializeObject<List<CRelationship>>(y.Value.ToString());
                    }
                }
                // The stored list is replaced only by a non-empty reply. Otherwise relationshipLst
                // keeps its earlier contents.
                if (rLst.Count > 0)
                {
                    relationshipLst = rLst;
                }

            }
            catch (Exception ex)
            {
                string msg = "";
                ex.GetOriginalException(out msg);
                HRHelper.printMsg(msg);
                // A failed relationship fetch is reported, and the add page does not open.
                await DisplayAlert("Error!", msg + Environment.NewLine + "Please try again!", "OK");
                return;
            }

            // The marital status request is built only after the relationship call has succeeded.
            // It reuses the same empty input dictionary.
            param = new Parameter();
            param.action_name = "mobile.marital_status_listing";
            param.tokenid = App.token;
            param.access_key_id = main.access_key_id; ;
            param.timestamp = DateTime.Now.ToString();
            param.signature = Encode.GenerateHash(param.tokenid + param.action_name + param.timestamp + param.access_key_id, main.secretkey + App.token);
            param.input = emptyInput;

            gtr = new GETWebRequest();
            try
            {
                Dictionary<string, object> d = gtr.sendRequest(param);


                object results = "";
                if (d.TryGetValue("results", out results))
                {
                    results = d["results"];
                }
                else
                {
                    results = d["error_msg"];
                }
                HRHelper.printMsg(results.ToString());
                d = JsonConvert.DeserializeObject<Dictionary<string, object>>(results.ToString());
                foreach (KeyValuePair<string, object> y in d)
                {
                    if (y.Key.ToString() == "maritalstatuslist")
                    {
                        mLst = JsonConvert.DeserializeObject<List<CMaritalStatus>>(y.Value.ToString());
                    }
                }
                if (mLst.Count > 0)
                {
                    maritalStatusLst = mLst;
                }

                // The add page receives both lookup lists and the current records in c. PushAsync
                // is not awaited, so this handler returns as soon as the push starts.
                AddStaffNextOfKin p = new AddStaffNextOfKin(relationshipLst, maritalStatusLst,c);
                this.Navigation.PushAsync(p);

            }
            catch (Exception ex)
            {
                // When the marital status call fails, the error is only logged: the add page does
                // not open and no alert is shown.
                string msg = "";
                ex.GetOriginalException(out msg);
                HRHelper.printMsg(msg);
            }
        }

        /// <summary>
        /// Opens the update page for the tapped row. It first finds that row's label and record,
        /// then reloads the marital status list followed by the relationship list. If either call
        /// fails, the error is logged and the method returns without navigating or showing an
        /// alert.
        /// </summary>
        private async void Button_Clicked(object sender, EventArgs e)
        {
            ButtonWId b = (ButtonWId)sender;
            NOKLabelWId lbl = new NOKLabelWId();
            CNextOfKin nc = new CNextOfKin();
            // The tapped button's id is matched against btnList and then against lblList, with ids
            // compared as strings. If no label matches, lbl stays a new empty NOKLabelWId.
            foreach (ButtonWId btn in btnList)
            {
                if (btn.id.ToString() == b.id.ToString())
                {
                    foreach(NOKLabelWId lb in lblList)
                    {
                        if(lb.id.ToString() == btn.id.ToString())
                        {
                            lbl = lb;
                        }
                    }
                }
            }
            // The record is the one whose nonok (compared as text), nokname and icnew all equal
            // the label's. If several records match, the last one wins. If none matches, nc stays
            // a new empty CNextOfKin.
            foreach (CNextOfKin nok in c)
            {
                if (nok.nonok.ToString() == lbl.nonok.ToString() && nok.nokname == lbl.nokname && nok.icnew == lbl.icnew)
                {
                    nc = nok;
                }
            }
            // Both lookup lists are emptied first, so a reply with no items leaves them empty
            // rather than holding older data.
            relationshipLst.Clear();
            maritalStatusLst.Clear();

            Parameter param = new Parameter();
            Dictionary<string, object> d = new Dictionary<string, object>();
            List<CRelationship> rLst = new List<CRelationship>();
            List<CMaritalStatus> mLst = new List<CMaritalStatus>();
            // Here the marital status list is fetched before the relationship list, which is the
            // reverse of the order in AddBtn_Clicked.
            param.action_name = "mobile.marital_status_listing";
            param.tokenid = App.token;
            param.access_key_id = main.access_key_id; ;
            param.timestamp = DateTime.Now.ToString();
            param.signature = Encode.GenerateHash(param.tokenid + param.action_name + param.timestamp + param.access_key_id, main.secretkey + App.token);
            param.input = d;

            GETWebRequest gtr;

            gtr = new GETWebRequest();

            try
            {
                Dictionary<string, object> d1 = gtr.sendRequest(param);

                object results = "";
                if (d1.TryGetValue("results", out results))
                {
                    results = d1["results"];
                }
                else
                {
                    results = d1["error_msg"];
                }
                HRHelper.printMsg(results.ToString());
                d1 = JsonConvert.DeserializeObject<Dictionary<string, object>>(results.ToString());
                foreach (KeyValuePair<string, object> y in d1)
                {
                    if (y.Key.ToString() == "maritalstatuslist")
                    {
                        mLst = JsonConvert.DeserializeObject<List<CMaritalStatus>>(y.Value.ToString());
                    }
                }
                if (mLst.Count > 0)
                {
                    maritalStatusLst = mLst;
                }

            }
            catch (Exception ex)
            {
                string msg = "";
                ex.GetOriginalException(out msg);
                HRHelper.printMsg(msg);
                return;
            }

            Parameter param1 = new Parameter();
            Dictionary<string, object> d2 = new Dictionary<string, object>();
            param1.action_name = "mobile.relationship_listing";
            param1.tokenid = App.token;
            param1.access_key_id = main.access_key_id; ;
            param1.timestamp = DateTime.Now.ToString();
            param1.signature = Encode.GenerateHash(param1.tokenid + param1.action_name + param1.timestamp + param1.access_key_id, main.secretkey + App.token);
            param1.input = d2;

            GETWebRequest gtr1;

            gtr1 = new GETWebRequest();
            try
            {
                Dictionary<string, object> da = gtr1.sendRequest(param1);

                object results = "";
                if (da.TryGetValue("results", out results))
                {
                    results = da["results"];
                }
                else
                {
                    results = da["error_msg"];
                }


                HRHelper.printMsg(results.ToString());
                da = JsonConvert.DeserializeObject<Dictionary<string, object>>(results.ToString());
                foreach (KeyValuePair<string, object> y in da)
                {
                    if (y.Key.ToString() == "relationshiplist")
                    {
                        rLst = JsonConvert.DeserializeObject<List<CRelationship>>(y.Value.ToString());
                    }
                }
                if (rLst.Count > 0)
                {
                    relationshipLst = rLst;
                }

            }
            catch (Exception ex)
            {
                string msg = "";
                ex.GetOriginalException(out msg);
                HRHelper.printMsg(msg);
                return;
            }


            // The update page receives the matched record, its row label (which carries the same
            // fields plus display text), both lookup lists and all records. PushAsync is not
            // awaited.
            UpdateStaffNextOfKin p = new UpdateStaffNextOfKin(nc,lbl,relationshipLst,maritalStatusLst, c);
            this.Navigation.PushAsync(p);
        }

        /// <summary>
        /// Runs every time the page is shown, including on return from the add and update pages. It
        /// therefore rebuilds the list from the server each time instead of relying on those pages
        /// to change it.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            LeftPanel.Opacity = 1;
            // All rows, row lists, records and lookup lists are cleared before the fetch. If the
            // fetch then fails, the page is left with an empty list and shows the alert.
            contentGrid.Children.Clear();

            btnList.Clear();
            lblList.Clear();
            c.Clear();
            relationshipLst.Clear();
            maritalStatusLst.Clear();
        
            Parameter param = new Parameter();
            Dictionary<string, object> d = new Dictionary<string, object>();
            
            List<CNextOfKin> nokLst = new List<CNextOfKin>();
            // The request has no input, so the server decides whose records are returned from the
            // token.
            param.action_name = "personnel.view_nok";
            param.tokenid = App.token;
            param.access_key_id = main.access_key_id; ;
            param.timestamp = DateTime.Now.ToString();
            param.signature = Encode.GenerateHash(param.tokenid + param.action_name + param.timestamp + param.access_key_id, main.secretkey + App.token);
            param.input = d;

            GETWebRequest gtr = new GETWebRequest();
            try
            {
                Dictionary<string, object> d1 = gtr.sendRequest(param);

                object results = "";
                if (d1.TryGetValue("results", out results))
                {
                    results = d1["results"];
                }
                else
                {
                    results = d1["error_msg"];
                }
                HRHelper.printMsg(results.ToString());
                d1 = JsonConvert.DeserializeObject<Dictionary<string, object>>(results.ToString());
                foreach (KeyValuePair<string, object> y in d1)
                {
                   if (y.Key.ToString() == "nextofkinlist")
                    {
                        nokLst = JsonConvert.DeserializeObject<List<CNextOfKin>>(y.Value.ToString());
                    }
                }
                if (nokLst.Count > 0)
                {
                    // OrderBy is a stable sort, so records with the same relationship value keep
                    // the order the server sent them in. c becomes a new list instance here.
                    c = nokLst.OrderBy(r => r.relationship).ToList();
                }
            }
            catch (Exception ex)
            {
                string msg = "";
                ex.GetOriginalException(out msg);
                HRHelper.printMsg(msg);
                await DisplayAlert("Error!", msg + Environment.NewLine + "Please try again!", "OK");
                return;
            }

            // row restarts at 0 for each pass, so ids always run from 0 up to one less than the
            // number of rows shown.
            row = 0;
            try
            {
                foreach (CNextOfKin nc in c)
                {
                    Grid grid = new Grid
                    {
                        ColumnSpacing = 0,
                        RowSpacing = 0,
                        BackgroundColor = main.gridBackgroundColor,
                    };

                    // The label column takes three quarters of the row width and the button column
                    // takes one quarter.
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    
                    String nGender = "";
                    // noksex 1 maps to "Male" and 2 to "Female". Any other value gives an empty
                    // text, which is stored on the label as noksexdesc in place of the record's
                    // own description.
                    if (nc.noksex == 1)
                    {
                        nGender = "Male";
                    }
                    else if (nc.noksex == 2)
                    {
                        nGender = "Female";
                    }

                    string title;
                    title = "Name: " + nc.nokname;

                    // The portal's date is read whatever the device culture. A null nokdob gives
                    // DateTime.MinValue, and a date that cannot be parsed throws, which stops
                    // building all rows after this one.
                    DateTime thisBirthdate = Convert.ToDateTime(nc.nokdob, System.Globalization.CultureInfo.InvariantCulture);
                    // Both dates are cut to midnight before CAge receives them, so the time of day
                    // does not change the result.
                    DateTime thisToday = DateTime.Now;
                    CAge thisAge = new CAge(thisBirthdate.Date, thisToday.Date);
                    // Each part is appended only when it is above zero. For example, 3 years, 0
                    // months and 5 days gives "Age: 3 Years 5 Days", and an all-zero age leaves
                    // just "Age:".
                    String nAge = "Age:";
                    if (thisAge.Years > 0)
                    {
                        nAge = nAge + " " + thisAge.Years.ToString() + " Years";
                    }
                    if (thisAge.Months > 0)
                    {
                        nAge = nAge + " " + thisAge.Months.ToString() + " Months";
                    }
                    if (thisAge.Days > 0)
                    {
                        nAge = nAge + " " + thisAge.Days.ToString() + " Days";
                    }

                    // The title has two lines, "Name: …" and then "Relationship: …". The
                    // relationship text is prefixed, so RelationshipDesc is never empty.
                    String RelationshipDesc = "";
                    RelationshipDesc = "Relationship: " + nc.relationshipdesc;
                    if (RelationshipDesc != "")
                        title = title + Environment.NewLine + RelationshipDesc;
                    else
                        title = title + Environment.NewLine;

                    // The label copies every field of the record, so the update page can read the
                    // data from it. id = row ties it to the button built for the same row.
                    NOKLabelWId nLabel = new NOKLabelWId()
                    {
                        Text = title,
                        nokname = nc.nokname,
                        nokaddress = nc.nokaddress,
                        nokaddress2 = nc.nokaddress2,
                        nokaddress3 = nc.nokaddress3,
                        nokpostcode = nc.nokpostcode,
                        nokcity = nc.nokcity,
                        nokstate = nc.nokstate,
                        nokcountry = nc.nokcountry,
                        nokstatedesc = nc.nokstatedesc,
                        nokcountrydesc = nc.nokcountrydesc,
                        nokphone = nc.nokphone,
                        nonok = nc.nonok,
                        medicalele = nc.medicalele,
                        relationship = nc.relationship,
                        nokdob = nc.nokdob,
                        noksex = nc.noksex,
                        noksexdesc = nGender,
                        noksexshortdesc = nc.noksexshortdesc,
                        workingstatus = nc.workingstatus,
                        icold = nc.icold,
                        icnew = nc.icnew,
                        passportno = nc.passportno,
                        incometaxno = nc.incometaxno,
                        incometaxbranch = nc.incometaxbranch,
                        positiontitle = nc.positiontitle,
                        nokstaffno = nc.nokstaffno,
                        nokemployer = nc.nokemployer,
                        isemercontact = nc.isemercontact,
                        rtype = nc.rtype,
                        marriagedate = nc.marriagedate,
                        isprimaryspouse = nc.isprimaryspouse,
                        deceaseddate = nc.deceaseddate,
                        relationshipdesc = nc.relationshipdesc,
                        isimmediatefamily = nc.isimmediatefamily,
                        isdependent = nc.isdependent,
                        taxreliefmonth = nc.taxreliefmonth,
                        taxreliefyear = nc.taxreliefyear,
                        nokofficephone = nc.nokofficephone,
                        nokhandphone = nc.nokhandphone,
                        birthcertno = nc.birthcertno,
                        nokmaritalstatus = nc.nokmaritalstatus,
                        schooling = nc.schooling,
                        childdisable = nc.childdisable,
                        eligiblewelfare = nc.eligiblewelfare,
                        divorcedate = nc.divorcedate,
                        nokphone2 = nc.nokphone2,
                        nokhandphone2 = nc.nokhandphone2,
                        nokofficedirectline = nc.nokofficedirectline,
                        tertiaryeducation = nc.tertiaryeducation,
                        preferredname = nc.preferredname,
                        marriedcode = nc.marriedcode,
                        isspouse = nc.isspouse,
                        iccolor = nc.iccolor,
                        iccolordesc = nc.iccolordesc,
                        childtaxrelief = nc.childtaxrelief,
                        disabilityDesc = nc.disabilityDesc,
                        autoupdate = nc.autoupdate,
                        medicalelistartdate = nc.medicalelistartdate,
                        medicalelienddate = nc.medicalelienddate,
                        isparent = nc.isparent,
                        spousedisable = nc.spousedisable,
                        wfid = nc.wfid,
                        history = nc.history,
                        marriedcodedesc = nc.marriedcodedesc,
                        filename = nc.filename,
                        contenttype = nc.contenttype,
                        wfstatus = nc.wfstatus,
                        FontSize = 12,
                        TextColor = Color.Black,
                        Margin = new Thickness(10, 0, 10, 0),
                        HorizontalOptions = LayoutOptions.Start,
                        id = row,
                    };

                    // The italic red note is added under the title only when the record's wfstatus
                    // is 1.
                    NOKLabelWId Wording = new NOKLabelWId
                    {
                        Text = "Pending with HR Admin",
                        FontSize = 12,
                        FontAttributes = FontAttributes.Italic,
                        TextColor = Color.Red,
                        Margin = new Thickness(10, 0, 10, 0),
                        HorizontalOptions = LayoutOptions.Start,
                        id = row,
                    };

                    StackLayout nStack = new StackLayout();
                    nStack.Margin = new Thickness(0);
                    nStack.Padding = 0;
                    nStack.HorizontalOptions = LayoutOptions.Start;
                    nStack.Orientation = StackOrientation.Vertical;
                    nStack.VerticalOptions = LayoutOptions.Center;
                    nStack.Children.Add(nLabel);

                    
                        if(nLabel.wfstatus == 1)
                        {
                            nStack.Children.Add(Wording);
                        }

                    BoxView b37 = new BoxView()
                    {
                        HeightRequest = 1,
                        WidthRequest = 360,
                        Color = main.separatorColor
                    };

                    // A record with wfid 0 always gets a MANAGE button. A record with a non-zero
                    // wfid is shown only when its wfstatus is also non-zero. When both wfid is
                    // non-zero and wfstatus is 0, no row is built, and row and the two lists do
                    // not advance.
                    if (nLabel.wfid == 0)
                    {
                        ButtonWId btnManage = new ButtonWId
                        {
                            HorizontalOptions = LayoutOptions.CenterAndExpand,
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            Text = "Manage".ToUpper(),
                            FontSize = 12,
                            BorderRadius = 15,
                            HeightRequest = nLabel.HeightRequest,
                            WidthRequest = 100,
                            BackgroundColor = Color.Transparent,
                            BorderColor = Color.Transparent,
                            TextColor = main.headerBarColor,
                            Margin = new Thickness(0, 0, 5, 0),
                            id = row
                        };
                        btnManage.Clicked += Button_Clicked;

                        grid.Children.Add(nStack, 0, 0);
                        grid.Children.Add(btnManage, 1, 0);

                        contentGrid.Children.Add(grid);
                        contentGrid.Children.Add(b37);

                        // row advances only after a row is actually added, which keeps ids equal
                        // to list indexes.
                        row = row + 1;

                        lblList.Add(nLabel);
                        btnList.Add(btnManage);
                    }
                    else if(nLabel.wfstatus != 0)
                    {
                        ButtonWId btnView = new ButtonWId
                        {
                            HorizontalOptions = LayoutOptions.CenterAndExpand,
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            Text = "Manage".ToUpper(),
                            FontSize = 12,
                            BorderRadius = 15,
                            WidthRequest = 100,
                            HeightRequest = nLabel.HeightRequest,
                            BackgroundColor = Color.Transparent,
                            BorderColor = Color.Transparent,
                            TextColor = main.headerBarColor,
                            Margin = new Thickness(0, 0, 5, 0),
                            id = row
                        };
                        // While wfstatus is 1 (the pending state, which also shows the red note)
                        // the button reads VIEW. Every other non-zero status reads MANAGE. Both
                        // open the same update page through Button_Clicked.
                        if(nLabel.wfstatus == 1)
                        {
                            btnView.Text = "View".ToUpper();
                        }
                        btnView.Clicked += Button_Clicked;

                        grid.Children.Add(nStack, 0, 0);
                        grid.Children.Add(btnView, 1, 0);

                        contentGrid.Children.Add(grid);
                        contentGrid.Children.Add(b37);

                        row = row + 1;

                        lblList.Add(nLabel);
                        btnList.Add(btnView);
                    }
                }
            }
            catch(Exception ex)
            {
                // An exception while building rows ends the loop. Rows added before the failure
                // stay on screen, and no message is shown.
                ex.ToString();
            }
        }

        /// <summary>
        /// Hides the left panel, as the header back icon does, before popping the page.
        /// </summary>
        private async void CancelButton_Clicked(object sender, EventArgs e)
        {
            LeftPanel.Opacity = 0;
            await this.Navigation.PopAsync();
        }

        /// <summary>
        /// After a Yes answer, clears the locally stored session and then tells the server to log
        /// out. The local rows are deleted before the request is sent, so they are gone even if the
        /// request later fails.
        /// </summary>
        private async void OnLogoutButtonClicked(object sender, EventArgs e)
        {
            bool answer = await DisplayAlert("Logout", "Do you want to logout?", "Yes", "No");
            if (answer == true)
            {
                App.IsUserLoggedIn = false;
                // CreateTable is called before reading so that the Token table exists even on a
                // device where it was never created.
                var platform1 = DependencyService.Get<SQLiteInterface>();
                var conn1 = platform1.GetConnection();
                conn1.CreateTable<Token>();
                var tokens = conn1.Table<Token>().FirstOrDefault();
                // This deletes the first Token row, if there is one.
                if (tokens != null)
                    conn1.Delete(tokens);

                var platform = DependencyService.Get<SQLiteInterface>();
                var conn = platform.GetConnection();
                conn.CreateTable<UserProfile>();
                var user = conn.Table<UserProfile>().FirstOrDefault();
                if (user != null)
                {
                    conn.Delete(user);
                }

                Parameter param = new Parameter();
                param.action_name = "logout";
                param.tokenid = App.token;
                param.access_key_id = main.access_key_id; ;
                param.timestamp = DateTime.Now.ToString();
                // The signature is computed while App.token still holds the session token. The
                // token is cleared only after the reply arrives. This request sets no input
                // dictionary.
                param.signature = Encode.GenerateHash(param.tokenid + param.action_name + param.timestamp + param.access_key_id, main.secretkey + App.token);

                GETWebRequest gtr = new GETWebRequest();
                try
                {
                    Dictionary<string, object> d = gtr.sendRequest(param);

                    bool logoutSuccess = false;
                    // Logout counts as successful only when there is a status key whose value text
                    // contains "success" as a case-sensitive substring.
                    foreach (KeyValuePair<string, object> ss in d)
                    {
                        if (ss.Key.ToString().Equals("status") && ss.Value.ToString().Contains("success"))
                        {
                            logoutSuccess = true;
                        }
                    }

                    if (logoutSuccess)
                    {
                        await this.DisplayAlert("Success", "Logout successful!", "OK");
                    }
                    else
                    {
                        await this.DisplayAlert("Error", "Logout unsuccessful!", "OK");
                    }

                    // Whether the server reported success or not, the token is cleared and the app
                    // root is replaced by a new login page inside a fresh NavigationPage.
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
                    // When the request throws, only the alert is shown. App.token and the current
                    // page stay as they were, while the local Token and UserProfile rows are
                    // already deleted.
                    string msg = "";
                    ex.GetOriginalException(out msg);
                    await DisplayAlert("Error!", msg + Environment.NewLine + "Please try again!", "OK");
                }
            }


        }
    }
}
