/*
 * Builds a screen where the signed-in person edits phone and address details, pre-filled from the
 * CProfile handed to the constructor, with a state picker filled by a server call made while the
 * page is being built. Every request on the page is a Parameter holding an action name, token,
 * access key, timestamp and a signature hashed from those four values; it is sent through
 * GETWebRequest, and the reply dictionary is checked for "results", "status" or "error_msg". The
 * submit handler reads the editors and maps the chosen state name back to its code through
 * statelist. It then sends the edited values together with the profile fields the form does not
 * show, taken from cprofile. The layout is a grid of header, scrolling form, buttons and footer,
 * with one extra top row on iOS, beside a left side panel whose opacity is set to 1 only in
 * OnAppearing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Plugin.Connectivity;
using SQLite;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ScnSideMenu.Forms;
using FreshEssentials;
using Newtonsoft.Json;
using Xamarin;


namespace IxroMex.ELRANIX
{
    /// <summary>
    /// Members such as LeftPanel, ContentLayout, IsShowLeftPanel and ClosePanel are not declared
    /// here and come from the SideBarPage base; the constructor builds the whole page in one pass,
    /// and the handlers below only read controls it has already created.
    /// </summary>
    public class UpdateMyProfile : SideBarPage
    {
        /// <summary>
        /// These shared request objects are used only by OnProfileButtonClicked; the submit and
        /// logout handlers build their own local Parameter and GETWebRequest instead.
        /// </summary>
        private GETWebRequest gtr;
        private Parameter param;
        private int zyear;

        //Particular values for the page
        Editor UpdateHP { get; set; }
        /// <summary>
        /// Each editor is seeded from the matching CProfile field in the constructor, and
        /// SubmitButton_Clicked later reads its text back, edited or not.
        /// </summary>
        Editor UpdateHomePhone { get; set; }
        Editor UpdateOfficePhone { get; set; }
        /// <summary>
        /// Email is a Label rather than an Editor, so it cannot be changed on this page, but its
        /// text is still sent back as the email field on submit.
        /// </summary>
        Label UpdateEmail { get; set; }

        Editor UpdateAddress1 { get; set; }
        Editor UpdateAddress2 { get; set; }
        Editor UpdateAddress3 { get; set; }
        Editor UpdatePostCode { get; set; }
        Editor UpdateCity { get; set; }
        /// <summary>
        /// Items are added in statelist order, so item i is the name of statelist[i]; on submit,
        /// however, the code is found by matching the name, not the index.
        /// </summary>
        Picker statePicker { get; set; }


        /// <summary>
        /// Kept so that the profile fields the form does not show can be copied into the update
        /// request with the values they had when the page was built.
        /// </summary>
        CProfile cprofile { get; set; }
        /// <summary>
        /// Set to an empty list before the state request, so if that request throws, the list stays
        /// empty and the picker is built with no items.
        /// </summary>
        List<CState> statelist { get; set; }
        ActivityIndicator indicator { get; set; }

        //Sidebar Component
        private Image bAnnouncement, bProfile, bSearch, bCalendar;

        //sidebarpanel
        public SideBarPanel sideBar { get; set; }


        /// <summary>
        /// The state listing is fetched inline, before any control exists, because the picker needs
        /// the list to choose its initial selection. ownProfile is dereferenced directly for every
        /// field, so it must not be null.
        /// </summary>
        public UpdateMyProfile(CProfile ownProfile)
            : base(PanelSetEnum.psLeftRight)
        {
            #region    //Request
            gtr = new GETWebRequest();
            param = new Parameter();

            DateTime cd = DateTime.Now;
            zyear = cd.Year;
            GETWebRequest gtr2 = new GETWebRequest();
            Parameter param2 = new Parameter();
            Dictionary<string, object> input2 = new Dictionary<string, object>(); // Parameter kene hantar

            // The signature is a hash of token, action name, timestamp and access key concatenated
            // in that order, keyed with the secret key followed by the token; every request built
            // on this page uses this same recipe.
            param2.action_name = "mobile.state_listing";
            param2.tokenid = App.token;
            param2.access_key_id = main.access_key_id;
            // DateTime.Now.ToString() uses the current culture's format, and this exact string is
            // used both as the timestamp field and inside the signed text.
            param2.timestamp = DateTime.Now.ToString();
            param2.signature = Encode.GenerateHash(param2.tokenid + param2.action_name + param2.timestamp + param2.access_key_id, main.secretkey + App.token);
            param2.input = input2;

            statelist = new List<CState>();
            #endregion
            try
            {
                // When the reply has no "results" key, its "error_msg" text becomes an exception
                // message, so server-side errors end up in the same catch as any exception thrown
                // by sendRequest.
                Dictionary<string, object> stateReply = gtr2.sendRequest(param2);
                object data = "";
                if (stateReply.TryGetValue("results", out data))
                    data = stateReply["results"];
                else
                    throw new Exception(stateReply["error_msg"].ToString());
                HRHelper.printMsg(data.ToString());
                // The value under "results" is itself JSON text, parsed into a dictionary whose
                // values are JSON arrays of states.
                stateReply = JsonConvert.DeserializeObject<Dictionary<string, object>>(data.ToString());
                // Each value is deserialised as a list of CState and sorted by state name. Every
                // pass replaces statelist, so after the loop it holds the sorted list from the
                // last entry; for example, one entry listing C, A, B leaves statelist as A, B, C.
                foreach (KeyValuePair<string, object> entry in stateReply)
                {
                    List<CState> lst = JsonConvert.DeserializeObject<List<CState>>(entry.Value.ToString());
                    statelist = lst.OrderBy(r => r.state).ToList();
                }



            }
            catch (Exception e)
            {
                String msg = "";
                // GetOriginalException writes the message into msg, and that text is what the
                // alert shows.
                e.GetOriginalException(ref msg);
                // The page is still being built, so the alert is queued until it is shown.
                Device.BeginInvokeOnMainThread(() => DisplayAlert("Error!", msg + Environment.NewLine + "Please try again!", "OK"));
            }
            Title = main.pageTitle;
            if (Device.RuntimePlatform == Device.iOS)
            {
                // iOS shows a back-button title on the next pushed page, so it is set to a plain
                // "Back" here.
                NavigationPage.SetBackButtonTitle(this, "Back");
            }
            // The built-in navigation bar is hidden because the page draws its own HeaderStack,
            // whose back and menu icons get tap handlers further down.
            NavigationPage.SetHasNavigationBar(this, false);

            // Stored for SubmitButton_Clicked, which reads the untouched profile fields from it.
            this.cprofile = ownProfile;


            BackgroundColor = Color.White;
            var icon_personnel = new Image
            {
                Source = ImageSource.FromFile("personnelmenutitle2.png"),
                Aspect = Aspect.AspectFit,


            };
            var lblTitle = new Label
            {
                Text = "Update My Profile",
                TextColor = Color.Black,
                FontSize = 22,
                HeightRequest = 40,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold,
            };

            var lblA = new BoxView { HeightRequest = 1, WidthRequest = 360, Color = main.separatorColor };

            // Each editable field follows the same pattern: a transparent Editor seeded from
            // ownProfile sits inside a rounded AdvancedFrame that supplies the outline and fill
            // colours. The frame, not the editor, is what goes into the form stack.
            UpdateHP = new Editor
            {
                Text = ownProfile.handphone,
                FontSize = 12,
                TextColor = main.inputTextColor,
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(10, 0, 10, 0),
            };
            var lblhpvalue = new AdvancedFrame
            {
                OutlineColor = main.outlineColor,
                BackgroundColor = main.textBoxColor,
                Corners = RoundedCorners.All,
                CornerRadius = 20,
                Margin = new Thickness(10, 0, 10, 0),
                HeightRequest = 40,
                Content = UpdateHP,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            UpdateHomePhone = new Editor
            {
                Text = ownProfile.homephone,
                FontSize = 12,
                TextColor = main.inputTextColor,
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(10, 0, 10, 0),
            };
            var lblHomePhoneValue = new AdvancedFrame
            {
                OutlineColor = main.outlineColor,
                BackgroundColor = main.textBoxColor,
                Corners = RoundedCorners.All,
                CornerRadius = 20,
                Margin = new Thickness(10, 0, 10, 0),
                HeightRequest = 40,
                Content = UpdateHomePhone,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            UpdateOfficePhone = new Editor
            {
                Text = ownProfile.officephone,
                FontSize = 12,
                TextColor = main.inputTextColor,
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(10, 0, 10, 0),
            };
            // From here on, the frames also set WidthRequest 50 together with FillAndExpand.
            var lblOfficeValue = new AdvancedFrame
            {
                OutlineColor = main.outlineColor,
                BackgroundColor = main.textBoxColor,
                Corners = RoundedCorners.All,
                CornerRadius = 20,
                Margin = new Thickness(10, 0, 10, 0),
                HeightRequest = 40,
                Content = UpdateOfficePhone,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 50
            };

            // The email text is coloured with main.outlineColor, and its frame below has a
            // transparent outline and background, unlike the editor frames.
            UpdateEmail = new Label
            {
                Text = ownProfile.email,
                FontSize = 12,
                TextColor = main.outlineColor,
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(10, 5, 10, 5),
            };
            var lblEmailvalue = new AdvancedFrame
            {
                OutlineColor = Color.Transparent,
                BackgroundColor = Color.Transparent,
                Corners = RoundedCorners.All,
                CornerRadius = 20,
                Margin = new Thickness(10, 0, 10, 0),
                HeightRequest = 40,
                Content = UpdateEmail,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 50
            };

            UpdateAddress1 = new Editor
            {
                Text = ownProfile.address1,
                FontSize = 12,
                TextColor = main.inputTextColor,
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(10, 0, 10, 0),
            };
            var lbladdress1 = new AdvancedFrame
            {
                OutlineColor = main.outlineColor,
                BackgroundColor = main.textBoxColor,
                Corners = RoundedCorners.All,
                CornerRadius = 20,
                Margin = new Thickness(10, 0, 10, 0),
                HeightRequest = 40,
                Content = UpdateAddress1,

                HorizontalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 50
            };

            UpdateAddress2 = new Editor
            {
                Text = ownProfile.address2,
                FontSize = 12,
                TextColor = main.inputTextColor,
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(10, 0, 10, 0)
            };
            var lbladdress2 = new AdvancedFrame
            {
                OutlineColor = main.outlineColor,
                BackgroundColor = main.textBoxColor,
                Corners = RoundedCorners.All,
                CornerRadius = 20,
                Margin = new Thickness(10, 0, 10, 0),
                HeightRequest = 40,
                Content = UpdateAddress2,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 50
            };
            UpdateAddress3 = new Editor
            {
                Text = ownProfile.address3,
                FontSize = 12,
                TextColor = main.inputTextColor,
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(10, 0, 10, 0),
            };
            var lbladdress3 = new AdvancedFrame
            {
                OutlineColor = main.outlineColor,
                BackgroundColor = main.textBoxColor,
                Corners = RoundedCorners.All,
                CornerRadius = 20,
                Margin = new Thickness(10, 0, 10, 0),
                HeightRequest = 40,
                Content = UpdateAddress3,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 50
            };
            UpdatePostCode = new Editor
            {
                Text = ownProfile.postcode,
                FontSize = 12,
                TextColor = main.inputTextColor,
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(10, 0, 10, 0),
            };
            var lblpostcode = new AdvancedFrame
            {
                OutlineColor = main.outlineColor,
                BackgroundColor = main.textBoxColor,
                Corners = RoundedCorners.All,
                CornerRadius = 20,
                Margin = new Thickness(10, 0, 10, 0),
                HeightRequest = 40,
                Content = UpdatePostCode,

                HorizontalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 50
            };

            UpdateCity = new Editor
            {
                Text = ownProfile.city,
                FontSize = 12,
                TextColor = main.inputTextColor,
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(10, 0, 10, 0),
            };
            var lblcity = new AdvancedFrame
            {
                OutlineColor = main.outlineColor,
                BackgroundColor = main.textBoxColor,
                Corners = RoundedCorners.All,
                CornerRadius = 20,
                Margin = new Thickness(10, 0, 10, 0),
                HeightRequest = 40,
                Content = UpdateCity,

                HorizontalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 50
            };

            // The picker starts empty; its items and initial selection come from statelist in the
            // loop below.
            statePicker = new Picker
            {
                TextColor = main.inputTextColor,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(10, 0, 10, 0),
            };

            // pos tracks the index of each name as it is added, and a name equal to
            // ownProfile.statedesc becomes the selection. With states A, B, C and statedesc B,
            // SelectedIndex becomes 1. If nothing matches, it stays at the picker's default of -1;
            // if a name repeats, the last match stays selected.
            int pos = 0;
            foreach (CState state in statelist)
            {
                statePicker.Items.Add(state.state.ToString());
                if (state.state == ownProfile.statedesc)
                {
                    statePicker.SelectedIndex = pos;
                }
                pos++;
            }


            var statePickerView = new AdvancedFrame
            {
                OutlineColor = main.outlineColor,
                BackgroundColor = main.textBoxColor,
                Corners = RoundedCorners.All,
                CornerRadius = 20,
                Margin = new Thickness(10, 0, 10, 0),
                HeightRequest = 40,
                Content = statePicker,

                HorizontalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 50
            };
            // The picker copies the frame's requested width and height so it fills the rounded
            // frame it sits in.
            statePicker.WidthRequest = statePickerView.WidthRequest;
            statePicker.HeightRequest = statePickerView.HeightRequest;

            // The country is display-only: submit always sends the fixed value "MSIA" and never
            // reads this label.
            var lblcountry = new Label
            {
                Text = ownProfile.countrydesc,
                TextColor = main.inputTextColor,
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(10, 0, 10, 0),
            };

            var countryView = new AdvancedFrame
            {
                OutlineColor = main.outlineColor,
                BackgroundColor = main.textBoxColor,
                Corners = RoundedCorners.All,
                CornerRadius = 20,
                Margin = new Thickness(10, 0, 10, 0),
                HeightRequest = 40,
                Content = lblcountry,

                HorizontalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 50
            };

            var lblCancelButton = new Label()
            {
                Text = "Cancel",
                TextColor = main.headerBarColor,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
            };

            // Tapping Cancel calls CancelButton_Clicked, which hides the side panel and pops this
            // page without sending anything.
            var lblCancelButtonClicker = new TapGestureRecognizer();
            lblCancelButtonClicker.Tapped += async (s, e) =>
                        {
                            CancelButton_Clicked(s, e);
                        };
            lblCancelButton.GestureRecognizers.Add(lblCancelButtonClicker);


            var submitButton = new Button
            {
                BackgroundColor = main.buttonOrangeColor,
                Text = "Update My Profile".ToUpper(),
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.End,
                HeightRequest = main.buttonHeight,
                WidthRequest = main.menu_image_width * 3,
                Margin = new Thickness(10, 0, 10, 0),
            };
            // The submit button is wired to SubmitButton_Clicked.
            submitButton.Clicked += SubmitButton_Clicked;

            var bottombuttons = new StackLayout()
            {
                BackgroundColor = Color.White,
                Children = { submitButton, lblCancelButton },
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 0, 0)
            };
            base.LeftSwipeSize = 10;
            base.TransparentSize = new Thickness(50, 0, 50, 20);
            var lblsideMenuShow = new TapGestureRecognizer();
            // Tapping the header's menu icon flips IsShowLeftPanel, so the same icon both opens
            // and closes the left panel.
            lblsideMenuShow.Tapped += (s, e) =>
            {
                IsShowLeftPanel = !IsShowLeftPanel;
            };

            // The header receives the edit-profile menu value; its title text is overwritten just
            // below.
            var headerTopBar = new HeaderStack((int)MenuEnum.PageEditProfile, false);
            headerTopBar.hSideMenu.GestureRecognizers.Add(lblsideMenuShow);
            headerTopBar.headerTitle.Text = "Update Profile".ToUpper();

            var img_prow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(10, 0, 0, 0),
                Children = { icon_personnel, lblTitle }
            };

            var pnltitle = new StackLayout
            {
                Orientation = StackOrientation.Vertical,

                Padding = new Thickness(10, 0, 0, 0),
                Children =
                {
                    img_prow, lblA
                }
            };

            // Each field appears as a caption Label followed by its frame. Only the first caption
            // has a top margin of 10, which separates the form from whatever sits above it.
            var formStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                Children =
                {
                    new Label
                    {
                        Text="Mobile Phone",
                        FontSize=12,
                        TextColor=Color.Black,
                        Margin=new Thickness(10,10,0,0)
                    },
                    lblhpvalue,
                    new Label
                    {
                        Text="Home Phone",
                        FontSize=12,
                        TextColor=Color.Black,
                        Margin=new Thickness(10,0,0,0)
                    },
                    lblHomePhoneValue,
                    new Label
                    {
                        Text="Office Phone",
                        FontSize=12,
                        TextColor=Color.Black,
                        Margin=new Thickness(10,0,0,0)
                    },
                    lblOfficeValue,
                    new Label
                    {
                        Text="Email",
                        FontSize=12,
                        TextColor=Color.Black,
                        Margin=new Thickness(10,0,0,0)
                    },
                    lblEmailvalue,
                    new Label
                    {
                        Text="Mailing Address 1",
                        FontSize=12,
                        TextColor=Color.Black,
                        Margin=new Thickness(10,0,0,0)
                    },
                    lbladdress1,

                    new Label
                    {
                        Text="Mailing Address 2",

                        FontSize=12,
                        TextColor=Color.Black,
                        Margin=new Thickness(10,0,0,0)
                    },
                    lbladdress2,

                    new Label
                    {
                        Text="Mailing Address 3",
                        FontSize=12,
                        TextColor=Color.Black,
                        Margin=new Thickness(10,0,0,0)
                    },
                    lbladdress3,

                    new Label
                    {
                        Text="Post Code",
                        FontSize=12,
                        TextColor=Color.Black,
                        Margin=new Thickness(10,0,0,0)
                    },
                    lblpostcode,

                    new Label
                    {
                        Text="City",
                        FontSize=12,
                        TextColor=Color.Black,
                        Margin=new Thickness(10,0,0,0)
                    },
                    lblcity,

                    new Label
                    {
                        Text="State",
                        FontSize=12,
                        TextColor=Color.Black,
                        Margin=new Thickness(10,0,0,0)
                    },
                    statePickerView,
                }
            };

            // The scroll view lets the long form scroll inside its grid row while the buttons and
            // footer stay fixed in their own rows.
            var myscrollview = new ScrollView()
            {
                Content = formStack
            };

            var footerbar = new FooterStack();
            if (Device.RuntimePlatform == Device.iOS)
            {
                footerbar.Padding = new Thickness(0, 0, 0, 30);
            }

            var ContentGrid = new Grid();
            ContentGrid.ColumnSpacing = 0;
            ContentGrid.RowSpacing = 0;
            ContentGrid.VerticalOptions = LayoutOptions.FillAndExpand;

            // iOS gets an extra fixed-height top row for TopBarStack, so every later row index is
            // one higher there: the scroll view sits in row 2 on iOS and in row 1 elsewhere.
            if (Device.RuntimePlatform == Device.iOS)
            {
                ContentGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(main.TopBarHeight) });
            }
            //Header Height
            ContentGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(main.headerfooterBarHeight) });
            // The form row and the button row share whatever height the fixed rows leave, in a 4.5
            // to 0.8 ratio. With 530 units left, the form gets 450 and the buttons 80.
            ContentGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(4.5, GridUnitType.Star) });
            ContentGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(.8, GridUnitType.Star) });
            //Footer Height
            if (Device.RuntimePlatform == Device.iOS)
                ContentGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(main.FooterHeight) });
            else
                ContentGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(40) });


            // The child row indexes must match the rows defined above for each platform; adding or
            // removing a row definition means shifting these indexes too.
            if (Device.RuntimePlatform == Device.iOS)
            {
                ContentGrid.Children.Add(new TopBarStack(), 0, 0);
                ContentGrid.Children.Add(headerTopBar, 0, 1);
                ContentGrid.Children.Add(myscrollview, 0, 2);
                ContentGrid.Children.Add(bottombuttons, 0, 3);
                ContentGrid.Children.Add(footerbar, 0, 4);
            }
            else
            {
                ContentGrid.Children.Add(headerTopBar, 0, 0);
                ContentGrid.Children.Add(myscrollview, 0, 1);
                ContentGrid.Children.Add(bottombuttons, 0, 2);
                ContentGrid.Children.Add(footerbar, 0, 3);

            }

            // The side bar is created with the header/footer bar height, and it becomes the left
            // panel's content below.
            sideBar = new SideBarPanel(main.headerfooterBarHeight);

            var lblSideBarClicker = new TapGestureRecognizer();
            // Tapping the side bar's own header menu closes the panel through the base page's
            // ClosePanel.
            lblSideBarClicker.Tapped += (s, o) =>
            {
                ClosePanel();
            };
            sideBar.headerMenu.GestureRecognizers.Add(lblSideBarClicker);
            sideBar.BackgroundColor = main.sideMenuBgColor;


            // The left panel starts invisible. OnAppearing makes it visible, and the cancel, back
            // and successful-submit paths set it back to 0 before popping.
            LeftPanel.Opacity = 0;
            SpeedAnimatePanel = 200;
            LeftPanel.Content = sideBar;

            var lblCrossClicker = new TapGestureRecognizer();
            // The header's back icon hides the side panel and then pops this page, the same as
            // Cancel.
            lblCrossClicker.Tapped += async (s, o) =>
            {
                LeftPanel.Opacity = 0;
                await Navigation.PopAsync();
            };

            headerTopBar.hBackMenu.GestureRecognizers.Add(lblCrossClicker);

            // The finished grid goes into the base page's ContentLayout, which is what the page
            // actually displays.
            ContentLayout.Children.Add(ContentGrid);



        }

        /// <summary>
        /// Turns the left panel visible only once the page is showing, undoing the opacity 0 set
        /// during construction.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            LeftPanel.Opacity = 1;
        }


        /// <summary>
        /// Fetches the current profile from the server again and pushes a Profile page with it. It
        /// reuses the shared param and gtr fields, overwriting every field of param on each call.
        /// </summary>
        async void OnProfileButtonClicked(object sender, EventArgs e)
        {

            param.action_name = "personnel.view_profile";
            param.tokenid = App.token;
            param.access_key_id = main.access_key_id;
            param.timestamp = DateTime.Now.ToString();
            param.signature = Encode.GenerateHash(param.tokenid + param.action_name + param.timestamp + param.access_key_id, main.secretkey + App.token);
            param.input = new Dictionary<string, object>();
            try
            {
                Dictionary<string, object> ProfileObject = gtr.sendRequest(param);

                // The "results" value is JSON text whose "object" member holds the profile JSON. A
                // missing key makes the indexer throw KeyNotFoundException, which the catch turns
                // into an alert.
                object data = JsonConvert.DeserializeObject<Dictionary<string, object>>(ProfileObject["results"].ToString())["object"];
                CProfile profile = JsonConvert.DeserializeObject<CProfile>(data.ToString());
                HRHelper.printMsg(data.ToString());
                #region SetEmptyIntoDashForValue
                // genderdesc is set only when photourl is empty: gender 1 gives "Male" with the
                // bundled male picture, and any other value gives "Female" with the female
                // picture. A non-empty photourl is prefixed with main.photourl; for example,
                // "a.jpg" becomes main.photourl followed by "a.jpg".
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
                // Only empty strings become "-" for display; a null value is not equal to "" and
                // passes through unchanged.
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
                #endregion
                #region CombineAddress
                // The three address parts are joined with no separator, and a null part counts as
                // empty. So "1 Road", "Town" and null give "1 RoadTown".
                profile.address = profile.address1 + profile.address2 + profile.address3;
                #endregion
                Profile profilePage = new Profile(profile);
                await Navigation.PushAsync(profilePage);
            }
            catch (Exception ex)
            {
                String msg = "";
                ex.GetOriginalException(ref msg);
                await DisplayAlert("Error!", msg + Environment.NewLine + "Please try again!", "OK");
            }
        }


        /// <summary>
        /// Reads every form field, resolves the state code, and sends a personnel.update_profile
        /// request. On a success status it confirms and pops the page; otherwise it shows the
        /// reply's error_msg, or the exception text if the send throws.
        /// </summary>
        async void SubmitButton_Clicked(object sender, EventArgs e)
        {

            String TxtUpdateHP = UpdateHP.Text;
            String TxtUpdateHomePhone = UpdateHomePhone.Text;
            String TxtUpdateOfficePhone = UpdateOfficePhone.Text;
            String TxtUpdateEmail = UpdateEmail.Text;

            String TxtUpdateAddress1 = UpdateAddress1.Text;
            String TxtUpdateAddress2 = UpdateAddress2.Text;
            String TxtUpdateAddress3 = UpdateAddress3.Text;
            String TxtUpdatePostCode = UpdatePostCode.Text;
            String TxtUpdateCity = UpdateCity.Text;
            // SelectedIndex is -1 when nothing is chosen, and the check turns that into an empty
            // state name instead of an index error.
            String TxtState = statePicker.SelectedIndex >= 0 ? statePicker.Items[statePicker.SelectedIndex].ToString() : "";
            String TxtCountry = "MSIA";
            String TxtStateCode = "";

            // The chosen name is mapped back to its code by scanning statelist: the last matching
            // entry wins, and with no match the code is sent as an empty string.
            foreach (CState state in statelist)
            {
                if (state.state == TxtState)
                {
                    TxtStateCode = state.statecode;
                }
            }

            List<string> inputs = new List<string>();
            if (inputs.Count >= 1)
            {
                String errmsg = "";
                foreach (String str in inputs)
                {
                    errmsg += str + Environment.NewLine;
                }
                await DisplayAlert("Invalid input(s).", errmsg, "OK");
            }
            else
            {
                // This local param hides the field of the same name, so the shared request used by
                // OnProfileButtonClicked is left untouched.
                Parameter param = new Parameter();
                param.action_name = "personnel.update_profile";
                param.tokenid = App.token;
                param.access_key_id = main.access_key_id;
                param.timestamp = DateTime.Now.ToString();
                param.signature = Encode.GenerateHash(param.tokenid + param.action_name + param.timestamp + param.access_key_id, main.secretkey + App.token);

                // Keys are added with Dictionary.Add, so each key may appear only once; adding a
                // key a second time would throw ArgumentException before the request is sent and
                // outside the try below.
                var dict = new Dictionary<string, object>();
                dict.Add("staffinitial", "");
                dict.Add("country", TxtCountry);
                dict.Add("address1", TxtUpdateAddress1);
                dict.Add("address2", TxtUpdateAddress2);
                dict.Add("address3", TxtUpdateAddress3);
                dict.Add("handphone", TxtUpdateHP);
                dict.Add("homephone", TxtUpdateHomePhone);
                // Fields that are not on the form, including the maddress, mpostcode, mcity,
                // mstate, mcountry and mhomephone entries, come from cprofile so they go back to
                // the server with the values the page was built with.
                dict.Add("height", cprofile.height);
                dict.Add("weight", cprofile.weight);
                dict.Add("postcode", TxtUpdatePostCode);
                dict.Add("city", TxtUpdateCity);
                dict.Add("state", TxtStateCode);
                dict.Add("maritalstatus", cprofile.maritalstatus);
                dict.Add("email", TxtUpdateEmail);
                dict.Add("religion", cprofile.religion);
                dict.Add("race", cprofile.race);
                dict.Add("bloodtype", cprofile.bloodtype);
                dict.Add("officephone", TxtUpdateOfficePhone);
                dict.Add("salutationcode", cprofile.salutationcode);
                dict.Add("maddress1", cprofile.maddress1);
                dict.Add("maddress2", cprofile.maddress2);
                dict.Add("maddress3", cprofile.maddress3);
                // appstatus is always sent as "0" from this page, and staffinitial is always sent
                // empty.
                dict.Add("appstatus", "0");
                dict.Add("mpostcode", cprofile.mpostcode);
                dict.Add("mcity", cprofile.mcity);
                dict.Add("mstate", cprofile.mstate);
                dict.Add("mcountry", cprofile.mcountry);
                dict.Add("mhomephone", cprofile.mhomephone);
                param.input = dict;
                GETWebRequest gtr = new GETWebRequest();

                try
                {
                    Dictionary<string, object> serverResult = gtr.sendRequest(param);
                    bool success = false;
                    // Success means some "status" entry whose text contains "success"; any other
                    // reply, including one with no status key at all, goes to the error branch.
                    foreach (KeyValuePair<string, object> entry in serverResult)
                    {
                        if (entry.Key.ToString().Equals("status") && entry.Value.ToString().Contains("success"))
                        {
                            success = true;
                        }
                    }
                    if (success)
                    {
                        await DisplayAlert("Submitted!", "Your new details successfully updated.", "OK");
                        // The panel is hidden before popping, the same as on Cancel, so it does
                        // not show while the page leaves.
                        LeftPanel.Opacity = 0;
                        await Navigation.PopAsync();
                    }
                    else
                    {
                        String message = "";
                        // message stays empty if the reply has no error_msg, and the alert then
                        // shows only its title and button.
                        foreach (KeyValuePair<string, object> entry in serverResult)
                        {
                            if (entry.Key.ToString().Equals("error_msg"))
                            {
                                message = entry.Value.ToString();
                            }
                        }
                        await DisplayAlert("Error", message, "OK");
                    }
                }
                catch (Exception ex)
                {
                    String msg = "";
                    ex.GetOriginalException(ref msg);
                    await DisplayAlert("Error!", msg + Environment.NewLine + "Please try again!", "OK");
                }
            }
        }

        /// <summary>
        /// After a Yes answer, clears the logged-in flag and the stored Token and UserProfile rows
        /// locally before contacting the server, so the local session is already gone even if the
        /// logout request then fails.
        /// </summary>
        async void OnLogoutButtonClicked(object sender, EventArgs e)
        {
            if (await DisplayAlert("Logout", "Do you want to logout?", "Yes", "No"))
            {
                App.IsUserLoggedIn = false;
                SQLite.SQLiteConnection db = DependencyService.Get<SQLiteInterface>().GetConnection();
                // CreateTable ensures the table exists before it is queried; only the first Token
                // row, if any, is removed.
                db.CreateTable<Token>();
                var itemToken = db.Table<Token>().FirstOrDefault();
                if (itemToken != null)
                {
                    db.Delete(itemToken);
                }



                SQLite.SQLiteConnection db2 = DependencyService.Get<SQLiteInterface>().GetConnection();
                db2.CreateTable<UserProfile>();
                // As with the token table, only the first UserProfile row, if there is one, is
                // deleted.
                var item = db2.Table<UserProfile>().FirstOrDefault();
                if (item != null)
                {
                    db2.Delete(item);
                }

                Parameter param = new Parameter();
                param.action_name = "logout";
                param.tokenid = App.token;
                param.access_key_id = main.access_key_id;
                param.timestamp = DateTime.Now.ToString();
                // The logout request is signed with the same recipe as the others on this page,
                // using App.token before it is cleared below.
                param.signature = Encode.GenerateHash(param.tokenid + param.action_name + param.timestamp + param.access_key_id, main.secretkey + App.token);

                GETWebRequest gtr = new GETWebRequest();
                try
                {
                    Dictionary<string, object> serverResult = gtr.sendRequest(param);
                    bool success = false;
                    foreach (KeyValuePair<string, object> entry in serverResult)
                    {
                        if (entry.Key.ToString().Equals("status") && entry.Value.ToString().Contains("success"))
                        {
                            success = true;
                        }
                    }
                    // The status only changes the alert text; in both cases the token is cleared
                    // and the app returns to a new login page.
                    if (success)
                    {
                        await DisplayAlert("Success", "Logout successful!", "OK");
                    }
                    else
                    {
                        await DisplayAlert("Error", "Logout unsuccessful!", "OK");
                    }
                    App.token = null;

                    // Replacing MainPage swaps the whole navigation stack for a new NavigationPage
                    // rooted at LoginPage, using the app's dark grey bar with white text.
                    Application.Current.MainPage = new NavigationPage(new LoginPage())
                    {
                        BarBackgroundColor = main.darkGreyColor,
                        BarTextColor = Color.White
                    };
                    await Navigation.PopToRootAsync();
                }
                catch (Exception ex)
                {
                    // When the request throws, App.token and the main page are left as they were,
                    // while the flag and rows cleared above stay cleared.
                    String msg = "";
                    ex.GetOriginalException(ref msg);
                    await DisplayAlert("Error!", msg + Environment.NewLine + "Please try again!", "OK");
                }
            }
        }


        /// <summary>
        /// Used by the Cancel label's tap: hides the side panel, then pops this page without
        /// sending the edited values.
        /// </summary>
        async void CancelButton_Clicked(object sender, EventArgs e)
        {
            LeftPanel.Opacity = 0;
            await Navigation.PopAsync();
        }

    }


}
