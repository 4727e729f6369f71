/*
 * Builds a leave calendar page that shows leave, training and public-holiday entries for one month
 * in a Syncfusion month view with inline event lists, plus a colour legend, header, footer and
 * slide-in side menu. When the page appears, and again whenever the user pages to another month,
 * it signs a dashboard.view_calendar request with the session token and sends it through
 * GETWebRequest. It then splits the JSON reply into three typed lists, turns each usable row into
 * a CalendarInlineEvent in the shared collection, and binds that collection as the calendar's
 * DataSource. Both loaders clear that one collection first, so only the most recently loaded month
 * is held. Separate handlers open the signed-in user's profile, and log out by wiping local SQLite
 * rows, notifying the server and swapping the root page to the login screen.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using SQLite;
using ScnSideMenu.Forms;
using Syncfusion.SfCalendar.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxroMex.ELRANIX
{
    /// <summary>
    /// Derives from SideBarPage built with left and right panels. All the UI is assembled once in
    /// the constructor and added to ContentLayout, while event data arrives later through
    /// OnAppearing and Handle_MonthChanged.
    /// </summary>
    public class ViewDashboardCalendar : SideBarPage
    {
        /// <summary>
        /// The calendar control. The tap, selection and month-change handlers replace it with the
        /// calendar that raised the event, so later DataSource writes go to whichever instance last
        /// reported.
        /// </summary>
        Syncfusion.SfCalendar.XForms.SfCalendar calendar { get; set; }
        ActivityIndicator indicator { get; set; }
        /// <summary>
        /// Request sender used by the profile handler; the calendar loaders and logout each create
        /// their own local GETWebRequest instead.
        /// </summary>
        GETWebRequest gtr;
        /// <summary>
        /// The single event list reused across loads. It is cleared before each fetch and assigned
        /// to calendar.DataSource once filled.
        /// </summary>
        CalendarEventCollection collection { get; set; }
        Image bAnnouncement { get; set; }
        Image bProfile { get; set; }
        Image bSearch { get; set; }
        Image bCalendar { get; set; }
        Entry myEditor { get; set; }
        /// <summary>
        /// Request parameters reused by OnProfileButtonClicked; each call overwrites every field it
        /// sets before sending.
        /// </summary>
        Parameter param;
        int zyear;
        /// <summary>
        /// Builds every view once: the calendar and its month settings, the colour legend, header,
        /// footer and side menu, laid out in a platform-dependent grid. No data is loaded here; the
        /// first fetch happens in OnAppearing.
        /// </summary>
        public ViewDashboardCalendar() : base(PanelSetEnum.psLeftRight)
        {
            gtr = new GETWebRequest();
            param = new Parameter();
            zyear = DateTime.Now.Year;

            Title = main.pageTitle;
            // On iOS this sets the back-button label for pages pushed from here. The navigation
            // bar itself is hidden on both platforms, and HeaderStack supplies the visible title
            // and back icon.
            if (Device.RuntimePlatform == "iOS")
            {
                NavigationPage.SetBackButtonTitle(this, "Back");
            }
            NavigationPage.SetHasNavigationBar(this, false);
            BackgroundColor = Color.White;
            // Month view with navigation buttons, so the user can page between months; each move
            // raises MonthChanged.
            calendar = new Syncfusion.SfCalendar.XForms.SfCalendar
            {
                ViewMode = Syncfusion.SfCalendar.XForms.ViewMode.MonthView,
                ShowNavigationButtons = true,
            };
            // Android gets a fixed header height of 60; other platforms keep the control's
            // default.
            if (Device.RuntimePlatform == "Android")
            {
                calendar.HeaderHeight = 60;
            }
            MonthLabelSettings monthLabelSettings = new MonthLabelSettings
            {
                DateFormat = "dd",
                DayLabelSize = 20,
                DayFormat = "EEE",
                DateLabelSize = 12,
            };
            MonthViewSettings monthViewSettings = new MonthViewSettings
            {
                TodayTextColor = main.separatorColor,
                HeaderBackgroundColor = main.separatorColor,
                HeaderTextColor = Color.White,
                BackgroundColor = Color.Transparent,
                InlineBackgroundColor = Color.FromHex("#E4E8ED"),
                WeekDayBackgroundColor = Color.FromHex("#F7F7F7"),
                MonthLabelSettings = monthLabelSettings,
            };

            calendar.MonthViewSettings = monthViewSettings;
            calendar.FirstDayofWeek = 0;
            calendar.TransitionMode = TransitionMode.Float;
            // Lets the month view show a day's appointments inline. On iOS that inline view is
            // built by Calendar_OnInlineLoaded; on other platforms the control's default inline
            // view is used.
            calendar.ShowInlineEvents = true;
            // Every month change triggers a fresh server fetch for the newly shown month.
            calendar.MonthChanged += Handle_MonthChanged;
            if (Device.RuntimePlatform == "iOS")
            {
                calendar.OnInlineLoaded += Calendar_OnInlineLoaded;
            }
            collection = new CalendarEventCollection();

            // Legend grid of five star columns with widths 1:3:0.3:1:3 out of 8.3, giving two
            // swatch-and-label pairs separated by a narrow spacer. For example, each label column
            // gets 3/8.3 of the width, about 36%.
            Grid legendLayout = new Grid()
            {
                ColumnSpacing = 0,
                RowSpacing = 0
            };
            legendLayout.ColumnDefinitions.Add(new ColumnDefinition()
            {
                Width = new GridLength(1, GridUnitType.Star)
            });
            legendLayout.ColumnDefinitions.Add(new ColumnDefinition()
            {
                Width = new GridLength(3, GridUnitType.Star)
            });
            legendLayout.ColumnDefinitions.Add(new ColumnDefinition()
            {
                Width = new GridLength(0.3, GridUnitType.Star)
            });
            legendLayout.ColumnDefinitions.Add(new ColumnDefinition()
            {
                Width = new GridLength(1, GridUnitType.Star)
            });
            legendLayout.ColumnDefinitions.Add(new ColumnDefinition()
            {
                Width = new GridLength(3, GridUnitType.Star)
            });

            // 4x4 colour swatches. They take the same main.*Clr values that the loaders assign to
            // events, so legend colours match event colours.
            var PendingLeave = new BoxView
            {
                HeightRequest = 4,
                WidthRequest = 4,
                BackgroundColor = main.leavePendingClr,
                Color = main.leavePendingClr
            };
            var ApprovedLeave = new BoxView
            {
                HeightRequest = 4,
                WidthRequest = 4,
                BackgroundColor = main.leaveApprovedClr,
                Color = main.leaveApprovedClr
            };
            var PendingTraining = new BoxView
            {
                HeightRequest = 4,
                WidthRequest = 4,
                BackgroundColor = main.trainingPendingClr,
                Color = main.trainingPendingClr
            };
            var ApprovedTraining = new BoxView
            {
                HeightRequest = 4,
                WidthRequest = 4,
                BackgroundColor = main.trainingApprovedClr,
                Color = main.trainingApprovedClr
            };
            var PublicHoliday = new BoxView
            {
                HeightRequest = 4,
                WidthRequest = 4,
                BackgroundColor = main.publicHolidayClr,
                Color = main.publicHolidayClr
            };
            var PendingLeaveDescription = new Label
            {
                Margin = new Thickness(10, 0, 0, 0),
                FontSize = 15,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Color.Black
            };
            var ApprovedLeaveDescription = new Label
            {
                Margin = new Thickness(10, 0, 0, 0),
                FontSize = 15,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Color.Black
            };
            var PendingTrainingDescription = new Label
            {
                Margin = new Thickness(10, 0, 0, 0),
                FontSize = 15,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Color.Black
            };
            var ApprovedTrainingDescription = new Label
            {
                Margin = new Thickness(10, 0, 0, 0),
                FontSize = 15,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Color.Black
            };
            var PublicHolidayDescription = new Label
            {
                Margin = new Thickness(10, 0, 0, 0),
                FontSize = 15,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Color.Black
            };
            // These two-letter codes match the prefixes the loaders put into event subjects, such
            // as AL and PL for leave and PH for holidays.
            PendingLeaveDescription.Text = "PL - Pending Leave";
            ApprovedLeaveDescription.Text = "AL - Approved Leave";
            PendingTrainingDescription.Text = "PT - Pending Training";
            ApprovedTrainingDescription.Text = "AT - Approved Training";
            PublicHolidayDescription.Text = "PH - Public Holiday";
            // Row 0 holds pending leave in columns 0–1 and approved leave in columns 3–4, with
            // column 2 as the spacer; row 1 holds public holiday in columns 0–1.
            legendLayout.Children.Add(PendingLeave, 0, 0);
            legendLayout.Children.Add(PendingLeaveDescription, 1, 0);
            legendLayout.Children.Add(ApprovedLeave, 3, 0);
            legendLayout.Children.Add(ApprovedLeaveDescription, 4, 0);
            legendLayout.Children.Add(PublicHoliday, 0, 1);
            legendLayout.Children.Add(PublicHolidayDescription, 1, 1);

            LeftSwipeSize = 10;
            TransparentSize = new Thickness(50, 0, 50, 20);

            // Tapping the header's side-menu icon toggles the left panel between open and closed.
            TapGestureRecognizer headerTap = new TapGestureRecognizer();
            headerTap.Tapped += (s, e) =>
            {
                this.IsShowLeftPanel = !IsShowLeftPanel;
            };

            HeaderStack header = new HeaderStack((int)MenuEnum.PageInner, false);
            header.hSideMenu.GestureRecognizers.Add(headerTap);
            header.headerTitle.Text = "Leave Calendar".ToUpper();

            StackLayout legendContent = new StackLayout
            {
                Children = { legendLayout }
            };

            StackLayout calendarContent = new StackLayout
            {
                Children = { calendar }
            };

            // Wrapping the calendar in a ScrollView lets its content scroll inside its grid row
            // when it is taller than the row.
            ScrollView content = new ScrollView
            {
                Content = calendarContent
            };

            FooterStack footer = new FooterStack();

            if (Device.RuntimePlatform == "iOS")
            {
                footer.Padding = new Thickness(0, 0, 0, 30);
            }

            Grid grid = new Grid()
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            // top bar
            if (Device.RuntimePlatform == "iOS")
            {
                // iOS gets an extra first row of main.TopBarHeight for a TopBarStack. That extra
                // row shifts every later child down one row index compared with Android.
                grid.RowDefinitions.Add(new RowDefinition()
                {
                    Height = new GridLength(main.TopBarHeight, GridUnitType.Absolute)
                });
            }
            grid.RowDefinitions.Add(new RowDefinition()
            {
                Height = new GridLength(main.headerfooterBarHeight, GridUnitType.Absolute)
            });
            // Legend and calendar share the remaining height 0.8:4, so the legend gets 0.8/4.8 ≈
            // 17% and the calendar ≈ 83%.
            grid.RowDefinitions.Add(new RowDefinition()
            {
                Height = new GridLength(0.8, GridUnitType.Star)
            });
            grid.RowDefinitions.Add(new RowDefinition()
            {
                Height = new GridLength(4, GridUnitType.Star)
            });
            if (Device.RuntimePlatform == "iOS")
            {
                grid.RowDefinitions.Add(new RowDefinition()
                {
                    Height = new GridLength(main.FooterHeight, GridUnitType.Absolute)
                });
            }
            else
            {
                grid.RowDefinitions.Add(new RowDefinition()
                {
                    Height = new GridLength(40, GridUnitType.Absolute)
                });
            }
            // These row indices must match the row definitions above: iOS uses rows 0–4 with the
            // top bar at 0, Android rows 0–3. Editing one without the other misplaces the views.
            if (Device.RuntimePlatform == "iOS")
            {
                grid.Children.Add(new TopBarStack(), 0, 0);
                grid.Children.Add(header, 0, 1);
                grid.Children.Add(legendContent, 0, 2);
                grid.Children.Add(content, 0, 3);
                grid.Children.Add(footer, 0, 4);
            }
            else
            {
                grid.Children.Add(header, 0, 0);
                grid.Children.Add(legendContent, 0, 1);
                grid.Children.Add(content, 0, 2);
                grid.Children.Add(footer, 0, 3);
            }

            // Side bar
            SideBarPanel sidebar = new SideBarPanel(main.headerfooterBarHeight);
            // Tapping the menu header inside the side panel closes the panel.
            TapGestureRecognizer hsidemenu = new TapGestureRecognizer();
            hsidemenu.Tapped += (s, e) =>
            {
                this.ClosePanel();
            };
            sidebar.headerMenu.GestureRecognizers.Add(hsidemenu);
            sidebar.BackgroundColor = main.sideMenuBgColor;
            // The left panel starts fully transparent; OnAppearing sets it back to opaque.
            LeftPanel.Opacity = 0.0;
            SpeedAnimatePanel = 200;
            LeftPanel.Content = sidebar;

            TapGestureRecognizer backTap = new TapGestureRecognizer();
            // Fades the side panel to transparent before popping this page off the navigation
            // stack.
            backTap.Tapped += async (s, e) =>
            {
                LeftPanel.Opacity = 0.0;
                await Navigation.PopAsync();
            };
            header.hBackMenu.GestureRecognizers.Add(backTap);

            // The assembled grid becomes the page body inside the base page's ContentLayout.
            ContentLayout.Children.Add(grid);
        }

        /// <summary>
        /// Fetches the signed-in user's profile with a personnel.view_profile request, fills in
        /// display defaults and pushes a Profile page built from it. Any failure on the way,
        /// including a key missing from the reply, is caught and shown as an alert.
        /// </summary>
        async void OnProfileButtonClicked(object sender, EventArgs e)
        {
            param.action_name = "personnel.view_profile";
            param.tokenid = App.token;
            param.access_key_id = main.access_key_id;
            // DateTime.Now.ToString() formats with the device's current culture, so the timestamp
            // text depends on device settings.
            param.timestamp = DateTime.Now.ToString();
            // The signature hashes token, action name, timestamp and access key in that order,
            // keyed with the secret key plus the token. Every request in this class builds it the
            // same way.
            param.signature = Encode.GenerateHash(param.tokenid + param.action_name + param.timestamp + param.access_key_id, main.secretkey + App.token);
            param.input = new Dictionary<string, object>() { };

            try
            {
                // sendRequest is not awaited; it returns the reply dictionary directly, so this
                // method does not yield while the request runs.
                var result = gtr.sendRequest(param);
                var jsonObject = result["results"].ToString();
                // The reply is unwrapped twice: results is turned back into text and parsed as a
                // dictionary, and that dictionary's object entry is parsed again into CProfile.
                var obj = JsonConvert.DeserializeObject<Dictionary<string, object>>(jsonObject)["object"];
                CProfile model = JsonConvert.DeserializeObject<CProfile>(obj.ToString());
                HRHelper.printMsg(obj.ToString());
                // An empty photourl selects a bundled image by gender: 1 gives Male and
                // profilepic.png, and any other value gives Female and profilefemale.png. A
                // non-empty value is appended to main.photourl.
                if (model.photourl == "")
                {
                    if (model.gender == 1)
                    {
                        model.genderdesc = "Male";
                        model.photourl = "profilepic.png";
                    }
                    else
                    {
                        model.genderdesc = "Female";
                        model.photourl = "profilefemale.png";
                    }
                }
                else
                {
                    model.photourl = main.photourl + model.photourl;
                }

                #region DISPLAY EMPTY DATA
                // Only exact empty strings become "-"; null values are left as they are.
                if (model.homephone == "")
                    model.homephone = "-";
                if (model.handphone == "")
                    model.handphone = "-";
                if (model.officephone == "")
                    model.officephone = "-";
                if (model.postcode == "")
                    model.postcode = "-";
                if (model.city == "")
                    model.city = "-";
                if (model.icold == "")
                    model.icold = "-";
                #endregion

                // The three address parts are joined in order with no separator between them.
                model.address = model.address1 + model.address2 + model.address3;
                Profile myPageProfile = new Profile(model);
                await Navigation.PushAsync(myPageProfile);
            }
            catch (Exception error)
            {
                string displayError = "";
                // GetOriginalException fills displayError through the ref argument, which starts
                // empty.
                ExceptionExtensions.GetOriginalException(error, ref displayError);
                await DisplayAlert("Error!", displayError + Environment.NewLine + "Please try again!", "OK");
            }
        }

        /// <summary>
        /// iOS-only inline view: builds a grey ListView with one 18-unit row per appointment and
        /// sets it as args.View. Its height is count × 18, so three appointments give 54 and every
        /// row fits without scrolling; zero appointments give height 0.
        /// </summary>
        void Calendar_OnInlineLoaded(object sender, InlineEventArgs args)
        {
            ListView listView = new ListView
            {
                BackgroundColor = Color.FromHex("d3d3d3"),
                HeightRequest = args.appointments.Count * 18,
                BindingContext = new ViewModelDashboard(),
                RowHeight = 18,
                SeparatorVisibility = SeparatorVisibility.None,
            };
            // Each appointment's Subject and Color are copied into a ViewModelDashboard. The
            // template below binds only Subject, so ColorInline does not change how a row is
            // drawn.
            var inlineViewCells = new ObservableCollection<ViewModelDashboard>();
            var count1 = args.appointments.Count;
            for (var i = 0; i < count1; i++)
            {
                inlineViewCells.Add(new ViewModelDashboard
                {
                    Subject = args.appointments[i].Subject,
                    ColorInline = args.appointments[i].Color,
                });
            }
            listView.ItemsSource = inlineViewCells;
            listView.ItemTemplate = new DataTemplate(() =>
            {
                var viewCell = new ViewCell();
                var subjectLabel = new Label { FontSize = 13, };
                if (Device.RuntimePlatform == "Android")
                {
                    subjectLabel.TextColor = Color.Black;
                }
                subjectLabel.SetBinding(Label.TextProperty, "Subject");
                subjectLabel.Margin = new Thickness(20, 0, 20, 0);
                subjectLabel.VerticalTextAlignment = TextAlignment.Center;
                viewCell.View = subjectLabel;
                return viewCell;
            });
            args.View = listView;
        }
        /// <summary>
        /// Shows the given text in an alert with a single OK button.
        /// </summary>
        public async void displayCLeave(string c)
        {
            await DisplayAlert("Bla", c, "OK");
        }
        /// <summary>
        /// Loads the current calendar month each time the page appears: it resets the event list,
        /// requests dashboard.view_calendar for today's month and year, and rebuilds events from
        /// the reply. Handle_MonthChanged runs the same steps for the month being shown, so any
        /// change to request building or event mapping has to be made in both.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            LeftPanel.Opacity = 1.0;
            collection.Clear();
            // This local param shadows the param field, so the profile handler's parameters are
            // left untouched; the local gtr below likewise shadows the field.
            Parameter param = new Parameter();
            Dictionary<string, object> parameter = new Dictionary<string, object>();
            param.action_name = "dashboard.view_calendar";
            param.tokenid = App.token;
            param.access_key_id = main.access_key_id;
            param.timestamp = DateTime.Now.ToString();
            param.signature = Encode.GenerateHash(param.tokenid + param.action_name + param.timestamp + param.access_key_id, main.secretkey + App.token);
            string tempMonth = "";
            // zmonth is always two digits: March gives "03" and November gives "11". zyear is the
            // four-digit year as text.
            if (DateTime.Now.Month < 10)
            {
                tempMonth = "0" + DateTime.Now.Month.ToString();
            }
            else
            {
                tempMonth = DateTime.Now.Month.ToString();
            }
            parameter.Add("zmonth", tempMonth);
            parameter.Add("zyear", DateTime.Now.Year.ToString());
            param.input = parameter;
            GETWebRequest gtr = new GETWebRequest();

            // These lists start empty, so a key missing from the reply just yields no events of
            // that kind.
            List<CDashboardCalendarLeave> ListDashboardCalendarLeave = new List<CDashboardCalendarLeave>();
            List<CDashboardCalendarTraining> ListDashboardCalendarTraining = new List<CDashboardCalendarTraining>();
            List<CDashboardCalendarPublicHoliday> ListDashboardCalendarPublicHoliday = new List<CDashboardCalendarPublicHoliday>();
            try
            {
                Dictionary<string, object> response = gtr.sendRequest(param);
                var jsonObject = new object();
                // When results is absent, the error_msg value is parsed in its place; if that is
                // not a JSON object, deserialization throws into the catch. If error_msg is also
                // missing, the indexer throws KeyNotFoundException into the same catch.
                if (response.TryGetValue("results", out jsonObject))
                {
                    jsonObject = response["results"];
                }
                else
                {
                    jsonObject = response["error_msg"];
                }
                HRHelper.printMsg(jsonObject.ToString());
                response = JsonConvert.DeserializeObject<Dictionary<string, object>>(jsonObject.ToString());

                // Keys other than the three lists are ignored. A list whose JSON does not fit its
                // class throws into the catch.
                foreach (KeyValuePair<string, object> item in response)
                {
                    if (item.Key.ToString() == "leavelist")
                    {
                        ListDashboardCalendarLeave = JsonConvert.DeserializeObject<List<CDashboardCalendarLeave>>(item.Value.ToString());
                    }
                    if (item.Key.ToString() == "traininglist")
                    {
                        ListDashboardCalendarTraining = JsonConvert.DeserializeObject<List<CDashboardCalendarTraining>>(item.Value.ToString());
                    }
                    if (item.Key.ToString() == "publicholidaylist")
                    {
                        ListDashboardCalendarPublicHoliday = JsonConvert.DeserializeObject<List<CDashboardCalendarPublicHoliday>>(item.Value.ToString());
                    }
                }
            }
            catch (Exception error)
            {
                string displayError = "";
                ExceptionExtensions.GetOriginalException(error, ref displayError);
                HRHelper.printMsg(displayError);
                // On any request or parse failure the method reports it and returns before
                // DataSource is assigned, so no events from this load are shown.
                await DisplayAlert("Error!", displayError + Environment.NewLine + "Please try again!", "OK");
                return;
            }

            // This mapping runs after the try block, so exceptions here are not handled by that
            // catch. One example is ParseExact throwing FormatException when a date does not match
            // main.dateFormat.
            if (ListDashboardCalendarLeave.Count > 0)
            {
                foreach (var item in ListDashboardCalendarLeave)
                {
                    // Rows with an empty start or end date are skipped. Only the date part of each
                    // parsed value is kept, so events start and end at midnight.
                    if (item.startdate != "" && item.enddate != "")
                    {
                        // Each date string is parsed with the invariant culture, once for each of
                        // Year, Month and Day.
                        var timeslot = new CalendarInlineEvent()
                        {
                            StartTime = new DateTime(DateTime.ParseExact(item.startdate, main.dateFormat, System.Globalization.CultureInfo.InvariantCulture).Year, DateTime.ParseExact(item.startdate, main.dateFormat, System.Globalization.CultureInfo.InvariantCulture).Month, DateTime.ParseExact(item.startdate, main.dateFormat, System.Globalization.CultureInfo.InvariantCulture).Day),
                            EndTime = new DateTime(DateTime.ParseExact(item.enddate, main.dateFormat, System.Globalization.CultureInfo.InvariantCulture).Year, DateTime.ParseExact(item.enddate, main.dateFormat, System.Globalization.CultureInfo.InvariantCulture).Month, DateTime.ParseExact(item.enddate, main.dateFormat, System.Globalization.CultureInfo.InvariantCulture).Day)
                        };
                        // Only AM or PM become the half-day suffix. Any other value leaves it
                        // empty, so a full-day subject ends with the space after the closing
                        // bracket.
                        string halfdayDisplayShort = "";
                        if (item.halfday == "AM")
                        {
                            halfdayDisplayShort = item.halfday;
                        }
                        if (item.halfday == "PM")
                        {
                            halfdayDisplayShort = item.halfday;
                        }
                        // status 1 is labelled AL; every other status, including 0, is labelled
                        // PL. For example, status 1, staffno 1042, leavetype X and halfday PM give
                        // "AL - 1042 [X] PM".
                        if (item.status == 1)
                        {
                            timeslot.Subject = "AL - " + item.staffno + " [" + item.leavetype + "] " + halfdayDisplayShort;
                        }
                        else
                        {
                            timeslot.Subject = "PL - " + item.staffno + " [" + item.leavetype + "] " + halfdayDisplayShort;
                        }
                        // Half-day leaves are marked as not all-day, although their start and end
                        // still both fall at midnight of their dates.
                        if (item.halfday == "AM" || item.halfday == "PM")
                        {
                            timeslot.IsAllDay = false;
                        }
                        else
                        {
                            timeslot.IsAllDay = true;
                        }
                        // The colour follows the same rule as the prefix: approved colour only for
                        // status 1, pending colour otherwise.
                        if (item.status == 1)
                        {
                            timeslot.Color = main.leaveApprovedClr;
                        }
                        else
                        {
                            timeslot.Color = main.leavePendingClr;
                        }
                        collection.Add(timeslot);
                    }
                }
            }
            if (ListDashboardCalendarTraining.Count > 0)
            {
                foreach (var item in ListDashboardCalendarTraining)
                {
                    if (item.startdate != "" && item.enddate != "")
                    {
                        var timeslot = new CalendarInlineEvent()
                        {
                            StartTime = new DateTime(DateTime.ParseExact(item.startdate, main.dateFormat, System.Globalization.CultureInfo.InvariantCulture).Year, DateTime.ParseExact(item.startdate, main.dateFormat, System.Globalization.CultureInfo.InvariantCulture).Month, DateTime.ParseExact(item.startdate, main.dateFormat, System.Globalization.CultureInfo.InvariantCulture).Day),
                            EndTime = new DateTime(DateTime.ParseExact(item.enddate, main.dateFormat, System.Globalization.CultureInfo.InvariantCulture).Year, DateTime.ParseExact(item.enddate, main.dateFormat, System.Globalization.CultureInfo.InvariantCulture).Month, DateTime.ParseExact(item.enddate, main.dateFormat, System.Globalization.CultureInfo.InvariantCulture).Day)
                        };
                        // Training subjects carry the AT or PT prefix only on iOS. On other
                        // platforms the subject is just staff number and training code, and status
                        // shows only through colour.
                        if (Device.RuntimePlatform == "iOS")
                        {
                            if (item.status == 1)
                            {
                                timeslot.Subject = "AT - " + item.staffno + " [" + item.trainingcode + "]";
                            }
                            else
                            {
                                timeslot.Subject = "PT - " + item.staffno + " [" + item.trainingcode + "]";
                            }
                        }
                        else
                        {
                            timeslot.Subject = item.staffno + " [" + item.trainingcode + "]";
                        }
                        // Training events are always all-day; they have no half-day handling.
                        timeslot.IsAllDay = true;
                        if (item.status == 1)
                        {
                            timeslot.Color = main.trainingApprovedClr;
                        }
                        else
                        {
                            timeslot.Color = main.trainingPendingClr;
                        }
                        collection.Add(timeslot);
                    }
                }
            }
            if (ListDashboardCalendarPublicHoliday.Count > 0)
            {
                foreach (var item in ListDashboardCalendarPublicHoliday)
                {
                    // Only holidays with holidaytype 2 and a non-empty date are added. Each
                    // becomes a one-day, all-day event starting and ending on that date.
                    if (item.holidaydate != "" && item.holidaytype == 2)
                    {
                        var timeslot = new CalendarInlineEvent()
                        {
                            StartTime = new DateTime(DateTime.ParseExact(item.holidaydate, main.dateFormat, System.Globalization.CultureInfo.InvariantCulture).Year, DateTime.ParseExact(item.holidaydate, main.dateFormat, System.Globalization.CultureInfo.InvariantCulture).Month, DateTime.ParseExact(item.holidaydate, main.dateFormat, System.Globalization.CultureInfo.InvariantCulture).Day),
                            EndTime = new DateTime(DateTime.ParseExact(item.holidaydate, main.dateFormat, System.Globalization.CultureInfo.InvariantCulture).Year, DateTime.ParseExact(item.holidaydate, main.dateFormat, System.Globalization.CultureInfo.InvariantCulture).Month, DateTime.ParseExact(item.holidaydate, main.dateFormat, System.Globalization.CultureInfo.InvariantCulture).Day),
                            Subject = "PH - " + item.publicholidaydesc,
                            IsAllDay = true,
                            Color = main.publicHolidayClr
                        };
                        collection.Add(timeslot);
                    }
                }
            }
            // Reached only when the request succeeded; the same collection object is handed to the
            // calendar on every load.
            calendar.DataSource = collection;
        }
        /// <summary>
        /// Replaces the calendar field with the control that raised the tap, so later DataSource
        /// assignments target that control.
        /// </summary>
        void Handle_OnCalendarTapped(object sender, CalendarTappedEventArgs args)
        {
            calendar = args.Calendar;
        }

        /// <summary>
        /// Does the same field replacement as the tap handler, but for selection changes.
        /// </summary>
        void Handle_SelectionChanged(object sender, SelectionChangedEventArgs args)
        {
            calendar = args.Calendar;
        }

        /// <summary>
        /// Reloads events for the month the calendar has just moved to. It follows OnAppearing's
        /// request and mapping steps, but takes month and year from args.args.CurrentValue instead
        /// of today.
        /// </summary>
        async void Handle_MonthChanged(object sender, MonthChangedEventArgs args)
        {
            calendar = args.Calendar;
            var currentDate = args.args.CurrentValue;
            // DataSource is detached before the collection is cleared. While the request runs, and
            // after a failure, the calendar therefore shows no events for the new month.
            calendar.DataSource = null;
            collection.Clear();
            Parameter param = new Parameter();
            Dictionary<string, object> parameter = new Dictionary<string, object>();
            param.action_name = "dashboard.view_calendar";
            param.tokenid = App.token;
            param.access_key_id = main.access_key_id;
            param.timestamp = DateTime.Now.ToString();
            param.signature = Encode.GenerateHash(param.tokenid + param.action_name + param.timestamp + param.access_key_id, main.secretkey + App.token);
            string tempMonth = "";
            // For example, a CurrentValue in month 9 sends zmonth "09".
            if (currentDate.Month < 10)
            {
                tempMonth = "0" + currentDate.Month.ToString();
            }
            else
            {
                tempMonth = currentDate.Month.ToString();
            }
            parameter.Add("zmonth", tempMonth);
            parameter.Add("zyear", currentDate.Year.ToString());
            param.input = parameter;
            GETWebRequest gtr = new GETWebRequest();

            List<CDashboardCalendarLeave> ListDashboardCalendarLeave = new List<CDashboardCalendarLeave>();
            List<CDashboardCalendarTraining> ListDashboardCalendarTraining = new List<CDashboardCalendarTraining>();
            List<CDashboardCalendarPublicHoliday> ListDashboardCalendarPublicHoliday = new List<CDashboardCalendarPublicHoliday>();
            try
            {
                // Because sendRequest is not awaited, the request runs synchronously inside this
                // event handler.
                Dictionary<string, object> response = gtr.sendRequest(param);
                var jsonObject = new object();
                if (response.TryGetValue("results", out jsonObject))
                {
                    jsonObject = response["results"];
                }
                else
                {
                    jsonObject = response["error_msg"];
                }
                HRHelper.printMsg(jsonObject.ToString());
                response = JsonConvert.DeserializeObject<Dictionary<string, object>>(jsonObject.ToString());

                foreach (KeyValuePair<string, object> item in response)
                {
                    if (item.Key.ToString() == "leavelist")
                    {
                        ListDashboardCalendarLeave = JsonConvert.DeserializeObject<List<CDashboardCalendarLeave>>(item.Value.ToString());
                    }
                    if (item.Key.ToString() == "traininglist")
                    {
                        ListDashboardCalendarTraining = JsonConvert.DeserializeObject<List<CDashboardCalendarTraining>>(item.Value.ToString());
                    }
                    if (item.Key.ToString() == "publicholidaylist")
                    {
                        ListDashboardCalendarPublicHoliday = JsonConvert.DeserializeObject<List<CDashboardCalendarPublicHoliday>>(item.Value.ToString());
                    }
                }
            }
            catch (Exception error)
            {
                string displayError = "";
                ExceptionExtensions.GetOriginalException(error, ref displayError);
                HRHelper.printMsg(displayError);
                await DisplayAlert("Error!", displayError + Environment.NewLine + "Please try again!", "OK");
                // On failure the collection stays empty and DataSource stays null until the next
                // successful load.
                return;
            }
            // These loops apply OnAppearing's rules unchanged: leave by status and half-day,
            // training with an iOS-only prefix, and holidays of type 2 only.
            if (ListDashboardCalendarLeave.Count > 0)
            {
                foreach (var item in ListDashboardCalendarLeave)
                {
                    if (item.startdate != "" && item.enddate != "")
                    {
                        var timeslot = new CalendarInlineEvent()
                        {
                            StartTime = new DateTime(DateTime.ParseExact(item.startdate, main.dateFormat, System.Globalization.CultureInfo.InvariantCulture).Year, DateTime.ParseExact(item.startdate, main.dateFormat, System.Globalization.CultureInfo.InvariantCulture).Month, DateTime.ParseExact(item.startdate, main.dateFormat, System.Globalization.CultureInfo.InvariantCulture).Day),
                            EndTime = new DateTime(DateTime.ParseExact(item.enddate, main.dateFormat, System.Globalization.CultureInfo.InvariantCulture).Year, DateTime.ParseExact(item.enddate, main.dateFormat, System.Globalization.CultureInfo.InvariantCulture).Month, DateTime.ParseExact(item.enddate, main.dateFormat, System.Globalization.CultureInfo.InvariantCulture).Day)
                        };
                        string halfdayDisplayShort = "";
                        if (item.halfday == "AM")
                        {
                            halfdayDisplayShort = item.halfday;
                        }
                        if (item.halfday == "PM")
                        {
                            halfdayDisplayShort = item.halfday;
                        }
                        if (item.status == 1)
                        {
                            timeslot.Subject = "AL - " + item.staffno + " [" + item.leavetype + "] " + halfdayDisplayShort;
                        }
                        else
                        {
                            timeslot.Subject = "PL - " + item.staffno + " [" + item.leavetype + "] " + halfdayDisplayShort;
                        }
                        if (item.halfday == "AM" || item.halfday == "PM")
                        {
                            timeslot.IsAllDay = false;
                        }
                        else
                        {
                            timeslot.IsAllDay = true;
                        }
                        if (item.status == 1)
                        {
                            timeslot.Color = main.leaveApprovedClr;
                        }
                        else
                        {
                            timeslot.Color = main.leavePendingClr;
                        }
                        collection.Add(timeslot);
                    }
                }
            }
            if (ListDashboardCalendarTraining.Count > 0)
            {
                foreach (var item in ListDashboardCalendarTraining)
                {
                    if (item.startdate != "" && item.enddate != "")
                    {
                        var timeslot = new CalendarInlineEvent()
                        {
                            StartTime = new DateTime(DateTime.ParseExact(item.startdate, main.dateFormat, System.Globalization.CultureInfo.InvariantCulture).Year, DateTime.ParseExact(item.startdate, main.dateFormat, System.Globalization.CultureInfo.InvariantCulture).Month, DateTime.ParseExact(item.startdate, main.dateFormat, System.Globalization.CultureInfo.InvariantCulture).Day),
                            EndTime = new DateTime(DateTime.ParseExact(item.enddate, main.dateFormat, System.Globalization.CultureInfo.InvariantCulture).Year, DateTime.ParseExact(item.enddate, main.dateFormat, System.Globalization.CultureInfo.InvariantCulture).Month, DateTime.ParseExact(item.enddate, main.dateFormat, System.Globalization.CultureInfo.InvariantCulture).Day)
                        };
                        if (Device.RuntimePlatform == "iOS")
                        {
                            if (item.status == 1)
                            {
                                timeslot.Subject = "AT - " + item.staffno + " [" + item.trainingcode + "]";
                            }
                            else
                            {
                                timeslot.Subject = "PT - " + item.staffno + " [" + item.trainingcode + "]";
                            }
                        }
                        else
                        {
                            timeslot.Subject = item.staffno + " [" + item.trainingcode + "]";
                        }
                        timeslot.IsAllDay = true;
                        if (item.status == 1)
                        {
                            timeslot.Color = main.trainingApprovedClr;
                        }
                        else
                        {
                            timeslot.Color = main.trainingPendingClr;
                        }
                        collection.Add(timeslot);
                    }
                }
            }
            if (ListDashboardCalendarPublicHoliday.Count > 0)
            {
                foreach (var item in ListDashboardCalendarPublicHoliday)
                {
                    if (item.holidaydate != "" && item.holidaytype == 2)
                    {
                        var timeslot = new CalendarInlineEvent()
                        {
                            StartTime = new DateTime(DateTime.ParseExact(item.holidaydate, main.dateFormat, System.Globalization.CultureInfo.InvariantCulture).Year, DateTime.ParseExact(item.holidaydate, main.dateFormat, System.Globalization.CultureInfo.InvariantCulture).Month, DateTime.ParseExact(item.holidaydate, main.dateFormat, System.Globalization.CultureInfo.InvariantCulture).Day),
                            EndTime = new DateTime(DateTime.ParseExact(item.holidaydate, main.dateFormat, System.Globalization.CultureInfo.InvariantCulture).Year, DateTime.ParseExact(item.holidaydate, main.dateFormat, System.Globalization.CultureInfo.InvariantCulture).Month, DateTime.ParseExact(item.holidaydate, main.dateFormat, System.Globalization.CultureInfo.InvariantCulture).Day),
                            Subject = "PH - " + item.publicholidaydesc,
                            IsAllDay = true,
                            Color = main.publicHolidayClr
                        };
                        collection.Add(timeslot);
                    }
                }
            }
            // Reattaches the rebuilt collection after the earlier null assignment.
            calendar.DataSource = collection;
        }
        /// <summary>
        /// Reads the first toggled appointment's subject and times into locals. It expects
        /// selectedAppointment to hold at least one item, because index 0 on an empty collection
        /// throws.
        /// </summary>
        void Handle_InlineToggled(object sender, InlineToggledEventArgs args)
        {
            string subject = args.selectedAppointment[0].Subject;
            var date1 = args.selectedAppointment[0].StartTime;
            var date2 = args.selectedAppointment[0].EndTime;
        }

        /// <summary>
        /// Asks for confirmation, then removes the stored token and user profile, tells the server
        /// to log out and replaces the app's root with a new login NavigationPage.
        /// </summary>
        async void OnLogoutButtonClicked(object sender, EventArgs e)
        {
            var response = await DisplayAlert("Logout", "Do you want to logout?", "Yes", "No");
            if (response == true)
            {
                // Local state is wiped before the server call, so if the request later fails the
                // stored token and profile are already gone.
                App.IsUserLoggedIn = false;
                SQLiteConnection conn = DependencyService.Get<SQLiteInterface>().GetConnection();
                // CreateTable runs before each query so that the query works even if the table has
                // never been created. Only the first row of each table is deleted.
                conn.CreateTable<Token>();
                Token token = conn.Table<Token>().FirstOrDefault();
                if (token != null)
                    conn.Delete(token);
                SQLiteConnection conn2 = DependencyService.Get<SQLiteInterface>().GetConnection();
                conn2.CreateTable<UserProfile>();
                UserProfile profile = conn2.Table<UserProfile>().FirstOrDefault();
                if (profile != null)
                {
                    conn2.Delete(profile);
                }
                Parameter param = new Parameter();
                param.action_name = "logout";
                // App.token is still set here because the logout request and its signature need
                // it; it is cleared only after the reply arrives.
                param.tokenid = App.token;
                param.access_key_id = main.access_key_id;
                param.timestamp = DateTime.Now.ToString();
                param.signature = Encode.GenerateHash(param.tokenid + param.action_name + param.timestamp + param.access_key_id, main.secretkey + App.token);
                GETWebRequest gtr = new GETWebRequest();
                try
                {
                    var response1 = gtr.sendRequest(param);
                    bool success = false;
                    // Success means a status key whose text contains "success". Any other reply,
                    // or a missing status key, counts as failure, but logout still goes ahead.
                    foreach (KeyValuePair<string, object> item in response1)
                    {
                        if (item.Key.ToString().Equals("status") && item.Value.ToString().Contains("success"))
                        {
                            success = true;
                        }
                    }
                    if (success == true)
                    {
                        await DisplayAlert("Success", "Logout successful!", "OK");
                    }
                    else
                    {
                        await DisplayAlert("Error", "Logout unsuccessful!", "OK");
                    }
                    // Both outcomes clear the token and reset MainPage, so the user lands on the
                    // login page either way; only an exception skips this step.
                    App.token = null;
                    Application.Current.MainPage = new NavigationPage(new LoginPage())
                    {
                        BarBackgroundColor = main.darkGreyColor,
                        BarTextColor = Color.White
                    };
                    await Navigation.PopToRootAsync();
                }
                catch (Exception error)
                {
                    // On an exception, App.token and MainPage are left unchanged, so the user
                    // stays on this page.
                    string displayError = "";
                    ExceptionExtensions.GetOriginalException(error, ref displayError);
                    await DisplayAlert("Error!", displayError + Environment.NewLine + "Please try again!", "OK");
                }
            }
        }
    }
}
