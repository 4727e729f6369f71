/*
 * Builds a page listing the leave applications waiting for the current user's approval, reloaded
 * from the web API each time the page appears, with a checkbox, a details grid and a reject button
 * for each application. OnAppearing clears every list and the layout, requests
 * "leave.list_leave_to_approve", keeps the parsed CLeave records in c and rebuilds one row per
 * record. Ticking row checkboxes adds or removes leave numbers in selectedLeave, which the bulk
 * approve button later matches back against c. Tapping a row's details finds the hidden LabelWId
 * that shares its row index in lblList and opens Approval_MoreInfo for the matching record. Every
 * request is signed the same way, and a successful approve or reject calls OnAppearing again so
 * the list is rebuilt from the server.
 */
using FreshEssentials;
using IxroMex.ELRANIX.Custom_Renderers;
using Newtonsoft.Json;
using Plugin.Connectivity;
using ScnSideMenu.Forms;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using ImageButton = IxroMex.ELRANIX.Custom_Renderers.ImageButton;

namespace IxroMex.ELRANIX
{
    /// <summary>
    /// Side-bar page built with PanelSetEnum.psLeftRight. The constructor fills its LeftPanel with
    /// a SideBarPanel, and the panel's opacity is switched between 0 and 1 around navigation so it
    /// is visible only while this page is on screen.
    /// </summary>
    public class Approval : SideBarPage
    {
        bool skip;
        /// <summary>
        /// Shared request sender, used only by OnProfileButtonClicked; the list, approve, reject
        /// and logout handlers each create their own GETWebRequest.
        /// </summary>
        GETWebRequest gtr;
        /// <summary>
        /// Request parameters reused by OnProfileButtonClicked, which overwrites action, token,
        /// timestamp, signature and input on every call; the other handlers build a fresh Parameter
        /// or Parameter2 locally.
        /// </summary>
        Parameter param;
        int zyear;

        public object NonCheckBox { get; private set; }
        /// <summary>
        /// Backing property for ItemClickCommand, registered under the name "Command" with Checkbox
        /// given as the declaring type.
        /// </summary>
        public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(ICommand), typeof(Checkbox), null);
        /// <summary>
        /// Applications from the last load. OnAppearing clears it and replaces it with the parsed
        /// list only when that list is non-empty, so an empty or failed load leaves it empty. The
        /// approve, reject and details handlers all search it, and bulk approve and reject change
        /// appstatus on its records in place.
        /// </summary>
        public List<CLeave> c { get; set; }
        /// <summary>
        /// Backing property for CommandParameter, registered with the same declaring type as
        /// CommandProperty.
        /// </summary>
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create("CommandParameter", typeof(object), typeof(Checkbox), null);
        /// <summary>
        /// Transparent per-row buttons whose id is the row index; Button_Clicked scans this list to
        /// find the row of the clicked button.
        /// </summary>
        public List<ButtonWId> btnList { get; set; }
        /// <summary>
        /// Per-row details grids (gdInner) whose id is the row index; Grid_Clicked scans this list
        /// to match the tapped grid.
        /// </summary>
        public List<GridWId> gridList { get; set; }
        /// <summary>
        /// Hidden per-row labels carrying staff number, staff name, date text, leave type and
        /// duration; the click handlers read them to work out which record in c was tapped, and
        /// pass them on to Approval_MoreInfo.
        /// </summary>
        public List<LabelWId> lblList { get; set; }
        /// <summary>
        /// Row counter used as the id of each row's grid, label and buttons; OnAppearing resets it
        /// to 0 before building, so ids run 0, 1, 2 in the order of c.
        /// </summary>
        public int row { get; set; }

        ActivityIndicator indicator { get; set; }
        /// <summary>
        /// Vertical stack holding one boxLayout per application; SelectAllCheckbox_OnCheckChanged
        /// walks its children to reach the row checkboxes, so its nesting must stay as OnAppearing
        /// builds it.
        /// </summary>
        StackLayout contentGrid { get; set; }
        Image bAnnouncement { get; set; }
        Image bProfile { get; set; }
        Image bSearch { get; set; }
        Image bCalendar { get; set; }
        Label selectAllLbl { get; set; }
        /// <summary>
        /// Header checkbox whose state is copied onto every row checkbox; OnAppearing resets it to
        /// unchecked on each rebuild.
        /// </summary>
        Checkbox selectAllCheckbox { get; set; }

        public List<CLeave> leaveLst { get; set; }
        /// <summary>
        /// Leave numbers, parsed from CLeave.leaveno, of the rows currently ticked. Only
        /// Checkbox_OnCheckChanged changes it apart from the clear in OnAppearing, and
        /// ApproveButtonSelected_Clicked reads it to choose which records to send.
        /// </summary>
        List<int> selectedLeave { get; set; }


