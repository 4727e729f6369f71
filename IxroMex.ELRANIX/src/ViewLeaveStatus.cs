/*
 * Shows leave applications filtered by year, status and leave type, fetched from the server with
 * the signed leave.view_leave_status action. The constructor fills the pickers, using the leave
 * types passed in for the type picker. It lays out header, filters, a scrollable results stack, a
 * search button and a footer in one grid, and wires the side-panel and back taps. OnAppearing and
 * both search controls call SearchLeave, which clears the results, checks the pickers, sends the
 * request through the shared gtr and param fields, and renders each returned record newest first.
 * The profile and logout handlers build their own signed requests the same way.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using FreshEssentials;
using Newtonsoft.Json;
using ScnSideMenu.Forms;
using Xamarin.Forms;

namespace IxroMex.ELRANIX {
    public class ViewLeaveStatus : SideBarPage {
        /// <summary>
        /// Shared by every SearchLeave call; the profile and logout handlers create their own local
        /// instance instead.
        /// </summary>
        GETWebRequest gtr = new GETWebRequest();
        /// <summary>
        /// Reused by each search: action, token, timestamp, signature and input are all overwritten
        /// before every send, so no value from an earlier search survives.
        /// </summary>
        Parameter param = new Parameter();
        int zyear;
        /// <summary>
        /// The leave types given to the constructor; they fill the type picker and let SearchLeave
        /// turn a chosen description back into its leavetypecode.
        /// </summary>
        List<CLeave> cleave { get; set; }
        public Picker statusPicker { get; set; }
        public Picker yearPicker { get; set; }
        public Picker typePicker { get; set; }
        ActivityIndicator indicator { get; set; }
        public Button helpButton { get; set; }
        Image bAnnouncement, bProfile, bSearch, bCalendar;
        /// <summary>
        /// Points at the results StackLayout inside the ScrollView; SearchLeave empties it first
        /// and then appends one block per record.
        /// </summary>
        StackLayout layout { get; set; }
        /// <summary>
        /// Maps each status text shown in the picker to the number sent as the "status" input, e.g.
        /// "Rejected" becomes 4 and "All" becomes 0.
        /// </summary>
        Dictionary<string, int> statusType = new Dictionary<string, int>() { { "All", 0 }, { "Draft", 1 }, { "Pending", 2 }, { "Approved", 3 }, { "Rejected", 4 }, { "Cancelled", 5 } };
        public SideBarPanel sideBar { get; set; }

        /// <summary>
        /// Builds the whole page from c, the leave types available for filtering. The defaults are
        /// the current year, leave type "All" and the third status entry. No request is sent here;
        /// the first search runs when the page appears.
        /// </summary>
        public ViewLeaveStatus(List<CLeave> c)
            : base(PanelSetEnum.psLeftRight) {
            Title = main.pageTitle;
            if (Device.RuntimePlatform == "iOS") {
                NavigationPage.SetBackButtonTitle(this, "Back");
            }
            // The platform bar is hidden; the HeaderStack in the grid supplies the title, the
            // side-menu icon and the back tap.
            NavigationPage.SetHasNavigationBar(this, false);
            zyear = DateTime.Now.Year;
            cleave = c;
            BackgroundColor = Color.White;

            var sep = new BoxView { HeightRequest = 1, WidthRequest = 360, Color = main.separatorColor };

            var lYear = new Label {
                Text = "Year",
                TextColor = Color.Black,
                FontSize = 12
            };
            lYear.Margin = new Thickness(10, 0, 0, 0);

            yearPicker = new Picker {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                StyleId = "centrePicker",
                TextColor = main.inputTextColor,
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(10, 0, 10, 0),
                HeightRequest = 100
            };
            // Adds eleven years, from five before to five after the current one.
            for (var i = DateTime.Now.Year - 5; i <= DateTime.Now.Year + 5; i++) {
                yearPicker.Items.Add(i.ToString());
            }
            // Index 5 is the sixth of the eleven entries, which is the current year.
            yearPicker.SelectedIndex = 5;

            AdvancedFrame l1 = new AdvancedFrame {
                OutlineColor = main.outlineColor,
                BackgroundColor = main.textBoxColor,
                Corners = FreshEssentials.RoundedCorners.all,
                CornerRadius = 5,
                Margin = new Thickness(10, 10, 0, 0),
                HeightRequest = 40,
                WidthRequest = 100,
                Content = yearPicker
            };


            Label lType = new Label { Text = "Leave Type", TextColor = Color.Black, FontSize = 12 };
            lType.Margin = new Thickness(10, 0, 0, 0);

            typePicker = new Picker { TextColor = main.inputTextColor, VerticalOptions = LayoutOptions.Center, BackgroundColor = Color.Transparent, HorizontalOptions = LayoutOptions.FillAndExpand, Margin = new Thickness(10, 0, 10, 0), HeightRequest = 100, StyleId = "centrePicker" };
            // Types are listed alphabetically by mobiledescription. Only entries with
            // accesscontrol 0 are kept, and their gender must be 0 or equal App.gender. When
            // stafftypelist is non-empty it must also contain App.stafftype as text. An empty
            // stafftypelist adds the type once. A list that holds the user's staff type twice adds
            // the same description twice.
            var c1 = c.OrderBy(r => r.mobiledescription).ToList();
            int totalround = 0;
            // "All" is the first item, so index 0 always means no type filter, and SearchLeave
            // sends an empty leavetype for it.
            typePicker.Items.Add("All");
            totalround++;
            foreach (CLeave cl in c1) {
                if (cl.accesscontrol == 0) {
                    if (cl.gender == 0 ||cl.gender == App.gender) {
                        if (cl.stafftypelist.Count > 0) {
                            for(int y = 0; y < cl.stafftypelist.Count; y++) {
                                if(cl.stafftypelist[y] == App.stafftype.ToString()) {
                                    typePicker.Items.Add(cl.mobiledescription.ToString());
                                }
                            }
                        } else {
                            typePicker.Items.Add(cl.mobiledescription.ToString());
                        }
                        totalround++;
                    }
                }
            }
            typePicker.SelectedIndex = 0;

            AdvancedFrame l2 = new AdvancedFrame {
                OutlineColor = main.outlineColor,
                BackgroundColor = main.textBoxColor,
                Corners = FreshEssentials.RoundedCorners.all,
                CornerRadius = 5,
                Margin = new Thickness(10, 0, 10, 0),
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = typePicker
            };

            typePicker.SelectedIndex = 0;

            Button bHelp = new Button {
                TextColor = Color.White,
                FontSize = 12,
                BorderRadius = 0
            };

            bHelp.HeightRequest = 40;
            bHelp.WidthRequest = 30;
            bHelp.BackgroundColor = Color.Transparent;
            bHelp.BorderColor = Color.Transparent;
            bHelp.Image = "help.png";
            bHelp.VerticalOptions = LayoutOptions.Center;
            bHelp.HorizontalOptions = LayoutOptions.Center;
            helpButton = bHelp;
            // The help icon opens the leave type legend page.
            bHelp.Clicked += HelpButton_Clicked;

            Image bSubmit = new Image { Aspect = Aspect.AspectFill };
            bSubmit.HorizontalOptions = LayoutOptions.End;
            bSubmit.VerticalOptions = LayoutOptions.Center;
            bSubmit.Margin = new Thickness(0, 10, 10, 10);
            bSubmit.Source = ImageSource.FromFile(main.searchImage);
            bSubmit.HeightRequest = 20;
            bSubmit.WidthRequest = 20;
            var tg7 = new TapGestureRecognizer();
            // Tapping the search icon runs the same search as the Search button, so an empty
            // result also shows the no-records alert.
            tg7.Tapped += async (s, e) => {
                SubmitButton_Clicked(s, e);
            };
            bSubmit.GestureRecognizers.Add(tg7);

            Label lab2 = new Label { Text = "Status", TextColor = Color.Black, FontSize = 12 };
            lab2.Margin = new Thickness(10, 0, 0, 0);

            statusPicker = new Picker { TextColor = main.inputTextColor, VerticalOptions = LayoutOptions.Center, BackgroundColor = Color.Transparent, HorizontalOptions = LayoutOptions.FillAndExpand, Margin = new Thickness(10, 0, 10, 0), HeightRequest = 100, StyleId = "centrePicker" };
            // The picker items come from statusType's keys. SearchLeave looks the selected text up
            // in the same dictionary, so each item must stay a key there.
            foreach (var type in statusType.Keys) {
                statusPicker.Items.Add(type);
            }

            AdvancedFrame l3 = new AdvancedFrame {
                OutlineColor = main.outlineColor,
                BackgroundColor = main.textBoxColor,
                Corners = FreshEssentials.RoundedCorners.all,
                CornerRadius = 5,
                Margin = new Thickness(0, 10, 10, 0),
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = statusPicker
            };
            // Starts the status filter on the third key taken from statusType.
            statusPicker.SelectedIndex = 2;

            // The year and status pickers share one row; the leave type picker gets its own row
            // below them.
            StackLayout search2 = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { l1, l3 } };

            Button submitButton = new Button { BackgroundColor = main.buttonOrangeColor, Text = "Search".ToUpper(), TextColor = Color.White, VerticalOptions = LayoutOptions.End, HeightRequest = main.buttonHeight, WidthRequest = main.menu_image_width * 3, Margin = new Thickness(10, 10, 10, 10) };
            submitButton.Clicked += SubmitButton_Clicked;

            Label lcancel = new Label { Text = "Cancel", TextColor = main.headerBarColor };
            lcancel.HorizontalOptions = LayoutOptions.Center;
            lcancel.VerticalOptions = LayoutOptions.Center;
            lcancel.HorizontalTextAlignment = TextAlignment.Center;
            lcancel.VerticalTextAlignment = TextAlignment.Center;
            var tg8 = new TapGestureRecognizer();
            // The Cancel label closes this page through CancelButton_Clicked. It is not added to
            // any layout here.
            tg8.Tapped += async (s, e) => {
                CancelButton_Clicked(s, e);
            };
            lcancel.GestureRecognizers.Add(tg8);

            StackLayout submitStack = new StackLayout { BackgroundColor = Color.White, Children = { submitButton }, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, Margin = new Thickness(0, 0, 0, 0) };



            // The side panel opens by swipe from the left edge or by tapping the header's
            // side-menu icon, which flips IsShowLeftPanel each time.
            LeftSwipeSize = 10;
            TransparentSize = new Thickness(50, 0, 50, 20);
            var tapSideGestureRecognizer = new TapGestureRecognizer();
            tapSideGestureRecognizer.Tapped += (s, e) => {
                IsShowLeftPanel = !IsShowLeftPanel;
            };

            HeaderStack headerStack = new HeaderStack((int)MenuEnum.PageInner, false);
            headerStack.hSideMenu.GestureRecognizers.Add(tapSideGestureRecognizer);
            headerStack.headerTitle.Text = "View Leave Status".ToUpper();

            StackLayout typeRow = new StackLayout {
                Orientation = StackOrientation.Horizontal,
                Children = {
                    l2
                },
            };

            // Filter area: year and status row, type label, type row, then a separator above the
            // results.
            StackLayout searchStack = new StackLayout {
                VerticalOptions = LayoutOptions.StartAndExpand,
                Children = {
                search2, lType, typeRow, sep
            },
            };

            StackLayout resultsStack = new StackLayout {
                VerticalOptions = LayoutOptions.StartAndExpand,
            };
            layout = resultsStack;

            ScrollView resultsScroll = new ScrollView {
                Padding = new Thickness(0, 10, 0, 0),
                Content = resultsStack
            };

            FooterStack footerStack = new FooterStack();
            if (Device.RuntimePlatform == "iOS") {
                footerStack.Padding = new Thickness(0, 0, 0, 30);
            }

            // The rows, in order, are a fixed header, the auto-sized filters, the star-sized
            // results that take the remaining height, a 60-unit search button row and the footer.
            // iOS adds a top bar row first and uses main.FooterHeight for the footer.
            Grid sg = new Grid { ColumnSpacing = 0, RowSpacing = 0, VerticalOptions = LayoutOptions.FillAndExpand };
            if (Device.RuntimePlatform == "iOS") {
                sg.RowDefinitions.Add(new RowDefinition { Height = new GridLength(main.TopBarHeight, GridUnitType.Absolute) });
            }
            sg.RowDefinitions.Add(new RowDefinition { Height = new GridLength(main.headerfooterBarHeight, GridUnitType.Absolute) });
            sg.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            sg.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            sg.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60, GridUnitType.Absolute) });
            if (Device.RuntimePlatform == "iOS") {
                sg.RowDefinitions.Add(new RowDefinition { Height = new GridLength(main.FooterHeight, GridUnitType.Absolute) });
            } else {
                sg.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) });
            }

            // On iOS every child sits one row lower because row 0 holds the TopBarStack; the two
            // branches must stay in step with the row definitions above.
            if (Device.RuntimePlatform == "iOS") {
                sg.Children.Add(new TopBarStack(), 0, 0);
                sg.Children.Add(headerStack, 0, 1);
                sg.Children.Add(searchStack, 0, 2);
                sg.Children.Add(resultsScroll, 0, 3);
                sg.Children.Add(submitStack, 0, 4);
                sg.Children.Add(footerStack, 0, 5);
            } else {
                sg.Children.Add(headerStack, 0, 0);
                sg.Children.Add(searchStack, 0, 1);
                sg.Children.Add(resultsScroll, 0, 2);
                sg.Children.Add(submitStack, 0, 3);
                sg.Children.Add(footerStack, 0, 4);
            }


            sideBar = new SideBarPanel(main.headerfooterBarHeight);



            var sideTapGestureRecognizer = new TapGestureRecognizer();
            // Tapping the side bar's header closes the panel.
            sideTapGestureRecognizer.Tapped += new System.EventHandler(delegate (object sender, EventArgs e) {
                ClosePanel();
            });
            sideBar.headerMenu.GestureRecognizers.Add(sideTapGestureRecognizer);

            var backTapGestureRecognizer = new TapGestureRecognizer();
            // The panel is hidden before the page is popped; OnAppearing makes it visible again
            // when a page shows.
            backTapGestureRecognizer.Tapped += async (s, e) => {
                LeftPanel.Opacity = 0;
                await Navigation.PopAsync();
            };
            headerStack.hBackMenu.GestureRecognizers.Add(backTapGestureRecognizer);


            sideBar.BackgroundColor = main.sideMenuBgColor;

            // The panel stays invisible while the page is built and only becomes visible in
            // OnAppearing.
            LeftPanel.Opacity = 0;
            SpeedAnimatePanel = 200;
            LeftPanel.Content = sideBar;
            ContentLayout.Children.Add(sg);
        }

        /// <summary>
        /// Runs on every appearance, including a return from a pushed page such as the legend, so
        /// results are refetched each time. The false argument suppresses the no-records alert on
        /// these automatic loads.
        /// </summary>
        protected async override void OnAppearing() {
            base.OnAppearing();
            LeftPanel.Opacity = 1;
            SearchLeave(false);
        }

        /// <summary>
        /// Fetches the profile with the personnel.view_profile action, fills blank fields with
        /// display defaults and opens the Profile page. Any failure, including a missing "results"
        /// or "object" key, ends in the error alert.
        /// </summary>
        async void OnProfileButtonClicked(object sender, EventArgs e) {
            GETWebRequest gtr = new GETWebRequest();
            Parameter param = new Parameter();
            int year = DateTime.Now.Year;
            param.action_name = "personnel.view_profile";
            param.tokenid = App.token;
            param.access_key_id = main.access_key_id;
            param.timestamp = DateTime.Now.ToString();
            // The signature is computed over the token, action name, timestamp and access key as
            // set above, using main.secretkey joined with the token as the second argument. Those
            // fields must not change after this line.
            param.signature = Encode.GenerateHash(param.tokenid + param.action_name + param.timestamp + param.access_key_id, main.secretkey + App.token);
            Dictionary<string, object> input = new Dictionary<string, object>();
            param.input = input;
            try {
                //Invoke Web API
                Dictionary<string, object> response = gtr.sendRequest(param);
                // "results" arrives as JSON text. It is parsed to a dictionary whose "object"
                // entry holds the profile JSON.
                Dictionary<string, object> results = JsonConvert.DeserializeObject<Dictionary<string, object>>(response["results"].ToString());
                object obj = results["object"];
                CProfile profile = JsonConvert.DeserializeObject<CProfile>(obj.ToString());

                HRHelper.printMsg(obj.ToString());

                // With no photo URL, a default picture is chosen by gender: 1 gets the male image,
                // and any other value gets the female image and description. Otherwise the
                // relative URL is prefixed with main.photourl.
                if (profile.photourl == "") {
                    if (profile.gender == 1) {
                        profile.genderdesc = "Male";
                        profile.photourl = "profilepic.png";
                    }
                    else {
                        profile.genderdesc = "Female";
                        profile.photourl = "profilefemale.png";
                    }
                }
                else {
                    profile.photourl = main.photourl + profile.photourl;
                }

                // Only empty strings become "-"; a null field is left as it is.
                if (profile.homephone == "") {
                    profile.homephone = "-";
                }

                if (profile.handphone == "") {
                    profile.handphone = "-";
                }

                if (profile.officephone == "") {
                    profile.officephone = "-";
                }

                if (profile.postcode == "") {
                    profile.postcode = "-";
                }

                if (profile.city == "") {
                    profile.city = "-";
                }

                if (profile.icold == "") {
                    profile.icold = "-";
                }

                // The three address lines are joined with no separator between them.
                profile.address = profile.address1 + profile.address2 + profile.address3;

                Profile p = new Profile(profile);
                await Navigation.PushAsync(p);
            }
            catch (Exception ex) {
                string errorMessage = "";
                // The extension fills errorMessage from the exception, and that text goes at the
                // top of the alert.
                ex.GetOriginalException(ref errorMessage);
                await DisplayAlert("Error!", errorMessage + Environment.NewLine + "Please try again!", "OK");
            }
        }

        async void HelpButton_Clicked(object sender, EventArgs e) {
            LeaveTypeLegend ltl = new LeaveTypeLegend();
            await Navigation.PushAsync(ltl);
        }

        /// <summary>
        /// Passes true so that a search returning no records tells the user, unlike the automatic
        /// load in OnAppearing.
        /// </summary>
        async void SubmitButton_Clicked(object sender, EventArgs e) {
            SearchLeave(true);
        }

        /// <summary>
        /// Clears the results, checks that all three pickers have a selection, and builds the input
        /// from them: leavetype, zyear and status. It then sends the request, converts each record
        /// to a CViewLeave, sorts the records by start date with the newest first, and appends a
        /// block for each. A failed check shows every problem in one alert and sends nothing.
        /// </summary>
        async void SearchLeave(bool showsearcherror) {
            // The results are cleared before the checks, so a failed check or a failed request
            // leaves the list empty rather than showing old results.
            layout.Children.Clear();
            List<string> errors = new List<string>();
            try {
                if (yearPicker.SelectedIndex == -1) {
                    errors.Add("No Year selected.");
                }
                if (statusPicker.SelectedIndex == -1) {
                    errors.Add("No Status selected.");
                }
                if (typePicker.SelectedIndex == -1) {
                    errors.Add("No Leave Type selected.");
                }
            }
            catch (Exception ae) {
                ae.ToString();
            }

            // Each message ends with a newline. With the year and status both unselected, the
            // alert reads "No Year selected." and "No Status selected." on separate lines.
            if (errors.Count >= 1) {
                string derror = "";
                foreach (string error in errors) {
                    derror = derror + error + Environment.NewLine;
                }
                await DisplayAlert("Invalid input(s).", derror, "OK");
            }
            else {
                var yt = yearPicker.Items[yearPicker.SelectedIndex];
                var st = statusPicker.Items[statusPicker.SelectedIndex];
                Dictionary<string, object> l = new Dictionary<string, object>();

                var ltype = typePicker.Items[typePicker.SelectedIndex];

                if (ltype == "All") {
                    l.Add("leavetype", "");
                }
                else {
                    // Finds the leavetypecode whose description matches the picked text.
                    // Descriptions must be unique, because a second match makes Dictionary.Add
                    // throw on the existing "leavetype" key.
                    foreach (CLeave leave in cleave) {
                        if (leave.mobiledescription.ToString() == ltype) {
                            l.Add("leavetype", leave.leavetypecode);
                        }
                    }
                }

                string ayear = "";
                // The check above already guarantees a selection here, so ayear is always the
                // picked year text.
                if (yearPicker.SelectedIndex != -1) {
                    ayear = yearPicker.Items[yearPicker.SelectedIndex].ToString();
                }
                l.Add("zyear", ayear);

                int astatus = 0;
                if (statusPicker.SelectedIndex != -1) {
                    // The picked text is looked up in statusType, e.g. "Pending" is sent as "2".
                    astatus = statusType[statusPicker.Items[statusPicker.SelectedIndex].ToString()];
                }
                l.Add("status", astatus.ToString());

                param.action_name = "leave.view_leave_status";
                param.tokenid = App.token;
                param.access_key_id = main.access_key_id;
                param.timestamp = DateTime.Now.ToString();
                param.signature = Encode.GenerateHash(param.tokenid + param.action_name + param.timestamp + param.access_key_id, main.secretkey + App.token);
                // The filters go in as the request input. The signature computed above does not
                // include them.
                param.input = l;
                int status = 0;
                Exception exception = null;
                try {
                    Dictionary<string, object> response = gtr.sendRequest(param);
                    object obj = "";
                    // If "results" is missing, the "error_msg" value goes through the same
                    // parsing. Text that is not a JSON object makes the deserialization throw, and
                    // if neither key exists the indexer throws. Both cases reach the catch below.
                    if (response.TryGetValue("results", out obj)) {
                        obj = response["results"];
                    }
                    else {
                        obj = response["error_msg"];
                    }
                    List<CLeave> lleave = new List<CLeave>();
                    HRHelper.printMsg(obj.ToString());
                    // The results are an object whose values are the leave records; the keys are
                    // ignored and each value is deserialized on its own.
                    response = JsonConvert.DeserializeObject<Dictionary<string, object>>(obj.ToString());
                    foreach (KeyValuePair<string, object> e in response) {
                        CLeave cl = JsonConvert.DeserializeObject<CLeave>(e.Value.ToString());

                        lleave.Add(cl);

                    }
                    HRHelper.printMsg(lleave.Count.ToString());
                    if (lleave.Count > 0) {
                        string start = "";
                        string end = "";
                        List<CViewLeave> cvleave = new List<CViewLeave>();
                        foreach (CLeave cl in lleave) {
                            CViewLeave cvl = new CViewLeave();
                            cvl.leavetypedesc = cl.leavetypedesc;
                            cvl.description = cl.description;

                            // A record with startdate1 takes its start and end from startdate1 and
                            // enddate1. Otherwise both dates come from halfdayleave, so a half day
                            // spans one day. Every date must match main.dateFormat exactly, or
                            // ParseExact throws. No block is added in that case, because this loop
                            // finishes before any rendering starts.
                            if (cl.startdate1 != "" && cl.startdate1 != null) {
                                cvl.stDate = DateTime.ParseExact(
                                (cl.startdate1), main.dateFormat, CultureInfo.InvariantCulture);
                                cvl.edDate = DateTime.ParseExact(
                                (cl.enddate1), main.dateFormat, CultureInfo.InvariantCulture);
                            }
                            else {
                                cvl.stDate = DateTime.ParseExact(
                                (cl.halfdayleave), main.dateFormat, CultureInfo.InvariantCulture);
                                cvl.edDate = DateTime.ParseExact(
                                (cl.halfdayleave), main.dateFormat, CultureInfo.InvariantCulture);
                            }
                            cvl.appstaffname = cl.appstaffname;
                            cvl.appcomment = cl.appcomment;
                            cvl.halfdayleave = cl.halfdayleave;
                            cvl.halfdaytype = cl.halfdaytype;
                            cvl.duration = cl.duration;
                            cvl.status = cl.status;
                            cvl.reason = cl.reason;
                            cvleave.Add(cvl);
                        }
                        HRHelper.printMsg(cvleave.Count.ToString());
                        // Newest first: a record starting in March is listed above one starting in
                        // January of the same year.
                        List<CViewLeave> cvlist = cvleave.OrderByDescending(r => r.stDate).ToList();
                        HRHelper.printMsg(cvleave.Count.ToString());
                        // id counts the position in the sorted list and is given to each record's
                        // cancel button.
                        int id = 0;
                        foreach (CViewLeave cvl in cvlist) {
                            Label ltypein = new Label {
                                Text = cvl.leavetypedesc.ToUpper(),
                                TextColor = Color.Black,
                                FontAttributes = FontAttributes.Bold
                            };
                            ltypein.Margin = new Thickness(20, 0, 20, 0);
                            ltypein.HorizontalTextAlignment = TextAlignment.Start;
                            ltypein.VerticalTextAlignment = TextAlignment.Center;

                            Label ldateto = new Label {
                                TextColor = Color.Black,
                            };
                            ldateto.Margin = new Thickness(20, 0, 20, 0);
                            ldateto.HorizontalTextAlignment = TextAlignment.Start;
                            ldateto.VerticalTextAlignment = TextAlignment.Center;

                            Label lduration = new Label {
                                TextColor = Color.Black
                            };
                            lduration.Margin = new Thickness(20, 0, 20, 0);
                            lduration.HorizontalTextAlignment = TextAlignment.Start;
                            lduration.VerticalTextAlignment = TextAlignment.Center;

                            // When halfdaytype is empty, "-" or null the end date is shown. Otherwise
                            // the start date is used, because a half day covers one day.
                            if (cvl.halfdaytype == "" || cvl.halfdaytype == "-" || cvl.halfdaytype == null) {
                                end = cvl.edDate.ToString("dd/MM/yyyy");
                            }
                            else {
                                end = cvl.stDate.ToString("dd/MM/yyyy");
                            }
                            // A full-day record shows "start - end" and the duration from the
                            // server followed by " days". A half-day record shows only the start
                            // date with the type in capitals, e.g. "dd/MM/yyyy (AM)", and a fixed
                            // duration of 0.5 days.
                            if (cvl.halfdaytype == "-" || cvl.halfdaytype == "" || cvl.halfdaytype == null) {
                                start = cvl.stDate.ToString("dd/MM/yyyy");
                                ldateto.Text = start + " - " + end;
                                string duration = "Duration: ";
                                duration = duration + cvl.duration + " days";
                                lduration.Text = duration;
                            }
                            else {
                                start = cvl.stDate.ToString("dd/MM/yyyy") + " (" + cvl.halfdaytype.ToUpper() + ")";
                                ldateto.Text = start;
                                lduration.Text = "Duration: 0.5 days";
                            }

                            Label lreason = new Label {
                                Text = "Reason: " + cvl.reason,
                                TextColor = Color.Black,
                            };
                            lreason.Margin = new Thickness(20, 0, 20, 0);
                            lreason.HorizontalTextAlignment = TextAlignment.Start;
                            lreason.VerticalTextAlignment = TextAlignment.Center;

                            Color sColor = new Color();
                            string sType = "";
                            // The status is compared as exact text. Pending shows the approver's
                            // name in the outline color, Approved is green and Rejected is red.
                            // Anything else, including a different capitalisation, is black.
                            if (cvl.status == "Pending") {
                                sColor = main.outlineColor;
                                sType = cvl.status + " with Approver " + cvl.appstaffname;
                            }
                            else {
                                sType = cvl.status;
                                if (cvl.status == "Approved") {
                                    sColor = Color.Green;
                                }
                                else if (cvl.status == "Rejected") {
                                    sColor = Color.Red;
                                }
                                else {
                                    sColor = Color.Black;
                                }
                            }

                            Label lstatus = new Label {
                                Text = sType,
                                TextColor = sColor
                            };
                            lstatus.Margin = new Thickness(20, 0, 20, 0);
                            lstatus.HorizontalTextAlignment = TextAlignment.Start;
                            lstatus.VerticalTextAlignment = TextAlignment.Center;

                            Label lappcomment = new Label {
                                Text = "Comment: " + cvl.appcomment,
                                TextColor = Color.Black
                            };
                            lappcomment.Margin = new Thickness(20, 0, 20, 0);
                            lappcomment.HorizontalTextAlignment = TextAlignment.Start;
                            lappcomment.VerticalTextAlignment = TextAlignment.Center;

                            var bSep3 = new BoxView { HeightRequest = 2, Color = main.separatorColor, VerticalOptions = LayoutOptions.End };

                            StackLayout sl = new StackLayout { Children = { ltypein, ldateto, lduration } };
                            // The reason and comment lines are added only when they are not empty
                            // strings. A null value is not equal to "", so it still adds a label
                            // that shows only its prefix.
                            if (cvl.reason != "") {
                                sl.Children.Add(lreason);
                            }
                            sl.Children.Add(lstatus);
                            if (cvl.appcomment != "") {
                                sl.Children.Add(lappcomment);
                            }

                            // The button carries id, the record's zero-based position in cvlist,
                            // and is wired to cancelLeave_Clicked.
                            var buttonLeave = new ButtonWId {
                                HorizontalOptions = LayoutOptions.CenterAndExpand,
                                VerticalOptions = LayoutOptions.CenterAndExpand,
                                Text = "Cancel".ToUpper(),
                                FontSize = 12,
                                BorderRadius = 10,
                                HeightRequest = 40,
                                WidthRequest = 100,
                                BackgroundColor = Color.Transparent,
                                BorderColor = main.redColor,
                                BorderWidth = 1,
                                TextColor = main.redColor,
                                Margin = new Thickness(0, 0, 5, 0),
                                id = id
                            };
                            buttonLeave.Clicked += cancelLeave_Clicked;

                            Grid grid = new Grid {
                                ColumnSpacing = 0,
                                RowSpacing = 0
                            };
                            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.5, GridUnitType.Star) });
                            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(.5, GridUnitType.Star) });

                            // Each record becomes its label stack followed by a separator line.
                            layout.Children.Add(sl);
                            layout.Children.Add(bSep3);

                            id = id + 1;
                        }
                    }
                    else {
                        // Only the no-records alert depends on showsearcherror; request errors are
                        // always shown.
                        if (showsearcherror == true) {
                            await DisplayAlert("Remark!", "Can't find any Leave record based on your criteria. Please try again!", "OK");
                        }
                    }

                }
                catch (Exception ex) {
                    exception = ex;
                    status = 1;
                }
                // Status and exception carry a failure out of the catch, and the alert is shown
                // after it.
                if (status == 1) {
                    string errorMessage = "";
                    exception.GetOriginalException(ref errorMessage);
                    await DisplayAlert("Error!", errorMessage + Environment.NewLine + "Please try again!", "OK");
                }
            }

        }

        /// <summary>
        /// After the user confirms, clears the local session and then sends the logout request. If
        /// that request throws, only the error alert is shown. The token and the current page are
        /// kept, but IsUserLoggedIn is already false and the stored rows are gone.
        /// </summary>
        async void OnLogoutButtonClicked(object sender, EventArgs e) {
            if (await DisplayAlert("Logout", "Do you want to logout?", "Yes", "No")) {
                App.IsUserLoggedIn = false;
                var conn = DependencyService.Get<SQLiteInterface>().GetConnection();
                // CreateTable makes sure the table exists before it is read. Only the first Token
                // row is deleted, and then the first UserProfile row.
                conn.CreateTable<Token>();
                var t = conn.Table<Token>().FirstOrDefault();
                if (t != null)
                    conn.Delete(t);

                var conn2 = DependencyService.Get<SQLiteInterface>().GetConnection();
                conn2.CreateTable<UserProfile>();
                var t1 = conn2.Table<UserProfile>().FirstOrDefault();
                if (t1 != null) {
                    conn2.Delete(t1);
                }

                Parameter param = new Parameter();
                param.action_name = "logout";
                param.tokenid = App.token;
                param.access_key_id = main.access_key_id;
                param.timestamp = DateTime.Now.ToString();
                // Signed the same way as the other requests, but no input is set.
                param.signature = Encode.GenerateHash(param.tokenid + param.action_name + param.timestamp + param.access_key_id, main.secretkey + App.token);
                GETWebRequest gtr = new GETWebRequest();

                try {
                    Dictionary<string, object> response = gtr.sendRequest(param);
                    bool success = false;
                    foreach (KeyValuePair<string, object> item in response) {
                        // Logout counts as successful when the "status" value contains "success".
                        if (item.Key.ToString().Equals("status") && item.Value.ToString().Contains("success")) {
                            success = true;
                        }
                    }
                    if (success) {
                        await DisplayAlert("Success", "Logout successful!", "OK");
                    }
                    else {
                        await DisplayAlert("Error", "Logout unsuccessful!", "OK");
                    }
                    // The token is cleared and the login page becomes the root even when the
                    // server reports failure. The success flag only changes the alert text.
                    App.token = null;
                    Application.Current.MainPage = new NavigationPage(new LoginPage()) { BarBackgroundColor = main.darkGreyColor, BarTextColor = Color.White };
                    await Navigation.PopToRootAsync();
                }
                catch (Exception ex) {
                    string errorMessage = "";
                    ex.GetOriginalException(ref errorMessage);
                    await DisplayAlert("Error!", errorMessage + Environment.NewLine + "Please try again!", "OK");
                }
            }
        }

        /// <summary>
        /// Hides the side panel before leaving, as the header back tap does.
        /// </summary>
        async void CancelButton_Clicked(object sender, EventArgs e) {
            LeftPanel.Opacity = 0;
            await Navigation.PopAsync();
        }

        async void cancelLeave_Clicked(object sender, EventArgs e) {
        }
    }
}
