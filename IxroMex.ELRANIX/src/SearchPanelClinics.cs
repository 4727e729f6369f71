/*
 * Builds a clinic and hospital search page in code, sends a signed "medical.find_clinic" request
 * and lists the results page by page. The constructor lays out the form, result area, pager and
 * footer. The search button, the search icon and the pager arrows all run SearchButton_Clicked,
 * which shares pageNo and totalPage with them. In viewType 2, each result row becomes a tappable
 * button. Tapping one copies that clinic's id, name and code into fields on main and pops the
 * page. The file also holds a profile handler and a logout handler, each of which builds its own
 * signed request.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XLabs.Forms.Controls;
using ScnSideMenu.Forms;
using UserDialogs = Acr.UserDialogs.UserDialogs;
using SQLite;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO.Compression;
using System.Collections.Concurrent;
using System.Linq;
using PCLStorage;
using PCLCrypto;
using EntryCustomReturn.Forms.Plugin.Abstractions;
using FreshEssentials;

namespace IxroMex.ELRANIX
{
    /// <summary>
    /// Side-bar page whose constructor creates every control. SearchButton_Clicked is the one place
    /// that queries the server and rebuilds listStack, lblList, btnList and the pager.
    /// </summary>
    public class SearchPanelClinics : SideBarPage
    {
        /// <summary>
        /// btnList and lblList are parallel lists paired by id, which is the row's position in the
        /// current result page. Both are cleared at the start of each search and filled only when
        /// viewType is 2.
        /// </summary>
        public List<ButtonWId> btnList { get; set; }
        public List<ClinicLabelWId> lblList { get; set; }

        private Entry locationEntryField { get; set; }
        private Entry clinicCodeNameEntryField { get; set; }
        private Picker optionPicker { get; set; }
        private Picker statusPicker { get; set; }
        /// <summary>
        /// Maps the picker text to the code sent as clinictype, so picking "Hospital with GL" sends
        /// 4.
        /// </summary>
        private Dictionary<string, int> options;
        /// <summary>
        /// Maps the status picker text to the code sent as status. "Both" becomes 2.
        /// </summary>
        private Dictionary<string, int> status;
        private Dictionary<string, int> locationOption;
        /// <summary>
        /// Used by OnProfileButtonClicked. The search and logout handlers create their own
        /// GETWebRequest and Parameter instead.
        /// </summary>
        private GETWebRequest gtr;
        private Parameter param;
        private int zyear;
        private ActivityIndicator indicator { get; set; }
        private StackLayout listStack { get; set; }
        private Image bAnnouncement { get; set; }
        private Image bProfile { get; set; }
        private Image bSearch { get; set; }
        private Image bCalendar { get; set; }
        /// <summary>
        /// Value 1 adds a clinic-type picker beside the code/name entry. Value 2 leaves the picker
        /// out and makes each result row selectable. Any other value gets neither.
        /// </summary>
        private int viewType { get; set; }
        /// <summary>
        /// One-based page number sent as pageno. The pager arrows change it before calling
        /// SearchButton_Clicked, and the search button resets it to 1.
        /// </summary>
        private int pageNo;
        /// <summary>
        /// Page count taken from the server's totalpage value. It decides whether the pager arrows
        /// are shown.
        /// </summary>
        private int totalPage;
        private PaginationStack paginationStack { get; set; }
        public ScrollView scrollView { get; set; }
        public SideBarPanel sideBar { get; set; }

        /// <summary>
        /// vt is stored as viewType and controls which controls are added below.
        /// </summary>
        public SearchPanelClinics(int vt) : base(PanelSetEnum.psLeftRight)
        {
            options = new Dictionary<string, int>(){{ "Panel Clinic", 1 }, { "Hospital with GL", 4 }};
            // The order of insertion sets the order of the picker items, and the default selection
            // later looks up the "Active" key.
            status = new Dictionary<string, int>() {{ "Active", 1 }, { "Not Active", 0 }, { "Both", 2 }};
            locationOption = new Dictionary<string, int>() {{ "No", 0 }, { "Yes", 1 }};
            gtr = new GETWebRequest();
            param = new Parameter();
            DateTime d = DateTime.Now;
            zyear = d.Year;
            this.Title = main.pageTitle;
            if (Device.RuntimePlatform == Device.iOS)
            {
                NavigationPage.SetBackButtonTitle(this, "Back");
            }
            NavigationPage.SetHasNavigationBar(this, false);
            
            this.BackgroundColor = Color.White;
            this.viewType = vt;
            
            this.lblList = new List<ClinicLabelWId>();
            this.btnList = new List<ButtonWId>();
            // Both fields still hold their default 0 here, so these two lines set each of them to
            // 1.
            this.pageNo = this.pageNo < 1 ? 1 : this.pageNo;
            this.totalPage = this.totalPage < 1 ? 1 : this.totalPage;
            var separator = new BoxView { HeightRequest = 1, WidthRequest = 360, Color = main.separatorColor };
            this.locationEntryField = new Entry {
                TextColor = main.inputTextColor, 
                BackgroundColor = Color.Transparent, 
                FontSize = 12,
                Margin = new Thickness(10,0,10,0), 
            };
            if (Device.RuntimePlatform == Device.iOS)
            {
                this.locationEntryField.Margin = new Thickness(0,0,0,0);
            }
            AdvancedFrame locationEntryFrame = new AdvancedFrame {
                OutlineColor = main.outlineColor,
                BackgroundColor = main.textBoxColor,
                Corners = RoundedCorners.all,
                CornerRadius = 5,
                Margin = new Thickness(10,0,10,0),
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = locationEntryField,
            };
            // The frame's WidthRequest is never set, so the entry gets the frame's unset width and
            // sizes itself. Its height follows the frame's 40.
            locationEntryField.HeightRequest = locationEntryFrame.HeightRequest;
            locationEntryField.WidthRequest = locationEntryFrame.WidthRequest;

           this.clinicCodeNameEntryField = new Entry {
                TextColor = main.inputTextColor, 
                BackgroundColor = Color.Transparent, 
                FontSize = 12,
                Margin = new Thickness(10,0,10,0), 
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
            if (Device.RuntimePlatform == Device.iOS)
            {
                this.clinicCodeNameEntryField.Margin = new Thickness(0,0,0,0);
            }
            AdvancedFrame clinicCodeNameEntryFrame = new AdvancedFrame {
                OutlineColor = main.outlineColor,
                BackgroundColor = main.textBoxColor,
                Corners = RoundedCorners.all,
                CornerRadius = 5,
                Margin = new Thickness(10,0,0,0),
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = clinicCodeNameEntryField,
            };
            clinicCodeNameEntryField.HeightRequest = clinicCodeNameEntryFrame.HeightRequest;
            clinicCodeNameEntryField.WidthRequest = clinicCodeNameEntryFrame.WidthRequest;
            
            this.optionPicker = new Picker {
                TextColor = main.inputTextColor, 
                VerticalOptions = LayoutOptions.Center, 
                BackgroundColor = Color.Transparent, 
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(10,0,10,0),
                StyleId = "centrePicker",
            };

            AdvancedFrame optionPickerFrame = new AdvancedFrame {
                OutlineColor = main.outlineColor,
                BackgroundColor = main.textBoxColor,
                Corners = RoundedCorners.all,
                CornerRadius = 5,
                Margin = new Thickness(10,0,10,0),
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = optionPicker,
            };

            // The picker shows the dictionary keys. SearchButton_Clicked maps the selected text
            // back through options, so the item text must stay equal to a key.
            foreach (var item in options.Keys)
            {
                optionPicker.Items.Add(item);
            }
            optionPicker.SelectedIndex = 0;
            this.statusPicker = new Picker {
                TextColor = main.inputTextColor, 
                VerticalOptions = LayoutOptions.Center, 
                BackgroundColor = Color.Transparent, 
                HorizontalOptions = LayoutOptions.FillAndExpand,
                StyleId = "centrePicker",
            };

            AdvancedFrame statusPickerFrame = new AdvancedFrame {
                OutlineColor = main.outlineColor,
                BackgroundColor = main.textBoxColor,
                Corners = RoundedCorners.all,
                CornerRadius = 20,
                Margin = new Thickness(10,0,10,0),
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = statusPicker,
            };

            // count follows the position of each added item, so "Active" is selected by default at
            // whatever index it was added. With the order above, that index is 0.
            int count = 0;
            foreach (var item in status)
            {
                statusPicker.Items.Add(item.Key);
                if (item.Key == "Active")
                {
                    statusPicker.SelectedIndex = count;
                }
                count += 1;
            }

            Image searchimg = new Image
            {
                Aspect = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0,10,10,10),
                Source = ImageSource.FromFile(main.searchImage),
                HeightRequest = 20,
                WidthRequest = 20,
            };
            var searchImgTap = new TapGestureRecognizer();
            // The icon reruns the search without resetting pageNo, so it queries the page
            // currently shown.
            searchImgTap.Tapped += async (s, e) => {
                this.SearchButton_Clicked(s, e);
            };
            searchimg.GestureRecognizers.Add(searchImgTap);
            var gridLayout = new Grid {
                ColumnSpacing = 0,
                RowSpacing = 0,
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnDefinitions = {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }, 
                },
            };
            // In viewType 1, a second star column splits the row evenly between the code/name
            // frame and the clinic-type picker frame.
            if (this.viewType == 1)
            {
                gridLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            }
            gridLayout.Children.Add(clinicCodeNameEntryFrame, 0, 0);
            var pickerStackLayout = new StackLayout {
                Orientation = StackOrientation.Horizontal,
                Children = {
                    gridLayout,
                },
            };
            
            // The picker frame is placed in column 1, which exists only because of the viewType 1
            // branch above.
            if (this.viewType == 1)
            {
                gridLayout.Children.Add(optionPickerFrame, 1, 0);
            }
            else if (this.viewType == 2)
            {
                // In viewType 2 there is no picker, so the frame gets a right margin of 10 to
                // match the location frame.
                clinicCodeNameEntryFrame.Margin = new Thickness(10,0,10,0);
                clinicCodeNameEntryField.WidthRequest = clinicCodeNameEntryFrame.WidthRequest;
            }
            

            var searchLayout = new StackLayout {
                VerticalOptions = LayoutOptions.StartAndExpand,
                Children = {  
                    new Label{
                        Margin = new Thickness(10,10,0,0),
                        FontSize = 12,
                        Text = "Location",
                        TextColor = Color.Black,
                    },
                    locationEntryFrame,
                    new Label{
                        Margin = new Thickness(10,0,0,0),
                        FontSize = 12,
                        Text = "Clinic Code/Name",
                        TextColor = Color.Black,
                    },
                    pickerStackLayout,
                    separator,
                },
            };

            // Hidden until a search returns at least one clinic.
            this.paginationStack = new PaginationStack {
                IsVisible = false,
                Margin = new Thickness(5, 0),
            };
            var clickGestureLeft = new TapGestureRecognizer();
            // Steps back one page and reruns the search. SearchButton_Clicked hides this arrow
            // when pageNo is 1, so a visible arrow never asks for page 0.
            clickGestureLeft.Tapped += async (s, e) =>
            {
                this.pageNo = this.pageNo - 1;
                this.SearchButton_Clicked(s, e);
            };
            paginationStack.hPreviousBtn.GestureRecognizers.Add(clickGestureLeft);
            var clickGestureRight = new TapGestureRecognizer();
            // Steps forward one page. The arrow is hidden once pageNo reaches totalPage.
            clickGestureRight.Tapped += async (s, e) =>
            {
                this.pageNo = this.pageNo + 1;
                this.SearchButton_Clicked(s, e);
            };
            paginationStack.hNextBtn.GestureRecognizers.Add(clickGestureRight);
            var searchButton = new Button {
                BackgroundColor = main.buttonOrangeColor,
                Text = "Search".ToUpper(),
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.End,
                HeightRequest = main.buttonHeight,
                WidthRequest = (main.menu_image_width * 3),
                Margin = new Thickness(10,10,10,10),
            };
            // A new search from the button always starts at page 1 and forgets the previous page
            // count.
            searchButton.Clicked += async (s, e) =>
            {
                this.pageNo = 1;
                this.totalPage = 1;
                this.SearchButton_Clicked(s, e);
            };

            var cancelLabel = new Label {
                Text = "Cancel",
                TextColor = main.headerBarColor,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
            };
            var cancelNewButtonClick = new TapGestureRecognizer();
            cancelNewButtonClick.Tapped += async (s, e) =>
            {
                this.CancelButton_Clicked(s, e);
            };
            cancelLabel.GestureRecognizers.Add(cancelNewButtonClick);
            var groupedStack = new StackLayout {
                BackgroundColor = Color.White,
                Children = {
                    searchButton,
                },
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0,0,0,0),
            };
            LeftSwipeSize = 10;
            TransparentSize = new Thickness(50,0,50,20);

            // Tapping the header's menu icon toggles the left side panel open or closed.
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += (s, e) =>
            {
                this.IsShowLeftPanel = !this.IsShowLeftPanel;
            };

            var headerStack = new HeaderStack((int)MenuEnum.PageInner, false);
            headerStack.hSideMenu.GestureRecognizers.Add(tapGestureRecognizer);
            headerStack.headerTitle.Text = "Clinics/Hospitals List".ToUpper();
            
            // listStack is the container that each search clears and refills. The scroll view
            // around it lets long result pages scroll.
            var columnLayout = new StackLayout {
                VerticalOptions = LayoutOptions.StartAndExpand,
            };
            this.listStack = columnLayout;
            this.scrollView = new ScrollView {
                Content = listStack,
            };
            
            FooterStack footerStack = new FooterStack();
            if (Device.RuntimePlatform == Device.iOS)
            {
                footerStack.Padding = new Thickness(0,0,0,30);
            }
            // Build the page.
            
            var contentStackGrid = new Grid {
                ColumnSpacing = 0,
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            // The rows are: an iOS-only top bar, then header, search form (auto height), results
            // (star), pager, search button (60), and footer. The extra iOS row shifts every later
            // row index by one.
            if (Device.RuntimePlatform == Device.iOS)
            {
                contentStackGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(main.TopBarHeight, GridUnitType.Absolute) });
            }
            contentStackGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(main.headerfooterBarHeight, GridUnitType.Absolute) });
            contentStackGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            contentStackGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            contentStackGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(main.headerfooterBarHeight, GridUnitType.Absolute) });
            contentStackGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60, GridUnitType.Absolute) });

            if (Device.RuntimePlatform == Device.iOS)
            {
                contentStackGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(main.FooterHeight, GridUnitType.Absolute) });
            }
            else
            {
                contentStackGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) });
            }

            // The child row indexes in both branches must match the row definitions added above.
            // Otherwise controls would land in the wrong-sized rows.
            if (Device.RuntimePlatform == Device.iOS)
            {
                contentStackGrid.Children.Add(new TopBarStack(), 0, 0);
                contentStackGrid.Children.Add(headerStack, 0, 1); // Menu
                contentStackGrid.Children.Add(searchLayout, 0, 2);
                contentStackGrid.Children.Add(scrollView, 0, 3);
                contentStackGrid.Children.Add(paginationStack, 0, 4);
                contentStackGrid.Children.Add(groupedStack, 0, 5);
                contentStackGrid.Children.Add(footerStack, 0, 6); // FooterStack
            }
            else 
            {
                contentStackGrid.Children.Add(headerStack, 0, 0); // Menu
                contentStackGrid.Children.Add(searchLayout, 0, 1);
                contentStackGrid.Children.Add(scrollView, 0, 2);
                contentStackGrid.Children.Add(paginationStack, 0, 3);
                contentStackGrid.Children.Add(groupedStack, 0, 4);
                contentStackGrid.Children.Add(footerStack, 0, 5); // FooterStack
            }
            sideBar = new SideBarPanel(main.headerfooterBarHeight);
            var headerMenuTap = new TapGestureRecognizer();
            // Tapping the side panel's header menu closes the panel.
            headerMenuTap.Tapped += (s, e) =>
            {
                this.ClosePanel();
            };
            this.sideBar.headerMenu.GestureRecognizers.Add(headerMenuTap);
            this.sideBar.BackgroundColor = main.sideMenuBgColor;
            // The panel stays invisible until OnAppearing sets opacity 1. It is set back to 0
            // before each PopAsync, so the panel is hidden while this page is left.
            LeftPanel.Opacity = 0;
            SpeedAnimatePanel = 200;
            LeftPanel.Content = sideBar;
            var clickGestureRecognizer = new TapGestureRecognizer();
            // The header's back icon hides the panel and returns to the previous page without
            // selecting a clinic.
            clickGestureRecognizer.Tapped += async (s, e) => {
                this.LeftPanel.Opacity = 0;
                await Navigation.PopAsync();
            };
            headerStack.hBackMenu.GestureRecognizers.Add(clickGestureRecognizer);

            this.ContentLayout.Children.Add(contentStackGrid);
        }

        /// <summary>
        /// Makes the side panel visible once the page is shown, which reverses the opacity 0 set in
        /// the constructor.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            this.LeftPanel.Opacity = 1;
        }


        /// <summary>
        /// Requests "personnel.view_profile" with the shared param and gtr, turns the returned
        /// object into a CProfile, and fills in blank fields. It then pushes a Profile page built
        /// from the result.
        /// </summary>
        async void OnProfileButtonClicked(object sender, EventArgs e)
        {
            param.action_name = "personnel.view_profile";
            param.tokenid = App.token;
            param.access_key_id = main.access_key_id;
            param.timestamp = DateTime.Now.ToString();
            // The signature hashes the token id, action name, timestamp and access key id in that
            // order, keyed with main.secretkey plus App.token. The search and logout handlers
            // build their signatures the same way.
            param.signature = Encode.GenerateHash(param.tokenid + param.action_name + param.timestamp + param.access_key_id, main.secretkey + App.token);
            param.input = new Dictionary<string, object>();
            try
            {
                var resultDict = gtr.sendRequest(param);
                // The "results" value is itself JSON. It is parsed again, and its "object" entry
                // holds the profile.
                var value = JsonConvert.DeserializeObject<Dictionary<string, object>>(resultDict["results"].ToString());
                var resultMsg = value["object"];
                CProfile profile = JsonConvert.DeserializeObject<CProfile>(resultMsg.ToString());
                
                HRHelper.printMsg(resultMsg.ToString());
                
                // An empty photourl gets a bundled default image: gender 1 gives the male picture
                // and any other value the female one. A non-empty photourl is treated as relative
                // and prefixed with main.photourl.
                if (profile.photourl == "")
                {
                    if (profile.gender == 1)
                    {
                        profile.genderdesc = "Male";
                        profile.photourl = "profilepic.png";
                    }
                    else
                    {
                        profile.genderdesc = "Female";
                        profile.photourl = "profilefemale.png";
                    }
                }
                else
                {
                    profile.photourl = main.photourl + profile.photourl;
                }

                // Empty phone, postcode, city and icold fields are shown as "-" instead of blank.
                if (profile.homephone == "")
                {
                    profile.homephone = "-";
                }
            
                if (profile.handphone == "")
                {
                    profile.handphone = "-";
                }

                if (profile.officephone == "")
                {
                    profile.officephone = "-";
                }

                if (profile.postcode == "")
                {
                    profile.postcode = "-";
                }

                if (profile.city == "")
                {
                    profile.city = "-";
                }
            
                if (profile.icold == "")
                {
                    profile.icold = "-";
                }
            
                // The three address parts are joined with no separator, so "A" and "B" become
                // "AB".
                profile.address = profile.address1 + profile.address2 + profile.address3;
                
                Profile profilePage = new Profile(profile);
                await Navigation.PushAsync(profilePage);
            }
            catch (Exception ex)
            {   
                string str = "";
                // str receives the message text filled in by
                // ExceptionExtensions.GetOriginalException, and that text is shown in the alert.
                ExceptionExtensions.GetOriginalException(ex, ref str);
                await DisplayAlert("Error!", str + Environment.NewLine + "Please try again!", "OK");
            }
        }

        /// <summary>
        /// Clears the previous results, validates the form, sends "medical.find_clinic" for the
        /// current pageNo, and rebuilds listStack row by row. It also updates the pager and, in
        /// viewType 2, fills btnList and lblList.
        /// </summary>
        private async void SearchButton_Clicked(object sender, EventArgs e)
        {
            List<string> errorList = new List<string>();
            // The results are cleared before validation, so an invalid or failed search leaves the
            // list empty.
            this.listStack.Children.Clear();
            this.lblList.Clear();
            this.btnList.Clear();
            string location = locationEntryField.Text;
            string code = clinicCodeNameEntryField.Text;
            try
            {
                // The missing-input error is added only when both fields are null or both are
                // empty. Only one of these two checks can match at a time, so the message never
                // appears twice.
                if (location == null && code == null)
                {
                    errorList.Add("Please key in either the Location or  Clinic Name / Keyword.");
                }
                if (location == "" && code == "")
                {
                    errorList.Add("Please key in either the Location or  Clinic Name / Keyword.");
                }
                if (optionPicker.SelectedIndex < 0)
                {
                        errorList.Add("Please select the Clinic Type.");
                }
                if (statusPicker.SelectedIndex < 0)
                {
                    errorList.Add("Please select the Clinic Status.");
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
            }

            // Each message ends with a new line and all of them are shown in one alert. No request
            // is sent.
            if (errorList.Count >= 1) {
                string msg = "";
                foreach (string errorMsg in errorList)
                {
                    msg = msg + errorMsg + Environment.NewLine;
                }
                await DisplayAlert("Error", msg, "OK");
            }
            else {
                // Null entries are sent as empty strings, so a user who filled only the code/name
                // field sends location "".
                if (location == null)
                {
                    location = "";
                }
                if (code == null)
                {
                    code = "";
                }
                string status = "";

                // Maps the selected status text back to its code, so "Not Active" becomes "0". If
                // no key matches, status stays "".
                foreach (var stat in this.status)
                {
                    if (stat.Key.ToString() == statusPicker.Items[statusPicker.SelectedIndex]) {
                        status = stat.Value.ToString();
                    }
                }

                var param1 = new Parameter();
                param1.action_name = "medical.find_clinic";
                param1.tokenid = App.token;
                param1.access_key_id = main.access_key_id;
                param1.timestamp = DateTime.Now.ToString();
                // Same signature pattern as OnProfileButtonClicked, but with the
                // "medical.find_clinic" action.
                param1.signature = Encode.GenerateHash(param1.tokenid + param1.action_name + param1.timestamp + param1.access_key_id, main.secretkey + App.token); 
                var inputdic = new Dictionary<string, object>();
                inputdic.Add("location",location);
                inputdic.Add("clinicname", code);
                // The selected type text is looked up in options, so the value sent is the int
                // code, such as 1 for "Panel Clinic". pageno is sent as a string.
                inputdic.Add("clinictype", this.options[this.optionPicker.Items[this.optionPicker.SelectedIndex]]);
                inputdic.Add("pageno",pageNo.ToString());
                inputdic.Add("status",status);
                inputdic.Add("postcode","0");
                param1.input = inputdic;
                // A fresh request object is used here, not the gtr field.
                var gtr = new GETWebRequest();

                try
                {
                    var resultDict = gtr.sendRequest(param1);
                    // When "results" is absent, the "error_msg" value is parsed in its place. Any
                    // exception from that or from the lookups lands in the catch below and is
                    // shown to the user.
                    var resultMsg = resultDict.TryGetValue("results", out _) ? resultDict["results"] : resultDict["error_msg"];
                    List<CClinic> clinicList = new List<CClinic>();
                    foreach(var item in resultDict)
                    {
                        HRHelper.printMsg(item.Value.ToString());
                    }
                    // The inner JSON is read by key. "cliniclist" becomes the clinic rows, and
                    // "totalpage" is read as a JSON string and then converted to an int.
                    resultDict = JsonConvert.DeserializeObject<Dictionary<string, object>>(resultMsg.ToString());
                    foreach(var item in resultDict)
                    {
                        if (item.Key.Equals("cliniclist"))
                        {
                            clinicList = JsonConvert.DeserializeObject<List<CClinic>>(item.Value.ToString());
                        }
                        else if (item.Key.Equals("totalpage"))
                        {
                            totalPage = Convert.ToInt32(JsonConvert.DeserializeObject<string>(item.Value.ToString()));
                        }
                    }
                    // The pager and rows are updated only when clinics came back. An empty list
                    // shows an alert instead.
                    if (clinicList.Count > 0)
                    {
                        this.paginationStack.IsVisible = true;
                        this.paginationStack.headerTitle.Text = "Page " + pageNo.ToString() + " of " + totalPage.ToString();
                        // With totalPage 3, page 1 hides Previous and shows Next, page 2 shows
                        // both, and page 3 shows Previous while the check below hides Next. With
                        // totalPage 1, both arrows are hidden.
                        if (totalPage > 1 && pageNo > 1)
                        {
                            this.paginationStack.hPreviousBtn.IsVisible = true;
                        }
                        else
                        {
                            this.paginationStack.hPreviousBtn.IsVisible = false;
                        }
                        if (totalPage > 1)
                        {
                            this.paginationStack.hNextBtn.IsVisible = true;
                        }
                        else
                        {
                            this.paginationStack.hNextBtn.IsVisible = false;
                        }

                        if (pageNo >= totalPage)
                        {
                            this.paginationStack.hNextBtn.IsVisible = false;
                        }
                        // count is the row's position on this page. It is used as the shared id
                        // that pairs each button with its label in Button_Clicked.
                        int count = 0;
                        foreach (var clinic in clinicList)
                        {
                            var outerGridLayout = new Grid {
                                ColumnSpacing = 0,
                                RowSpacing = 0,
                                ColumnDefinitions = {
                                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }, 
                                },
                            };
                            string clinicphone = "";
                            string fullclinicaddress = "";
                            var clinicNameLabel = new Label {
                                Text = "",
                                Margin = new Thickness(10,0,10,0),
                                TextColor = Color.Black,
                            };
                            var clinicPhoneLabel = new Label {
                                Text = "",
                                Margin = new Thickness(10,0,10,0),
                                TextColor = Color.Black,
                            };
                            var clinicAddressLabel = new Label {
                                Text = "",
                                Margin = new Thickness(10,0,10,0),
                                TextColor = Color.Black,
                            };
                            var innerStack = new StackLayout {
                                Margin = new Thickness(0,5,0,5),
                                Padding = 0,
                                Orientation = StackOrientation.Vertical,
                            };

                            clinicNameLabel.Text = clinic.clinicname;
                            innerStack.Children.Add(clinicNameLabel); 
                            // The phone row is added only when the phone text is not empty.
                            // Tapping it dials the number with spaces and dashes removed, so
                            // "03-1234 5678" opens "tel:0312345678".
                            if (clinic.clinicphone != "") {
                                clinicphone = clinic.clinicphone;
                                clinicPhoneLabel.Text = clinicphone;

                                clinicPhoneLabel.GestureRecognizers.Add(new TapGestureRecognizer
                                {
                                    Command = new Command(() =>
                                    {
                                        if (Device.RuntimePlatform == Device.Android)
                                        {
                                            Device.OpenUri(new Uri("tel:" + clinicphone
                                                                                .Replace(" ", "")
                                                                                .Replace("-", "")));
                                        }
                                        else
                                        {
                                            Device.OpenUri(new Uri("tel:" + clinicphone
                                                                                .Replace(" ", "")
                                                                                .Replace("-", "")));
                                        }

                                    })
                                });

                                innerStack.Children.Add(clinicPhoneLabel);  
                            }
                            
                            // The address row shows the address, postcode with city, and state
                            // with country on three lines. It is added only when the address is
                            // not empty.
                            if (clinic.address != "") {
                                fullclinicaddress = clinic.address + Environment.NewLine + clinic.postcode + " " + clinic.city + Environment.NewLine +  clinic.state + " " + clinic.country;
                                clinicAddressLabel.Text = fullclinicaddress;
                                // The map query puts the clinic name before the full address.
                                string searchclinicaddress = clinic.clinicname + " " + fullclinicaddress; 
                                clinicAddressLabel.GestureRecognizers.Add(new TapGestureRecognizer
                                {
                                    Command = new Command(() => {
                                        // On Android, the query is percent-escaped into a geo URI.
                                        // On other platforms, it goes to the Apple Maps URL with
                                        // spaces and new lines replaced by "+".
                                        if (Device.RuntimePlatform == Device.Android)
                                        {
                                            Device.OpenUri(new Uri("geo:0,0?q=" + Uri.EscapeDataString(searchclinicaddress)));
                                        }
                                        else
                                        {
                                            Device.OpenUri(new Uri("http://maps.apple.com/maps?q="+searchclinicaddress.Replace(" ","+").Replace(Environment.NewLine,"+")));
                                        }
                                    })
                                });

                                innerStack.Children.Add(clinicAddressLabel); 
                            }       

                            var separator = new BoxView { HeightRequest = 1, WidthRequest = 360, Color = main.separatorColor };
                            outerGridLayout.Children.Add(innerStack, 0, 0);
                            // In viewType 2, the clinic's data is kept in a ClinicLabelWId that is
                            // stored only in lblList and never added to the layout. A transparent
                            // button is placed in the same grid cell as the row so that a tap
                            // anywhere on the row selects it.
                            if (viewType == 2) {
                                var clinicidlabel = new ClinicLabelWId {
                                    TextColor = Color.Black,
                                    Margin = new Thickness(10,5,10,5),
                                    FontSize = 14,
                                    HorizontalOptions = LayoutOptions.Start,
                                    VerticalOptions = LayoutOptions.Center,
                                    id = count, 
                                    clinicid = clinic.clinicid,
                                    clinicname = clinic.clinicname,
                                    address = clinic.address,
                                    cliniccode = clinic.cliniccode,
                                    clinicphone = clinic.clinicphone,
                                };
                                var confirmbutton = new ButtonWId {
                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                    VerticalOptions = LayoutOptions.FillAndExpand,
                                    HeightRequest = 70,
                                    WidthRequest = 360,
                                    BackgroundColor = Color.Transparent,
                                    id = count,
                                };
                                confirmbutton.Clicked += Button_Clicked;
                                outerGridLayout.Children.Add(confirmbutton, 0, 0);
                                this.lblList.Add(clinicidlabel);
                                this.btnList.Add(confirmbutton);
                            }
                            
                            listStack.Children.Add(outerGridLayout);
                            listStack.Children.Add(separator);
                            count += 1;
                        }
                        // Scrolls back to the top so a new page starts at its first row.
                        await this.scrollView.ScrollToAsync(listStack, ScrollToPosition.Start, true);
                    }
                    else {
                        await DisplayAlert("Error!", "Can't find any clinics based on your criteria. Please try again!", "OK");
                    }
                }
                catch (Exception ex)
                {
                    string str = "";
                    ExceptionExtensions.GetOriginalException(ex, ref str);
                    await DisplayAlert("Error!", str + Environment.NewLine + "Please try again!", "OK");
                }
            }
        }

        /// <summary>
        /// Finds the button in btnList with the tapped button's id, then the label in lblList with
        /// that same id. It copies that label's clinic id, name and code into main and returns to
        /// the previous page.
        /// </summary>
        private async void Button_Clicked(object sender, EventArgs e)
        {
            var btn = (ButtonWId) sender;

            foreach (var btn1 in this.btnList)
            {
                // Ids are compared as strings, so button id 2 matches label id 2. If nothing
                // matches, the values in main stay unchanged but the page still pops.
                if (btn1.id.ToString().Equals(btn.id.ToString()))
                {
                    foreach (var lbl1 in this.lblList)
                    {
                        if (lbl1.id.ToString().Equals(btn1.id.ToString()))
                        {
                            main.panelclinicid = lbl1.clinicid;
                            main.panelclinicname = lbl1.clinicname;
                            main.panelcliniccode = lbl1.cliniccode;
                        }
                    }
                }
            }
            this.LeftPanel.Opacity = 0;
            await Navigation.PopAsync();
        }

        /// <summary>
        /// Returns the first run of five or more digits in input, so "Unit 7, 50450 City" gives
        /// "50450". It returns an empty string when no such run exists.
        /// </summary>
        private string FindPostCode(string input)
        {
            Regex regex = new Regex(@"([0-9]{5,})");
            Match match = regex.Match(input);

            if (match.Success)
            {
                return match.Groups[1].Value;
            }
            return string.Empty;
        }

        /// <summary>
        /// After a Yes, deletes the stored token and profile rows, sends a signed "logout" request,
        /// reports the result, and replaces the main page with a fresh LoginPage.
        /// </summary>
        async void OnLogoutButtonClicked(object sender, EventArgs e)
        {
            bool answer = await this.DisplayAlert("Logout", "Do you want to logout?", "Yes", "No");
            if (answer)
            {
                App.IsUserLoggedIn = false;
                SQLiteConnection dbConnection = DependencyService.Get<SQLiteInterface>().GetConnection();
                // CreateTable makes sure the table exists before it is queried. Only the first
                // Token row is deleted.
                dbConnection.CreateTable<Token>();
                var token = dbConnection.Table<Token>().FirstOrDefault();
                if (token != null)
                    dbConnection.Delete(token);
                
                // The local token and profile rows are deleted before the server request, so they
                // are gone even if the request later throws.
                SQLiteConnection dbConnection1 = DependencyService.Get<SQLiteInterface>().GetConnection();
                dbConnection1.CreateTable<UserProfile>();
                var profile = dbConnection1.Table<UserProfile>().FirstOrDefault();
                if (profile != null) { 
                dbConnection1.Delete(profile);
                }

                //Set parameter
                var param = new Parameter();
                param.action_name = "logout";
                param.tokenid = App.token;
                param.access_key_id = main.access_key_id;
                param.timestamp = DateTime.Now.ToString();
                param.signature = Encode.GenerateHash(param.tokenid + param.action_name + param.timestamp + param.access_key_id, main.secretkey + App.token);
                var gtr = new GETWebRequest();
                try
                {
                    var resultDict = gtr.sendRequest(param);
                    var isSucceed = false;
                    foreach(var pair in resultDict)
                    {
                        // Logout counts as successful when the "status" value contains "success".
                        if (pair.Key.ToString().Equals("status") && pair.Value.ToString().Contains("success"))
                        {
                            isSucceed = true;
                        }
                    }
                    if (isSucceed){
                       await DisplayAlert("Success", "Logout successful!", "OK");
                    }
                    else {
                       await DisplayAlert("Error", "Logout unsuccessful!", "OK");
                    }
                    // App.token is cleared only after the logout signature has been built from it
                    // above.
                    App.token = null;
                    // Replacing MainPage swaps in a new navigation stack that starts at the login
                    // page.
                    App.Current.MainPage = new NavigationPage(new LoginPage())
                    {
                        BarBackgroundColor = main.darkGreyColor,
                        BarTextColor = Color.White
                    };

                    await Navigation.PopToRootAsync();
                }
                catch (Exception ex)
                {
                    string str = "";
                    ExceptionExtensions.GetOriginalException(ex, ref str);
                    await DisplayAlert("Error!", str + Environment.NewLine + "Please try again!", "OK");
                }
            }
        }

        /// <summary>
        /// Works like the header's back icon: hides the side panel and returns to the previous page
        /// without selecting a clinic.
        /// </summary>
        private async void CancelButton_Clicked(object sender, EventArgs e)
        {
            this.LeftPanel.Opacity = 0;
            await Navigation.PopAsync();
        }

    }
}
