/*
 * Shows one pending leave request as a grid of captions, colons and values (staff name, date,
 * leave type, duration, reason and an optional attachment), with an editor for the approver's
 * comments and Approve and Reject buttons. The constructor builds the whole view tree once. On iOS
 * the outer layout gains an extra top-bar row. Both buttons call sendLeaveRequest, which signs a
 * Parameter, sends it through GETWebRequest and pops the page when the response status contains
 * "success". The left panel's opacity and the attachmentClicked flag are reset in OnAppearing and
 * changed before navigation. The profile and logout handlers follow the same sign, send and parse
 * pattern.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syncfusion.SfCalendar.XForms;
using ScnSideMenu.Forms;
using Xamarin.Forms;
using Newtonsoft.Json;
using Syncfusion.SfChart.XForms;
using Plugin.Media;
using Plugin.Media.Abstractions;
using FreshEssentials;

namespace IxroMex.ELRANIX
{
    public class Approval_MoreInfo : SideBarPage
    {
        /// <summary>
        /// Set to true before the attachment viewer is pushed and reset to false in OnAppearing, so
        /// further taps on the file name do nothing until this page appears again.
        /// </summary>
        bool attachmentClicked;

        /// <summary>
        /// Assigned from clv in the constructor; sendLeaveRequest later reads its appstaffno and
        /// leaveno, and the grid shows its staffname and reason.
        /// </summary>
        public CLeave c { get; set; }
        /// <summary>
        /// Assigned from lbl in the constructor; supplies the date, leave type and duration texts
        /// shown in the value column.
        /// </summary>
        public LabelWId l {get; set;}
        /// <summary>
        /// Kept as a property so sendLeaveRequest can read the typed comments long after the
        /// constructor has returned.
        /// </summary>
        public Editor commentsEditor { get; set; }
        /// <summary>
        /// Used only by OnProfileButtonClicked; sendLeaveRequest and OnLogoutButtonClicked declare
        /// a local of the same name that hides this field.
        /// </summary>
        GETWebRequest gtr = new GETWebRequest();
        /// <summary>
        /// Overwritten field by field on each OnProfileButtonClicked call; the other request
        /// methods build their own local Parameter instead.
        /// </summary>
        Parameter param = new Parameter();
        int zyear;
        ActivityIndicator indicator { get; set; }
        Image bAnnouncement { get; set; }
        Image bProfile { get; set; }
        Image bSearch { get; set; }
        Image bCalendar { get; set; }
        public SideBarPanel sideBar { get; set; }
        /// <summary>
        /// clv and lbl must not be null, because their members are read directly while the labels
        /// are built and a null argument would throw NullReferenceException here.
        /// </summary>
        public Approval_MoreInfo(CLeave clv, LabelWId lbl) : base(PanelSetEnum.psLeftRight)
        {
            DateTime now = DateTime.Now;
            zyear = now.Year;
            Title = main.pageTitle;

            // The navigation bar is hidden on every platform; the HeaderStack back icon wired
            // further down does the popping instead.
            if (Device.RuntimePlatform == "iOS")
            {
                NavigationPage.SetBackButtonTitle(this, "Back");
            }
            NavigationPage.SetHasNavigationBar(this, false);


            this.BackgroundColor = Color.White;
            c = clv;
            l = lbl;

            Xamarin.Forms.Grid nameGrid = new Xamarin.Forms.Grid()
            {
                ColumnSpacing = 0,
                RowSpacing = 0
            };
            // Column widths in star units are 1.5 : 0.1 : 3, so of 4.6 units the caption column
            // gets about 33 percent, the colon column about 2 percent and the value column about
            // 65 percent.
            nameGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.5, GridUnitType.Star) });
            nameGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.1, GridUnitType.Star) });
            nameGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            // Seven equal star rows are declared here and the attachment branch below adds an
            // eighth; every declared row gets the same share of height whether it is filled or
            // not.
            nameGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            nameGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            nameGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            nameGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            nameGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            nameGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            nameGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            // The Attachment caption is created every time but only added to the grid when the
            // record has a file name.
            Label lblStaffNamePlain = new Label { Text = "Staff Name", FontSize = 14, TextColor = Color.Black, Margin = new Thickness(10, 5, 10, 5), HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center};
            Label lblDatePlain = new Label { Text = "Date", FontSize = 14, TextColor = Color.Black, Margin = new Thickness(10, 5, 10, 5), HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center};
            Label lblLeaveTypePlain = new Label { Text = "Leave Type", FontSize = 14, TextColor = Color.Black, Margin = new Thickness(10, 5, 10, 5), HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center};
            Label lblDurationPlain = new Label { Text = "Duration", FontSize = 14, TextColor = Color.Black, Margin = new Thickness(10, 5, 10, 5), HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center};
            Label lblReasonPlain = new Label { Text = "Reason", FontSize = 14, TextColor = Color.Black, Margin = new Thickness(10, 5, 10, 5), HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center};
            Label lblAttachmentPlain = new Label { Text = "Attachment", FontSize = 14, TextColor = Color.Black, Margin = new Thickness(10, 5, 10, 5), HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center};
            Label lblCommentsPlain = new Label { Text = "Comments", FontSize = 14, TextColor = Color.Black, Margin = new Thickness(10, 5, 10, 5), HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center};

            nameGrid.Children.Add(lblStaffNamePlain, 0, 0);
            nameGrid.Children.Add(lblDatePlain, 0, 1);
            nameGrid.Children.Add(lblLeaveTypePlain, 0, 2);
            nameGrid.Children.Add(lblDurationPlain, 0, 3);
            nameGrid.Children.Add(lblReasonPlain, 0, 4);

            // A file name that is neither null nor empty puts Attachment in row 5 and moves
            // Comments down to row 6; otherwise Comments takes row 5. The same test is repeated
            // for the colon and value columns, and all three must agree or a colon would land
            // beside the wrong caption.
            if (clv.filename != null && clv.filename != "")
            {
                nameGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                nameGrid.Children.Add(lblAttachmentPlain, 0, 5);
                nameGrid.Children.Add(lblCommentsPlain, 0, 6);
            }
            else
            {
                nameGrid.Children.Add(lblCommentsPlain, 0, 5);
            }

            // Colons are end-aligned with zero margin in the narrow middle column so they sit
            // right against the value column.
            Label lblStaffNameColon = new Label { Text = ":", FontSize = 14, TextColor = Color.Black, Margin = new Thickness(0, 0, 0, 0), HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Center};
            Label lblDateColon = new Label { Text = ":", FontSize = 14, TextColor = Color.Black, Margin = new Thickness(0, 0, 0, 0), HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Center};
            Label lblLeaveTypeColon = new Label { Text = ":", FontSize = 14, TextColor = Color.Black, Margin = new Thickness(0, 0, 0, 0), HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Center};
            Label lblDurationColon = new Label { Text = ":", FontSize = 14, TextColor = Color.Black, Margin = new Thickness(0, 0, 0, 0), HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Center};
            Label lblReasonColon = new Label { Text = ":", FontSize = 14, TextColor = Color.Black, Margin = new Thickness(0, 0, 0, 0), HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Center};
            Label lblAttachmentColon = new Label { Text = ":", FontSize = 14, TextColor = Color.Black, Margin = new Thickness(0, 0, 0, 0), HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Center};
            Label lblCommentsColon = new Label { Text = ":", FontSize = 14, TextColor = Color.Black, Margin = new Thickness(0, 0, 0, 0), HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Center};

            nameGrid.Children.Add(lblStaffNameColon, 1, 0);
            nameGrid.Children.Add(lblDateColon, 1, 1);
            nameGrid.Children.Add(lblLeaveTypeColon, 1, 2);
            nameGrid.Children.Add(lblDurationColon, 1, 3);
            nameGrid.Children.Add(lblReasonColon, 1, 4);
            // Must match the caption test above, so that each colon shares a row with its caption.
            if (clv.filename != null && clv.filename != "")
            {
                nameGrid.Children.Add(lblAttachmentColon, 1, 5);
                nameGrid.Children.Add(lblCommentsColon, 1, 6);
            }
            else
            {
                nameGrid.Children.Add(lblCommentsColon, 1, 5);
            }

            // Staff name and reason come from the leave record, while date, type and duration come
            // from lbl. The Comments row has no value label; the editor below the grid takes the
            // comments.
            Label lblStaffNameValue = new Label { Text = c.staffname, FontSize = 14, TextColor = Color.Black, Margin = new Thickness(10, 0, 10, 0), HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center};
            Label lblDateValue = new Label { Text = l.leaveDate, FontSize = 14, TextColor = Color.Black, Margin = new Thickness(10, 0, 10, 0), HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center};
            Label lblLeaveTypeValue = new Label { Text = l.leaveType, FontSize = 14, TextColor = Color.Black, Margin = new Thickness(10, 0, 10, 0), HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center};
            Label lblDurationValue = new Label { Text = l.duration, FontSize = 14, TextColor = Color.Black, Margin = new Thickness(10, 0, 10, 0), HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center};
            Label lblReasonValue = new Label { Text = c.reason, FontSize = 14, TextColor = Color.Black, Margin = new Thickness(10, 0, 10, 0), HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center};
            nameGrid.Children.Add(lblStaffNameValue, 2, 0);
            nameGrid.Children.Add(lblDateValue, 2, 1);
            nameGrid.Children.Add(lblLeaveTypeValue, 2, 2);
            nameGrid.Children.Add(lblDurationValue, 2, 3);
            nameGrid.Children.Add(lblReasonValue, 2, 4);

            //the Attachment TapGestureRecognizer will be added only when there is a non-empty attachment
            TapGestureRecognizer attachmentTap = new TapGestureRecognizer ();
            // The handler captures clv and pushes a ViewAttachmentPage with "LEAVE", the file name
            // and the content type. The flag is set before the await, so a second quick tap during
            // the push is ignored.
            attachmentTap.Tapped += async (s, e) => {

                try
                {
                    if (!attachmentClicked)
                    {
                        attachmentClicked = true;
                        var v = new ViewAttachmentPage("LEAVE", clv.filename, clv.contenttype);
                        await Navigation.PushAsync(v);
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            };

            if (clv.filename != null && clv.filename != "")
            {
                // The file name is drawn in the separator colour and carries the tap recognizer,
                // so it is the only tappable value in the grid.
                Label lblAttachmentValue = new Label { Text = clv.filename, FontSize = 14, TextColor = main.separatorColor, Margin = new Thickness(10, 0, 10, 0), HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center};
                lblAttachmentValue.GestureRecognizers.Add (attachmentTap);
                nameGrid.Children.Add(lblAttachmentValue, 2, 5);
            }

            // The editor sits inside a rounded AdvancedFrame that requests a height of 50; the
            // frame, not the editor, draws the outline and background.
            commentsEditor = new Editor
            {
                TextColor = main.inputTextColor,
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(10, 5, 10, 5),
            };
            AdvancedFrame frmCommentEntryField = new AdvancedFrame
            {
                OutlineColor = main.outlineColor,
                Corners = RoundedCorners.all,
                CornerRadius = 20,
                BackgroundColor = main.textBoxColor,
                Margin = new Thickness(10, 0, 10, 0),
                HeightRequest = 50,
                Content = commentsEditor,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
            // Both buttons share colour, height and a width of three menu image widths; the
            // margins add 5 units below Approve and 5 above Reject.
            Button btnApprove = new Button
            {
                BackgroundColor = main.buttonOrangeColor,
                Text = "Approve".ToUpper(),
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.End,
                HeightRequest = main.buttonHeight,
                WidthRequest = main.menu_image_width * 3,
                Margin = new Thickness(10, 0, 10, 5),
            };
            // Approve and Reject differ only in the string they pass to sendLeaveRequest.
            btnApprove.Clicked += ApproveButton_Clicked;
            Button btnReject = new Button
            {
                BackgroundColor = main.buttonOrangeColor,
                Text = "Reject".ToUpper(),
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.End,
                HeightRequest = main.buttonHeight,
                WidthRequest = main.menu_image_width * 3,
                Margin = new Thickness(10, 5, 10, 0),
            };
            btnReject.Clicked += RejectButton_Clicked;
            StackLayout btnApprovalSet = new StackLayout
            {
                BackgroundColor = Color.White,
                Children = {
                    btnApprove,
                    btnReject
                },
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 0, 0),
            };


            LeftSwipeSize = 10;
            TransparentSize = new Thickness(50, 0, 50, 20);

            //Menu button's actions
            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            // Tapping the header's side-menu icon toggles the left panel between open and closed.
            tapGestureRecognizer.Tapped += (s, e) => {
                IsShowLeftPanel = !IsShowLeftPanel;
            };

            // The header's title is fixed to the upper-cased "PENDING MY APPROVAL". Its side-menu
            // and back icons receive the toggle tap above and the back tap below.
            HeaderStack header = new HeaderStack((int)MenuEnum.PageInner,false);
            header.hSideMenu.GestureRecognizers.Add(tapGestureRecognizer);
            header.headerTitle.Text = "Pending My Approval".ToUpper();

            // Only the grid and the comment frame go into the scroll view; the buttons live in
            // their own outer grid row, so they stay put while the details scroll.
            StackLayout outerStack = new StackLayout
            {
                Children =
                {
                    nameGrid,
                    frmCommentEntryField

                }
            };

            ScrollView sv = new ScrollView { Content = outerStack };
            FooterStack footer = new FooterStack();
            if (Device.RuntimePlatform == Device.iOS)
            {
                // On iOS the footer gets 30 units of bottom padding.
                footer.Padding = new Thickness(0, 0, 0, 30);
            }
            Xamarin.Forms.Grid grid = new Xamarin.Forms.Grid()
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            // On iOS, row 0 is an absolute top-bar row, so every later row index shifts by one.
            // The child placements below must follow the same two cases.
            if (Device.RuntimePlatform == Device.iOS)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(main.TopBarHeight, GridUnitType.Absolute) });
            }
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(main.headerfooterBarHeight, GridUnitType.Absolute) });
            // The scroll view and buttons split the height left over by the absolute rows 3.9 :
            // 1.3, which is 75 percent and 25 percent.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(3.9, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition{ Height = new GridLength(1.3, GridUnitType.Star) });
            if (Device.RuntimePlatform == Device.iOS)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(main.FooterHeight, GridUnitType.Absolute) });
            }
            else
            {
                // Platforms other than iOS use a fixed 40-unit footer row instead of
                // main.FooterHeight.
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) });
            }
            // iOS rows are top bar 0, header 1, scroll view 2, buttons 3 and footer 4; other
            // platforms run from header 0 to footer 3.
            if (Device.RuntimePlatform == Device.iOS)
            {
                grid.Children.Add(new TopBarStack(), 0, 0);
                grid.Children.Add(header,0, 1);
                grid.Children.Add(sv, 0, 2);
                grid.Children.Add(btnApprovalSet, 0, 3);
                grid.Children.Add(footer, 0, 4);
            }
            else
            {
                grid.Children.Add(header, 0, 0);
                grid.Children.Add(sv, 0, 1);
                grid.Children.Add(btnApprovalSet, 0, 2);
                grid.Children.Add(footer, 0, 3);
            }

            // The side bar is sized from the header bar height. Tapping its header menu closes the
            // panel.
            sideBar = new SideBarPanel(main.headerfooterBarHeight);

            TapGestureRecognizer tapSideBarPanel = new TapGestureRecognizer();
            tapSideBarPanel.Tapped += (s, e) => {
                ClosePanel();
            };
            sideBar.headerMenu.GestureRecognizers.Add(tapSideBarPanel);




            sideBar.BackgroundColor = main.sideMenuBgColor;
            // The panel starts at opacity 0. OnAppearing sets it to 1, and it goes back to 0
            // before each PopAsync, so it is visible only while this page is on screen.
            LeftPanel.Opacity = 0;

            SpeedAnimatePanel = 200;
            LeftPanel.Content = sideBar;

            TapGestureRecognizer backTap = new TapGestureRecognizer();
            // Hides the left panel before popping, matching the success path in sendLeaveRequest.
            backTap.Tapped += async (s, e) => {

                LeftPanel.Opacity = 0;
                await Navigation.PopAsync();
            };
            header.hBackMenu.GestureRecognizers.Add(backTap);

            // The outer grid becomes visible content by being added to the base page's
            // ContentLayout.
            ContentLayout.Children.Add(grid);
        }

        /// <summary>
        /// Runs on first display and again each time a pushed page, such as the attachment viewer,
        /// is popped back to this one. That restores the panel and re-enables the attachment tap.
        /// </summary>
        protected override void OnAppearing ()
        {
            base.OnAppearing ();
            LeftPanel.Opacity = 1;
            attachmentClicked = false;
        }

        /// <summary>
        /// Requests "personnel.view_profile" with an empty input dictionary, fills blank fields and
        /// pushes a Profile page. The signature hashes token, action name, timestamp and access key
        /// concatenated in that order, keyed with the secret key followed by the token. Every
        /// request method here builds it the same way.
        /// </summary>
        async void OnProfileButtonClicked(object sender, EventArgs e)
        {
            param.action_name = "personnel.view_profile";
            param.tokenid = App.token;
            param.access_key_id = main.access_key_id;
            // The timestamp uses the current culture's default format; the same string is both
            // sent and hashed, so the two always match.
            param.timestamp = DateTime.Now.ToString();
            param.signature = Encode.GenerateHash(param.tokenid + param.action_name + param.timestamp + param.access_key_id, main.secretkey + App.token);

            Dictionary<string, object> dict = new Dictionary<string, object>();
            param.input = dict;

            try
            {
                // The response must contain "results", whose string form is JSON with an "object"
                // key. A missing key throws KeyNotFoundException, which the catch below turns into
                // an alert.
                var responseDict = gtr.sendRequest(param);

                var objResult = responseDict["results"];
                var resultDict = JsonConvert.DeserializeObject<Dictionary<string, object>>(objResult.ToString());
                var objObject = resultDict["object"];
                CProfile cp = JsonConvert.DeserializeObject<CProfile>(objObject.ToString());
                HRHelper.printMsg(objObject.ToString());

                // Only an exactly empty photourl is replaced by a bundled picture chosen by
                // gender: 1 selects the male image and any other value the female one. Any other
                // value, including null, goes to the else branch; null concatenates as empty,
                // leaving just main.photourl.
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
                // Empty phone, postcode, city and icold fields are shown as "-". Null values are
                // not matched by these tests and stay null.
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
                // The three address parts are joined with no separator, so any spacing must
                // already be inside the parts.
                cp.address = cp.address1 + cp.address2 + cp.address3;
                Profile p = new Profile(cp);
                await Navigation.PushAsync(p);
            }
            catch (Exception ex)
            {
                string errorMessage = "";
                // GetOriginalException fills errorMessage through the ref argument. The alert then
                // adds "Please try again!" on a new line.
                ExceptionExtensions.GetOriginalException(ex, ref errorMessage);
                await DisplayAlert("Error!", errorMessage + Environment.NewLine + "Please try again!", "OK");
            }
        }

        private void ApproveButton_Clicked(object sender, EventArgs e)
        {
            sendLeaveRequest("approve");
        }

        private void RejectButton_Clicked(object sender, EventArgs e)
        {
            sendLeaveRequest("reject");
        }

        /// <summary>
        /// Sends an approval or rejection for the record's leaveno, with the approver staff number
        /// and comments. Any argument containing "approve" selects the approve action; everything
        /// else, including "reject", selects reject. The method is async void, so the button
        /// handlers do not wait for it, and its exceptions are caught inside it.
        /// </summary>
        private async void sendLeaveRequest(string approveOrReject)
        {
            Dictionary<string, object> dictResult = new Dictionary<string, object>();
            string comments = commentsEditor.Text;
            // A null editor text becomes "", so the input always carries a string under
            // "comments".
            if (comments == null)
            {
                comments = "";
            }
            string appstaffno = c.appstaffno;
            string leaveno = c.leaveno;
            Dictionary<string, object> input = new Dictionary<string, object>
            {
                { "leave_no", leaveno },
                { "app_staff_no", appstaffno },
                { "comments",comments }
            };

            // This local Parameter, and the local gtr below, hide the fields, so each call builds
            // its own request and leaves the profile handler's shared Parameter untouched.
            Parameter param = new Parameter();
            string messageSuccess = "";
            if (approveOrReject.Contains("approve"))
            {
                param.action_name = "leave.approve_leave";
                messageSuccess = "Leave successfully approved!";
            }
            else
            {
                param.action_name = "leave.reject_leave";
                messageSuccess = "Leave successfully rejected!";
            }

            param.tokenid = App.token;
            param.access_key_id = main.access_key_id;
            param.timestamp = DateTime.Now.ToString();
            param.signature = Encode.GenerateHash(param.tokenid + param.action_name + param.timestamp + param.access_key_id, main.secretkey + App.token);
            param.input = input;



            GETWebRequest gtr = new GETWebRequest();
            try
            {
                // Only a "status" entry whose value text contains "success" marks success. A
                // response with no "status" key counts as failure.
                dictResult = gtr.sendRequest(param);

                bool isSuccess = false;

                foreach (KeyValuePair<string, object> kvp in dictResult)
                {
                    if (kvp.Key.ToString().Equals("status") && kvp.Value.ToString().Contains("success"))
                    {
                        isSuccess = true;
                    }
                }
                
                if (isSuccess)
                {
                    // The alert is awaited before the panel is hidden and the page popped, so the
                    // user leaves this page only after dismissing the message.
                    await DisplayAlert("Submitted!", messageSuccess, "OK");
                    LeftPanel.Opacity = 0;
                    await Navigation.PopAsync();
                }
                else
                {
                    // On failure the "error_msg" value is shown. If the key is missing, the alert
                    // appears with an empty message.
                    string errorMessage = "";

                    foreach (KeyValuePair<string, object> kvp in dictResult)
                    {
                        if (kvp.Key.ToString().Equals("error_msg"))
                        {
                            errorMessage = kvp.Value.ToString();
                        }
                    }
                    await DisplayAlert("Error", errorMessage, "OK");
                }
            }
            catch (Exception ex)
            {
                string errorMessage = "";
                ExceptionExtensions.GetOriginalException(ex, ref errorMessage);
                await DisplayAlert("Error!", errorMessage + Environment.NewLine + "Please try again!", "OK");
            }

        }

        /// <summary>
        /// After a Yes answer, the login flag is cleared and the local Token and UserProfile rows
        /// are deleted before the server call, so they are gone even if the request throws.
        /// App.token is cleared and the login page installed only when the request returns, whether
        /// it reported success or not.
        /// </summary>
        async void OnLogoutButtonClicked(object sender, EventArgs e)
        {
            bool answer = await DisplayAlert("Logout", "Do you want to logout?", "Yes", "No");
            if (answer)
            {
                App.IsUserLoggedIn = false;

                var database = DependencyService.Get<SQLiteInterface>().GetConnection();
                // With the SQLite library, CreateTable creates the table only if it is missing, so
                // the query below works on a fresh database; only the first row found is deleted.
                database.CreateTable<Token>();
                var token = database.Table<Token>().FirstOrDefault();
                if (token != null)
                    database.Delete(token);

                var database2 = DependencyService.Get<SQLiteInterface>().GetConnection();
                database2.CreateTable<UserProfile>();
                var user = database2.Table<UserProfile>().FirstOrDefault();
                if (user != null)
                {
                    database2.Delete(user);
                }


                // No input dictionary is set for logout. The signature is computed while App.token
                // still holds the old token, which is cleared only after the response.
                Parameter param = new Parameter();
                param.action_name = "logout";
                param.tokenid = App.token;
                param.access_key_id = main.access_key_id;
                param.timestamp = DateTime.Now.ToString();
                param.signature = Encode.GenerateHash(param.tokenid + param.action_name + param.timestamp + param.access_key_id, main.secretkey + App.token);

                GETWebRequest gtr = new GETWebRequest();
                try
                {
                    Dictionary<string, object> dictResult = gtr.sendRequest(param);

                    bool isSuccess = false;

                    foreach (KeyValuePair<string, object> kvp in dictResult)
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

                    App.token = null;
                    // The app's main page is replaced by a LoginPage inside a new NavigationPage
                    // with a dark grey bar and white text.
                    Application.Current.MainPage = new NavigationPage(new LoginPage())
                    {
                        BarBackgroundColor = main.darkGreyColor,
                        BarTextColor = Color.White
                    };
                    await Navigation.PopToRootAsync();
                }
                catch (Exception ex)
                {
                    string errorMessage = "";
                    ExceptionExtensions.GetOriginalException(ex,ref errorMessage);
                    await DisplayAlert("Error!", errorMessage + Environment.NewLine + "Please try again!", "OK");
                }
            }
        }
    }
}
