/*
 * Builds a staff search page. A name or staff number entry and an organisation level picker feed a
 * signed web request, and the returned page of staff is drawn as tappable rows with photos and
 * level text, with Previous and Next controls for further pages. The search button, the search
 * icon and both page taps set pageNo and call OnSearchButtonClicked, which clears the shared lists
 * c, btnList and lblList and refills them from the response. Each row's button id leads to its
 * ProfileLabelWId, and Button_Clicked uses that record to find the CProfile in c. It then opens
 * that person's directory view or, when searchType is above zero, stores the staff number and name
 * in main and pops back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;
using FreshEssentials;
using SQLite;
using Newtonsoft.Json;

using ScnSideMenu.Forms;

namespace IxroMex.ELRANIX
{
    public class SearchEmployee : SideBarPage
    {
        /// <summary>
        /// Shared request client. OnProfileButtonClicked and the photo downloads in
        /// prepareImageAsync use it, while the search and logout handlers create their own local
        /// GETWebRequest.
        /// </summary>
        private GETWebRequest gtr = new GETWebRequest();
        /// <summary>
        /// Only OnProfileButtonClicked fills this field; the search and logout handlers declare a
        /// local param with the same name, which hides it inside those methods.
        /// </summary>
        private Parameter param = new Parameter();

        private int zyear;
        /// <summary>
        /// Sent to the server as "ignorecurrentstaff" on every search. In Button_Clicked any value
        /// above zero turns a row tap into a pick: the staff number and name are stored in main and
        /// the page pops, instead of opening the person's details.
        /// </summary>
        public int searchType;

        /// <summary>
        /// Profiles of the current result page, sorted by staff name. Button_Clicked and
        /// ViewEmployee search it by staff number, name and icnew, so it must hold the same objects
        /// the rows were built from.
        /// </summary>
        public List<CProfile> c { get; set; }
        public List<COLevel> olevelLst { get; set; }
        /// <summary>
        /// Row buttons and their profile copies, filled in step. Entries with the same id belong to
        /// one row, and ids run from 0 to the row count minus one in the order of c.
        /// </summary>
        public List<ButtonWId> btnList { get; set; }
        public List<ProfileLabelWId> lblList { get; set; }

        /// <summary>
        /// Holds the result rows, two children per profile: the row grid and its separator line.
        /// OnSearchButtonClicked clears it at the start of each search.
        /// </summary>
        public StackLayout contentStack { get; set; }
        public ScrollView contentScrollView { get; set; }

        public Image bAnnouncement { get; set; }
        public Image bProfile { get; set; }
        public Image bSearch { get; set; }
        public Image bCalendar { get; set; }

        public Entry myEditor { get; set; }
        public Picker typePicker { get; set; }

        ////////sidemenu declaration
        public TapGestureRecognizer nextPageTap;
        public TapGestureRecognizer previousPageTap;
        public TapGestureRecognizer backTap;
        public TapGestureRecognizer closePanelTap;
        public TapGestureRecognizer sideMenuTap;

        public SideBarPanel sideBar;

        /// <summary>
        /// Current and last page of the search. A new search sets both to 1, each page tap moves
        /// pageNo by one, and totalPage is replaced by the totalpage value of each response.
        /// </summary>
        public int pageNo, totalPage;
        /// <summary>
        /// Hidden until a search returns rows. OnSearchButtonClicked sets its label and shows or
        /// hides its Previous and Next buttons after each response.
        /// </summary>
        public PaginationStack paginationStack { get; set; }

        /// <summary>
        /// lst supplies the organisation levels for the picker, and type becomes searchType.
        /// </summary>
        public SearchEmployee(List<COLevel> lst, int type) : base(PanelSetEnum.psLeftRight)
        {
            Title = main.pageTitle;
            if (Device.RuntimePlatform == Device.iOS)
            {
                NavigationPage.SetBackButtonTitle(this, "Back");
            }
            NavigationPage.SetHasNavigationBar(this, false);
            searchType = type;

            zyear = DateTime.Now.Year;
            btnList = new List<ButtonWId>();
            lblList = new List<ProfileLabelWId>();
            c = new List<CProfile>();
            olevelLst = new List<COLevel>();

            BackgroundColor = Xamarin.Forms.Color.White;
            // Both fields are still zero here because int fields start at zero, so these two lines
            // set each of them to 1 before any search runs.
            pageNo = pageNo < 1 ? 1 : pageNo;
            totalPage = totalPage < 1 ? 1 : totalPage;

            var scrollseparator = new BoxView
            {
                HeightRequest = 1,
                WidthRequest = 360,
                Color = main.separatorColor
            };

            LeftSwipeSize = 10;
            TransparentSize = new Thickness(50, 0, 50, 20);
            sideMenuTap = new TapGestureRecognizer();
            // Toggles the left panel from the header's menu icon; closePanelTap further down only
            // closes it.
            sideMenuTap.Tapped += (s, e) => { IsShowLeftPanel = !IsShowLeftPanel; };

            var Headerstack = new HeaderStack((int)MenuEnum.PageInner,false);
            Headerstack.hSideMenu.GestureRecognizers.Add(sideMenuTap);
            Headerstack.headerTitle.Text = "Employee Directory".ToUpper();

            myEditor = new Entry()
            {
                TextColor = main.inputTextColor,
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(10, 0, 10, 0),
                Placeholder = "Staff No / Name",
                FontSize = 12
            };
            if (Device.RuntimePlatform == Device.iOS)
            {
                myEditor.Margin = new Thickness(0, 0, 0, 0);
            }
            AdvancedFrame myFrame1 = new AdvancedFrame()
            {
                OutlineColor = main.outlineColor,
                BackgroundColor = main.textBoxColor, 
                Corners = RoundedCorners.all,
                CornerRadius = 20,
                Margin = new Thickness(10, 0, 10, 0),
                HeightRequest = 40,
                Content = myEditor,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
            var search_image = new Image()
            {
                Aspect = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 10, 10, 10),
                Source = ImageSource.FromFile(main.searchImage),
                HeightRequest = 20,
                WidthRequest = 20
            };

            var searchListener = new TapGestureRecognizer();
            // Tapping the magnifier runs the same search as the button. pageNo and totalPage go
            // back to 1, so a new query always starts from its first page.
            searchListener.Tapped += async (s, e) => {
                pageNo = 1;
                totalPage = 1;
                OnSearchButtonClicked(s, e);
            };
            search_image.GestureRecognizers.Add(searchListener);

            typePicker = new Picker
            {
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(10, 0, 10, 0),
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = main.inputTextColor
            };

            // Levels are sorted by name so the picker lists them alphabetically.
            // OnSearchButtonClicked searches this sorted list to turn the chosen name back into a
            // level code.
            olevelLst = lst.OrderBy(q => q.olevelname).ToList();
            // Index 0 is "All". It matches no level name unless a level is itself named "All", so
            // choosing it leaves the level code empty in the search request.
            typePicker.Items.Add("All");
            foreach (COLevel olevel in olevelLst)
            {
                typePicker.Items.Add(olevel.olevelname);
            }
            // Selecting index 0 here keeps typePicker.Items[typePicker.SelectedIndex] valid on the
            // first search. Left unset, SelectedIndex is -1 and that lookup would throw.
            typePicker.SelectedIndex=0;

            AdvancedFrame myFrame2 = new AdvancedFrame()
            {
                OutlineColor = main.outlineColor,
                BackgroundColor = main.textBoxColor,
                Corners = RoundedCorners.all,
                CornerRadius = 20,
                Margin = new Thickness(10, 0, 10, 0),
                HeightRequest = 40,
                Content = typePicker,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };

            var search_o = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,

            };
            var search_c = new StackLayout
            {
                Orientation = StackOrientation.Vertical
            };


            search_o.Children.Add(myFrame1);
            search_c.Children.Add(myFrame2);
            Button search_Button = new Button
            {
                BackgroundColor = main.buttonOrangeColor,
                Text = "Search".ToUpper(),
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.End,
                HeightRequest = main.buttonHeight,
                WidthRequest = main.menu_image_width * 3,
                Margin = new Thickness(10, 10, 10, 10),
            };

            // Same reset as the search icon, so both entry points start a fresh query at page 1.
            search_Button.Clicked += async (s, e) => {
                pageNo = 1;
                totalPage = 1;
                OnSearchButtonClicked(s, e);
            };

            var buttonstack = new StackLayout { BackgroundColor = Color.White, Children = { search_Button }, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, Margin = new Thickness(0, 0, 0, 0) };
            var searchstack = new StackLayout {Orientation = StackOrientation.Vertical
            ,Margin = new Thickness(0,10,0,0)
            , Children = { search_o, search_c,scrollseparator } };


            contentStack = new StackLayout { };
            contentScrollView = new ScrollView { Content = contentStack};
            contentScrollView.ScrollToAsync(0,150, true);
            contentScrollView.ScrollToAsync(contentStack, ScrollToPosition.Center, true);

            paginationStack = new PaginationStack
            {
                IsVisible = false,
                Margin = new Thickness(5, 0)
            };

            previousPageTap = new TapGestureRecognizer();
            // Steps back one page and reruns the search with the entry text and picker value as
            // they are now, not as they were for the shown page. The button is shown only when the
            // last response left pageNo above 1.
            previousPageTap.Tapped += async (s, e) => {
                pageNo--;
                OnSearchButtonClicked(s, e);
            };

            paginationStack.hPreviousBtn.GestureRecognizers.Add(previousPageTap);
      
            nextPageTap = new TapGestureRecognizer();
            // Moves forward one page the same way. The response handling hides this button once
            // pageNo reaches totalPage.
            nextPageTap.Tapped += async (s, e) => {
                pageNo++;
                OnSearchButtonClicked(s, e);
            };

            paginationStack.hNextBtn.GestureRecognizers.Add(nextPageTap);

            var footerStack = new FooterStack();
            if (Device.RuntimePlatform == Device.iOS)
            {
                footerStack.Padding = new Thickness(0, 0, 0, 30);
            }

            // Single-column page grid. From the top, its rows hold the header, the search fields,
            // the results, the pagination bar, the search button and the footer, with an extra top
            // bar row first on iOS.
            var profile_c = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,

                VerticalOptions = LayoutOptions.FillAndExpand                
            };
            // On iOS the top bar takes row 0, which shifts every later row index down by one; the
            // two Children.Add blocks below follow that layout.
            if (Device.RuntimePlatform == Device.iOS)
            {
                profile_c.RowDefinitions.Add(new RowDefinition { Height = new GridLength(main.TopBarHeight, GridUnitType.Absolute) });
            }
            profile_c.RowDefinitions.Add(new RowDefinition { Height = new GridLength(main.headerfooterBarHeight, GridUnitType.Absolute) });
            // The search row sizes to its content. Only the results scroll view takes the star
            // height, so it scrolls within the space left.
            profile_c.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            profile_c.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            profile_c.RowDefinitions.Add(new RowDefinition { Height = new GridLength(main.headerfooterBarHeight, GridUnitType.Absolute) });
            // Fixed 60-unit row that holds the search button stack.
            profile_c.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60, GridUnitType.Absolute) });
            // The last row holds the footer: main.FooterHeight tall on iOS, 40 units elsewhere.
            if (Device.RuntimePlatform == Device.iOS)
            {
                profile_c.RowDefinitions.Add(new RowDefinition { Height = new GridLength(main.FooterHeight, GridUnitType.Absolute) });
            }
            else
            {
                profile_c.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) });
            }
            if (Device.RuntimePlatform == Device.iOS)
            {
                profile_c.Children.Add(new TopBarStack(), 0, 0);
                profile_c.Children.Add(Headerstack, 0, 1);
                profile_c.Children.Add(searchstack, 0, 2);
                profile_c.Children.Add(contentScrollView, 0, 3);
                profile_c.Children.Add(paginationStack, 0, 4);
                profile_c.Children.Add(buttonstack, 0, 5);
                profile_c.Children.Add(footerStack, 0, 6);
            }
            else
            {
                profile_c.Children.Add(Headerstack, 0, 0);
                profile_c.Children.Add(searchstack, 0, 1);
                profile_c.Children.Add(contentScrollView, 0, 2);
                profile_c.Children.Add(paginationStack, 0, 3);
                profile_c.Children.Add(buttonstack, 0, 4);
                profile_c.Children.Add(footerStack, 0, 5);
            }
            sideBar = new SideBarPanel(main.headerfooterBarHeight);

            closePanelTap = new TapGestureRecognizer();
            // Tapping the side panel's header closes the panel.
            closePanelTap.Tapped += (s, e) => { ClosePanel(); };
            sideBar.headerMenu.GestureRecognizers.Add(closePanelTap);

            sideBar.BackgroundColor = main.sideMenuBgColor;

            // The panel starts invisible. OnAppearing makes it visible, and the back tap and the
            // pick path in Button_Clicked set it to 0 again before popping.
            LeftPanel.Opacity = 0;
            SpeedAnimatePanel = 200;

            LeftPanel.Content = sideBar;

            backTap = new TapGestureRecognizer();
            // Hides the side panel first, then pops this page off the navigation stack.
            backTap.Tapped += async (s, e) => {
                LeftPanel.Opacity = 0;
                await Navigation.PopAsync();
            };

            Headerstack.hBackMenu.GestureRecognizers.Add(backTap);

            ContentLayout.Children.Add(profile_c);
        }

        /// <summary>
        /// Runs each time the page appears and sets the panel back to full opacity, undoing the 0
        /// set in the constructor and before each pop.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            LeftPanel.Opacity = 1;

            if (paginationStack == null)
            {
                Navigation.PopAsync();
            }
        }

        /// <summary>
        /// Requests personnel.view_profile with an empty input. It reads the reply's "results" and
        /// then its "object", turns that into a CProfile, fills in display defaults and pushes a
        /// Profile page built from it.
        /// </summary>
        private async void OnProfileButtonClicked(object sender, EventArgs e)
        {
            param.action_name = "personnel.view_profile";
            param.tokenid = App.token;
            param.access_key_id = main.access_key_id;
            param.timestamp = DateTime.Now.ToString();
            // The signature hashes the token id, action name, timestamp and access key id, joined
            // in that order, with main.secretkey plus App.token as the key. Every request in this
            // class builds its signature the same way.
            param.signature = Encode.GenerateHash(param.tokenid + param.action_name + param.timestamp + param.access_key_id, main.secretkey + App.token);
            param.input = new Dictionary<String, Object>();

            try
            {
                Dictionary<string, object> value = gtr.sendRequest(param);
                // The dictionary indexer throws if "results" is missing. That exception, a missing
                // "object" key or unreadable JSON all land in the catch below and show an error
                // alert.
                object results = value["results"];
                var resultsJson = results.ToString();
                Dictionary<string, object> objcontainer = JsonConvert.DeserializeObject<Dictionary<string, object>>(resultsJson);
                object profileObject = objcontainer["object"];

                var profileJson = profileObject.ToString();

                CProfile cp = JsonConvert.DeserializeObject<CProfile>(profileJson);
                HRHelper.printMsg(profileJson);

                // An empty photourl gets a bundled image chosen by gender: 1 is treated as Male
                // and any other value as Female, and genderdesc is set only on this path. A
                // non-empty photourl becomes a full address by putting main.photourl in front.
                if (cp.photourl == "")
                {
                    if (cp.gender == 1)
                    {
                        cp.genderdesc = "Male";
                        cp.photourl = "profilepic.png";
                    }
                    else
                    {
                        cp.genderdesc = "Female";
                        cp.photourl = "profilefemale.png";
                    }
                }
                else
                {
                    cp.photourl = main.photourl + cp.photourl;
                }
                // Empty phone, postcode, city and icold values are shown as "-". A null value
                // stays null because only "" is tested.
                if (cp.homephone == "")
                {
                    cp.homephone = "-";
                }
                if (cp.handphone == "")
                {
                    cp.handphone = "-";
                }
                if (cp.officephone == "")
                {
                    cp.officephone = "-";
                }
                if (cp.postcode == "")
                {
                    cp.postcode = "-";
                }
                if (cp.city == "")
                {
                    cp.city = "-";
                }
                if (cp.icold == "")
                {
                    cp.icold = "-";
                }

                // The three address parts are joined with no separator, so the parts "A", "B" and
                // "C" become "ABC".
                cp.address = cp.address1 + cp.address2 + cp.address3;
                Profile pro = new Profile(cp);

                await Navigation.PushAsync(pro);

            }

            catch (Exception ex)
            {
                string exMessage = "";

                // exMessage starts empty and is passed by ref to GetOriginalException. Whatever it
                // holds afterwards opens the alert, followed by a retry prompt.
                ex.GetOriginalException(ref exMessage);
                await DisplayAlert("Error!", exMessage + Environment.NewLine + "Please try again!", "OK");
            }
        }

        /// <summary>
        /// Asks for confirmation, deletes the stored login rows, sends a signed logout request,
        /// then replaces the app's main page with a new login page.
        /// </summary>
        private async void OnLogoutButtonClicked(object sender, EventArgs e)
        {
            bool ans = await DisplayAlert("Logout", "Do you want to logout?", "Yes", "No");
            if (ans == true)
            {
                App.IsUserLoggedIn = false;
                var conn = DependencyService.Get<SQLiteInterface>().GetConnection();
                // sqlite-net's CreateTable creates the table if it does not exist, so the query
                // below also works on a fresh database. Only the first Token row is deleted.
                conn.CreateTable<Token>();
                var Token = conn.Table<Token>().FirstOrDefault();
                if (Token != null)
                    conn.Delete(Token);

                var conn2 = DependencyService.Get<SQLiteInterface>().GetConnection();
                // Same pattern for the stored user profile: only its first row is removed.
                conn2.CreateTable<UserProfile>();
                var userProfile = conn2.Table<UserProfile>().FirstOrDefault();
                if (userProfile != null)
                {
                    conn2.Delete(userProfile);
                }
                // The signature is built while App.token still holds the session token, which is
                // cleared only after the request returns.
                Parameter param = new Parameter();
                param.action_name = "logout";
                param.tokenid = App.token;
                param.access_key_id = main.access_key_id;
                param.timestamp = DateTime.Now.ToString();
                param.signature = Encode.GenerateHash(param.tokenid + param.action_name + param.timestamp + param.access_key_id, main.secretkey + App.token);


                try
                {
                    GETWebRequest gtr = new GETWebRequest();
                    // The request counts as successful only when a "status" key's value, as text,
                    // contains "success". Either alert is followed by clearing the token and
                    // showing the login page.
                    Dictionary<string, Object> objectContainer = gtr.sendRequest(param);
                    Boolean success = false;
                    foreach (KeyValuePair<string, object> entry in objectContainer)
                    {
                        if (entry.Key.ToString().Equals("status"))
                        {
                            if (entry.Value.ToString().Contains("success"))
                            {
                                success = true;
                            }
                        }
                    }
                    if (success)
                    {
                        await DisplayAlert("Success", "Logout successful!", "OK");
                    }
                    else
                    {
                        await DisplayAlert("Error", "Logout unsuccessful!", "OK");
                    }
                    // Reached after either alert. If the request threw, the catch skips these
                    // steps, so App.token stays set even though the stored Token and UserProfile
                    // rows were already deleted.
                    App.token = null;
                    Application.Current.MainPage = new NavigationPage(new LoginPage()) { BarBackgroundColor = main.darkGreyColor, BarTextColor = Color.White };
                    await Navigation.PopToRootAsync();


                }
                catch (Exception ex)
                {
                    string exMessage = "";

                    ex.GetOriginalException(ref exMessage);
                    await DisplayAlert("Error!", exMessage + Environment.NewLine + "Please try again!", "OK");
                }
            }
        }

        /// <summary>
        /// Runs one page of the search. It reads the entry and picker, clears the previous rows,
        /// sends personnel.search_profile_olevel, then builds one tappable row per returned profile
        /// and updates the pagination bar to match.
        /// </summary>
        private async void OnSearchButtonClicked(object sender, EventArgs e)
        {
            // Null or empty text is sent as "_", so an empty box still searches. Any other text,
            // spaces included, is sent as typed.
            string searchText = myEditor.Text;
            if (searchText != null)
            {
                if (searchText == "")
                {
                    searchText = "_";
                }
            }
            else
            {
                searchText = "_";
            }

            // Old rows and lists are cleared before the request, so a failed or empty search
            // leaves the results area blank.
            contentStack.Children.Clear();
            btnList.Clear();
            lblList.Clear();
            c.Clear();

            List<string> errorList = new List<string>();

            try
            {
                if (searchText == "" || searchText == null)
                {
                    errorList.Add("Please enter Staff No/Name to start search.");
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
            }

            if (errorList.Count >= 1)
            {
                string errorMessage = "";
                foreach (string s in errorList)
                {
                    errorMessage = errorMessage + s + Environment.NewLine;


                }
                await DisplayAlert("Error", errorMessage, "OK");
                return;
            }
            else
            {
                string levelCode = "";
                // Turns the picked name back into its level code. If two levels share a name the
                // last one's code wins, and "All" leaves levelCode empty.
                foreach (COLevel colevel in olevelLst)
                {
                    if (colevel.olevelname.Equals(typePicker.Items[typePicker.SelectedIndex].ToString()))
                    {
                        levelCode = colevel.olevelcode;
                    }                
                }
                
                //search request
                Parameter param = new Parameter();
                param.action_name = "personnel.search_profile_olevel";
                param.tokenid = App.token;
                param.access_key_id = main.access_key_id;
                param.timestamp = DateTime.Now.ToString();
                param.signature = Encode.GenerateHash(param.tokenid + param.action_name + param.timestamp + param.access_key_id, main.secretkey + App.token);
                // The page number and searchType are sent as strings; pageNo counts from 1, as set
                // by the search taps.
                param.input = new Dictionary<String, Object> { { "sch", searchText.ToString() },
                                                                { "olevelcode", levelCode},
                                                                { "ignorecurrentstaff", searchType.ToString()},
                                                                { "pageno", pageNo.ToString()  }};

                GETWebRequest gtr = new GETWebRequest();

                try
                {
                    Dictionary<string, Object> objectContainer = gtr.sendRequest(param);
                    object results = "";

                    // When "results" is absent, the "error_msg" value is used instead. That text
                    // is then parsed below as a JSON object; if it is not one, or neither key
                    // exists, the catch shows the exception message.
                    if (objectContainer.TryGetValue("results", out results))
                    {
                        results = objectContainer["results"];
                    }
                    else
                    {
                        results = objectContainer["error_msg"];
                    }

                    List<CProfile> cpLst = new List<CProfile>();
                    HRHelper.printMsg(results.ToString());

                    // The inner JSON is read key by key: "stafflist" becomes the profile list and
                    // "totalpage" the page count. Other keys are ignored, and a missing stafflist
                    // leaves cpLst empty.
                    objectContainer = JsonConvert.DeserializeObject<Dictionary<string, Object>>(results.ToString());
                    foreach (KeyValuePair<string, object> entry in objectContainer)
                    {
                        if (entry.Key.Equals("stafflist"))
                        {
                            cpLst = JsonConvert.DeserializeObject<List<CProfile>>(entry.Value.ToString());
                        }
                        if (entry.Key.Equals("totalpage"))
                        {
                            // The value's text is read as a JSON string and then converted, so a
                            // totalpage of "3" sets totalPage to 3.
                            totalPage = Convert.ToInt32(JsonConvert.DeserializeObject<string>(entry.Value.ToString()));
                        }
                    }

                    // Sorting by staff name fixes the row order, and with it the ids 0, 1, 2 and
                    // so on given to each row's button and profile copy.
                    c = cpLst.OrderBy(r => r.staffname).ToList();

                    // A response with no profiles hides pagination, shows a no-records alert and
                    // returns.
                    if (cpLst.Count > 0)
                    {
                        //pagination

                        paginationStack.IsVisible = true;

                        // For example, page 2 of 3 shows both buttons, page 3 of 3 keeps Previous
                        // and hides Next, and page 1 of 1 hides both.
                        paginationStack.headerTitle.Text = "Page " + pageNo + " of " + totalPage;

                        if (totalPage > 1 && pageNo > 1)
                        {
                            paginationStack.hPreviousBtn.IsVisible = true;
                        }
                        else
                        {
                            paginationStack.hPreviousBtn.IsVisible = false;
                        }

                        if (totalPage > 1)
                        {
                            paginationStack.hNextBtn.IsVisible = true;
                        }
                        else
                        {
                            paginationStack.hNextBtn.IsVisible = false;
                        }

                        // Takes precedence over the check above: Next disappears on the last page,
                        // and also whenever the server reports fewer pages than pageNo.
                        if (pageNo >= totalPage)
                        {
                            paginationStack.hNextBtn.IsVisible = false;
                        }

                        // The next id to hand out. It goes up once per row, in step with lblList
                        // and btnList.
                        int buttonCount = 0;
                        foreach (CProfile cp in c)
                        {
                            // Same photo defaults as the profile view. The prefix changes the
                            // object held in c, so the profile later opened from this row carries
                            // the full photo address.
                            if (cp.photourl == "")
                            {
                                if (cp.gender == 1)
                                {
                                    cp.genderdesc = "Male";
                                    cp.photourl = "profilepic.png";
                                }
                                else
                                {
                                    cp.genderdesc = "Female";
                                    cp.photourl = "profilefemale.png";
                                }
                            }
                            else
                            {
                                cp.photourl = main.photourl + cp.photourl;
                            }

                            // Position line. It is shown only when cp.position is not "", and it
                            // is also passed to prepareImageAsync.
                            Label nameLabel1 = new Label
                            {
                                Text = cp.position,
                                TextColor = Color.Black,
                                FontAttributes = FontAttributes.None,
                                HorizontalTextAlignment = TextAlignment.Start,
                                VerticalTextAlignment = TextAlignment.Start,
                                Margin = new Thickness(10, 0, 5, 0)
                            };
                            var staffimage = new Image
                            {
                                Aspect = Aspect.Fill,
                                HorizontalOptions = LayoutOptions.Center,
                                VerticalOptions = LayoutOptions.Center,
                                HeightRequest = 130,
                                WidthRequest = 100,
                                Margin = new Thickness(10, 5)
                            };


                            // Only photos carrying the main.photourl prefix are fetched through a
                            // signed photo request; bundled image names are set directly as the
                            // image source.
                            if (cp.photourl.Contains(main.photourl))
                            {
                                // A new Parameter for each row matters because prepareImageAsync
                                // keeps this object for a download that runs later. Reusing one
                                // object would let pending downloads read another row's address.
                                // The photo address goes in action_name, so the signature covers
                                // it.
                                param = new Parameter();
                                param.action_name = cp.photourl;
                                param.tokenid = App.token;
                                param.access_key_id = main.access_key_id;
                                param.timestamp = DateTime.Now.ToString();
                                param.signature = Encode.GenerateHash(param.tokenid + param.action_name + param.timestamp + param.access_key_id, main.secretkey + App.token);
                                param.input = new Dictionary<String, Object>();

                                prepareImageAsync(param, staffimage, nameLabel1);

                            }
                            else
                            {
                                staffimage.Source = cp.photourl;
                            }


                            var infoLabel = new Label
                            {
                            };

                            // Uses the office number or the email, whichever is present; when both
                            // are present they go on two lines.
                            if (cp.officeno == null || cp.officeno == "")
                            {
                                infoLabel.Text = cp.email;
                                infoLabel.TextColor = Color.Black;
                            }
                            else if (cp.email == null || cp.email == "")
                            {
                                infoLabel.Text = cp.officeno;
                                infoLabel.TextColor = Color.Black;
                            }
                            else
                            {
                                infoLabel.Text = cp.officeno + Environment.NewLine + cp.email;
                                infoLabel.TextColor = Color.Black;
                            }

                            // The keys are 0 to 6 for olevel1 to olevel7. The loop below reads
                            // keys 1 to 6, so olevel2 to olevel7 appear in the text.
                            Dictionary<int, string> olvlList = new Dictionary<int, string>() 
                                {
                                    { 0, cp.olevel1.ToString()},
                                    { 1, cp.olevel2.ToString()},
                                    { 2, cp.olevel3.ToString()},
                                    { 3, cp.olevel4.ToString()},
                                    { 4, cp.olevel5.ToString()},
                                    { 5, cp.olevel6.ToString()},
                                    { 6, cp.olevel7.ToString()}
                                };

                            // Buffer for the level text. Its Text is copied into nameLabel3, and
                            // nameLabel3 is the label the row shows.
                            Label nameLabel2 = new Label
                            {
                                Text = "",												
                                TextColor = Color.Black,
                                FontAttributes = FontAttributes.None,
                                Margin = new Thickness(20, 0, 5, 20)
                            };

                            string tempCscl = "", prevCscl = "";

                            // For example, olevel2 to olevel4 of "HQ", "HQ", "Finance", with the
                            // rest empty, give "HQ," then "Finance" on the next line. Only a
                            // repeat of the last value added is skipped, and empty levels in
                            // between do not reset it, so "A", "B", "A" keeps all three.
                            for (int n = 1; n <= 6; n++)
                            {
                                if ((olvlList[n] != "") && (olvlList[n] != null) && (olvlList[n] != prevCscl))
                                {
                                    tempCscl = olvlList[n];
                                    if (prevCscl == "")
                                    {
                                        nameLabel2.Text = nameLabel2.Text + tempCscl;
                                    }
                                    else if(prevCscl != tempCscl)
                                    {
                                        nameLabel2.Text = nameLabel2.Text + "," + Environment.NewLine + tempCscl;
                                    }
                                    prevCscl = olvlList[n];
                                }
                            }

                            Label nameLabel = new Label
                            {
                                Text = cp.staffname,
                                TextColor = Color.Black,
                                FontAttributes = FontAttributes.Bold,
                                HorizontalTextAlignment = TextAlignment.Start,
                                VerticalTextAlignment = TextAlignment.Start,
                                Margin = new Thickness(10, 0, 5, 0)
                            }; 
                            Label nameLabel3 = new Label
                            {
                                Text = nameLabel2.Text,
                                TextColor = Color.Black,
                                HorizontalTextAlignment = TextAlignment.Start,
                                VerticalTextAlignment = TextAlignment.Start,
                                Margin = new Thickness(10, 0, 5, 0)
                            };

                            var vstack = new StackLayout() {BackgroundColor=main.gridBackgroundColor };
                            vstack.Children.Add(nameLabel);
                            // Rows without a position leave out that label instead of showing an
                            // empty line.
                            if (cp.position != "")
                            {
                                vstack.Children.Add(nameLabel1);
                            }

                            vstack.Children.Add(nameLabel3);

                            // Copy of the profile fields, tagged with the row id. Button_Clicked
                            // uses its staffno, staffname and icnew to find the original object in
                            // c.
                            ProfileLabelWId profileLabel = new ProfileLabelWId
                            {
                                staffno = cp.staffno,
                                staffname = cp.staffname,
                                photourl = cp.photourl,
                                gender = cp.gender,
                                genderdesc = cp.genderdesc,
                                homephone = cp.homephone,
                                handphone = cp.handphone,
                                officephone = cp.officephone,
                                officeno = cp.officeno,
                                postcode = cp.postcode,
                                city = cp.city,
                                statedesc = cp.statedesc,
                                countrydesc = cp.countrydesc,
                                icnew = cp.icnew,
                                icold = cp.icold,
                                address1 = cp.address1,
                                address2 = cp.address2,
                                address3 = cp.address3,
                                email = cp.email,
                                job = cp.job,
                                position = cp.position,
                                olevel1 = cp.olevel1,
                                olevel2 = cp.olevel2,
                                olevel3 = cp.olevel3,
                                olevel4 = cp.olevel4,
                                olevel5 = cp.olevel5,
                                olevel6 = cp.olevel6,
                                olevel7 = cp.olevel7,
                                olevel1name = cp.olevel1name,
                                olevel2name = cp.olevel2name,
                                olevel3name = cp.olevel3name,
                                olevel4name = cp.olevel4name,
                                olevel5name = cp.olevel5name,
                                olevel6name = cp.olevel6name,
                                olevel7name = cp.olevel7name,
                                locationdesc = cp.locationdesc,
                                extno = cp.extno,
                                id = buttonCount
                            };

                            // Transparent full-width button that covers the row's details, so a
                            // tap anywhere on the row reaches Button_Clicked.
                            ButtonWId staffButton = new ButtonWId
                            {
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                HeightRequest = vstack.HeightRequest,
                                WidthRequest = 360,
                                BackgroundColor = Color.Transparent
                            };

                            staffButton.id = buttonCount;
                            // The button handler is the only link from a row to a person. The id
                            // set just above must match profileLabel.id.
                            staffButton.Clicked += Button_Clicked;

                            Grid gridTest2 = new Grid()
                            {
                                ColumnSpacing = 0,
                                RowSpacing = 0,
                            };

                            gridTest2.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
                            gridTest2.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                            var viewDetailStack = new StackLayout
                            {
                                Orientation = StackOrientation.Horizontal                                 
                            };

                            viewDetailStack.Children.Add(staffimage);
                            viewDetailStack.Children.Add(vstack);

                            staffButton.HeightRequest = viewDetailStack.HeightRequest;
                            gridTest2.Children.Add(viewDetailStack, 0, 0);
                            // Added after viewDetailStack in the same cell (0,0), so the button
                            // sits on top of the photo and labels and receives the taps.
                            gridTest2.Children.Add(staffButton, 0, 0);

                            var leftstack = new StackLayout
                            {
                                Orientation = StackOrientation.Vertical,  
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                VerticalOptions = LayoutOptions.StartAndExpand
                            };
                            leftstack.Children.Add(gridTest2);

                            //declare stack for adding listings into stack
                            var scrollseparator2 = new BoxView
                            {
                                Margin = new Thickness(0, 5, 0, 0),
                                HeightRequest = 2,
                                Color = main.separatorColor
                            };

                            // Each row is followed by a 2-unit separator line in contentStack.
                            contentStack.Children.Add(leftstack);
                            contentStack.Children.Add(scrollseparator2);
                            buttonCount++;

                            lblList.Add(profileLabel);
                            btnList.Add(staffButton);

                        }

                        // Scrolls back to the top of the new results; this runs only when rows
                        // were built.
                        await contentScrollView.ScrollToAsync(contentStack, ScrollToPosition.Start, true); 
                    }
                    else
                    {
                        paginationStack.IsVisible = false;
                        await DisplayAlert("Remark!", "Can't find any record based on your search criteria." + Environment.NewLine + "Please try again!", "OK");
                        return;
                    }
                }
                catch (Exception ex)
                {
                    string exMessage = "";

                    ex.GetOriginalException(ref exMessage);
                    await DisplayAlert("Error!", exMessage + Environment.NewLine + "Please try again!", "OK");
                }
            }
        }
        /// <summary>
        /// Downloads one staff photo on a background task and sets it on staffImage from the main
        /// thread.
        /// </summary>
        private void prepareImageAsync(Parameter param, Image staffImage, Label infoLabel)
        {
            Task.Run(() =>
            {
                try
                {
                    // ImageSource.FromStream keeps the lambda it is given, so sendPhotoRequest
                    // runs when Xamarin opens the stream, not in this task. The returned bytes are
                    // wrapped in a MemoryStream.
                    Device.BeginInvokeOnMainThread(() => staffImage.Source = ImageSource.FromStream(() => new MemoryStream(gtr.sendPhotoRequest(param))));

                }
                catch (Exception ex)
                {
                    ex.StackTrace.ToString();
                }
            });
        }
        /// <summary>
        /// Finds the tapped row's profile in two steps: the button id leads to its ProfileLabelWId,
        /// then its staff number, name and icnew lead to the CProfile in c.
        /// </summary>
        private async void Button_Clicked(object sender, EventArgs e)
        {
            ButtonWId btn = (ButtonWId)sender;
            var viewEmp = new ProfileLabelWId();
            var tempEmp = new CProfile();
            foreach (ButtonWId btnId in btnList)
            {
                // Ids are compared as text. Each id is given once per search, and if several
                // labels did match, the last one would win.
                if (btnId.id.ToString() == btn.id.ToString())
                {
                    foreach (ProfileLabelWId emp in lblList)
                    {
                        if (emp.id.ToString() == btnId.id.ToString())
                        {
                            viewEmp = emp;
                        }

                    }
                }

            }

            // If no profile matches, tempEmp stays a new, empty CProfile, and that object is what
            // gets passed on.
            foreach (CProfile profile in c)
            {
                if (profile.staffno.ToString() == viewEmp.staffno.ToString() && profile.staffname == viewEmp.staffname && profile.icnew == viewEmp.icnew)
                {
                    tempEmp = profile;
                }
            }

            // Pick mode stores the chosen staff number and name in main.backupStaffNo and
            // main.backupStaffName, hides the panel and pops back. Otherwise the full profile
            // opens in ViewEmployeeDirectory.
            if (searchType > 0)
            {
                main.backupStaffNo = tempEmp.staffno;
                main.backupStaffName = tempEmp.staffname;

                LeftPanel.Opacity = 0;
                await Navigation.PopAsync();
            }
            else
            {
                var p = new ViewEmployeeDirectory(tempEmp);
                await Navigation.PushAsync(p);
            }
        }

        /// <summary>
        /// Same id lookup as Button_Clicked, but it takes the id directly and always opens
        /// ViewEmployeeDirectory, whatever searchType is.
        /// </summary>
        private async void ViewEmployee(int id)
        {
            var viewEmp = new ProfileLabelWId();
            var tempEmp = new CProfile();

            foreach (ButtonWId btnId in btnList)
            {
                if (btnId.id.ToString() == id.ToString())
                {
                    foreach (ProfileLabelWId emp in lblList)
                    {
                        if (emp.id.ToString() == btnId.id.ToString())
                        {
                            viewEmp = emp;
                        }

                    }
                }

            }

            foreach (CProfile profile in c)
            {
                if (profile.staffno.ToString() == viewEmp.staffno.ToString() && profile.staffname == viewEmp.staffname && profile.icnew == viewEmp.icnew)
                {
                    tempEmp = profile;
                }
            }

            var p = new ViewEmployeeDirectory(tempEmp);
            await Navigation.PushAsync(p);
        }
    }
}
