/*
 * Builds a slide-out menu panel: a header with an image and a MENU label sits above a list of
 * eight fixed entries, all placed in a grid whose rows differ on iOS. A tap on an entry goes
 * through OnMenuViewItemTapped, which matches the entry's Name and calls one handler. The employee
 * directory, medical, leave, profile and dashboard handlers build a signed Parameter, send it with
 * GETWebRequest, parse the JSON reply with Newtonsoft.Json and push a page built from the result.
 * The param and gtr fields are shared by the employee directory, leave and dashboard handlers,
 * while the other handlers that send requests use their own instances. Errors raised during a
 * request and the parsing after it are caught and shown as an alert on the current main page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using IxroMex.ELRANIX.CustomControls;
using Newtonsoft.Json;
using ScnPage.Plugin.Forms;
using SQLite;

namespace IxroMex.ELRANIX
{
    public class SideBarPanel : StackLayout
    {


        /// <summary>
        /// Row cell for each MenuSideBarItem, with an icon on the left and the name on the right.
        /// The Name it shows is the same string that OnMenuViewItemTapped compares against, so the
        /// text the user reads is also the routing key.
        /// </summary>
        private class MenuViewTemplate : ViewCellExtended
        {
            public MenuViewTemplate()
            {
                SelectColor = main.selectSideMenuColor;

                var grid = new Grid();
                grid.VerticalOptions = LayoutOptions.CenterAndExpand;
                // The 40-unit left and right padding is taken out first, and the 1:6 star columns
                // split what is left. For example, a 300-wide cell leaves 220, so the icon column
                // gets about 31 and the label column about 189.
                grid.Padding = new Thickness(40, 0);
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(6, GridUnitType.Star) });


                var image = new Image();
                // The binding paths "Icon" and "Name" must match MenuSideBarItem property names. A
                // binding path that does not match leaves the image or text empty without
                // throwing.
                image.SetBinding(Image.SourceProperty, "Icon");
                image.WidthRequest = 50;
                image.HeightRequest = 50;

                grid.Children.Add(image, 0, 0);

                var label = new Label() { LineBreakMode = LineBreakMode.WordWrap, VerticalOptions = LayoutOptions.CenterAndExpand, Style = main.menuStyle };
                label.SetBinding(Label.TextProperty, "Name");

                grid.Children.Add(label, 1, 0);

                View = grid;
            }
        }

        /// <summary>
        /// Shared by OnEmployeeDirectoryBtnClicked, OnLeaveBtnClicked and OnDashboardBtnClicked.
        /// Each of them sets action_name, tokenid, access_key_id, timestamp, signature and input
        /// again before every send.
        /// </summary>
        private GETWebRequest gtr;
        private Parameter param;
        /// <summary>
        /// Fixed once in the constructor. A panel built in one year and still used after the year
        /// changes keeps sending the earlier year with the leave request.
        /// </summary>
        private int zyear;

        /// <summary>
        /// Set only by OpenPage. OnMenuViewItemTapped ignores taps while it is true.
        /// </summary>
        private bool _isOpenning;
        
        private ObservableCollection<MenuSideBarItem> _menuItemList;
        /// <summary>
        /// Static, so every SideBarPanel instance locks on this one object, even though each
        /// instance has its own _isOpenning flag.
        /// </summary>
        private static object OpenningLocker = new object();

        public Image headerMenu { get; set; }

        public SideBarPanel(double headerBarHeight)
        {
            gtr = new GETWebRequest();
            param = new Parameter();
            DateTime localDate = DateTime.Now;
            zyear = localDate.Year;
            
            _menuItemList = new ObservableCollection<MenuSideBarItem>();

            // Fills the collection before menuView takes it as ItemsSource. Because the collection
            // is an ObservableCollection, later adds or removes would show up in the list without
            // resetting ItemsSource.
            InitMenuList();

            Children.Clear();


            // The header is split 1:3:1, with the image in column 0 and the label in column 1;
            // column 2 stays empty. A 250-wide header gives columns of 50, 150 and 50.
            Grid headerStackGrid = new Grid()
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                BackgroundColor = main.subMenuHeaderBarColor

            };

            headerStackGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            headerStackGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            headerStackGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });


            headerMenu = new Image()
            {
                Aspect = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(10, 5, 10, 5),
                Source = ImageSource.FromFile(main.backImage2),
            };

            Label headerLbl = new Label()
            {
                Margin = new Thickness(10, 0, 10, 0),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                FontSize = main.menu_font,

                Text = "MENU",
                TextColor = main.sideMenuBgColor,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,

            };

            headerStackGrid.Children.Add(headerMenu, 0, 0);
            headerStackGrid.Children.Add(headerLbl, 1, 0);

            menuView = new ListViewExtended();
            menuView.ItemsSource = MenuItemList;
            menuView.VerticalOptions = LayoutOptions.FillAndExpand;
            // Requests 40 more than main.contentStackHeight. The list itself does not scroll,
            // because IsScrollable is false.
            menuView.HeightRequest = main.contentStackHeight + 40;

            // Device.OnPlatform takes values in the order iOS, Android, Windows Phone. Rows are
            // therefore 48 high on iOS and Android and 72 on Windows Phone.
            menuView.RowHeight = Device.OnPlatform(48, 48, 72);
            menuView.SeparatorVisibility = SeparatorVisibility.None;
            menuView.HasUnevenRows = true;
            menuView.ItemTemplate = new DataTemplate(() => new MenuViewTemplate());
            // Hooked to ItemSelected rather than a tap event. ItemSelected fires only when the
            // selection changes, which is why the handler clears the selection each time.
            menuView.ItemSelected += OnMenuViewItemTapped;
            menuView.IsScrollable = false;
            menuView.BackgroundColor = main.sideMenuBgColor;

            this.headerStack = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = main.headerBarColor,
                HeightRequest = headerBarHeight,
                Padding = new Thickness(0, 0, 0, 0),

                Children = {
                                headerStackGrid,
                            }
            };

            this.contentStack = new StackLayout()
            {
                BackgroundColor = main.sideMenuBgColor,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(0, 0, 0, 0),

                Children = {
                                menuView,
                            }
            };

            // Starts hidden and is given no children here. It is placed in the grid only on iOS.
            this.footerStack = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.End,
                BackgroundColor = main.headerBarColor,
                HeightRequest = headerBarHeight,
                Padding = new Thickness(0, 0, 0, 0),
                IsVisible = false,
            };

            

            mainContent = new Grid()
            {
                ColumnSpacing = 0,
                RowSpacing = 0
            };

            // On iOS an extra first row of main.TopBarHeight holds topBarStack, so every later row
            // index moves down by one.
            if(Device.RuntimePlatform == "iOS")
            {
                mainContent.RowDefinitions.Add(new RowDefinition { Height = new GridLength(main.TopBarHeight, GridUnitType.Absolute) });
            }

            mainContent.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) });
            mainContent.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            if (Device.RuntimePlatform == "iOS")
            {
                // This row has an absolute height, so it still reserves 40 units at the bottom
                // while footerStack stays invisible.
                mainContent.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) });
            }


            topBarStack = new TopBarStack();

            // iOS layout: the top bar in row 0, the header in row 1 with height 40, the content in
            // row 2 which takes the remaining star height, and the footer in row 3.
            if(Device.RuntimePlatform == "iOS"){
                mainContent.Children.Add(topBarStack, 0, 0);
                mainContent.Children.Add(this.headerStack, 0, 1);
                mainContent.Children.Add(this.contentStack, 0, 2);
                mainContent.Children.Add(this.footerStack, 0, 3);
            }
            else
            {
                // On other platforms only the header (row 0, height 40) and the content (row 1,
                // star) are placed. topBarStack and footerStack are built but not added.
                mainContent.Children.Add(this.headerStack, 0, 0);
                mainContent.Children.Add(this.contentStack, 0, 1);
            }

            

            Children.Add(mainContent);


        }

        

        /// <summary>
        /// Reads and writes go through OpenningLocker, so a check on one thread sees the latest
        /// value written on another.
        /// </summary>
        private bool IsOpenning
        {
            get { lock (OpenningLocker) { return _isOpenning; } }
            set { lock (OpenningLocker) { _isOpenning = value; } }
        }

        /// <summary>
        /// Sets IsOpenning for as long as the push is in progress, so OnMenuViewItemTapped ignores
        /// menu taps until the push finishes or throws. The finally block clears the flag on every
        /// path, including the early return.
        /// </summary>
        public async void OpenPage(Type typePage)
        {
            try
            {
                IsOpenning = true;

                // No page is created for MainPage. The flag is still cleared by the finally block.
                if (typePage == typeof(MainPage))
                {
                    
                    return;
                }

                // Activator.CreateInstance needs a public parameterless constructor. The cast on
                // the next line throws InvalidCastException unless typePage derives from
                // BaseContentPage.
                Page page = (Page)Activator.CreateInstance(typePage);

                await Navigation.PushAsync((BaseContentPage)page);
            }
            finally
            {
                IsOpenning = false;
            }
        }

        

        private void InitMenuList()
        {
            _menuItemList.Clear();

            

            // These Name strings must match exactly the literals in OnMenuViewItemTapped. If an
            // entry is renamed in only one place, tapping it does nothing.
            _menuItemList.Add(new MenuSideBarItem { Icon = "sidemenu_home.png", Name = "HOME" });
            _menuItemList.Add(new MenuSideBarItem { Icon = "sidemenu_dashboard.png", Name = "DASHBOARD" });
            _menuItemList.Add(new MenuSideBarItem { Icon = "sidemenu_announcement.png", Name = "ANNOUNCEMENT" });
            _menuItemList.Add(new MenuSideBarItem { Icon = "sidemenu_personnel.png", Name = "PROFILE" });
            _menuItemList.Add(new MenuSideBarItem { Icon = "sidemenu_leave.png", Name = "LEAVE" });
            _menuItemList.Add(new MenuSideBarItem { Icon = "sidemenu_medical.png", Name = "MEDICAL" });
            _menuItemList.Add(new MenuSideBarItem { Icon = "sidemenu_employeedirectory.png", Name = "EMPLOYEE DIRECTORY" });
            _menuItemList.Add(new MenuSideBarItem { Icon = "sidemenu_logout.png", Name = "LOGOUT" });
        }

        public ObservableCollection<MenuSideBarItem> MenuItemList
        {
            get
            {
                return _menuItemList;
            }
        }

        public Grid mainContent { get; set; }

        public StackLayout headerStack { get; set; }

        public StackLayout footerStack { get; set; }

        public StackLayout contentStack { get; set; }

        public ListViewExtended menuView { get; set; }

        public TopBarStack topBarStack { get; set; }

        /// <summary>
        /// Routes a selected menu entry to its handler. The handlers are async void and are not
        /// awaited, so this method returns once the chosen handler reaches its first await.
        /// </summary>
        public void OnMenuViewItemTapped(System.Object sender, SelectedItemChangedEventArgs e)
        {
            // The item is read from the event arguments before the selection is cleared. Clearing
            // the selection raises ItemSelected again, this time with a null SelectedItem.
            var item = e.SelectedItem as MenuSideBarItem;
            
            ((ListView)sender).SelectedItem = null;

            // The null check drops that second, reset-triggered event. Clearing the selection also
            // lets the same row fire again on the next tap. While OpenPage is pushing, IsOpenning
            // is true and every tap is ignored.
            if (item != null && !IsOpenning)
            {
                // These are separate if statements rather than else-if, but the eight names are
                // distinct, so at most one handler runs per selection.
                if (item.Name == "HOME")
                {
                    ((ListView)sender).SelectedItem = null;

                    OnHomeBtnClicked(sender, e);

                }
                
                if (item.Name == "DASHBOARD")
                {
                    ((ListView)sender).SelectedItem = null;

                    OnDashboardBtnClicked(sender, e);

                }
                
                if (item.Name == "ANNOUNCEMENT")
                {
                    ((ListView)sender).SelectedItem = null;
                    
                    this.OnAnnouncementBtnClickedAsync(sender, e);

                }
                
                if (item.Name == "PROFILE")
                {
                    ((ListView)sender).SelectedItem = null;

                    OnProfileBtnClicked(sender, e);

                }

                
                if (item.Name == "LEAVE")
                {
                    ((ListView)sender).SelectedItem = null;

                    OnLeaveBtnClicked(sender, e);

                }

                
                if (item.Name == "MEDICAL")
                {
                    ((ListView)sender).SelectedItem = null;

                    OnMedicalBtnClickedAsync(sender, e);

                }

                
                if (item.Name == "EMPLOYEE DIRECTORY")
                {
                    ((ListView)sender).SelectedItem = null;

                    OnEmployeeDirectoryBtnClicked(sender, e);

                }
                

                if (item.Name == "LOGOUT")
                {
                    ((ListView)sender).SelectedItem = null;

                    OnLogoutBtnClicked(sender, e);
                }

                
            }
        }


        /// <summary>
        /// Clears the local session before contacting the server. It then signs a logout request
        /// with the current token and replaces the app's main page with a login page wrapped in a
        /// NavigationPage.
        /// </summary>
        private async void OnLogoutBtnClicked(Object sender, SelectedItemChangedEventArgs e)
        {
            App.IsUserLoggedIn = false;

            // The platform supplies the SQLite connection through DependencyService.
            SQLiteConnection conn = DependencyService.Get<SQLiteInterface>().GetConnection();

            // CreateTable makes sure the table exists, so the query below works on a fresh
            // database as well.
            conn.CreateTable<Token>();

            // Only the first Token row is looked up and deleted. The same applies to the
            // UserProfile row below.
            Token t = conn.Table<Token>().FirstOrDefault();

            if (t != null)
                conn.Delete(t);

            SQLiteConnection conn1 = DependencyService.Get<SQLiteInterface>().GetConnection();
            conn1.CreateTable<UserProfile>();
            UserProfile usr = conn1.Table<UserProfile>().FirstOrDefault();
            if (null != usr)
            {
                conn1.Delete(usr);
            }

            // A new local Parameter hides the shared field, so logging out leaves the field's
            // values untouched.
            Parameter param = new Parameter();

            param.action_name = "logout";
            param.tokenid = App.token;
            param.access_key_id = main.access_key_id;
            param.timestamp = DateTime.Now.ToString();
            // The signature hashes tokenid, action_name, timestamp and access_key_id concatenated
            // in that order, keyed with main.secretkey followed by App.token. The same pattern is
            // used in every handler. It has to be computed while App.token is still set.
            param.signature = Encode.GenerateHash(param.tokenid + param.action_name + param.timestamp + param.access_key_id, main.secretkey + App.token);

            GETWebRequest gtr = new GETWebRequest();

            try
            {

                foreach (KeyValuePair<string, object> item in gtr.sendRequest(param))
                {
                    if (item.Key.ToString().Equals("status"))
                    {
                        item.Value.ToString().Contains("success");
                    }
                }
                // The token is cleared only after the request, because both the signature and
                // tokenid above were read from it.
                App.token = null;
                // Replacing MainPage discards the old navigation stack. PopToRootAsync then runs
                // on the panel's own Navigation.
                Application.Current.MainPage = new NavigationPage(new LoginPage())
                {
                    BarBackgroundColor = main.darkGreyColor,
                    BarTextColor = Color.White
                };

                await Navigation.PopToRootAsync();

            }
            catch (Exception ex)
            {
                // When the request throws, the local Token and UserProfile rows are already
                // deleted and IsUserLoggedIn is false, but App.token and the main page stay as
                // they were.
                string message = "";

                ex.GetOriginalException(ref message);
                await Application.Current.MainPage.DisplayAlert("Error!", message + Environment.NewLine + "Please try again!", "OK");

            }
        }

        /// <summary>
        /// Asks the server for the listing behind "mobile.olevel_listing" and opens SearchEmployee
        /// with the parsed COLevel list.
        /// </summary>
        private async void OnEmployeeDirectoryBtnClicked(Object sender, SelectedItemChangedEventArgs e)
        {
            // This request sends an empty input dictionary.
            Dictionary<String, Object> input = new Dictionary<String, Object>();

            param.action_name = "mobile.olevel_listing";
            param.tokenid = App.token;
            param.access_key_id = main.access_key_id;
            param.timestamp = DateTime.Now.ToString();
            param.signature = Encode.GenerateHash(param.tokenid + param.action_name + param.timestamp + param.access_key_id, main.secretkey + App.token);
            param.input = input;

            try
            {
                // The Count check keeps Last() from throwing on an empty stack. If SearchEmployee
                // is already the top page, nothing is sent and no second copy is pushed.
                if (Navigation.NavigationStack.Count == 0 || Navigation.NavigationStack.Last().GetType() != typeof(SearchEmployee))
                {

                    // sendRequest returns its reply directly, so the request finishes on the
                    // calling thread before anything is awaited.
                    Dictionary<String, Object> reply = gtr.sendRequest(param);
                    Object results = "";
                    // When there is no "results" entry, the "error_msg" value is parsed in its
                    // place. If that key is missing too, a KeyNotFoundException goes to the alert,
                    // as does a parse failure on the error text.
                    if (reply.TryGetValue("results", out results))
                    {
                        results = reply["results"];
                    } else
                    {
                        results = reply["error_msg"];
                    }
                    HRHelper.printMsg(results.ToString());

                    List<COLevel> levels = new List<COLevel>();

                    // Only the "olevellist" entry of the parsed object is used. If that key is
                    // absent, levels stays an empty list and the page still opens.
                    var response = JsonConvert.DeserializeObject<Dictionary<string, Object>>(results.ToString());
                    foreach (KeyValuePair<string, object> item in response)
                    {
                        if (item.Key.Equals("olevellist"))
                        {
                            levels = JsonConvert.DeserializeObject<List<COLevel>>(item.Value.ToString());
                        }
                    }

                    var page = new SearchEmployee(levels, 0);

                    await Navigation.PushAsync(page);

                }

            }
            catch (Exception ex)
            {
                string message = "";

                ex.GetOriginalException(ref message);
                await Application.Current.MainPage.DisplayAlert("Error!", message + Environment.NewLine + "Please try again!", "OK");
            }

            
        }

        /// <summary>
        /// Uses its own Parameter and GETWebRequest rather than the shared fields. It requests
        /// "medical.view_medical_balance" and opens ViewMedicalBalance.
        /// </summary>
        private async void OnMedicalBtnClickedAsync(Object sender, SelectedItemChangedEventArgs e)
        {
            Parameter param2 = new Parameter();

            Dictionary<String, Object> input = new Dictionary<String, Object>();

            param2.action_name = "medical.view_medical_balance";
            param2.tokenid = App.token;
            param2.access_key_id = main.access_key_id;
            param2.timestamp = DateTime.Now.ToString();
            param2.signature = Encode.GenerateHash(param2.tokenid + param2.action_name + param2.timestamp + param2.access_key_id, main.secretkey + App.token);
            param2.input = input;

            GETWebRequest gtr2 = new GETWebRequest();

            try
            {
                if (Navigation.NavigationStack.Count == 0 || Navigation.NavigationStack.Last().GetType() != typeof(ViewMedicalBalance))
                {

                    Dictionary<String, Object> reply = gtr2.sendRequest(param2);
                    Object results = "";
                    if (reply.TryGetValue("results", out results))
                    {
                        results = reply["results"];
                    } else
                    {
                        results = reply["error_msg"];
                    }
                    HRHelper.printMsg(results.ToString());

                    

                    List<CMedicalBalance> medicalBalances = new List<CMedicalBalance>();
                    var response = JsonConvert.DeserializeObject<Dictionary<string, Object>>(results.ToString());
                    foreach (KeyValuePair<string, object> item in response)
                    {
                        // Only the "medicalbalance" entry is read. Without it, the page opens with
                        // an empty list.
                        if (item.Key == "medicalbalance")
                        {
                            medicalBalances = JsonConvert.DeserializeObject<List<CMedicalBalance>>(item.Value.ToString());
                        }
                    }

                    var page = new ViewMedicalBalance(medicalBalances);

                    await Navigation.PushAsync(page);

                }

            }
            catch (Exception ex)
            {
                string message = "";

                ex.GetOriginalException(ref message);
                await Application.Current.MainPage.DisplayAlert("Error!", message + Environment.NewLine + "Please try again!", "OK");
            }
            
        }

        /// <summary>
        /// Requests "leave.list_leave_entitlement" for the year held in zyear and opens
        /// LeaveMenuDashboard with one CLeave per response entry.
        /// </summary>
        private async void OnLeaveBtnClicked(Object sender, SelectedItemChangedEventArgs e)
        {
            Dictionary<String, Object> input = new Dictionary<String, Object>();
            // zyear is sent as a string of digits under the key "zyear".
            input.Add("zyear", zyear.ToString());

            param.action_name = "leave.list_leave_entitlement";
            param.tokenid = App.token;
            param.access_key_id = main.access_key_id;
            param.timestamp = DateTime.Now.ToString();
            param.signature = Encode.GenerateHash(param.tokenid + param.action_name + param.timestamp + param.access_key_id, main.secretkey + App.token);
            param.input = input;

            try
            {
                if (Navigation.NavigationStack.Count == 0 || Navigation.NavigationStack.Last().GetType() != typeof(LeaveMenuDashboard))
                {

                    Dictionary<String, Object> reply = gtr.sendRequest(param);
                    Object results = "";
                    if (reply.TryGetValue("results", out results))
                    {
                        results = reply["results"];
                    } else
                    {
                        results = reply["error_msg"];
                    }
                    HRHelper.printMsg(results.ToString());

                    

                    List<CLeave> leaves = new List<CLeave>();
                    var response = JsonConvert.DeserializeObject<Dictionary<string, Object>>(results.ToString());
                    // Every value in the response object is turned into one CLeave, so each
                    // top-level entry must itself be a leave object. One value of another shape
                    // makes deserialization throw, and the error is shown instead of the page.
                    foreach (KeyValuePair<string, object> item in response)
                    {

                        var leave = JsonConvert.DeserializeObject<CLeave>(item.Value.ToString());

                        leaves.Add(leave);

                    }

                    var page = new LeaveMenuDashboard(leaves);

                    await Navigation.PushAsync(page);

                }

            }
            catch (Exception ex)
            {
                string message = "";

                ex.GetOriginalException(ref message);
                await Application.Current.MainPage.DisplayAlert("Error!", message + Environment.NewLine + "Please try again!", "OK");
            }

            
        }

        /// <summary>
        /// Loads the user's profile, fills display defaults into it, and opens Profile with the
        /// result.
        /// </summary>
        private async void OnProfileBtnClicked(Object sender, SelectedItemChangedEventArgs e)
        {
            Parameter param = new Parameter();

            Dictionary<String, Object> input = new Dictionary<String, Object>();

            param.action_name = "personnel.view_profile";
            param.tokenid = App.token;
            param.access_key_id = main.access_key_id;
            param.timestamp = DateTime.Now.ToString();
            param.signature = Encode.GenerateHash(param.tokenid + param.action_name + param.timestamp + param.access_key_id, main.secretkey + App.token);
            param.input = input;

            GETWebRequest gtr = new GETWebRequest();

            try
            {
                if (Navigation.NavigationStack.Count == 0 || Navigation.NavigationStack.Last().GetType() != typeof(Profile))
                {

                    // The reply's "results" text is parsed, and its "object" entry is deserialized
                    // into CProfile. Unlike the other handlers there is no "error_msg" fallback
                    // here: if either key is missing, the KeyNotFoundException goes to the alert.
                    var profileObject = JsonConvert.DeserializeObject<Dictionary<string, Object>>(gtr.sendRequest(param)["results"].ToString())["object"];

                    var profile = JsonConvert.DeserializeObject<CProfile>(profileObject.ToString());
                    HRHelper.printMsg(profileObject.ToString());

                    

                    // An empty photourl gets a built-in picture chosen by gender: 1 selects the
                    // male picture and description, and any other value selects the female ones. A
                    // non-empty value is appended to main.photourl; for example, "a.jpg" becomes
                    // main.photourl + "a.jpg".
                    if (profile.photourl == "")
                    {
                        if (profile.gender == 1)
                        {
                            profile.genderdesc = "Male";
                            profile.photourl = "profilepic.png";
                        } else
                        {
                            profile.genderdesc = "Female";
                            profile.photourl = "profilefemale.png";
                        }
                        
                    } else
                    {
                        profile.photourl = main.photourl + profile.photourl;
                    }

                    // Only an exact empty string is replaced with "-". Each of these six fields is
                    // checked on its own.
                    if (profile.homephone == "")
                    { profile.homephone = "-"; }
                    if (profile.handphone == "")
                    { profile.handphone = "-"; }
                    if (profile.officephone == "")
                    { profile.officephone = "-"; }
                    if (profile.postcode == "")
                    { profile.postcode = "-"; }
                    if (profile.city == "")
                    { profile.city = "-"; }
                    if (profile.icold == "")
                    { profile.icold = "-"; }

                    // The three address lines are joined with no separator between them; for
                    // example, "1 Road", "Town" and "" give "1 RoadTown".
                    profile.address = profile.address1 + profile.address2 + profile.address3;

                    var page = new Profile(profile);

                    await Navigation.PushAsync(page);

                }

            }
            catch (Exception ex)
            {
                string message = "";

                ex.GetOriginalException(ref message);
                await Application.Current.MainPage.DisplayAlert("Error!", message + Environment.NewLine + "Please try again!", "OK");
            }
            
        }
        
        /// <summary>
        /// Sends no request and only pushes AllAnnouncements, which is skipped when that page is
        /// already on top.
        /// </summary>
        private async void OnAnnouncementBtnClickedAsync(Object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                if (Navigation.NavigationStack.Count == 0 || Navigation.NavigationStack.Last().GetType() != typeof(AllAnnouncements))
                {
                    var page = new AllAnnouncements();
                    
                    await Navigation.PushAsync(page);

                }
            }
            catch (Exception ex)
            {
                string message = "";

                ex.GetOriginalException(ref message);
                await Application.Current.MainPage.DisplayAlert("Error!", message + Environment.NewLine + "Please try again!", "OK");
            }
            
        }


        /// <summary>
        /// Requests "dashboard.main_dashboard" and opens DashboardNotification. Its second
        /// parameter is typed EventArgs, which the SelectedItemChangedEventArgs passed in
        /// satisfies.
        /// </summary>
        private async void OnDashboardBtnClicked(Object sender, EventArgs e)
        {
            Dictionary<String, Object> input = new Dictionary<String, Object>();

            param.action_name = "dashboard.main_dashboard";
            param.tokenid = App.token;
            param.access_key_id = main.access_key_id;
            param.timestamp = DateTime.Now.ToString();
            param.signature = Encode.GenerateHash(param.tokenid + param.action_name + param.timestamp + param.access_key_id, main.secretkey + App.token);
            param.input = input;

            

            try
            {

                if (Navigation.NavigationStack.Count == 0 || Navigation.NavigationStack.Last().GetType() != typeof(DashboardNotification))
                {

                    Dictionary<String, Object> reply = gtr.sendRequest(param);
                    Object results = "";
                    if (reply.TryGetValue("results", out results))
                    {
                        results = reply["results"];
                    } else
                    {
                        results = reply["error_msg"];
                    }
                    HRHelper.printMsg(results.ToString());

                    

                    List<CDashboard> dash = new List<CDashboard>();
                    var response = JsonConvert.DeserializeObject<Dictionary<string, Object>>(results.ToString());
                    // Each entry's value is deserialized as a CDashboard list and overwrites dash,
                    // so the entry enumerated last decides the page's content. An empty response
                    // object leaves the list empty.
                    foreach (KeyValuePair<string, object> item in response)
                    {
                        dash = JsonConvert.DeserializeObject<List<CDashboard>>(item.Value.ToString());
                    }

                    var page = new DashboardNotification(dash);
                    
                    await Navigation.PushAsync(page);
                }

            }
            catch (Exception ex)
            {
                string message = "";

                ex.GetOriginalException(ref message);
                await Application.Current.MainPage.DisplayAlert("Error!", message + Environment.NewLine + "Please try again!", "OK");
                
            }
            
            
        }

        /// <summary>
        /// Goes back to the first page on the panel's navigation stack. Unlike the other handlers,
        /// it has no check of the top page and no try/catch.
        /// </summary>
        private async void OnHomeBtnClicked(Object sender, SelectedItemChangedEventArgs e)
        {
            await Navigation.PopToRootAsync();
        }
        
    }

}
