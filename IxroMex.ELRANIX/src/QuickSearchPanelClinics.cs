/*
 * Builds a quick-search page on a left/right side-menu page, where the user types a clinic code or
 * name and picks a clinic from the results. Search checks that the field is not empty, then builds
 * a signed Parameter for the "medical.find_clinic" action. It sends the request through
 * GETWebRequest and unpacks the nested JSON reply into CClinic objects. Each result becomes a row:
 * a label with the clinic's data and a transparent button on top, both given the same index id.
 * btnList and lblList are rebuilt on every search; a row tap matches them by id, copies the
 * clinic's id, name and code into fields on main, and pops the page.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Maps;

using System.Text.RegularExpressions;
using Newtonsoft.Json;
using ScnSideMenu;
using System.Net.Http.Headers;
using FreshEssentials;

namespace IxroMex.ELRANIX
{
    /// <summary>
    /// The page's layout is built entirely in the constructor. Row taps read state that
    /// SearchButton_Clicked left in btnList and lblList, so a search has to run before any row
    /// exists.
    /// </summary>
    public class QuickSearchPanelClinics : ScnSideMenu.Forms.SideBarPage
    {
        /// <summary>
        /// Replaced on every successful search. Each button's id is its zero-based position in that
        /// search's results, and Button_Clicked looks the tapped id up here.
        /// </summary>
        public List<ButtonWId> btnList { get; set; }
        /// <summary>
        /// Runs parallel to btnList: the label at position n has id n and carries that clinic's id,
        /// name, code, phone and address for Button_Clicked to copy out.
        /// </summary>
        public List<ClinicLabelWId> lblList { get; set; }

        private Editor locationEntryField { get; set; }

        private Editor clinicCodeNameEntryField { get; set; }
        private Picker optionPicker { get; set; }

        private Picker statusPicker { get; set; }

        private Picker gpsPicker { get; set; }

        private ActivityIndicator indicator { get; set; }

        /// <summary>
        /// The picker items are added from Keys, so the order of these entries sets the picker
        /// order; the int values are not read by the search request.
        /// </summary>
        Dictionary<string, int> options = new Dictionary<string, int> { { "All", 0 }, { "Panel Clinic", 1 }, { "Specialist", 2 }, { "Panel Dentist", 3 }, { "Hospital with GL", 4 }, { "Panel Dentist & Hospital with GL", 5 } };

        /// <summary>
        /// statusPicker adds these keys in order and preselects index 1, the second entry.
        /// </summary>
        Dictionary<string, int> status = new Dictionary<string, int> {{"Not Active", 0},{"Active",1},{"Both",2}};

        /// <summary>
        /// gpsPicker adds these keys in order and preselects index 1, the second entry.
        /// </summary>
        Dictionary<string, int> locationOption = new Dictionary<string, int> { {"No",0},{"Yes",1 }};

        private StackLayout clinicLstStack{ get; set; }

        Geocoder geoCoder;

        /// <summary>
        /// The constructor sets LeftPanel.Opacity to 0, and so does every handler that pops this
        /// page. Setting it back to 1 here makes the panel visible again each time the page
        /// appears.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            LeftPanel.Opacity = 1;
        }

        private Image bAnnouncement { get; set; }
        private Image bProfile { get; set; }
        private Image bSearch { get; set; }
        private Image bCalendar { get; set; }

        public SideBarPanel sideBar { get; set; }

        /// <summary>
        /// The base constructor gets psLeftRight, which sets which side panels the page has. The
        /// body then builds the header, side bar, input fields, pickers, buttons and the results
        /// area in order.
        /// </summary>
        public QuickSearchPanelClinics() : base(ScnSideMenu.Forms.PanelSetEnum.psLeftRight)
        {
            this.Title = main.pageTitle;
            if (Device.RuntimePlatform == "iOS")
            {
                NavigationPage.SetBackButtonTitle(this, "Back");
            }

            NavigationPage.SetHasNavigationBar(this, false);

            BackgroundColor = Color.White;
            this.LeftSwipeSize = 10;

            this.TransparentSize = new Thickness(50, 0, 50, 20);

            var tapLeftMenu = new TapGestureRecognizer();
            // The header's menu icon opens or closes the left panel, flipping IsShowLeftPanel on
            // each tap.
            tapLeftMenu.Tapped += (s, e) => {
                this.IsShowLeftPanel = !this.IsShowLeftPanel;
            };
            var headerPanel = new HeaderStack((int)MenuEnum.PageInner, false);
            headerPanel.hSideMenu.GestureRecognizers.Add(tapLeftMenu);
            headerPanel.headerTitle.Text = "Quick Search".ToUpper();

            var footerPanel = new FooterStack();
            if (Device.RuntimePlatform == "iOS")
            {
                footerPanel.Padding = new Thickness(0, 0, 0, 30);
            }

            // The side bar is sized by the shared header/footer height. Tapping its header calls
            // ClosePanel instead of toggling the panel.
            sideBar = new SideBarPanel(main.headerfooterBarHeight);
            var tapLeftHide = new TapGestureRecognizer();
            tapLeftHide.Tapped += (s, e) => {
                ClosePanel();
            };
            sideBar.headerMenu.GestureRecognizers.Add(tapLeftHide);
            sideBar.BackgroundColor = main.sideMenuBgColor;


            // The panel stays invisible until OnAppearing sets its opacity back to 1.
            this.LeftPanel.Opacity = 0;
            this.SpeedAnimatePanel = 200;

            this.LeftPanel.Content = sideBar;

            clinicLstStack = new StackLayout();


            geoCoder = new Geocoder();

            locationEntryField = new Editor
            {
                TextColor = main.inputTextColor,
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(10, 5, 10, 5)
            };

            var allWrapLocationTest = new AdvancedFrame
            {
                OutlineColor = main.outlineColor,
                BackgroundColor = main.textBoxColor,
                Corners = RoundedCorners.all,
                CornerRadius = 20,
                Margin = new Thickness(10, 0, 10, 0),
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = locationEntryField
            };
            // The editor takes the frame's HeightRequest of 50 so it fills the rounded frame. The
            // frame's WidthRequest was never set, so the copied width is the default -1, meaning
            // no explicit width.
            locationEntryField.HeightRequest = allWrapLocationTest.HeightRequest;
            locationEntryField.WidthRequest = allWrapLocationTest.WidthRequest;

            clinicCodeNameEntryField = new Editor
            {
                TextColor = main.inputTextColor,
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(10, 5, 10, 5)
            };

            var allWrapClinicCodeNameField = new AdvancedFrame
            {
                OutlineColor = main.outlineColor,
                BackgroundColor = main.textBoxColor,
                Corners = RoundedCorners.all,
                CornerRadius = 20,
                Margin = new Thickness(10, 0, 10, 0),
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = clinicCodeNameEntryField
            };
            clinicCodeNameEntryField.HeightRequest = allWrapClinicCodeNameField.HeightRequest;
            clinicCodeNameEntryField.WidthRequest = allWrapClinicCodeNameField.WidthRequest;

            optionPicker = new Picker
            {
                TextColor = main.inputTextColor,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                StyleId = "centrePicker"
            };

            var wrapOption = new AdvancedFrame
            {
                OutlineColor = main.outlineColor,
                BackgroundColor = main.textBoxColor,
                Corners = RoundedCorners.all,
                CornerRadius = 20,
                Margin = new Thickness(10, 0, 10, 0),
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = optionPicker
            };

            // Adds the picker items in the dictionary's key order.
            foreach (string name in options.Keys)
            {
                optionPicker.Items.Add(name);

            }
            // Preselects the first option, so the picker never starts out with nothing selected.
            optionPicker.SelectedIndex = 0;
            optionPicker.WidthRequest = wrapOption.WidthRequest;
            optionPicker.HeightRequest = wrapOption.HeightRequest;

            statusPicker = new Picker
            {
                TextColor = main.inputTextColor,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                StyleId = "centrePicker"
            };

            var wrapStatus = new AdvancedFrame
            {
                OutlineColor = main.outlineColor,
                BackgroundColor = main.textBoxColor,
                Corners = RoundedCorners.all,
                CornerRadius = 20,
                Margin = new Thickness(10, 0, 10, 0),
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = statusPicker
            };

            foreach (string name in status.Keys)
            {
                statusPicker.Items.Add(name);

            }
            // Index 1 picks the second key of the status dictionary.
            statusPicker.SelectedIndex = 1;
            statusPicker.WidthRequest = wrapStatus.WidthRequest;
            statusPicker.HeightRequest = wrapStatus.HeightRequest;

            gpsPicker = new Picker
            {
                TextColor = main.inputTextColor,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                StyleId = "centrePicker"
            };

            var wrapGpsOption = new AdvancedFrame
            {
                OutlineColor = main.outlineColor,
                BackgroundColor = main.textBoxColor,
                Corners = RoundedCorners.all,
                CornerRadius = 20,
                Margin = new Thickness(10, 0, 10, 0),
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = gpsPicker
            };

            foreach (string name in locationOption.Keys)
            {
                gpsPicker.Items.Add(name);
            }
            // Index 1 picks the second key of the location-option dictionary.
            gpsPicker.SelectedIndex = 1;
            gpsPicker.WidthRequest = wrapGpsOption.WidthRequest;
            gpsPicker.HeightRequest = wrapGpsOption.HeightRequest;

            Grid buttonGrid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0
            };
            // Star widths 2:1:2 put Cancel in column 0 and Search in column 2, with an empty
            // middle column between them. On a 500-unit-wide grid the columns are 200, 100 and
            // 200.
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });


            var cancelBtn = new Button
            {
                TextColor = Color.White,
                Text = "Cancel".ToUpper(),
                FontSize = 16,
                WidthRequest = 100,
                BorderRadius = 15,
                Margin = new Thickness(10, 10, 10, 10),
                BackgroundColor = main.outlineColor,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            cancelBtn.Clicked += CancelButton_Clicked;

            var searchBtn = new Button
            {
                TextColor = Color.White,
                Text = "Search".ToUpper(),
                FontSize = 16,
                WidthRequest = 100,
                BorderRadius = 15,
                Margin = new Thickness(10, 10, 10, 10),
                BackgroundColor = main.outlineColor,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            searchBtn.Clicked += SearchButton_Clicked;

            buttonGrid.Children.Add(cancelBtn, 0, 0);
            buttonGrid.Children.Add(searchBtn, 2, 0);

            // What the scroll view shows, top to bottom: a caption, the code/name field, the
            // button row, and clinicLstStack, which SearchButton_Clicked fills with results.
            // Because it sits in a ScrollView, a long result list scrolls instead of being cut
            // off.
            var componentPanel = new StackLayout
            {
                Children =
                {
                    new Label
                    {
                        Margin = new Thickness(10, 0, 0, 0),
                        FontSize = 12,
                        Text ="Clinic Code/Name" ,
                        TextColor = Color.Black
                    },
                    allWrapClinicCodeNameField,
                    buttonGrid,
                    clinicLstStack
                }
            };

            var mainScrollView = new ScrollView
            {
                Content = componentPanel
            };

            // The indicator starts hidden with IsRunning already true, so making it visible is
            // enough to show a spinning indicator.
            indicator = new ActivityIndicator
            {
                Color = main.activityIndicatorColor,
                HeightRequest = 100,
                WidthRequest = 100,
                IsVisible = false,
                IsRunning = true,
                IsEnabled = true,
                BindingContext = this
            };

            

            // Row layout: iOS gets an extra top-bar row of TopBarHeight first; then the header
            // row, a 5.3-star content row that takes the leftover height, and a footer row
            // (FooterHeight on iOS, 40 elsewhere). Because of the extra iOS row, the child row
            // indices below are shifted by one on iOS.
            Grid mainNoAdsBanner = new Grid();
            mainNoAdsBanner.ColumnSpacing = 0;
            mainNoAdsBanner.RowSpacing = 0;
            mainNoAdsBanner.VerticalOptions = LayoutOptions.FillAndExpand;
            if (Device.RuntimePlatform == "iOS")
            {
                mainNoAdsBanner.RowDefinitions.Add(new RowDefinition { Height = new GridLength(main.TopBarHeight) });
            }
            mainNoAdsBanner.RowDefinitions.Add(new RowDefinition { Height = new GridLength(main.headerfooterBarHeight) });
            mainNoAdsBanner.RowDefinitions.Add(new RowDefinition { Height = new GridLength(5.3, GridUnitType.Star) });
            if (Device.RuntimePlatform == "iOS")
            {
                mainNoAdsBanner.RowDefinitions.Add(new RowDefinition { Height = new GridLength(main.FooterHeight) });
            }
            else
            {
                mainNoAdsBanner.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
            }

            if (Device.RuntimePlatform == "iOS")
            {
                mainNoAdsBanner.Children.Add(new TopBarStack(), 0, 0);
                mainNoAdsBanner.Children.Add(headerPanel, 0, 1);
                mainNoAdsBanner.Children.Add(mainScrollView, 0, 2);
                mainNoAdsBanner.Children.Add(footerPanel, 0, 3);
            }
            else
            {
                mainNoAdsBanner.Children.Add(headerPanel, 0, 0);
                mainNoAdsBanner.Children.Add(mainScrollView, 0, 1);
                mainNoAdsBanner.Children.Add(footerPanel, 0, 2);
            }

            // The back arrow hides the side panel before popping, the same steps as Cancel and a
            // row tap.
            var backTap = new TapGestureRecognizer();
            backTap.Tapped += async (s, e) => {
                LeftPanel.Opacity = 0;
                await Navigation.PopAsync();
            };
            headerPanel.hBackMenu.GestureRecognizers.Add(backTap);

            Grid mainGrid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0
            };

            var imageRegbg = new Image
            {
                Source = main.contentBgImage,
                Aspect = Aspect.AspectFill
            };

            // mainNoAdsBanner is the layout placed into the side-menu page's content area.
            ContentLayout.Children.Add(mainNoAdsBanner);

            var regBg = new RelativeLayout();
            regBg.Children.Add(imageRegbg,
                Constraint.Constant(0),
                Constraint.Constant(0),
                Constraint.RelativeToParent(parent => parent.Width),
                Constraint.RelativeToParent(parent => parent.Height));

            regBg.Children.Add(mainGrid,
                Constraint.Constant(0),
                Constraint.Constant(0),
                Constraint.RelativeToParent(parent => parent.Width),
                Constraint.RelativeToParent(parent => parent.Height));

            if (Device.RuntimePlatform == "iOS")
            {
                regBg.Children.Add(indicator,
                    Constraint.Constant(0),
                    Constraint.Constant(0),
                    Constraint.RelativeToParent(parent => parent.Width),
                    Constraint.RelativeToParent(parent => parent.Height));
            }
            else
            {
                // On non-iOS platforms the indicator is centred by placing its top-left corner at
                // half the parent size minus half its own size. For example, parent 400×800 and
                // indicator 100×100 give x = 150 and y = 350. The null width and height
                // constraints leave its requested 100×100 size in place.
                regBg.Children.Add(indicator,
                    Constraint.RelativeToParent((parent) =>
                    {
                        return (parent.Width / 2) - (indicator.Width / 2);
                    }),
                    Constraint.RelativeToParent((parent) =>
                    {
                        return (parent.Height / 2) - (indicator.Height / 2);
                    }),
                    null,
                    null
                    );
            }

        }

        /// <summary>
        /// Runs in order: input check, request build, send, JSON unpacking, and rebuilding the
        /// result rows. Every failure after the input check ends in an alert, not an exception.
        /// </summary>
        private async void SearchButton_Clicked(System.Object sender, System.EventArgs e)
        {
            List<string> errorList = new List<string>();
            string clinicCodeNameField = clinicCodeNameEntryField.Text;

            try
            {
                // Empty and null text each add the same message. At most one of the two checks can
                // be true, so at most one message is added. Text made only of spaces passes both
                // checks.
                if (clinicCodeNameField == "")
                {
                    errorList.Add("Please key in the Clinic Name / Keyword.");
                }
                if (clinicCodeNameField == null)
                {
                    errorList.Add("Please key in the Clinic Name / Keyword.");
                }
            }
            catch (Exception error)
            {
                error.ToString();
            }

            // Each message is followed by a line break in the alert text. Returning here means no
            // request is sent for empty input.
            if (errorList.Count >= 1)
            {
                string contextString = "";
                foreach (string er in errorList)
                {
                    contextString = contextString + er + Environment.NewLine;
                }
                await DisplayAlert("Error", contextString, "OK");
                return;
            }

            Parameter para = new Parameter();
            para.action_name = "medical.find_clinic";
            para.tokenid = App.token;
            para.access_key_id = main.access_key_id;
            // The same timestamp string goes into both the payload and the signed text, so the two
            // always agree. It uses local time in the device's default format.
            para.timestamp = DateTime.Now.ToString();
            // The hashed text is tokenid + action_name + timestamp + access_key_id joined in that
            // order. The key is the app secret followed by the session token, so changing any part
            // or the order changes the signature.
            para.signature = Encode.GenerateHash(para.tokenid + para.action_name + para.timestamp + para.access_key_id, main.secretkey + App.token);

            Dictionary<string, object> input = new Dictionary<string, object>();
            // Only clinicname comes from the user. Location, clinic type, status and postcode are
            // sent as fixed strings, whatever the pickers show.
            input.Add("location", "");
            input.Add("clinicname", clinicCodeNameField);
            input.Add("clinictype", "1");
            input.Add("status", "1");
            input.Add("postcode", "0");

            para.input = input;

            GETWebRequest webReq = new GETWebRequest();

            try
            {
                // sendRequest returns the decoded top-level response directly, with no await. Any
                // exception from it, or from the parsing below, is caught by the catch block at
                // the end and shown as an alert.
                Dictionary<string, object> response = webReq.sendRequest(para);
                Object results = "";

                // When "results" is missing, "error_msg" is read instead. If that key is missing
                // too, the indexer throws KeyNotFoundException, which ends in the error alert.
                if (response.TryGetValue("results", out results))
                {
                    results = response["results"];
                }
                else
                {
                    results = response["error_msg"];
                }

                List<CClinic> myClinicList = new List<CClinic>();

                // Prints every top-level value of the raw response through HRHelper before it is
                // reparsed.
                foreach (var w in response)
                {
                    HRHelper.printMsg(w.Value.ToString());
                }

                // The chosen value is itself JSON text, parsed again into a dictionary whose keys
                // are ignored. Each value is one clinic, so a reply of {"a":{...},"b":{...}} gives
                // two CClinic objects. If the error_msg text is not such JSON, parsing throws and
                // the error alert shows.
                response = JsonConvert.DeserializeObject<Dictionary<string, Object>>(results.ToString());


                foreach (var v in response)
                {

                    CClinic myClinic = JsonConvert.DeserializeObject<CClinic>(v.Value.ToString());
                    myClinicList.Add(myClinic);
                }


                // New lists on every search mean rows from an earlier search can no longer be
                // matched, since their buttons are no longer in btnList.
                btnList = new List<ButtonWId>();

                lblList = new List<ClinicLabelWId>();


                // Old rows are cleared only here and in the empty-result branch. A thrown
                // exception leaves the previous results on screen.
                if (myClinicList.Count > 0)
                {
                    clinicLstStack.Children.Clear();

                    Grid clinicView = new Grid
                    {
                        ColumnSpacing = 0,
                        RowSpacing = 0
                    };
                    // The header grid has one column and one 50-unit row holding the
                    // "Clinic/Hospital List" title bar.
                    clinicView.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
                    clinicView.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });

                    var lbl_MyMenu = new Label
                    {
                        Text = "Clinic/Hospital List",
                        FontSize = 16,
                        TextColor = Color.White,
                        VerticalTextAlignment = TextAlignment.Center,
                        HorizontalTextAlignment = TextAlignment.Center
                    };

                    var AllStack2 = new AdvancedFrame
                    {
                        BackgroundColor = Color.FromHex("2a2a2b"),
                        Content = lbl_MyMenu,
                        Padding = new Thickness(10, 0, 0, 0)
                    };

                    clinicView.Children.Add(AllStack2, 0, 0);

                    var itemStack = new StackLayout();

                    // The position counter is shared by each row's label and button, which is how
                    // Button_Clicked pairs them later.
                    int index = 0;

                    foreach (CClinic mC in myClinicList)
                    {
                        Grid rowGrid = new Grid
                        {
                            ColumnSpacing = 0,
                            RowSpacing = 0
                        };
                        rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                        String clinicnameData = "";
                        clinicnameData += mC.clinicname;

                        // The phone and address are each added on a new line only when they are
                        // not the empty string. For example, name "A", phone "123" and address ""
                        // give "A", then "123" on the next line.
                        if (mC.clinicphone != "")
                        {
                            clinicnameData = clinicnameData + Environment.NewLine + mC.clinicphone;
                        }

                        if (mC.address != "")
                        {
                            clinicnameData = clinicnameData + Environment.NewLine + mC.address;
                        }

                        var clinicnameLabel = new ClinicLabelWId
                        {
                            Text = clinicnameData,
                            TextColor = Color.Black,
                            Margin = new Thickness(10, 5, 10, 5),
                            FontSize = 14,
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalOptions = LayoutOptions.Center,
                            id = index,
                            clinicid = mC.clinicid,
                            clinicname = mC.clinicname,
                            address = mC.address,
                            cliniccode = mC.cliniccode,
                            clinicphone = mC.clinicphone
                        };

                        var btn = new ButtonWId
                        {
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            HeightRequest = 70,
                            WidthRequest = 360,
                            BackgroundColor = Color.Transparent,
                            id = index
                        };

                        btn.Clicked += Button_Clicked;

                        var boxView = new BoxView
                        {
                            HeightRequest = 1,
                            WidthRequest = 360,
                            Color = main.separatorColor
                        };


                        // Both sit in cell 0,0. The button is added second, so it is drawn over
                        // the label. Being transparent, it leaves the text visible while any tap
                        // on the row raises Button_Clicked.
                        rowGrid.Children.Add(clinicnameLabel, 0, 0);
                        rowGrid.Children.Add(btn, 0, 0);

                        itemStack.Children.Add(rowGrid);
                        itemStack.Children.Add(boxView);

                        index++;

                        lblList.Add(clinicnameLabel);
                        btnList.Add(btn);
                    }

                    // The title bar goes in first, then the rows, so the title sits above the
                    // list.
                    clinicLstStack.Children.Add(clinicView);
                    clinicLstStack.Children.Add(itemStack);
                }
                else
                {
                    // The old results are cleared before the alert, so an empty search never
                    // leaves stale rows behind.
                    clinicLstStack.Children.Clear();
                    await DisplayAlert("Error!", "Can't find any clinics based on your criteria. Please try again!", "OK");
                }
                return;
            }
            catch (Exception error)
            {
                // GetOriginalException fills errorMessage through the ref argument; the alert then
                // adds a retry line after it.
                var errorMessage = "";

                error.GetOriginalException(ref errorMessage);

                await DisplayAlert("Error!", errorMessage + Environment.NewLine + "Please try again!", "OK");
                return;
            }
        }

        /// <summary>
        /// Finds the tapped button's id in btnList, then the label with that id in lblList. It
        /// copies that label's clinic id, name and code into main's panelclinic fields, hides the
        /// side panel and pops back to the previous page.
        /// </summary>
        async void Button_Clicked(System.Object sender, System.EventArgs e)
        {
            ButtonWId clickedData = (ButtonWId)sender;

            foreach (ButtonWId i in btnList)
            {
                // The ids are compared through their string forms, and equal ints always give
                // equal strings. The loops do not stop early, but ids are unique within one
                // search, so only one label matches.
                if (i.id.ToString().Equals(clickedData.id.ToString()))
                {
                    foreach (ClinicLabelWId j in lblList)
                    {
                        if (j.id.ToString().Equals(i.id.ToString()))
                        {
                            main.panelclinicid = j.clinicid;
                            main.panelclinicname = j.clinicname;
                            main.panelcliniccode = j.cliniccode;
                        }
                    }
                }
            }

            LeftPanel.Opacity = 0;
            await Navigation.PopAsync();
        }

        /// <summary>
        /// Returns the first run of five or more digits in the input, or an empty string. "Jalan 1,
        /// 50450" gives "50450"; "12 Road" gives "". The match is greedy, so "1234567" is returned
        /// whole.
        /// </summary>
        private string FindPostCode(string input)
        {
            // The capture group covers the whole pattern, so Groups[1] equals the full match.
            Regex regex = new Regex(@"([0-9]{5,})");
            Match match = regex.Match(input);
            if (match.Success)
            {
                return match.Groups[1].Value;
            }
            return string.Empty;
        }

        /// <summary>
        /// Does the same as the back arrow: hides the side panel, then pops the page without
        /// changing any selection on main.
        /// </summary>
        private async void CancelButton_Clicked(System.Object sender, System.EventArgs e)
        {
            LeftPanel.Opacity = 0;
            await Navigation.PopAsync();
        }

    }
}
