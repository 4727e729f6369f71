/*
 * Shows one next-of-kin record as a read-only page inside a side-bar frame, with Edit and Cancel
 * controls. The constructor builds the whole view at once from the record and the relationship and
 * marital-status lists it is given. It turns stored codes into display text and formats dates and
 * an age counted from the birth date to today. Which rows appear depends on the record: IC text, a
 * relationship of type "CHILDREN", an age of 18 to 25 years, or an image attachment. Two further
 * handlers send signed requests through GETWebRequest to open a profile page or to log out.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json;
using ScnSideMenu.Forms;
using SQLite;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxroMex.ELRANIX
{
    public class ViewStaffNextOfKin : SideBarPage
    {
        public static string dateFormat = "dd/MM/yyyy";

        Dictionary<string, int> genderType = new Dictionary<string, int>
        {
            { "Male", 1 },
            { "Female", 2 }
        };

        /// <summary>
        /// Maps display text to the stored child-disabled code. The constructor searches it by
        /// value, not by key, so a stored code other than 0 or 1 matches nothing and leaves the
        /// label text unset.
        /// </summary>
        Dictionary<string, int> childDisablePicker = new Dictionary<string, int>
        {
            { "No", 0 },
            { "Yes", 1 }
        };

        /// <summary>
        /// Maps display text to the stored tertiary-education code and is searched by value in the
        /// same way. For example, a stored 2 is shown as Overseas and a stored 0 as NA.
        /// </summary>
        Dictionary<string, int> tertEducationPicker = new Dictionary<string, int>
        {
            { "NA", 0 },
            { "Local", 1 },
            { "Overseas", 2 }
        };

        /// <summary>
        /// Shared by OnProfileButtonClicked, which overwrites each request field of param before
        /// every send. The attachment tap and the logout handler build their own local Parameter
        /// and GETWebRequest instead, so they do not touch these two fields.
        /// </summary>
        GETWebRequest gtr = new GETWebRequest();
        Parameter param = new Parameter();

        int zyear = DateTime.Now.Year;

        /// <summary>
        /// The record being displayed. Apart from building the page, l and actualLstnok are only
        /// handed on unchanged, with the two lookup lists, to UpdateStaffNextOfKin when Edit is
        /// pressed.
        /// </summary>
        public CNextOfKin c { get; set; }
        public List<CNextOfKin> actualLstnok { get; set; }
        public List<CRelationship> relationshipLst { get; set; }
        public List<CMaritalStatus> maritalStatusLst { get; set; }
        public NOKLabelWId l { get; set; }

        ActivityIndicator indicator { get; set; }
        ActivityIndicator indicator1 { get; set; }

        Label nokName { get; set; }
        Label nokICNo { get; set; }
        Label nokDOB { get; set; }
        Label relationship { get; set; }
        Label maritalStatus { get; set; }
        Label nokageLbl { get; set; }
        Label gender { get; set; }
        Label childdisable { get; set; }
        Label childdisabledesc { get; set; }
        Label tertEducation { get; set; }
        Label tertEduDate { get; set; }
        Image bAnnouncement { get; set; }
        Image bProfile { get; set; }
        Image bSearch { get; set; }
        Image bCalendar { get; set; }

        public SideBarPanel sideBar { get; set; }

        /// <summary>
        /// Builds the entire page synchronously from the arguments. clv and both lookup lists are
        /// dereferenced directly, so they must not be null. c.nokname must be non-null for ToUpper,
        /// and c.nokdob must be text Convert.ToDateTime can read, or construction fails.
        /// </summary>
        public ViewStaffNextOfKin(CNextOfKin clv, NOKLabelWId lbl, List<CRelationship> relation, List<CMaritalStatus> maritalstatus, List<CNextOfKin> cnok)
            :base(PanelSetEnum.psLeftRight)
        {
            Title = main.pageTitle;

            // On iOS this sets the title that a page pushed on top of this one shows on its back
            // button. This page hides its own navigation bar and draws a HeaderStack instead.
            if (Device.RuntimePlatform == Device.iOS)
            {
                NavigationPage.SetBackButtonTitle(this, "Back");   

            }

            NavigationPage.SetHasNavigationBar(this, false);

            BackgroundColor = Color.White;

            c = clv;
            l = lbl;
            actualLstnok = cnok;
            relationshipLst = relation;
            maritalStatusLst = maritalstatus;

            Image plogo = new Image
            {
                Aspect = Aspect.AspectFit,
                Source = ImageSource.FromFile("personnelmenutitle4.png"),
            };

            Label headerTitle = new Label
            {
                FontSize = 22,
                Text = "Next of Kin",
                TextColor = Color.Black,
                HeightRequest = 40,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold
            };

            BoxView separator = new BoxView
            {
                HeightRequest = 1,
                WidthRequest = 360,
                Color = main.separatorColor,
            };


            Label uname = new Label
            {
                Text = "Name",
                FontSize = 12,
                TextColor = Color.Black,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(10, 0, 0, 0)
            };

            nokName = new Label
            {
                Text = c.nokname.ToUpper(),
                FontSize = 14,
                TextColor = main.outlineColor,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(10, 0, 10, 0)
            };

            Label gender_label = new Label
            {
                Text = "Gender",
                FontSize = 12,
                TextColor = Color.Black,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(10, 0, 0, 0)
            };

            gender = new Label
            {
                FontSize = 14,
                TextColor = main.outlineColor,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(10, 0, 10, 0),
            };
            gender.Text = c.noksexdesc;

            Label icno = new Label
            {
                Text = "IC No.",
                FontSize = 12,
                TextColor = Color.Black,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(10, 0, 0, 0)
            };

            nokICNo = new Label
            {
                Text = c.icnew,
                FontSize = 14,
                TextColor = main.outlineColor,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(10, 0, 10, 0)
            };

            Label dob = new Label
            {
                Text = "Date of Birth",
                FontSize = 12,
                TextColor = Color.Black,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(10, 0, 0, 0)
            };

            nokDOB = new Label
            {
                FontSize = 14,
                TextColor = main.outlineColor,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(10, 0, 10, 0),
            };
            // Convert.ToDateTime reads the portal's date whatever the device culture. Text it
            // cannot read throws FormatException, while a null string gives DateTime.MinValue.
            DateTime dateVal = Convert.ToDateTime(c.nokdob, System.Globalization.CultureInfo.InvariantCulture);
            nokDOB.Text = dateVal.ToString("MMM d, yyyy");

            // The birth date is parsed again for the age. Both dates passed to CAge have their
            // time of day removed, so the age depends only on the calendar dates.
            DateTime date1 = Convert.ToDateTime(c.nokdob, System.Globalization.CultureInfo.InvariantCulture);
            DateTime StartDate = date1.Date;
            DateTime EndDate = DateTime.Now;
            CAge age = new CAge(StartDate, EndDate.Date);
            // Each non-zero part is appended with a leading space. For example, Years 3, Months 0
            // and Days 5 give " 3 Year(s) 5 Day(s)". If all three parts are zero, the text stays
            // empty.
            String age1 = "";
            if (age.Years > 0)
            {
                age1 = age1  + " "+age.Years + " Year(s)";
            }

            if (age.Months > 0)
            {
                age1 = age1 + " " + age.Months + " Month(s)";
            }

            if (age.Days > 0)
            {
                age1 =  age1 + " " + age.Days + " Day(s)";
            }

            Label age_label = new Label
            {
                Text = "Age",
                FontSize = 12,
                TextColor = Color.Black,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(10, 0, 0, 0)
            };

            nokageLbl = new Label
            {
                Text = age1,
                FontSize = 14,
                TextColor = main.outlineColor,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(10, 0, 10, 0)
            };

            Label rship = new Label
            {
                Text = "Relationship",
                FontSize = 12,
                TextColor = Color.Black,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(10, 0, 0, 0)
            };

            relationship = new Label
            {
                FontSize = 14,
                TextColor = main.outlineColor,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(10, 0, 10, 0),
            };

            // Linear search of the relationship list by code. If several entries match, the last
            // one wins. If none match, the label text stays unset and nothing is displayed for it.
            foreach (CRelationship rel in relationshipLst)
            {
                if (rel.relationshipcode == c.relationship)
                {
                    relationship.Text = rel.relationship;
                }
            }
            
            Label marryStatus = new Label
            {
                Text = "Marital Status",
                FontSize = 12,
                TextColor = Color.Black,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(10, 0, 0, 0)
            };

            maritalStatus = new Label
            {
                FontSize = 14,
                TextColor = main.outlineColor,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(10, 0, 10, 0),
            };

            // Same lookup by marriedcode. When there is no match, Text stays null, and the check
            // below shows it as " - ".
            foreach (CMaritalStatus marrystat in maritalStatusLst)
            {
                if (marrystat.marriedcode == c.marriedcode)
                {
                    maritalStatus.Text = marrystat.description;
                }
            }

            if (maritalStatus.Text == "" || maritalStatus.Text == null)
            {
                maritalStatus.Text = " - ";
            }

            Label childDisable = new Label
            {
                Text = "Child Disabled?",
                FontSize = 12,
                TextColor = Color.Black,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(10, 0, 0, 0)
            };

            childdisable = new Label
            {
                FontSize = 14,
                TextColor = main.outlineColor,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(10, 0, 10, 0),
            };

            // Reverse lookup by value. For example, c.childdisable of 1 finds the pair ("Yes", 1)
            // and shows Yes.
            foreach (KeyValuePair<string, int> c1 in childDisablePicker)
            {
                if (c1.Value == c.childdisable)
                {
                    childdisable.Text = c1.Key;
                }
            }

            Label childDisableDesc = new Label
            {
                Text = "Disability Description",
                FontSize = 12,
                TextColor = Color.Black,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(10, 0, 0, 0)
            };

            childdisabledesc = new Label
            {
                FontSize = 14,
                TextColor = main.outlineColor,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(10, 0, 10, 0),
            };

            // An empty or null description is shown as " - ". Both description views are hidden
            // when the code is 0, so the description appears only for other codes.
            if (c.disabilityDesc == null || c.disabilityDesc == "")
            {
                childdisabledesc.Text = " - ";
            }
            else
            {
                childdisabledesc.Text = c.disabilityDesc;
            }

            if (c.childdisable == 0)
            {
                childDisableDesc.IsVisible = false;
                childdisabledesc.IsVisible = false;
            }

            Label educationlv = new Label
            {
                Text = "Tertiary Education",
                FontSize = 12,
                TextColor = Color.Black,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(10, 0, 0, 0)
            };

            tertEducation = new Label
            {
                FontSize = 14,
                TextColor = main.outlineColor,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(10, 0, 10, 0),
            };

            // Same reverse lookup for the education code. For example, a stored 1 shows Local.
            foreach (KeyValuePair<string, int> ed in tertEducationPicker)
            {
                if (ed.Value == c.tertiaryeducation)
                {
                    tertEducation.Text = ed.Key;
                }
            }

            Label educationdate = new Label
            {
                Text = "Last Date of Tertiary Education (dd/mm/yyyy)",
                FontSize = 12,
                TextColor = Color.Black,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(10, 0, 0, 0)
            };

            tertEduDate = new Label
            {
                FontSize = 14,
                TextColor = main.outlineColor,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(10, 0, 10, 0),
            };

            // An empty date is shown as " - ". Otherwise the stored text is parsed whatever the
            // device culture and shown in the same "MMM d, yyyy" form as the birth date.
            if (c.lastSchoolingdate == null || c.lastSchoolingdate == "")
            {
                tertEduDate.Text = " - ";
            }
            else
            {
                // Only reached for non-empty text, so this parse never falls back to
                // DateTime.MinValue. Unreadable text still throws here, during construction.
                DateTime dateVal1 = Convert.ToDateTime(c.lastSchoolingdate, System.Globalization.CultureInfo.InvariantCulture);
                tertEduDate.Text = dateVal1.ToString("MMM d, yyyy");
            }   

            Label attachment = new Label
            {
                Text = "Attachment",
                FontSize = 12,
                TextColor = Color.Black,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(10, 0, 0, 0)
            };

            // The handler is created here but attached only to the file name label further down.
            // That label exists only when the record has an image attachment.
            var fileNameTap = new TapGestureRecognizer();
            fileNameTap.Tapped += async (s, e) =>
            {
                // This local Parameter hides the param field, so a tap leaves the shared request
                // state alone. The signature hashes token, action name, timestamp and access key
                // in that order. It is keyed with the secret key followed by the token.
                Parameter param = new Parameter();
                param.action_name = "personnel.view_nok_attachment";
                param.tokenid = App.token;
                param.access_key_id = main.access_key_id;
                param.timestamp = DateTime.Now.ToString();
                param.signature = Encode.GenerateHash(param.tokenid + param.action_name + param.timestamp + param.access_key_id, main.secretkey + App.token);
                // wfid is placed only in param.input. The URI below carries the other request
                // fields as query parameters, plus the file name.
                Dictionary<string, object> input = new Dictionary<string, object>();
                input.Add("filename", c.filename);
                input.Add("wfid", c.wfid.ToString());

                param.input = input;

                // The timestamp in the query is the same string that was hashed, so the signature
                // matches the query values. Only the file name is passed through
                // Uri.EscapeDataString; the other values go in as they are.
                Uri pdfuri = new Uri(main.webserviceattachmenturl + "?action_name=" + param.action_name + "&tokenid=" + param.tokenid + "&access_key_id=" + param.access_key_id + "&timestamp=" + param.timestamp + "&signature=" + param.signature + "&filename=" + Uri.EscapeDataString(c.filename));

                try
                {
                    // Any exception from creating or pushing the attachment page is rethrown out
                    // of this event handler.
                    NOK_AttachmentPage attachmentPage = new NOK_AttachmentPage(pdfuri);
                    await Navigation.PushAsync(attachmentPage);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            };

            Label CancelButton = new Label
            {
                Text = "Cancel",
                TextColor = main.headerBarColor,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            // The tap calls the same handler a Clicked event would, so this plain label acts as
            // the Cancel button.
            var cancelTap = new TapGestureRecognizer();
            cancelTap.Tapped += async (s, e) =>
            {
                CancelButton_Clicked(s, e);
            };
            CancelButton.GestureRecognizers.Add(cancelTap);

            Button EditButton = new Button();
            EditButton.BackgroundColor = main.buttonGreenColor;
            EditButton.TextColor = Color.White;
            EditButton.Text = "Edit".ToUpper();
            EditButton.HorizontalOptions = LayoutOptions.Center;
            EditButton.VerticalOptions = LayoutOptions.Center;
            EditButton.WidthRequest = main.menu_image_width * 3;
            // Edit pushes UpdateStaffNextOfKin on top of this page, which stays on the navigation
            // stack beneath it.
            EditButton.Clicked += this.EditButton_Clicked;

            StackLayout submitLayout = new StackLayout
            {
                BackgroundColor = Color.White,
                Children = {
                    EditButton, 
                    CancelButton
                },
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 0, 0)
            };

            LeftSwipeSize = 10;
            TransparentSize = new Thickness(50, 0, 50, 20);

            // Tapping the header's side-menu icon flips IsShowLeftPanel, opening or closing the
            // left panel.
            var clickSideMenu = new TapGestureRecognizer();
            clickSideMenu.Tapped += (s, e) => {
                IsShowLeftPanel = !IsShowLeftPanel;
            };
            var headerStack = new HeaderStack((int)MenuEnum.PageInner, false);
            headerStack.hSideMenu.GestureRecognizers.Add(clickSideMenu);
            headerStack.headerTitle.Text = "Next Of Kin".ToUpper();

            // Name and gender rows always come first. The remaining rows are appended in display
            // order below, some only under conditions.
            var _labelLayout = new StackLayout
            {
                Children = {
                    uname,
                    nokName,
                    gender_label,
                    gender
                },
            };

            // The IC rows are left out only when the text is exactly empty. The label was already
            // filled from c.icnew above.
            if(c.icnew != "")
            {
                _labelLayout.Children.Add(icno);
                _labelLayout.Children.Add(nokICNo);
            }

            _labelLayout.Children.Add(dob);
            _labelLayout.Children.Add(nokDOB);
            _labelLayout.Children.Add(age_label);
            _labelLayout.Children.Add(nokageLbl);
            _labelLayout.Children.Add(rship);
            _labelLayout.Children.Add(relationship);
            _labelLayout.Children.Add(marryStatus);
            _labelLayout.Children.Add(maritalStatus);
            
            // Child rows are added only when c's relationship code matches an entry whose type is
            // "CHILDREN". Tertiary education rows also need a whole-year age from 18 through 25.
            // For example, 25 years 11 months qualifies, but 26 years 0 months does not.
            foreach (CRelationship rel in relationshipLst)
            {
                if ((rel.relationshipcode == c.relationship) && (rel.relationshipType == "CHILDREN"))
                {
                    _labelLayout.Children.Add(childDisable);
                    _labelLayout.Children.Add(childdisable);
                    _labelLayout.Children.Add(childDisableDesc);
                    _labelLayout.Children.Add(childdisabledesc);

                    if(age.Years >= 18 && age.Years < 26)
                    {
                        _labelLayout.Children.Add(educationlv);
                        _labelLayout.Children.Add(tertEducation);
                        _labelLayout.Children.Add(educationdate);
                        _labelLayout.Children.Add(tertEduDate);
                    }
                }
            }

            // The attachment row needs a non-empty file name and a content type containing
            // "image". Records with other attachments get no attachment row at all.
            if (c.filename != null && c.filename != "" && c.contenttype.Contains("image"))
            {
                Label filename = new Label
                {
                    Text = c.filename,
                    FontSize = 16,
                    TextColor = main.outlineColor,
                    Margin = new Thickness(10, 0, 10, 0),
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center
                };
                filename.GestureRecognizers.Add(fileNameTap);

                _labelLayout.Children.Add(attachment);
                _labelLayout.Children.Add(filename);
            }          

            var scrl = new ScrollView
            {
                Content = _labelLayout
            };

            var footerLayout = new FooterStack();

            if (Device.RuntimePlatform == Device.iOS)
            {
                footerLayout.Padding = new Thickness(0, 0, 0, 30);
            }

            // Single-column grid. On iOS a top bar row comes first and moves every later row index
            // down by one. The two star rows split the height left after the fixed rows at 4.3 to
            // 1. The scrolling details get about 81 percent and the Edit/Cancel area about 19
            // percent.
            var rootLayout = new Grid();
            rootLayout.ColumnSpacing = 0;
            rootLayout.RowSpacing = 0;
            rootLayout.VerticalOptions = LayoutOptions.FillAndExpand;

            if (Device.RuntimePlatform == Device.iOS)
            {
                rootLayout.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(main.TopBarHeight, GridUnitType.Absolute) });
            }

            rootLayout.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(main.headerfooterBarHeight, GridUnitType.Absolute) });

            rootLayout.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(4.3, GridUnitType.Star) });
            rootLayout.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });

            // The footer row is main.FooterHeight tall on iOS and a fixed 40 elsewhere. The iOS
            // footer also gets 30 units of bottom padding, set above.
            if (Device.RuntimePlatform == Device.iOS)
            {
                rootLayout.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(main.FooterHeight, GridUnitType.Absolute) });
            }
            else
            {
                rootLayout.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(40, GridUnitType.Absolute) });
            }
           
            // Row indices must match the rows defined above. iOS uses rows 0 to 4, and other
            // platforms use rows 0 to 3 because there is no top bar row.
            if (Device.RuntimePlatform == Device.iOS)
            {
                rootLayout.Children.Add(new TopBarStack(), 0, 0);
                rootLayout.Children.Add(headerStack, 0, 1);
                rootLayout.Children.Add(scrl, 0, 2);
                rootLayout.Children.Add(submitLayout, 0, 3);
                rootLayout.Children.Add(footerLayout, 0, 4);
            }
            else 
            {
                rootLayout.Children.Add(headerStack, 0, 0);
                rootLayout.Children.Add(scrl, 0, 1);
                rootLayout.Children.Add(submitLayout, 0, 2);
                rootLayout.Children.Add(footerLayout, 0, 3);
            }
           
            // --- side menu panel-----------

            sideBar = new SideBarPanel(main.headerfooterBarHeight);
            // Tapping the side panel's header closes the panel.
            var clicksideBar = new TapGestureRecognizer();
            clicksideBar.Tapped += (s, e) => {
                ClosePanel();
            };
            sideBar.headerMenu.GestureRecognizers.Add(clicksideBar);

            sideBar.BackgroundColor = main.sideMenuBgColor;
            // The left panel starts fully transparent and stays that way until OnAppearing sets
            // its opacity to 1.
            LeftPanel.Opacity = 0;
            SpeedAnimatePanel = 200;



            LeftPanel.Content = sideBar;

            // -------------

            var clickBackHeader = new TapGestureRecognizer();
            // Hides the left panel before popping, in the same order CancelButton_Clicked uses, so
            // the panel is transparent while the page leaves.
            clickBackHeader.Tapped += async (s, e) => {
                LeftPanel.Opacity = 0;
                await Navigation.PopAsync();
            };
            headerStack.hBackMenu.GestureRecognizers.Add(clickBackHeader);


            ContentLayout.Children.Add(rootLayout);
        }

        /// <summary>
        /// Runs every time the page appears, including on return from a page pushed from here, and
        /// makes the left panel visible again.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            LeftPanel.Opacity = 1;
        }

        /// <summary>
        /// Requests the signed-in user's profile and opens a Profile page with display defaults
        /// filled in. Any failure along the way ends in an alert instead of navigation.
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
                // sendRequest's result is not awaited. The "results" entry is itself JSON text and
                // is parsed again, and its "object" entry is parsed a third time into CProfile. A
                // missing key throws and is caught below.
                Dictionary<string, object> response = gtr.sendRequest(param);
                Dictionary<string, object> results = JsonConvert.DeserializeObject<Dictionary<string, object>>(response["results"].ToString());

                var profileObject = results["object"];

                CProfile pro = JsonConvert.DeserializeObject<CProfile>(profileObject.ToString());

                HRHelper.printMsg(profileObject.ToString());

                // With no photo URL, the gender picks the placeholder image: gender 1 gets the
                // male one, any other value the female one. genderdesc is set to match. A given
                // photo URL is treated as a path and prefixed with main.photourl.
                if (pro.photourl == "")
                {
                    if (pro.gender == 1)
                    {
                        pro.genderdesc = "Male";
                        pro.photourl = "profilepic.png";
                    }
                    else
                    {
                        pro.genderdesc = "Female";
                        pro.photourl = "profilefemale.png";
                    }
                }
                else
                {
                    pro.photourl = main.photourl + pro.photourl;
                }

                // Empty phone, post code, city and old IC values are replaced with "-" for
                // display. A null value does not equal "" and is left as it is.
                if (pro.homephone == "")
                {
                    pro.homephone = "-";
                }

                if (pro.handphone == "")
                {
                    pro.handphone = "-";
                }

                if (pro.officephone == "")
                {
                    pro.officephone = "-";
                }

                if (pro.postcode == "")
                {
                    pro.postcode = "-";
                }

                if (pro.city == "")
                {
                    pro.city = "-";
                }

                if (pro.icold == "")
                {
                    pro.icold = "-";
                }

                // The three address lines are joined with no separator. For example, "12 Road" and
                // "Town" give "12 RoadTown".
                pro.address = pro.address1 + pro.address2 + pro.address3;

                Profile p = new Profile(pro);
                await Navigation.PushAsync(p);
            }
            catch (Exception ex)
            {
                string errorMessage = "";
                // GetOriginalException fills errorMessage through the ref argument, and the alert
                // appends a retry hint on a new line.
                ex.GetOriginalException(ref errorMessage);
                await DisplayAlert("Error!", errorMessage + Environment.NewLine + "Please try again!", "OK");
            }
        }

        private async void EditButton_Clicked(object sender, EventArgs e)
        {
            UpdateStaffNextOfKin updatePage = new UpdateStaffNextOfKin(c, l, relationshipLst,maritalStatusLst, actualLstnok);
            await Navigation.PushAsync(updatePage);
        }

        /// <summary>
        /// After the user confirms, clears local login state and tells the server to log out. It
        /// then replaces the app's main page with a fresh login page.
        /// </summary>
        private async void OnLogoutButtonClicked(object sender, EventArgs e)
        {
            var answer = await DisplayAlert("Logout", "Do you want to logout?", "Yes", "No");

            if (answer == true)
            {
                App.IsUserLoggedIn = false;

                // CreateTable runs before each query so the Table read works even if the table was
                // never created. Only the first Token row and the first UserProfile row are
                // deleted.
                var dsEmployee = Xamarin.Forms.DependencyService.Get<SQLiteInterface>().GetConnection();
                dsEmployee.CreateTable<Token>();
                Token viewData1 = dsEmployee.Table<Token>().FirstOrDefault();
                if (viewData1 != null)
                    dsEmployee.Delete(viewData1);

                var sqllogin1 = Xamarin.Forms.DependencyService.Get<SQLiteInterface>().GetConnection();
                sqllogin1.CreateTable<UserProfile>();
                UserProfile viewData2 = sqllogin1.Table<UserProfile>().FirstOrDefault();
                if (viewData2 != null)
                {
                    sqllogin1.Delete(viewData2);
                }

                // Local state is cleared before this server call. If sendRequest throws, the user
                // stays marked as logged out, but App.token and the current page remain as they
                // were.
                Parameter param = new Parameter();
                param.action_name = "logout";
                param.tokenid = App.token;
                param.access_key_id = main.access_key_id;
                param.timestamp = DateTime.Now.ToString();
                param.signature = Encode.GenerateHash(param.tokenid + param.action_name + param.timestamp + param.access_key_id, main.secretkey + App.token);
                GETWebRequest gtr = new GETWebRequest();
                try
                {
                    Dictionary<string, object> respond = gtr.sendRequest(param);
                    bool check = false;
                    // check becomes true only when the "status" entry's value contains "success".
                    // Any other status shows the error alert but still goes on to the login page.
                    foreach (KeyValuePair<string, object> entry in respond)
                    {
                        if (entry.Key.ToString().Equals("status") && (entry.Value.ToString().Contains("success")))
                        {
                            check = true;
                        }
                    }
                    if (check == true)
                    {
                        await DisplayAlert("Success", "Logout successful!", "OK");
                    }
                    else
                    {
                        await DisplayAlert("Error", "Logout unsuccessful!", "OK");
                    }
                    // The token is cleared and MainPage is replaced whatever the server said.
                    // PopToRootAsync then runs on this page's Navigation after the new main page
                    // is set.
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
                    string errorMessage = "";
                    ex.GetOriginalException(ref errorMessage);
                    await DisplayAlert("Error!", errorMessage + Environment.NewLine + "Please try again!", "OK");
                }
            }
        }

        /// <summary>
        /// Makes the left panel transparent before popping back to the previous page, in the same
        /// order as the header back control.
        /// </summary>
        private async void CancelButton_Clicked(object sender, EventArgs e)
        {
            LeftPanel.Opacity = 0;
            await Navigation.PopAsync();
        }
    }
}