        /// <summary>
        /// Builds the fixed frame once: header, select-all row, scrolling row list, bulk approve
        /// button and footer, plus the side panel and back navigation. The per-application rows are
        /// added later by OnAppearing, so contentGrid is empty after construction.
        /// </summary>
        public Approval() : base(PanelSetEnum.psLeftRight)
        {
            gtr = new GETWebRequest();
            param = new Parameter();
            zyear = DateTime.Now.Year;

            Title = main.pageTitle;
            // On iOS only, pages pushed above this one show a back button titled "Back"; this page
            // hides its own navigation bar and draws its header through HeaderStack instead.
            if (Device.RuntimePlatform == Device.iOS)
                NavigationPage.SetBackButtonTitle(this, "Back");
            NavigationPage.SetHasNavigationBar(this, false);
            this.BackgroundColor = Color.White;

            btnList = new List<ButtonWId>();
            gridList = new List<GridWId>();
            lblList = new List<LabelWId>();
            c = new List<CLeave>();
            leaveLst = new List<CLeave>();
            selectedLeave = new List<int>();

            selectAllCheckbox = new Checkbox
            {
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = main.checkboxWidth,
                HeightRequest = main.checkboxHeight,
                Checked = false,
                Margin = new Thickness(0, 10, 0, 10),
                HorizontalOptions = LayoutOptions.Center
            };
            // Changing this checkbox pushes its state to every row checkbox; see
            // SelectAllCheckbox_OnCheckChanged.
            selectAllCheckbox.CheckedChanged += SelectAllCheckbox_OnCheckChanged;

            selectAllLbl = new Label
            {
                Text = "Select All",
                Margin = new Thickness(10, 0, 0, 0),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                TextColor = Color.Black,
                FontAttributes = FontAttributes.Bold,
                IsVisible = true,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };

            TapGestureRecognizer tlblclick = new TapGestureRecognizer();
            tlblclick.Tapped += async (s, e) =>
            {
                SelectAllCheckbox_OnCheckChanged(s, e);
            };

            var selectAllGrid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
            };
            // Column 0 gets 0.2 / (0.2 + 2) = 1/11 of the width, the same fraction OnAppearing
            // gives each row's checkboxLayout, so the select-all box lines up above the row boxes.
            selectAllGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.2, GridUnitType.Star) });
            selectAllGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });

            var gdInner = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.Center
            };
            gdInner.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4.6, GridUnitType.Star) });
            gdInner.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

            gdInner.Children.Add(selectAllLbl, 0, 0);

            // One-unit-high separator drawn under the select-all row, using the shared separator
            // colour.
            var bxAllV = new BoxView
            {
                HeightRequest = 1,
                WidthRequest = selectAllGrid.WidthRequest,
                Color = main.separatorColor
            };

            selectAllGrid.Children.Add(selectAllCheckbox, 0, 0);
            selectAllGrid.Children.Add(gdInner, 1, 0);

            contentGrid = new StackLayout
            {
                Spacing = 0
            };

            // Bulk approve button, placed in the fixed row above the footer; it sends every ticked
            // application in one request.
            var applBtn = new ButtonWId
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End,
                Text = "Approve".ToUpper(),
                HeightRequest = main.buttonHeight,
                BackgroundColor = main.buttonOrangeColor,
                BorderColor = main.buttonOrangeColor,
                BorderWidth = 1,
                TextColor = Color.White,
                Margin = new Thickness(10, 10, 10, 10)
            };
            applBtn.Clicked += ApproveButtonSelected_Clicked;

            ButtonWId rejBtn = new ButtonWId
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Text = "Reject Selected".ToUpper(),
                FontSize = 12,
                HeightRequest = 35,
                BackgroundColor = main.redColor,
                BorderColor = main.redColor,
                BorderWidth = 1,
                TextColor = Color.White,
                Margin = new Thickness(10, 0, 10, 10)
            };

            btnList = new List<ButtonWId>();
            gridList = new List<GridWId>();

            LeftSwipeSize = 10;
            TransparentSize = new Thickness(50, 0, 50, 20);

            // Tapping the header's side-menu icon flips IsShowLeftPanel, opening the left panel
            // when closed and closing it when open.
            TapGestureRecognizer trg = new TapGestureRecognizer();
            trg.Tapped += (object s, EventArgs e) =>
            {
                IsShowLeftPanel = !IsShowLeftPanel;
            };

            // Header in inner-page mode: its menu icon toggles the panel through trg and its back
            // icon pops this page through back1trg below.
            HeaderStack header = new HeaderStack((int)MenuEnum.PageInner, false);
            header.hSideMenu.GestureRecognizers.Add(trg);
            header.headerTitle.Text = "Pending My Approval".ToUpper();

            // Select-all grid plus its separator, with a height request of 40, placed in a grid
            // row of headerfooterBarHeight.
            StackLayout selectAllLayout = new StackLayout
            {
                Spacing = 0,
                Orientation = StackOrientation.Vertical,
                Children =
                {
                    selectAllGrid,
                    bxAllV
                },
                HeightRequest = 40
            };

            StackLayout contentLayout = new StackLayout
            {
                Children =
                        {
                            contentGrid
                        }
            };

            var innerFooter = new StackLayout { Orientation = StackOrientation.Vertical, Children = { applBtn } };

            // Only the row list scrolls; the header, select-all row, approve button and footer
            // stay fixed in gridContent.
            StackLayout scrollLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Children = {
                     new ScrollView
                    {
                        Content = contentLayout
                    }
                }
            };

            FooterStack footer = new FooterStack();

            if (Device.RuntimePlatform == Device.iOS)
            {
                footer.Padding = new Thickness(0, 0, 0, 30);
            }

            // Page grid. On iOS, row 0 is an extra TopBarHeight row for TopBarStack, which shifts
            // every later child down by one. The header and select-all rows are
            // headerfooterBarHeight each, the list takes the remaining star space, the approve
            // button row is 60 and the footer row is FooterHeight on iOS or 40 elsewhere.
            var gridContent = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            if (Device.RuntimePlatform == Device.iOS)
                gridContent.RowDefinitions.Add(new RowDefinition { Height = new GridLength(main.TopBarHeight, GridUnitType.Absolute) });

            gridContent.RowDefinitions.Add(new RowDefinition { Height = new GridLength(main.headerfooterBarHeight, GridUnitType.Absolute) });
            gridContent.RowDefinitions.Add(new RowDefinition { Height = new GridLength(main.headerfooterBarHeight, GridUnitType.Absolute) });
            gridContent.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            gridContent.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60, GridUnitType.Absolute) });

            if (Device.RuntimePlatform == Device.iOS)
            {
                gridContent.RowDefinitions.Add(new RowDefinition { Height = new GridLength(main.FooterHeight, GridUnitType.Absolute) });
            }
            else
            {
                gridContent.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) });
            }

            // Child row indices must match the row definitions above: iOS fills rows 0 to 5, other
            // platforms rows 0 to 4, with the same order of header, select-all, list, approve
            // button and footer.
            if (Device.RuntimePlatform == Device.iOS)
            {
                gridContent.Children.Add(new TopBarStack(), 0, 0);
                gridContent.Children.Add(header, 0, 1);
                gridContent.Children.Add(selectAllLayout, 0, 2);
                gridContent.Children.Add(scrollLayout, 0, 3);
                gridContent.Children.Add(innerFooter, 0, 4);
                gridContent.Children.Add(footer, 0, 5);
            }
            else
            {
                gridContent.Children.Add(header, 0, 0);
                gridContent.Children.Add(selectAllLayout, 0, 1);
                gridContent.Children.Add(scrollLayout, 0, 2);
                gridContent.Children.Add(innerFooter, 0, 3);
                gridContent.Children.Add(footer, 0, 4);
            }

            // Side panel sized from the same header height; tapping its header menu closes the
            // panel.
            var sideBar = new SideBarPanel(main.headerfooterBarHeight);

            TapGestureRecognizer closeSidebarTrg = new TapGestureRecognizer();
            closeSidebarTrg.Tapped += (object s, EventArgs e) =>
            {
                ClosePanel();
            };
            sideBar.headerMenu.GestureRecognizers.Add(closeSidebarTrg);
            sideBar.BackgroundColor = main.sideMenuBgColor;

            // The left panel starts invisible and OnAppearing sets its opacity to 1, so it shows
            // only while this page is on screen; the back tap hides it again before popping.
            LeftPanel.Opacity = 0;
            SpeedAnimatePanel = 200;

            LeftPanel.Content = sideBar;
            // global side menu ended

            TapGestureRecognizer back1trg = new TapGestureRecognizer();
            // Back tap: hides the left panel first, then pops this page off the navigation stack.
            back1trg.Tapped += async (object s, EventArgs e) =>
            {
                LeftPanel.Opacity = 0;
                await Navigation.PopAsync();
            };
            header.hBackMenu.GestureRecognizers.Add(back1trg);

            // ContentLayout belongs to the SideBarPage base; gridContent is the only child this
            // page adds to it.
            ContentLayout.Children.Add(gridContent);
        }


        /// <summary>
        /// Bulk approve. It collects every record in c whose leaveno equals the string form of a
        /// ticked id, sets appstatus 2 on each, and posts them all as "leaveapplications" with
        /// action "leave.bulk_approve" through sendRequest2. With nothing ticked it shows an error
        /// and sends nothing.
        /// </summary>
        async void ApproveButtonSelected_Clicked(object sender, EventArgs e)
        {
            List<CLeave> cLeaves = new List<CLeave>();
            if (selectedLeave.Count > 0)
            {
                // Matching compares leaveno with the integer's ToString, so it holds only when
                // leaveno is already in plain decimal form: a leaveno of "0042" became id 42 and
                // compares as "42". An id present twice in selectedLeave adds the same record to
                // cLeaves twice.
                foreach (CLeave cl in c)
                {
                    for (int i = 0; i < selectedLeave.Count; i++)
                    {
                        if (cl.leaveno == selectedLeave[i].ToString())
                        {
                            // cl is a reference into c (a foreach variable over a struct could not
                            // be assigned), so the new appstatus stays on that record until
                            // OnAppearing reloads c.
                            cl.appstatus = 2;
                            cLeaves.Add(cl);
                        }
                    }
                }

                // param_dic starts empty and is later replaced by the response dictionary;
                // param_dic2 is the request input.
                Dictionary<String, Object> param_dic = new Dictionary<string, object>();
                Dictionary<String, Object> param_dic2 = new Dictionary<string, object>();
                param_dic2.Add("leaveapplications", cLeaves);

                // Bulk approve uses Parameter2 and sendRequest2, while the single-action requests
                // use Parameter and sendRequest; this local param hides the field of the same
                // name.
                Parameter2 param = new Parameter2();
                string success_msg = "Leave successfully approved!";
                param.action_name = "leave.bulk_approve";
                param.tokenid = App.token;
                param.access_key_id = main.access_key_id;

                // The timestamp is set before hashing so the signature covers the exact string
                // sent. DateTime.Now.ToString() follows the device culture, so its format varies
                // by locale.
                param.timestamp = DateTime.Now.ToString();
                // Signature: a hash of token, action name, timestamp and access key joined in that
                // order, keyed by the secret key followed by the token. Every request on this page
                // signs the same way, so a change to the order here must be made in all of them.
                param.signature = Encode.GenerateHash($"{param.tokenid}{param.action_name}{param.timestamp}{param.access_key_id}", $"{main.secretkey}{App.token}");

                param.input = param_dic2;

                GETWebRequest gtr = new GETWebRequest();

                try
                {
                    // Success means a "status" entry whose text contains "success"; any other
                    // response goes to the error branch.
                    param_dic = gtr.sendRequest2(param);
                    bool isSuccess = false;
                    foreach (KeyValuePair<String, Object> kvp in param_dic)
                    {
                        if (kvp.Key.ToString().Equals("status") && kvp.Value.ToString().Contains("success"))
                        {
                            isSuccess = true;
                        }
                    }


                    if (isSuccess)
                    {
                        await DisplayAlert("Submitted!", success_msg, "OK");
                        // Calling OnAppearing directly reloads the list from the server and clears
                        // every tick, the select-all box and selectedLeave, so the approved
                        // records drop out if the server no longer lists them.
                        OnAppearing();
                    }
                    else
                    {
                        // If the response has no "error_msg" entry, the alert shows an empty
                        // message.
                        string error_msg = "";

                        foreach (KeyValuePair<string, object> kvp in param_dic)
                        {
                            if (kvp.Key.ToString().Equals("error_msg"))
                            {
                                error_msg = kvp.Value.ToString();
                            }
                        }

                        await DisplayAlert("Error", error_msg, "OK");
                    }

                }
                catch (Exception ex)
                {
                    // GetOriginalException gives back the message to report; it is shown with a
                    // retry hint and nothing is reloaded, so the ticks and the appstatus changes
                    // on c remain.
                    string originalMessage = "";
                    ex.GetOriginalException(out originalMessage);
                    await DisplayAlert("Error!", originalMessage + Environment.NewLine + "Please try again!", "OK");
                }
            }
            else
            {
                await DisplayAlert("Error!", "Unable to approve due to no any selected leave application(s)." + Environment.NewLine + "Please try again!", "OK");
            }
        }
        /// <summary>
        /// Copies the select-all state onto each row checkbox by walking the fixed nesting built in
        /// OnAppearing: contentGrid, then boxLayout, then tbLayout, then checkboxLayout, then the
        /// Checkbox. selectedLeave is changed only in Checkbox_OnCheckChanged, so bulk approve sees
        /// these ticks only if setting Checked raises CheckedChanged on each row checkbox.
        /// </summary>
        void SelectAllCheckbox_OnCheckChanged(object s, EventArgs e)
        {
            foreach (View v in contentGrid.Children)
            {
                // GetType equality rather than "is": only plain StackLayout and Checkbox instances
                // match, so a row wrapped in a subclass or in a different layout type is skipped
                // without notice.
                if (v.GetType() == typeof(StackLayout))
                {
                    StackLayout sl1 = (StackLayout)v;
                    foreach (View v1 in sl1.Children)
                    {
                        if (v1.GetType() == typeof(StackLayout))
                        {
                            StackLayout sl2 = (StackLayout)v1;
                            foreach (View v2 in sl2.Children)
                            {
                                if (v2.GetType() == typeof(StackLayout))
                                {
                                    StackLayout sl3 = (StackLayout)v2;

                                    foreach (View v3 in sl3.Children)
                                    {
                                        if (v3.GetType() == typeof(Checkbox))
                                        {
                                            Checkbox chk = (Checkbox)v3;
                                            chk.Checked = selectAllCheckbox.Checked;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fetches the profile for the current token with "personnel.view_profile", fills blank
        /// fields for display and pushes a Profile page. It reuses the shared gtr and param fields,
        /// overwriting their previous contents on each call.
        /// </summary>
        async void OnProfileButtonClicked(object sender, System.EventArgs e)
        {
            param.action_name = "personnel.view_profile";
            param.tokenid = App.token;
            param.access_key_id = main.access_key_id;

            param.timestamp = DateTime.Now.ToString();
            param.signature = Encode.GenerateHash($"{param.tokenid}{param.action_name}{param.timestamp}{param.access_key_id}", $"{main.secretkey}{App.token}");

            Dictionary<String, Object> param_dic = new Dictionary<string, object>();
            // The request input is an empty dictionary; only the signed token fields are sent.
            param.input = param_dic;

            try
            {
                Dictionary<string, object> result = gtr.sendRequest(param);
                // The response is parsed twice: result["results"] is JSON text whose "object"
                // entry is the profile, and that entry's text is deserialized again into CProfile.
                // A missing "results" or "object" key throws KeyNotFoundException and ends in the
                // catch.
                object profileObj = JsonConvert.DeserializeObject<Dictionary<string, object>>(result["results"].ToString())["object"];
                CProfile myprofile = JsonConvert.DeserializeObject<CProfile>(profileObj.ToString());
                HRHelper.printMsg(profileObj.ToString());

                // Only an exact empty string counts as no photo. Then gender 1 gives "Male" with
                // profilepic.png and any other value gives "Female" with profilefemale.png;
                // genderdesc is set only on this path. Otherwise main.photourl is prefixed, and a
                // null photourl also takes that branch, leaving just main.photourl.
                if (myprofile.photourl == "")
                {
                    if (myprofile.gender == 1)
                    {
                        myprofile.genderdesc = "Male";
                        myprofile.photourl = "profilepic.png";
                    }
                    else
                    {
                        myprofile.genderdesc = "Female";
                        myprofile.photourl = "profilefemale.png";
                    }
                }
                else
                {
                    myprofile.photourl = main.photourl + myprofile.photourl;
                }

                // Empty contact, postcode, city and icold fields become "-" so the profile page
                // has a placeholder; null values are left as they are.
                if (myprofile.homephone == "")
                {
                    myprofile.homephone = "-";
                }
                if (myprofile.handphone == "")
                {
                    myprofile.handphone = "-";
                }
                if (myprofile.officephone == "")
                {
                    myprofile.officephone = "-";
                }
                if (myprofile.postcode == "")
                {
                    myprofile.postcode = "-";
                }
                if (myprofile.city == "")
                {
                    myprofile.city = "-";
                }
                if (myprofile.icold == "")
                {
                    myprofile.icold = "-";
                }

                // The three address lines are joined with no separator, e.g. "Lot 5 " and "Main
                // Road" give "Lot 5 Main Road" only because the first part ends in a space.
                myprofile.address = myprofile.address1 + myprofile.address2 + myprofile.address3;

                Profile profile = new Profile(myprofile);
                await Navigation.PushAsync(profile);
            }
            catch (Exception ex)
            {
                string originalMessage = "";
                ex.GetOriginalException(out originalMessage);
                await DisplayAlert("Error!", originalMessage + Environment.NewLine + "Please try again!", "OK");
                return;
            }
        }

        /// <summary>
        /// Opens the details page for a tapped row. The tapped gdInner's id is its row index; the
        /// grid with that id is found in gridList, then the hidden label with the same id in
        /// lblList. c is then searched for a record with the label's staff number and leave type
        /// whose start date appears in the label's date text.
        /// </summary>
        void Grid_Clicked(object sender, EventArgs e)
        {
            GridWId gsender = (GridWId)sender;
            string date = "";
            string type = "";
            LabelWId sLabel = new LabelWId();
            // This local selectedLeave hides the field of the same name. If nothing matches, this
            // empty CLeave and the blank LabelWId are passed to Approval_MoreInfo unchanged.
            CLeave selectedLeave = new CLeave();

            foreach (GridWId gridWId in gridList)
            {
                if (gridWId.id.ToString().Equals(gsender.id.ToString()))
                {
                    foreach (LabelWId labelWId in lblList)
                    {
                        if (labelWId.id.ToString().Equals(gridWId.id.ToString()))
                        {
                            date = labelWId.leaveDate;
                            type = labelWId.leaveType;
                            sLabel = labelWId;
                        }
                    }
                }
            }

            // Records are matched by staff number, type and start date because the hidden label
            // holds no leave number. The last match wins: with a label date of "01/03 - 02/03",
            // records starting "01/03" and "02/03" for the same staff and type both match, and the
            // later one in c is chosen.
            foreach (CLeave cl in c)
            {
                if (cl.staffno == sLabel.staffno && cl.leavetype == type)
                {
                    foreach (KeyValuePair<string, string> kvp in cl.leave)
                    {
                        // Contains is substring matching on text, applied to every leave entry
                        // whose key contains "start", so a date range matches any record whose
                        // start equals either of its ends.
                        if (kvp.Key.ToString().Contains("start") && date.Contains(kvp.Value.ToString()))
                        {
                            selectedLeave = cl;
                        }
                    }
                }
            }

            Approval_MoreInfo gdi = new Approval_MoreInfo(selectedLeave, sLabel);
            // PushAsync is not awaited, so the handler returns before navigation finishes.
            this.Navigation.PushAsync(gdi);
        }

        /// <summary>
        /// Same lookup as Grid_Clicked, keyed by the id of a per-row ButtonWId found in btnList
        /// instead of a grid. Both rely on the row index shared with lblList, so any change to how
        /// ids are assigned in OnAppearing affects both handlers.
        /// </summary>
        void Button_Clicked(object sender, EventArgs e)
        {
            ButtonWId gsender = (ButtonWId)sender;
            string date = "";
            string type = "";
            LabelWId sLabel = new LabelWId();
            CLeave selectedLeave = new CLeave();

            foreach (ButtonWId buttonWId in btnList)
            {
                if (buttonWId.id.ToString().Equals(gsender.id.ToString()))
                {
                    foreach (LabelWId labelWId in lblList)
                    {
                        if (labelWId.id.ToString().Equals(buttonWId.id.ToString()))
                        {
                            date = labelWId.leaveDate;
                            type = labelWId.leaveType;
                            sLabel = labelWId;
                        }
                    }
                }
            }

            foreach (CLeave cl in c)
            {
                if (cl.staffno == sLabel.staffno && cl.leavetype == type)
                {
                    foreach (KeyValuePair<string, string> kvp in cl.leave)
                    {
                        if (kvp.Key.ToString().Contains("start") && date.Contains(kvp.Value.ToString()))
                        {
                            selectedLeave = cl;
                        }
                    }
                }
            }

            Approval_MoreInfo gdi = new Approval_MoreInfo(selectedLeave, sLabel);
            this.Navigation.PushAsync(gdi);
        }

        /// <summary>
        /// Rebuilds the whole list on every appearance, including the direct calls after approve
        /// and reject. It resets all row state, loads applications with action
        /// "leave.list_leave_to_approve" and application_type "application", then adds one row per
        /// record to contentGrid. sendRequest returns its dictionary directly, so rows are built
        /// only after the response arrives.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Makes the left panel visible, undoing the opacity 0 set in the constructor or by the
            // back tap.
            LeftPanel.Opacity = 1;

            // Clearing these together keeps lblList, btnList and gridList in step with the row
            // ids, which restart at 0 below.
            contentGrid.Children.Clear();
            lblList.Clear();
            btnList.Clear();
            gridList.Clear();
            c.Clear();
            selectedLeave.Clear();
            // Runs after contentGrid is cleared, so if resetting the box raises CheckedChanged,
            // the select-all handler finds no rows to change.
            selectAllCheckbox.Checked = false;
            // Page width read once for this build; the row column widths below are fractions of it
            // and are not recomputed on later size changes.
            double fullWidth = this.Width;

            Parameter param = new Parameter();

            Dictionary<String, Object> param_dic = new Dictionary<string, object>();
            param.action_name = "leave.list_leave_to_approve";
            param.tokenid = App.token;
            param.access_key_id = main.access_key_id;

            param.timestamp = DateTime.Now.ToString();
            param.signature = Encode.GenerateHash($"{param.tokenid}{param.action_name}{param.timestamp}{param.access_key_id}", $"{main.secretkey}{App.token}");
            param_dic.Add("application_type", "application");

            param.input = param_dic;

            GETWebRequest gtr = new GETWebRequest();
            try
            {
                Dictionary<string, object> result = gtr.sendRequest(param);

                object response = "";
                // Takes "results" when present, otherwise "error_msg"; if neither key exists the
                // indexer throws KeyNotFoundException into the catch. An error text that is not a
                // JSON object also makes the DeserializeObject call below throw.
                if (result.TryGetValue("results", out response))
                {
                    response = result["results"];
                }
                else
                {
                    response = result["error_msg"];
                }

                HRHelper.printMsg(response.ToString());

                List<CLeave> applications = new List<CLeave>();
                result = JsonConvert.DeserializeObject<Dictionary<string, object>>(response.ToString());

                // Only the "leave_application" entry is used; its value's JSON text is parsed
                // again as a list of CLeave records.
                foreach (KeyValuePair<string, object> kvp in result)
                {
                    if (kvp.Key.ToString() == "leave_application")
                    {
                        applications = JsonConvert.DeserializeObject<List<CLeave>>(kvp.Value.ToString());
                    }
                }

                // An empty list leaves c as it was cleared above, so the page then shows no rows.
                if (applications.Count > 0)
                {
                    c = applications;
                }
            }
            catch (Exception ex)
            {
                // Load failures are logged and reported; the list stays empty.
                string originalMessage = "";
                ex.GetOriginalException(out originalMessage);
                HRHelper.printMsg(originalMessage);
                // OnAppearing is not async, so the alert is not awaited; the return skips the row
                // loop entirely.
                DisplayAlert("Error!", originalMessage + Environment.NewLine + "Please try again!", "OK");
                return;
            }

            row = 0;

            try
            {
                // Each row is a horizontal tbLayout of checkbox, details and reject columns,
                // wrapped with a separator in boxLayout; this nesting is exactly what
                // SelectAllCheckbox_OnCheckChanged walks.
                foreach (CLeave application in c)
                {
                    var indiGrid = new Grid
                    {
                        ColumnSpacing = 0,
                        RowSpacing = 0,
                        BackgroundColor = main.gridBackgroundColor
                    };
                    indiGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.2, GridUnitType.Star) });
                    indiGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.5, GridUnitType.Star) });
                    indiGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) });
                    indiGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

                    // Details grid with label, colon and value columns in proportions 1.5 : 0.1 :
                    // 3, about 33%, 2% and 65% of its width; four auto rows always, plus a fifth
                    // only when a reason is present.
                    var gdInner = new GridWId
                    {
                        ColumnSpacing = 0,
                        RowSpacing = 0,
                    };
                    gdInner.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.5, GridUnitType.Star) });
                    gdInner.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.1, GridUnitType.Star) });
                    gdInner.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
                    gdInner.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                    gdInner.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                    gdInner.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                    gdInner.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                    if (application.reason != null && application.reason != "")
                        gdInner.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

                    string detail = "";
                    // ToString on a null staffname throws, and the outer catch then only logs, so
                    // rows from that record onward are not built.
                    string staffname = application.staffname.ToString();
                    string endDate = "";
                    string startDate = "";
                    string halfDayType = "";
                    // Dates come from the record's leave dictionary by key substring: any key
                    // containing "start", "end" or "halfdaytype". If several keys contain the same
                    // word, the last one read wins.
                    foreach (KeyValuePair<string, string> kvp in application.leave)
                    {
                        if (kvp.Key.ToString().Contains("start"))
                        {
                            startDate = kvp.Value.ToString();
                        }
                        if (kvp.Key.ToString().Contains("end"))
                        {
                            endDate = kvp.Value.ToString();
                        }
                        if (kvp.Key.ToString().Contains("halfdaytype"))
                        {
                            halfDayType = kvp.Value.ToString();
                        }
                    }
                    string date = "";
                    // Equal start and end dates show one date; otherwise "start - end", e.g.
                    // "01/03" and "05/03" give "01/03 - 05/03". This same text is stored on the
                    // hidden label and matched by the click handlers.
                    if (startDate != endDate)
                    {
                        date = startDate + " - " + endDate;
                    }
                    else
                    {
                        date = startDate;
                    }
                    string type = application.leavetype;
                    string duration = "";
                    // E.g. duration 0.5 with half-day type "AM" gives "0.5 days (AM)"; with no
                    // half-day type it is just "0.5 days".
                    if (halfDayType != "")
                    {
                        duration = application.duration + " days (" + halfDayType + ")";
                    }
                    else
                    {
                        duration = application.duration + " days";
                    }
                    // detail stacks name, date, type and duration on separate lines and becomes
                    // the hidden label's Text.
                    detail = staffname + Environment.NewLine + date + Environment.NewLine + type + Environment.NewLine + duration;

                    var staffNameLabel = new Label
                    {
                        Text = "Staff Name",
                        FontSize = 12,
                        TextColor = Color.Black,
                        Margin = new Thickness(10, 0, 0, 0),
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.Center,
                    };

                    var dateLabel = new Label
                    {
                        Text = "Date",
                        FontSize = 12,
                        TextColor = Color.Black,
                        Margin = new Thickness(10, 0, 10, 0),
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.Center,
                    };

                    var typeLabel = new Label
                    {
                        Text = "Leave Type",
                        FontSize = 12,
                        TextColor = Color.Black,
                        Margin = new Thickness(10, 0, 0, 0),
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.Center,
                    };

                    var durationLabel = new Label
                    {
                        Text = "Duration",
                        FontSize = 12,
                        TextColor = Color.Black,
                        Margin = new Thickness(10, 0, 0, 0),
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.Center,
                    };

                    var reasonLabel = new Label
                    {
                        Text = "Reason",
                        FontSize = 12,
                        TextColor = Color.Black,
                        Margin = new Thickness(10, 0, 0, 0),
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.Center,
                    };

                    // Colon separators, one per details row, aligned to the end of the narrow
                    // middle column so they sit against the values.
                    var rsLabel = new Label
                    {
                        Text = ":",
                        FontSize = 12,
                        TextColor = Color.Black,
                        Margin = new Thickness(0, 0, 0, 0),
                        HorizontalOptions = LayoutOptions.End,
                        VerticalOptions = LayoutOptions.Center,
                    };

                    var rsLabel1 = new Label
                    {
                        Text = ":",
                        FontSize = 12,
                        TextColor = Color.Black,
                        Margin = new Thickness(0, 0, 0, 0),
                        HorizontalOptions = LayoutOptions.End,
                        VerticalOptions = LayoutOptions.Center,
                    };

                    var rsLabel2 = new Label
                    {
                        Text = ":",
                        FontSize = 12,
                        TextColor = Color.Black,
                        Margin = new Thickness(0, 0, 0, 0),
                        HorizontalOptions = LayoutOptions.End,
                        VerticalOptions = LayoutOptions.Center,
                    };

                    var rsLabel3 = new Label
                    {
                        Text = ":",
                        FontSize = 12,
                        TextColor = Color.Black,
                        Margin = new Thickness(0, 0, 0, 0),
                        HorizontalOptions = LayoutOptions.End,
                        VerticalOptions = LayoutOptions.Center,
                    };

                    var rsLabel4 = new Label
                    {
                        Text = ":",
                        FontSize = 12,
                        TextColor = Color.Black,
                        Margin = new Thickness(0, 0, 0, 0),
                        HorizontalOptions = LayoutOptions.End,
                        VerticalOptions = LayoutOptions.Center,
                    };

                    var snLabel = new Label
                    {
                        Text = staffname,
                        FontSize = 12,
                        TextColor = Color.Black,
                        Margin = new Thickness(0, 0, 10, 0),
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.Center,
                    };
                    var dtLabel = new Label
                    {
                        Text = date,
                        FontSize = 12,
                        TextColor = Color.Black,
                        Margin = new Thickness(0, 0, 10, 0),
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.Center,
                    };

                    var ltLabel = new Label
                    {
                        Text = type,
                        FontSize = 12,
                        TextColor = Color.Black,
                        Margin = new Thickness(0, 0, 10, 0),
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.Center,
                    };

                    var durLabel = new Label
                    {
                        Text = duration,
                        FontSize = 12,
                        TextColor = Color.Black,
                        Margin = new Thickness(0, 0, 10, 0),
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.Center,
                    };

                    var reasonValueLabel = new Label
                    {
                        Text = application.reason,
                        FontSize = 12,
                        TextColor = Color.Black,
                        Margin = new Thickness(0, 0, 10, 0),
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.Center,
                    };
                    // Rows 0 to 3 are always filled; row 4 is filled only when a reason exists,
                    // matching the optional fifth row definition above.
                    gdInner.Children.Add(staffNameLabel, 0, 0);
                    gdInner.Children.Add(rsLabel, 1, 0);
                    gdInner.Children.Add(snLabel, 2, 0);
                    gdInner.Children.Add(dateLabel, 0, 1);
                    gdInner.Children.Add(rsLabel1, 1, 1);
                    gdInner.Children.Add(dtLabel, 2, 1);
                    gdInner.Children.Add(typeLabel, 0, 2);
                    gdInner.Children.Add(rsLabel2, 1, 2);
                    gdInner.Children.Add(ltLabel, 2, 2);
                    gdInner.Children.Add(durationLabel, 0, 3);
                    gdInner.Children.Add(rsLabel3, 1, 3);
                    gdInner.Children.Add(durLabel, 2, 3);

                    if (application.reason != null && application.reason != "")
                    {
                        gdInner.Children.Add(reasonLabel, 0, 4);
                        gdInner.Children.Add(rsLabel4, 1, 4);
                        gdInner.Children.Add(reasonValueLabel, 2, 4);
                    }

                    // Row index shared by gdInner, hiddenLabel and the button but.
                    // Grid_Clicked and Button_Clicked find the label by this id, so the three
                    // lists must be appended in the same pass, as at the end of this loop.
                    gdInner.id = row;

                    // The tap handler receives the tapped gdInner as sender, which Grid_Clicked
                    // casts to GridWId to read its row id.
                    TapGestureRecognizer tlblclick = new TapGestureRecognizer();
                    tlblclick.Tapped += async (s, e) =>
                    {
                        Grid_Clicked(s, e);
                    };
                    gdInner.GestureRecognizers.Add(tlblclick);

                    // Never shown. It carries this row's staff number, name, date text, type and
                    // duration for Grid_Clicked and Button_Clicked, and is passed whole to
                    // Approval_MoreInfo.
                    var hiddenLabel = new LabelWId
                    {
                        Text = detail,
                        staffno = application.staffno,
                        staffname = application.staffname,
                        leaveDate = date,
                        leaveType = type,
                        FontSize = 12,
                        TextColor = Color.Black,
                        Margin = new Thickness(10, 0, 0, 0),
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.Center,
                        id = row,
                        duration = durLabel.Text,
                        IsVisible = false,
                    };
                    var bxV = new BoxView
                    {
                        HeightRequest = 1,
                        WidthRequest = hiddenLabel.WidthRequest,
                        Color = main.separatorColor
                    };

                    ButtonWId but = new ButtonWId
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        WidthRequest = 360,
                        BackgroundColor = Color.Transparent,
                        id = row
                    };
                    but.Clicked += Button_Clicked;

                    // The row checkbox id is the leave number as an integer, the value a tick adds
                    // to selectedLeave. A leaveno that is not an integer string throws
                    // FormatException, which the outer catch only logs, so rows from that record
                    // onward are missing; a null leaveno converts to 0.
                    var rowCheckbox = new Checkbox
                    {
                        id = Convert.ToInt32(application.leaveno),
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.Center,
                        WidthRequest = main.checkboxWidth,
                        HeightRequest = main.checkboxHeight,
                        Checked = false,
                        Margin = new Thickness(0, 0, 0, 0)
                    };
                    rowCheckbox.CheckedChanged += Checkbox_OnCheckChanged;
                    rowCheckbox.SetBinding(XLabs.Forms.Controls.CheckBox.CheckedProperty, new Binding("id", BindingMode.TwoWay));

                    ButtonWId but1 = new ButtonWId
                    {
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        Text = "Approve",
                        FontSize = 12,
                        BorderRadius = 10,
                        HeightRequest = 35,
                        WidthRequest = 85,
                        BackgroundColor = Color.Transparent,
                        BorderColor = main.greenColor,
                        BorderWidth = 1,
                        TextColor = main.greenColor,
                        Margin = new Thickness(0, 0, 5, 0),
                        id = row
                    };


                    // The reject button carries the leave number as its id, not the row index, so
                    // RejectButton_Clicked finds its record in c directly.
                    ButtonWId but2 = new ButtonWId
                    {
                        Text = "Reject".ToUpper(),
                        FontSize = 12,
                        BorderRadius = 10,
                        HeightRequest = 35,
                        WidthRequest = 85,
                        BackgroundColor = Color.Transparent,
                        BorderColor = main.redColor,
                        BorderWidth = 1,
                        TextColor = main.redColor,
                        Margin = new Thickness(0, 0, 5, 0),
                        id = Convert.ToInt32(application.leaveno),
                    };
                    // Rejecting asks for confirmation first, then sends a request for this one
                    // record.
                    but2.Clicked += RejectButton_Clicked;

                    StackLayout checkboxLayout = new StackLayout
                    {

                        Spacing = 0,
                        Orientation = StackOrientation.Vertical,
                        VerticalOptions = LayoutOptions.Center,
                        Children =
                        {
                            rowCheckbox
                        }
                    };

                    StackLayout actionsLayout = new StackLayout
                    {

                        Spacing = 0,
                        Orientation = StackOrientation.Vertical,
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions = LayoutOptions.Center,
                        Children =
                        {
                            but2
                        }
                    };

                    StackLayout contentsLayout = new StackLayout
                    {
                        Spacing = 0,
                        VerticalOptions = LayoutOptions.Start,
                        Children =
                        {
                            gdInner
                        }
                    };

                    // The three column fractions add up to the full width: 1/11 + 15/22 + 5/22 =
                    // 2/22 + 15/22 + 5/22 = 1. At a width of 330 this gives 30, 225 and 75.
                    checkboxLayout.WidthRequest = 1.0 / 11 * fullWidth;
                    contentsLayout.WidthRequest = 15.0 / 22 * fullWidth;
                    actionsLayout.WidthRequest = 5.0 / 22 * fullWidth;


                    StackLayout tbLayout = new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Children =
                        {
                            checkboxLayout,
                            contentsLayout,
                            actionsLayout
                        }
                    };

                    StackLayout boxLayout = new StackLayout
                    {
                        Spacing = 0,
                        VerticalOptions = LayoutOptions.Start,
                        Orientation = StackOrientation.Vertical,
                        Children =
                        {
                            tbLayout,
                            bxV
                        }
                    };

                    contentGrid.Children.Add(boxLayout);

                    // row is increased only after every id above has been set, so the first record
                    // gets id 0 and the next gets 1.
                    row += 1;
                    lblList.Add(hiddenLabel);
                    btnList.Add(but);
                    gridList.Add(gdInner);
                }
            }
            catch (Exception ex)
            {
                // Any failure while building rows is only logged: rows already added stay, the
                // rest are missing, and no alert is shown.
                HRHelper.printMsg(ex.ToString());
            }

        }

        /// <summary>
        /// Rejects one application after a Yes/No confirmation. The button id is matched against
        /// leaveno in c, and that record's leave_no and app_staff_no are sent with action
        /// "leave.reject_leave"; a "No" answer does nothing.
        /// </summary>
        async void RejectButton_Clicked(object sender, EventArgs e)
        {
            CLeave selectedLTR = new CLeave();
            bool answer = await DisplayAlert("Confirmation", "Are you sure that you want to reject this application?", "Yes", "No");

            if (answer)
            {
                ButtonWId gsender = sender as ButtonWId;

                foreach (CLeave cl in c)
                {
                    // If no record matches, selectedLTR stays a new empty CLeave and its fields
                    // are sent as they are.
                    if (cl.leaveno == gsender.id.ToString())
                    {
                        cl.appstatus = 2;
                        selectedLTR = cl;
                    }
                }

                string type = "reject";
                Dictionary<String, Object> param_dic = new Dictionary<string, object>();
                string remarksInput = null;
                if (remarksInput == null)
                    remarksInput = "";

                string app_staff_no = selectedLTR.appstaffno;
                string leave_no = selectedLTR.leaveno;

                // The request input is exactly these three entries, and comments is always sent as
                // an empty string.
                param_dic.Add("leave_no", leave_no);
                param_dic.Add("app_staff_no", app_staff_no);
                param_dic.Add("comments", remarksInput);


                Parameter param = new Parameter();

                string success_msg = "";
                if (type == "approve")
                {
                    param.action_name = "leave.approve_leave";
                    success_msg = "Leave successfully approved!";
                }
                else
                {
                    param.action_name = "leave.reject_leave";
                    success_msg = "Leave successfully rejected!";
                }
                param.tokenid = App.token;
                param.access_key_id = main.access_key_id;

                param.timestamp = DateTime.Now.ToString();
                param.signature = Encode.GenerateHash($"{param.tokenid}{param.action_name}{param.timestamp}{param.access_key_id}", $"{main.secretkey}{App.token}");

                param.input = param_dic;

                GETWebRequest gtr = new GETWebRequest();

                try
                {
                    // param_dic is reused to hold the response dictionary, which the success check
                    // and error lookup below read.
                    param_dic = gtr.sendRequest(param);
                    bool isSuccess = false;
                    foreach (KeyValuePair<String, Object> kvp in param_dic)
                    {
                        if (kvp.Key.ToString().Equals("status") && kvp.Value.ToString().Contains("success"))
                        {
                            isSuccess = true;
                        }
                    }


                    if (isSuccess)
                    {
                        await DisplayAlert("Submitted!", success_msg, "OK");
                        // A successful reject reloads the list, which also clears every tick.
                        OnAppearing();
                    }
                    else
                    {
                        string error_msg = "";

                        foreach (KeyValuePair<string, object> kvp in param_dic)
                        {
                            if (kvp.Key.ToString().Equals("error_msg"))
                            {
                                error_msg = kvp.Value.ToString();
                            }
                        }

                        await DisplayAlert("Error", error_msg, "OK");
                    }

                }
                catch (Exception ex)
                {
                    string originalMessage = "";
                    ex.GetOriginalException(out originalMessage);
                    await DisplayAlert("Error!", originalMessage + Environment.NewLine + "Please try again!", "OK");
                    return;
                }
            }
        }

        /// <summary>
        /// Keeps selectedLeave in step with one row checkbox: checking adds its id and unchecking
        /// removes the first occurrence. Senders that are not Checkbox are ignored, and unchecking
        /// an id not in the list changes nothing.
        /// </summary>
        void Checkbox_OnCheckChanged(object sender, EventArgs e)
        {
            var sn = sender as Checkbox;

            if (sn == null)
                return;

            if (sn.Checked)
            {
                selectedLeave.Add(sn.id);
            }
            else
            {
                selectedLeave.Remove(sn.id);
            }
        }

        /// <summary>
        /// Forces the sender checkbox to checked; this handler never unchecks.
        /// </summary>
        void CheckBoxClickedEvent(object sender, System.EventArgs eventArgs)
        {
            var sn = sender as Checkbox;
            if (sn == null)
                return;

            sn.Checked = true;
        }

        /// <summary>
        /// Typed wrapper that stores the command through CommandProperty.
        /// </summary>
        public ICommand ItemClickCommand
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        /// <summary>
        /// Typed wrapper that stores the parameter through CommandParameterProperty.
        /// </summary>
        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        /// <summary>
        /// After confirmation, marks the app logged out, deletes the first stored Token and
        /// UserProfile rows and sends a signed "logout" request. Then, whether the server reports
        /// success or not, it clears App.token and replaces MainPage with a new login navigation
        /// page.
        /// </summary>
        async void OnLogoutButtonClicked(object sender, System.EventArgs e)
        {
            bool answer = await DisplayAlert("Logout", "Do you want to logout?", "Yes", "No");

            if (answer)
            {
                App.IsUserLoggedIn = false;
                SQLiteConnection connection1 = DependencyService.Get<SQLiteInterface>().GetConnection();
                // CreateTable comes first so the query works on a database where the table does
                // not exist yet; only the first row of each table is deleted.
                connection1.CreateTable<Token>();
                Token row1 = connection1.Table<Token>().FirstOrDefault();
                if (row1 != null)
                    connection1.Delete(row1);

                SQLiteConnection connection2 = DependencyService.Get<SQLiteInterface>().GetConnection();
                connection2.CreateTable<UserProfile>();
                UserProfile row2 = connection2.Table<UserProfile>().FirstOrDefault();
                if (row2 != null)
                    connection2.Delete(row2);

                // No input is set on this request; only the signed token fields are sent.
                Parameter param = new Parameter();
                param.action_name = "logout";
                param.tokenid = App.token;
                param.access_key_id = main.access_key_id;

                param.timestamp = DateTime.Now.ToString();
                param.signature = Encode.GenerateHash($"{param.tokenid}{param.action_name}{param.timestamp}{param.access_key_id}", $"{main.secretkey}{App.token}");

                GETWebRequest gtr = new GETWebRequest();
                try
                {
                    Dictionary<String, Object> results = gtr.sendRequest(param);
                    bool isSuccess = false;

                    foreach (KeyValuePair<String, Object> kvp in results)
                    {
                        if (kvp.Key.ToString().Equals("status") && kvp.Value.ToString().Contains("success"))
                        {
                            isSuccess = true;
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

                    // Runs after either alert, so a reported failure still ends the local session.
                    App.token = null;
                    Application.Current.MainPage = new NavigationPage(new LoginPage()) { BarBackgroundColor = main.darkGreyColor, BarTextColor = Color.White };
                    // PopToRootAsync runs on this page's navigation after MainPage has already
                    // been replaced.
                    await Navigation.PopToRootAsync();
                }
                catch (Exception ex)
                {
                    // If the request throws, the stored rows are already deleted and
                    // IsUserLoggedIn is false, but App.token and MainPage are left as they were.
                    string originalMessage = "";
                    ex.GetOriginalException(out originalMessage);
                    await DisplayAlert("Error!", originalMessage + Environment.NewLine + "Please try again!", "OK");
                    return;
                }
            }
        }
    }
}
