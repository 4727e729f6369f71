/*
 * Builds a scrolling form that collects one next-of-kin entry and sends it to the server as a
 * signed personnel.create_nok request, followed by a separate multipart
 * personnel.submit_nok_attachment upload for each queued attachment. The constructor lays out
 * every control and wires the handlers. The IC and birth-date handlers keep the age label and
 * ageYear current, and the relationship handler uses ageYear to rebuild the child-only disability
 * and tertiary fields inside placeholder stacks. Submit reads whichever picker instances exist at
 * that moment, so the birth date must be set before the relationship is picked for the tertiary
 * fields to appear. Queued attachments live in streamContentList, filled either by the image
 * picker or by a handoff through main when the page reappears.
 */
using EntryCustomReturn.Forms.Plugin.Abstractions;
using FreshEssentials;
using Newtonsoft.Json;
using Plugin.Media;
using Plugin.Media.Abstractions;
using ScnSideMenu.Forms;
using SQLite;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;

namespace IxroMex.ELRANIX
{
    /// <summary>
    /// The page uses the SideBarPage base with left and right panels. Everything visible is placed
    /// in one Grid that the constructor adds to the base ContentLayout as its last step, and the
    /// side menu goes into LeftPanel.
    /// </summary>
    public class AddStaffNextOfKin : SideBarPage
    {
        public static string dateFormat = "dd/MM/yyyy";
        public int mediaCount;

        public CNextOfKin c { get; set; }
        /// <summary>
        /// The next-of-kin entries already on record, passed in by the caller. Submit compares each
        /// entry's icnew against the IC text exactly as typed, so "850412101234" and
        /// "850412-10-1234" count as different numbers.
        /// </summary>
        public List<CNextOfKin> actualLstnok { get; set; }

        /// <summary>
        /// Feeds the relationship picker in list order. The picked display text is later matched
        /// back to an entry here to get its relationshipcode for the request and its
        /// relationshipType, which decides whether the child-only fields apply.
        /// </summary>
        public List<CRelationship> relationshipLst { get; set; }
        /// <summary>
        /// The picker shows each description. Submit maps the chosen description back to its
        /// marriedcode, so two entries with the same description resolve to the one that comes last
        /// in the list.
        /// </summary>
        public List<CMaritalStatus> maritalStatusLst { get; set; }

        /// <summary>
        /// The values are the codes sent to the server. The pickers list the keys, and submit maps
        /// the chosen text back to its code.
        /// </summary>
        private Dictionary<string, int> genderType = new Dictionary<string, int>
        {
            {"Male",1},
            {"Female",2},
        };

        /// <summary>
        /// Key order matters: the childDisablePicker handler treats index 0 as "No".
        /// </summary>
        private Dictionary<string, int> childDisable = new Dictionary<string, int>
        {
            {"No",0},
            {"Yes",1},
        };

        /// <summary>
        /// The keys become picker items in this order, and the matching value is sent as
        /// tertiaryeducode. Both tertiary pickers start at index 0, so a child whose tertiary
        /// fields were never shown is sent the "NA" value.
        /// </summary>
        private Dictionary<string, int> tertEducation = new Dictionary<string, int>
        {
            {"NA",0 },
            {"Local",1 },
            {"Overseas",2 }
        };


        /// <summary>
        /// This request object and the parameter below are used only by the profile handler. Submit
        /// and logout each build their own.
        /// </summary>
        private GETWebRequest gtr = new GETWebRequest();
        private Parameter param = new Parameter();

        public NOKLabelWId l { get; set; }
        private ActivityIndicator indicator { get; set; }
        private ActivityIndicator indicator1 { get; set; }
        private Entry nokName { get; set; }
        private Entry nokICNo { get; set; }
        private Entry disableDesc { get; set; }
        private DatePicker nokDOB { get; set; }
        private DatePicker tertEduDate { get; set; }
        private Picker relationship { get; set; }
        private Picker childDisablePicker { get; set; }
        private Picker tertEducationPicker { get; set; }
        private Label nokageLbl { get; set; }
        private Picker maritalStatus { get; set; }
        private Picker gender { get; set; }
        private AdvancedFrame frameDisableDesc { get; set; }
        private StackLayout relationChildrenStack { get; set; }
        private StackLayout disabilityStack { get; set; }
        private StackLayout tertEducationStack { get; set; }
        private Label media1 { get; set; }
        /// <summary>
        /// Rebuilt for each queued attachment during submit. It carries the file part plus the text
        /// fields for action name, token, access key, timestamp, signature and wfid.
        /// </summary>
        private MultipartFormDataContent multipartContent { get; set; }
        /// <summary>
        /// The attachments waiting to be sent with the next submit. AddAttachment leaves at most
        /// one item here, while OnAppearing may swap in a list handed over through main. Submit
        /// chooses its closing message from whether this list is empty and from how the upload
        /// went.
        /// </summary>
        private List<StreamContent> streamContentList { get; set; }

        public string disableSelected { get; set; }
        /// <summary>
        /// Set to the first picker item each time a tertiary picker is built. Submit reads the
        /// picker itself rather than this property when choosing the tertiary code.
        /// </summary>
        public string tertEduSelected { get; set; }
        public String relationshipSelected { get; set; }
        private int zyear = DateTime.Now.Year;
        /// <summary>
        /// Starts at 0, which is below the 18 to 25 range. If the relationship is picked before any
        /// birth date is chosen, the tertiary fields therefore stay hidden.
        /// </summary>
        public int ageYear { get; set; }

        private Image bAnnouncement { get; set; }
        private Image bProfile { get; set; }
        private Image bSearch { get; set; }
        private Image bCalendar { get; set; }

        public SideBarPanel sideBar { get; set; }

        /// <summary>
        /// The three lists must be non-null, because the constructor loops over the two lookup
        /// lists and submit loops over the existing entries. Controls are created top to bottom in
        /// the order they appear on the form, and the layout grid is assembled last.
        /// </summary>
        public AddStaffNextOfKin(List<CRelationship> relation, List<CMaritalStatus> maritalstatus, List<CNextOfKin> cnok) : base(PanelSetEnum.psLeftRight)
        {
            this.Title = main.pageTitle;
            // On iOS, the page pushed from here shows "Back" as its back-button text.
            if (Device.RuntimePlatform == Device.iOS)
            {
                NavigationPage.SetBackButtonTitle(this, "Back");
            }

            // The platform navigation bar is hidden because HeaderStack draws its own header, and
            // the back icon on that header pops the page.
            NavigationPage.SetHasNavigationBar(this, false);
            this.BackgroundColor = Color.White;
            relationshipLst = relation;
            maritalStatusLst = maritalstatus;
            actualLstnok = cnok;

            Image bLogo = new Image
            {
                Aspect = Aspect.AspectFit,
                Source = ImageSource.FromFile("personnelmenutitle4.png")
            };

            Label bPageTitle = new Label
            {
                FontSize = 22,
                Text = "Next of Kin",
                TextColor = Color.Black,
                HeightRequest = 40,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold,
            };

            BoxView bsep1 = new BoxView
            {
                HeightRequest = 1,
                WidthRequest = 360,
                Color = main.separatorColor
            };

            Label theName = new Label
            {
                Text = "Name",
                FontSize = 12,
                TextColor = Color.Black,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(10, 10, 0, 0)
            };

            nokName = new Entry
            {
                FontSize = 12,
                TextColor = main.inputTextColor,
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(10, 0, 10, 0),
            };
            // On iOS the entry sits flush inside its rounded frame. Other platforms keep a 10-unit
            // margin on each side.
            if (Device.RuntimePlatform == Device.iOS)
                nokName.Margin = new Thickness(0, 0, 0, 0);

            AdvancedFrame nameFrame = new AdvancedFrame
            {
                OutlineColor = main.outlineColor,
                BackgroundColor = main.textBoxColor,
                Corners = RoundedCorners.all,
                CornerRadius = 20,
                Margin = new Thickness(10, 0, 10, 0),
                HeightRequest = 40,
                Content = nokName,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            Label nokGndr = new Label
            {
                Text = "Gender",
                FontSize = 12,
                TextColor = Color.Black,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(10, 0, 0, 0)
            };

            gender = new Picker
            {
                TextColor = main.inputTextColor,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(10, 0, 10, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            // Items follow the dictionary's key order, Male then Female. Submit later maps the
            // chosen text back to its code through the same dictionary.
            foreach (var item in genderType.Keys)
            {
                gender.Items.Add(item);
            }
            // -1 leaves gender unselected, which submit reports as an error.
            gender.SelectedIndex = -1;

            AdvancedFrame gFrame = new AdvancedFrame
            {
                OutlineColor = main.outlineColor,
                BackgroundColor = main.textBoxColor,
                Corners = RoundedCorners.all,
                CornerRadius = 20,
                Margin = new Thickness(10, 0, 10, 0),
                HeightRequest = 40,
                WidthRequest = 200,
                Content = gender,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // Copies the frame's 200-wide, 40-high request onto the picker so the picker fills the
            // rounded frame.
            gender.WidthRequest = gFrame.WidthRequest;
            gender.HeightRequest = gFrame.HeightRequest;

            Label ic = new Label
            {
                Text = "IC No.",
                FontSize = 12,
                TextColor = Color.Black,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(10, 0, 0, 0)
            };

            nokICNo = new Entry
            {
                FontSize = 12,
                TextColor = main.inputTextColor,
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(10, 0, 10, 0),
            };
            if (Device.RuntimePlatform == Device.iOS)
                nokICNo.Margin = new Thickness(0, 0, 0, 0);

            // Every keystroke runs the IC handler. The handler fills the birth date only once the
            // number reaches 12 characters after dashes are removed.
            nokICNo.TextChanged += NokICNo_TextChanged;

            AdvancedFrame nokICFrame = new AdvancedFrame
            {
                OutlineColor = main.outlineColor,
                BackgroundColor = main.textBoxColor,
                Corners = RoundedCorners.all,
                CornerRadius = 20,
                Margin = new Thickness(10, 0, 10, 0),
                HeightRequest = 40,
                Content = nokICNo,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            Label nokBirth = new Label
            {
                Text = "Date of Birth",
                FontSize = 12,
                TextColor = Color.Black,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(10, 0, 0, 0)
            };

            // MaximumDate stops the user from picking a birth date after today. The display format
            // only affects how the date is shown; submit formats the date on its own.
            nokDOB = new DatePicker
            {
                Format = "MMM d, yyyy",
                TextColor = main.inputTextColor,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(10, 0, 10, 0),
                MaximumDate = DateTime.Now.Date
            };
            // The age label and ageYear are refreshed from this event. The relationship handler
            // reads ageYear later to decide whether the tertiary fields appear.
            nokDOB.DateSelected += NokDOB_DateSelected;

            AdvancedFrame nokDOBFrame = new AdvancedFrame
            {
                OutlineColor = main.outlineColor,
                BackgroundColor = main.textBoxColor,
                Corners = RoundedCorners.all,
                CornerRadius = 20,
                Margin = new Thickness(10, 0, 10, 0),
                HeightRequest = 40,
                Content = nokDOB,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            Label nokAge = new Label
            {
                Text = "Age",
                FontSize = 12,
                TextColor = Color.Black,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(10, 0, 0, 0)
            };

            // Written by both the IC handler and the birth-date handler. It stays empty until one
            // of them runs.
            nokageLbl = new Label
            {
                TextColor = main.outlineColor,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(20, 10, 10, 10)
            };

            Label nokRelationText = new Label
            {
                Text = "Relationship",
                FontSize = 12,
                TextColor = Color.Black,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(10, 0, 0, 0)
            };

            relationship = new Picker
            {
                TextColor = main.inputTextColor,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(10, 0, 10, 0)
            };
            int iter = 0;

            // Picker items are added in the same order as relationshipLst. Both the relationship
            // handler and submit still find the entry by matching its display text, not by its
            // position.
            foreach (CRelationship item in relationshipLst)
            {
                relationship.Items.Add(item.relationship);
                iter++;
            }

            // The handler is attached after the items are filled, while no item is selected yet.
            // It therefore first runs when the user picks an entry, at which point SelectedIndex
            // is a valid index into Items.
            relationship.SelectedIndexChanged += RelationshipPicker_SelectedIndexChanged;

            AdvancedFrame nokRelationpicker = new AdvancedFrame
            {
                OutlineColor = main.outlineColor,
                BackgroundColor = main.textBoxColor,
                Corners = RoundedCorners.all,
                CornerRadius = 20,
                Margin = new Thickness(10, 0, 10, 0),
                HeightRequest = 40,
                Content = relationship,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            relationship.WidthRequest = nokRelationpicker.WidthRequest;
            relationship.HeightRequest = nokRelationpicker.HeightRequest;

            Label marriedStatus = new Label
            {
                Text = "Marital Status",
                FontSize = 12,
                TextColor = Color.Black,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(10, 0, 0, 0)
            };

            maritalStatus = new Picker
            {
                TextColor = main.inputTextColor,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(10, 0, 10, 0)
            };

            int iter1 = 0;

            // Each description becomes an item, and no item starts selected. If nothing is picked,
            // submit reports "No Marital Status selected."
            foreach (CMaritalStatus item in maritalStatusLst)
            {
                maritalStatus.Items.Add(item.description);
                iter1++;
            }

            AdvancedFrame nokMaritalStatus = new AdvancedFrame
            {
                OutlineColor = main.outlineColor,
                BackgroundColor = main.textBoxColor,
                Corners = RoundedCorners.all,
                CornerRadius = 20,
                Margin = new Thickness(10, 0, 10, 0),
                HeightRequest = 40,
                Content = maritalStatus,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            maritalStatus.WidthRequest = nokMaritalStatus.WidthRequest;
            maritalStatus.HeightRequest = nokMaritalStatus.HeightRequest;

            Label tertEducationLbl = new Label
            {
                Text = "Tertiary Education",
                FontSize = 12,
                TextColor = Color.Black,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(10, 0, 0, 0)
            };

            tertEducationPicker = new Picker
            {
                TextColor = main.inputTextColor,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(10, 0, 10, 0)
            };

            // This picker and the date picker below always give submit an instance to read. A
            // child whose tertiary fields were never rebuilt by the relationship handler is sent
            // index 0, the "NA" code, and this picker's date.
            foreach (var item in tertEducation)
            {
                tertEducationPicker.Items.Add(item.Key.ToString());
            }

            // Defaults to the first key, so tertEduSelected always has a value.
            tertEducationPicker.SelectedIndex = 0;

            tertEduSelected = tertEducationPicker.Items[tertEducationPicker.SelectedIndex].ToString();

            AdvancedFrame tertEducationFrame = new AdvancedFrame
            {
                OutlineColor = main.outlineColor,
                BackgroundColor = main.textBoxColor,
                Corners = RoundedCorners.all,
                CornerRadius = 20,
                Margin = new Thickness(10, 0, 10, 0),
                HeightRequest = 40,
                Content = tertEducationPicker,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            Label taxEff = new Label
            {
                Text = "Last Date of Tertiary Education (dd/mm/yyyy)",
                FontSize = 12,
                TextColor = Color.Black,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(10, 0, 0, 0)
            };

            tertEduDate = new DatePicker
            {
                Format = "MMM d, yyyy",
                BackgroundColor = Color.Transparent,
                TextColor = main.inputTextColor,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Date = DateTime.Parse("31 December" + DateTime.Today.Year.ToString(), System.Globalization.CultureInfo.InvariantCulture),
                Margin = new Thickness(10, 0, 10, 0),
            };

            AdvancedFrame nokTertEdu = new AdvancedFrame
            {
                OutlineColor = main.outlineColor,
                BackgroundColor = main.textBoxColor,
                Corners = RoundedCorners.all,
                CornerRadius = 20,
                Margin = new Thickness(10, 0, 10, 0),
                HeightRequest = 40,
                Content = tertEduDate,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            // The list starts empty rather than null. A submit with no attachment therefore
            // reaches the empty-list outcome and pops the page after the plain success message.
            streamContentList = new List<StreamContent>();

            media1 = new Label
            {
                Text = "No file chosen",
                TextColor = main.outlineColor,
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(20, 10, 20, 10)
            };

            Image addStaffImage = new Image
            {
                Aspect = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 10, 10, 10),
                Source = ImageSource.FromFile(main.attachmentImage),
                HeightRequest = 20,
                WidthRequest = 20
            };

            var addAttachTapped = new TapGestureRecognizer();
            // Tapping the attachment icon starts the same picker flow as the Choose File button.
            // AddAttachment is async void, so the tap handler returns at once while the photo
            // picker stays open.
            addAttachTapped.Tapped += async (s, e) =>
            {
                AddAttachment(s, e);
            };
            addStaffImage.GestureRecognizers.Add(addAttachTapped);
            
            Button nokAttachBtn = new Button
            {
                TextColor = Color.White,
                Text = "Choose File".ToUpper(),
                FontSize = 12,
                BorderRadius = 15,
                WidthRequest = 150,
                BackgroundColor = main.buttonBgColor,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            nokAttachBtn.Clicked += AddAttachment;

            // Shows the chosen file name, or "No file chosen", next to the attachment icon.
            // AddAttachment and OnAppearing both update this label text.
            StackLayout nokFrame = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center,
                Children = { media1, addStaffImage }
            };

            Label lbl_back = new Label
            {
                Text = "Cancel",
                TextColor = main.headerBarColor,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
            };

            var cancelButtonTapped = new TapGestureRecognizer();
            // Tapping the Cancel label pops the page without sending anything. Any queued
            // attachment is dropped along with the page.
            cancelButtonTapped.Tapped += async (s, e) =>
            {
                CancelButton_Clicked(s, e);
            };
            lbl_back.GestureRecognizers.Add(cancelButtonTapped);

            Button submitButton = new Button
            {
                BackgroundColor = main.buttonOrangeColor,
                Text = "Submit".ToUpper(),
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.End,
                HeightRequest = main.buttonHeight,
                WidthRequest = main.menu_image_width * 3,
                Margin = new Thickness(10, 0, 10, 0)
            };
            submitButton.Clicked += SubmitButton_Clicked;

            // These buttons sit in their own grid row outside the ScrollView, so Submit and Cancel
            // stay visible while the form scrolls.
            StackLayout layoutTwo = new StackLayout
            {
                BackgroundColor = Color.White,
                Children = { submitButton, lbl_back },
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 0, 0)
            };

            this.LeftSwipeSize = 10;
            this.TransparentSize = new Thickness(50, 0, 50, 20);

            var panel = new TapGestureRecognizer();
            // Tapping the header's side-menu icon flips the left panel between shown and hidden.
            panel.Tapped += (object s, EventArgs e) =>
            {
                this.IsShowLeftPanel = !this.IsShowLeftPanel;
            };

            HeaderStack hPage = new HeaderStack((int)MenuEnum.PageInner, false);
            hPage.hSideMenu.GestureRecognizers.Add(panel);
            hPage.headerTitle.Text = "Next Of Kin".ToUpper();

            // The three empty stacks hold places in the form. The relationship and disability
            // handlers fill them, and their position in pageStack puts the child fields after
            // marital status and before the attachment section.
            disabilityStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.StartAndExpand
            };

            relationChildrenStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.StartAndExpand
            };

            tertEducationStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.StartAndExpand
            };

            var stackRow = new StackLayout
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                Children =
                    {
                        new Label()
                        {
                            Margin = new Thickness(10,0,0,0),
                            FontSize = 12,
                            Text = "Attachment",
                            TextColor = Color.Black
                        },
                        nokFrame,
                        new Label()
                        {
                            Margin = new Thickness(10,0,0,0),
                            FontSize = 12,
                            Text = "**Maximum image file size is 5MB.",
                            TextColor = Color.Black,
                            FontAttributes = FontAttributes.Italic,
                            HorizontalTextAlignment = TextAlignment.Center
                        }
                    }
            };

            StackLayout pageStack = new StackLayout
            {
                Children =
                {
                    theName,
                    nameFrame,
                    nokGndr,
                    gFrame,
                    ic,
                    nokICFrame,
                    nokBirth,
                    nokDOBFrame,
                    nokAge,
                    nokageLbl,
                    nokRelationText,
                    nokRelationpicker,
                    marriedStatus,
                    nokMaritalStatus,
                    relationChildrenStack,//Child stack
                    disabilityStack,//Disable stack
                    tertEducationStack,//Tertiary stack
                    stackRow,//-----------------attachment
                }
            };

            ScrollView genInfo = new ScrollView()
            {
                Content = pageStack
            };

            FooterStack footer = new FooterStack();

            if (Device.RuntimePlatform == Device.iOS)
            {
                footer.Padding = new Thickness(0, 0, 0, 30);
            }

            // The two star rows split whatever height the fixed rows leave in the ratio 4.5 to
            // 0.8. For example, with 530 units left the form gets 450 and the button row gets 80.
            Grid pageStackLayout = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            // On iOS an extra top-bar row is added first, which shifts every later row index by
            // one in the placement below.
            if (Device.RuntimePlatform == Device.iOS) { pageStackLayout.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(main.TopBarHeight, GridUnitType.Absolute) }); }
            pageStackLayout.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(main.headerfooterBarHeight, GridUnitType.Absolute) });
            pageStackLayout.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(4.5, GridUnitType.Star) });
            pageStackLayout.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0.8, GridUnitType.Star) });
            if (Device.RuntimePlatform == Device.iOS) { pageStackLayout.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(main.FooterHeight, GridUnitType.Absolute) }); }
            else { pageStackLayout.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(40, GridUnitType.Absolute) }); }

            // Row indices here must match the row definitions added above. On Android the same
            // four items start at row 0 because there is no top-bar row.
            if (Device.RuntimePlatform == Device.iOS)
            {
                pageStackLayout.Children.Add(new TopBarStack(), 0, 0);
                pageStackLayout.Children.Add(hPage, 0, 1);
                pageStackLayout.Children.Add(genInfo, 0, 2);
                pageStackLayout.Children.Add(layoutTwo, 0, 3);
                pageStackLayout.Children.Add(footer, 0, 4);
            }
            else
            {
                pageStackLayout.Children.Add(hPage, 0, 0);
                pageStackLayout.Children.Add(genInfo, 0, 1);
                pageStackLayout.Children.Add(layoutTwo, 0, 2);
                pageStackLayout.Children.Add(footer, 0, 3);
            }

            // The side panel's header uses the same height as the page header, so the two line up
            // when the panel slides in.
            sideBar = new SideBarPanel(main.headerfooterBarHeight);

            var headerMenuTapped = new TapGestureRecognizer();
            // Tapping the side panel's own header closes the panel again.
            headerMenuTapped.Tapped += (s, e) =>
            {
                this.ClosePanel();
            };
            sideBar.headerMenu.GestureRecognizers.Add(headerMenuTapped);

            sideBar.BackgroundColor = main.sideMenuBgColor;
            // Kept hidden until OnAppearing, and hidden again before each pop so it does not show
            // during the page transition.
            this.LeftPanel.Opacity = 0;

            this.SpeedAnimatePanel = 200;
            this.LeftPanel.Content = sideBar;

            var backMenuTapped = new TapGestureRecognizer();
            // The panel is faded out before the pop so it does not flash during the transition.
            // OnAppearing sets it back to full opacity.
            backMenuTapped.Tapped += async (s, e) =>
            {
                this.LeftPanel.Opacity = 0;
                await Navigation.PopAsync();
            };

            hPage.hBackMenu.GestureRecognizers.Add(backMenuTapped);

            ContentLayout.Children.Add(pageStackLayout);
        }

        /// <summary>
        /// Fills the birth date and age from the IC number once it has 12 characters after removing
        /// dashes. The first six digits are read as yyMMdd, so "850412-10-1234" gives 12 April
        /// 1985. Any parse failure, including a day the month does not have, is caught and only
        /// printed.
        /// </summary>
        private void NokICNo_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Text is null until the first change, so the handler does nothing in that case.
                if (nokICNo.Text != null)
                {
                    string vw_nokICNo = nokICNo.Text;
                    // Only dashes are removed here, while submit also removes spaces. An IC typed
                    // with spaces therefore never fills the date, even though submit may accept
                    // it.
                    if (vw_nokICNo.Replace("-", "").Length == 12)
                    {
                        bool validDate = false;
                        // The date digits are read from the text as typed, not from the dash-free
                        // copy. The first six characters must therefore be the date digits
                        // themselves, for example "850412-10-1234". A dash or letter among them
                        // makes the conversion throw into the catch below.
                        int vw_nokYear = Convert.ToInt32(vw_nokICNo.Substring(0, 2));
                        // Two-digit year pivot: a year above the current two-digit year goes to
                        // the 1900s, otherwise to the 2000s. In 2024, "85" becomes 1985 and "10"
                        // becomes 2010.
                        if (vw_nokYear > DateTime.Now.Year % 100)
                            vw_nokYear = 1900 + vw_nokYear;
                        else
                            vw_nokYear = 2000 + vw_nokYear;

                        // Characters 3 and 4 are the month and characters 5 and 6 are the day. In
                        // "850412" that gives month 4 and day 12.
                        int vw_nokMonth = Convert.ToInt32(vw_nokICNo.Substring(2, 2));
                        int vw_nokDay = Convert.ToInt32(vw_nokICNo.Substring(4, 2));

                        // This is only a range check: month 1 to 12 and day 1 to 31. A date like
                        // 31/02 passes it, and then the DateTime constructor throws into the catch
                        // below.
                        if (vw_nokMonth > 0 && vw_nokMonth < 13)
                        {
                            validDate = true;
                            if (vw_nokDay > 0 && vw_nokDay < 32)
                                validDate = true;
                            else
                                validDate = false;
                        }
                        else
                        {
                            validDate = false;
                        }
                        if (validDate)
                        {
                            DateTime nokt = new DateTime(vw_nokYear, vw_nokMonth, vw_nokDay);
                            // Moves the picker to the IC date, so the yyMMdd comparison on submit
                            // matches what was typed.
                            nokDOB.Date = nokt;
                            // The age is measured from the date now held by the picker up to the
                            // current time, and the label is built the same way as in the
                            // birth-date handler.
                            CAge vw_age = new CAge(nokDOB.Date, DateTime.Now);
                            string vw_result = "";
                            // Each part is shown only when it is above zero. A birth date of today
                            // leaves the label empty.
                            if (vw_age.Years > 0)
                                vw_result = vw_result + " " + vw_age.Years.ToString() + " Year(s)";
                            if (vw_age.Months > 0)
                                vw_result = vw_result + " " + vw_age.Months.ToString() + " Month(s)";
                            if (vw_age.Days > 0)
                                vw_result = vw_result + " " + vw_age.Days.ToString() + " Day(s)";
                            nokageLbl.Text = vw_result;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Parse errors are only printed, so the user sees no message. The birth date and
                // age keep their earlier values until a valid IC is typed.
                string error = "";
                ex.GetOriginalException(ref error);
                HRHelper.printMsg(error);
            }
        }

        /// <summary>
        /// Loads the profile, replaces empty fields with "-" or a default picture for display, and
        /// opens the profile page.
        /// </summary>
        private async void OnProfileButtonClicked(Object sender, System.EventArgs e)
        {
            // The request carries no input fields. The server identifies the profile from the
            // token alone.
            param.action_name = "personnel.view_profile";
            param.tokenid = App.token;
            param.access_key_id = main.access_key_id;
            param.timestamp = DateTime.Now.ToString();
            // The signature hashes tokenid, action name, timestamp and access key joined in that
            // order, keyed with secretkey plus token. The same scheme is used by submit and
            // logout.
            param.signature = Encode.GenerateHash(param.tokenid + param.action_name + param.timestamp + param.access_key_id, main.secretkey + App.token);
            param.input = new Dictionary<string, object> { };
            try
            {
                var result = gtr.sendRequest(param);
                // The reply must contain "results", and its payload must hold an "object" entry. A
                // missing key throws and lands in the catch, which shows the error and asks the
                // user to try again.
                Dictionary<string, object> dict = JsonConvert.DeserializeObject<Dictionary<string, object>>(result["results"].ToString());
                object gobj = dict["object"];
                CProfile cp = JsonConvert.DeserializeObject<CProfile>(gobj.ToString());

                HRHelper.printMsg(gobj.ToString());

                // When there is no photo, a default image is chosen by gender. Gender code 1 is
                // male, and any other value is shown as female.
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
                    cp.photourl = main.photourl + cp.photourl;
                if (cp.homephone == "")
                    cp.homephone = "-";
                if (cp.handphone == "")
                    cp.handphone = "-";
                if (cp.officephone == "")
                    cp.officephone = "-";
                if (cp.postcode == "")
                    cp.postcode = "-";
                if (cp.city == "")
                    cp.city = "-";
                if (cp.icold == "")
                    cp.icold = "-";

                // The three address lines are joined with no separator, so any spacing between
                // them has to come from the stored parts themselves.
                cp.address = cp.address1 + cp.address2 + cp.address3;

                Profile xcp = new Profile(cp);

                await Navigation.PushAsync(xcp);
            }
            catch (Exception ex)
            {
                string error = "";
                ex.GetOriginalException(ref error);
                await DisplayAlert("Error!", error + Environment.NewLine + "Please try again!", "OK");
            }
        }

        /// <summary>
        /// Takes over an attachment and file name handed through the shared fields in main, then
        /// resets those fields so the handoff is used only once.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Shows the side panel again; it is hidden to 0 opacity before every pop from this
            // page.
            this.LeftPanel.Opacity = 1;
            // A null handoff leaves the current list alone, so coming back from another page keeps
            // the attachment picked here.
            if (main.streamcontentlist != null)
            {
                streamContentList = main.streamcontentlist;
            }
            // An empty handoff name likewise keeps the label's current text.
            if (main.media1 != "")
            {
                media1.Text = main.media1;
            }

            // Resetting both shared fields right after reading them means a later appearance of
            // this page, or another page reading them, does not pick up the same attachment a
            // second time.
            main.streamcontentlist = null;
            main.media1 = "";
        }

        /// <summary>
        /// Recomputes the age from the chosen birth date. ageYear is set only here, and the
        /// relationship handler uses it to decide whether the tertiary-education fields appear.
        /// </summary>
        private void NokDOB_DateSelected(object sender, DateChangedEventArgs e)
        {
            // Each part is added with a leading space. If CAge reports 30 years, 0 months and 5
            // days, the label reads " 30 Year(s) 5 Day(s)", and the zero month part is left out.
            CAge vw_age = new CAge(nokDOB.Date, DateTime.Now);
            string vw_result = "";
            if (vw_age.Years > 0)
                vw_result = vw_result + " " + vw_age.Years.ToString() + " Year(s)";
            if (vw_age.Months > 0)
                vw_result = vw_result + " " + vw_age.Months.ToString() + " Month(s)";
            if (vw_age.Days > 0)
                vw_result = vw_result + " " + vw_age.Days.ToString() + " Day(s)";

            // Whole years only. The relationship handler compares this against the 18 to 25 range.
            ageYear = vw_age.Years;
            nokageLbl.Text = vw_result;
        }

        /// <summary>
        /// Rebuilds the child-only fields whenever the relationship changes. Both stacks are
        /// cleared first, so switching away from a CHILDREN relationship removes the fields again.
        /// </summary>
        private async void RelationshipPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            // All three placeholder stacks are emptied before rebuilding, so the disability
            // description shown under a previous child choice disappears too.
            relationChildrenStack.Children.Clear();
            tertEducationStack.Children.Clear();
            disabilityStack.Children.Clear();
            foreach (var item in relationshipLst)
            {
                // The relationship is matched by its display text rather than by its index. Two
                // entries with the same text would both match.
                if (item.relationship == relationship.Items[relationship.SelectedIndex])
                {
                    // The type check is an exact, case-sensitive string comparison. Any other
                    // relationshipType shows no child fields, and submit then sends 0 and empty
                    // strings for them.
                    if (item.relationshipType == "CHILDREN")
                    {
                        Label childDisableLbl = new Label
                        {
                            Text = "Child Disabled?",
                            FontSize = 12,
                            TextColor = Color.Black,
                            HorizontalTextAlignment = TextAlignment.Start,
                            VerticalTextAlignment = TextAlignment.Center,
                            Margin = new Thickness(10, 0, 0, 0)
                        };

                        // A new picker is created on every rebuild, with nothing selected. If the
                        // user never picks Yes or No, submit's SelectedIndex guard leaves the
                        // disability code at 0.
                        childDisablePicker = new Picker
                        {
                            TextColor = main.inputTextColor,
                            VerticalOptions = LayoutOptions.Center,
                            BackgroundColor = Color.Transparent,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            Margin = new Thickness(10, 0, 10, 0)
                        };

                        foreach (var val in childDisable.Keys)
                        {
                            childDisablePicker.Items.Add(val);
                        }
                        childDisablePicker.SelectedIndexChanged += childDisablePicker_SelectedIndexChanged;

                        AdvancedFrame childDisableFrame = new AdvancedFrame
                        {
                            OutlineColor = main.outlineColor,
                            BackgroundColor = main.textBoxColor,
                            Corners = RoundedCorners.all,
                            CornerRadius = 20,
                            Margin = new Thickness(10, 0, 10, 0),
                            HeightRequest = 40,
                            Content = childDisablePicker,
                            VerticalOptions = LayoutOptions.Center,
                            HorizontalOptions = LayoutOptions.FillAndExpand
                        };

                        //Tertiary Education log
                        if (ageYear >= 18 && ageYear < 26)
                        {
                            Label tertEducationLbl = new Label
                            {
                                Text = "Tertiary Education",
                                FontSize = 16,
                                TextColor = Color.Black,
                                HorizontalTextAlignment = TextAlignment.Start,
                                VerticalTextAlignment = TextAlignment.Center,
                                Margin = new Thickness(10, 0, 0, 0)
                            };

                            // This replaces the picker and date picker built in the constructor.
                            // Submit reads whichever instance was created last.
                            tertEducationPicker = new Picker
                            {
                                TextColor = main.inputTextColor,
                                VerticalOptions = LayoutOptions.Center,
                                BackgroundColor = Color.Transparent,
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                Margin = new Thickness(10, 5, 10, 5)
                            };

                            foreach (var val in tertEducation)
                            {
                                tertEducationPicker.Items.Add(val.Key.ToString());
                            }

                            // Starts on the first tertEducation key, so the default code is the
                            // one stored for "NA".
                            tertEducationPicker.SelectedIndex = 0;

                            tertEduSelected = tertEducationPicker.Items[tertEducationPicker.SelectedIndex].ToString();

                            AdvancedFrame tertEducationFrame = new AdvancedFrame
                            {
                                OutlineColor = main.outlineColor,
                                BackgroundColor = main.textBoxColor,
                                Corners = RoundedCorners.all,
                                CornerRadius = 20,
                                Margin = new Thickness(10, 0, 10, 0),
                                Content = tertEducationPicker,
                                HeightRequest = 50,
                                VerticalOptions = LayoutOptions.Center,
                                HorizontalOptions = LayoutOptions.FillAndExpand
                            };

                            Label taxEff = new Label
                            {
                                Text = "Last Date of Tertiary Education (dd/mm/yyyy)",
                                FontSize = 16,
                                TextColor = Color.Black,
                                HorizontalTextAlignment = TextAlignment.Start,
                                VerticalTextAlignment = TextAlignment.Center,
                                Margin = new Thickness(10, 0, 0, 0)
                            };

                            tertEduDate = new DatePicker
                            {
                                Format = "MMM d, yyyy",
                                BackgroundColor = Color.Transparent,
                                TextColor = main.inputTextColor,
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                Margin = new Thickness(10, 5, 10, 5),
                                Date = DateTime.Parse("31 December" + DateTime.Today.Year.ToString(), System.Globalization.CultureInfo.InvariantCulture)
                            };

                            AdvancedFrame nokTertEdu = new AdvancedFrame
                            {
                                OutlineColor = main.outlineColor,
                                BackgroundColor = main.textBoxColor,
                                Corners = RoundedCorners.all,
                                CornerRadius = 20,
                                Margin = new Thickness(10, 0, 10, 0),
                                HeightRequest = 50,
                                Content = tertEduDate,
                                VerticalOptions = LayoutOptions.Center,
                                HorizontalOptions = LayoutOptions.FillAndExpand
                            };


                            // Label, picker frame, date label and date frame are added in that
                            // order, so the tertiary section reads top to bottom like the rest of
                            // the form.
                            tertEducationStack.Children.Add(tertEducationLbl);
                            tertEducationStack.Children.Add(tertEducationFrame);
                            tertEducationStack.Children.Add(taxEff);
                            tertEducationStack.Children.Add(nokTertEdu);
                        }
                        //end of tertiary programme

                        relationChildrenStack.Children.Add(childDisableLbl);
                        relationChildrenStack.Children.Add(childDisableFrame);
                    }
                }
            }
        }

        /// <summary>
        /// Shows the description field when any option other than index 0 is chosen. Index 0 is
        /// "No" because of the order the childDisable keys were added.
        /// </summary>
        private async void childDisablePicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Cleared first so that choosing "Yes" again does not stack a second description
            // field.
            disabilityStack.Children.Clear();
            // Choosing "No" at index 0 leaves the stack empty. Choosing "Yes" at index 1 adds a
            // label and a text field.
            if (childDisablePicker.SelectedIndex != 0)
            {
                Label childDissDesc = new Label
                {
                    Text = "Disability Description",
                    FontSize = 12,
                    TextColor = Color.Black,
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(10, 0, 0, 0)
                };

                // A new Entry replaces the field each time "Yes" is chosen, so text typed before
                // switching to "No" and back is not kept. Submit reads whichever instance was
                // created last.
                disableDesc = new Entry
                {
                    FontSize = 12,
                    TextColor = main.inputTextColor,
                    BackgroundColor = Color.Transparent,
                    Margin = new Thickness(10, 0, 10, 0),
                };
                if (Device.RuntimePlatform == Device.iOS)
                    disableDesc.Margin = new Thickness(0, 0, 0, 0);

                frameDisableDesc = new AdvancedFrame
                {
                    OutlineColor = main.outlineColor,
                    BackgroundColor = main.textBoxColor,
                    Corners = RoundedCorners.all,
                    CornerRadius = 20,
                    Margin = new Thickness(10, 0, 10, 0),
                    HeightRequest = 40,
                    Content = disableDesc,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };

                disabilityStack.Children.Add(childDissDesc);
                disabilityStack.Children.Add(frameDisableDesc);
            }
        }

        /// <summary>
        /// Keeps at most one picked image. The list is cleared before the size check, so picking a
        /// file that is too large also drops the earlier one.
        /// </summary>
        private async void AddAttachment(object sender, EventArgs e)
        {
            // mediaCount is only raised from 0 to 1 here.
            if (mediaCount == 0)
                mediaCount = 1;

            // When the platform reports that picking photos is not supported, the user is told and
            // nothing in the queue or on the label changes.
            if (!CrossMedia.Current.IsPickPhotoSupported)
            {
                await DisplayAlert("Photos Not Supported", "Permission not granted to photos.", "OK");
                return;
            }
            var file = await CrossMedia.Current.PickPhotoAsync();
            // A null result means the user closed the picker without choosing anything. The
            // earlier attachment and the label stay as they were.
            if (file == null)
                return;
            string filePath = file.Path.ToString();
            using Stream stream = file.GetStream();

            HRHelper.printMsg("File Size   >>>>>>>>>>>>>>>> " + stream.Length.ToString());

            streamContentList.Clear();
            // main.attachmentFileSize is in bytes. The message converts it to MB with whole-number
            // division, so 5242880 is shown as 5.
            if (stream.Length > main.attachmentFileSize)
            {
                // The label goes back to "No file chosen" because the earlier attachment was
                // already cleared from the list above.
                file.Dispose();
                media1.Text = "No file chosen";
                // The limit shown is main.attachmentFileSize divided by 1024 twice with
                // whole-number division. A limit of 5242880 bytes shows as 5, while 5500000 also
                // shows as 5.
                await DisplayAlert("Error!", "Attachment must not exceed " + (main.attachmentFileSize / 1024 / 1024).ToString() + " MB in size." + Environment.NewLine + main.try_again, "OK");
                return;
            }
            else
            {
                // A second stream is opened for the upload content. The first stream is used only
                // to read the length. The MIME type is "image/" followed by the extension
                // without its dot, for example "image/jpg".
                streamContentList.Add(GETMultipartWebRequest.CreateFileContent(file.GetStream(), System.IO.Path.GetFileName(filePath), "image/" + System.IO.Path.GetExtension(filePath).TrimStart('.')));
            }
            // Disposes the picked file after its content has been queued. The queued StreamContent
            // is what gets sent on submit.
            file.Dispose();
            // Only the file name is shown, not the full path. OnAppearing may later overwrite this
            // text with a name handed over through main.
            media1.Text = System.IO.Path.GetFileName(filePath);
        }

        /// <summary>
        /// Validates the inputs, sends personnel.create_nok, and if the server reply is not
        /// negative, uploads the single queued attachment against the returned wfid.
        /// </summary>
        private async void SubmitButton_Clicked(object sender, EventArgs e)
        {
            // Choosing "No" leaves every field as it is and sends nothing.
            if (await DisplayAlert("Information", "Are you sure?", "Yes", "No"))
            {
                //check validation null
                string s_nokDOBSelectedDate = nokDOB.Date.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                string s_nokICNo = nokICNo.Text;
                bool icinMylist = false;
                List<String> er = new List<String>();

                // Any exception inside this block is swallowed. The errors gathered before it are
                // still shown, and if there are none the request is built as usual.
                try
                {
                    //relationship
                    if (relationship.SelectedIndex < 0)
                    {
                        er.Add(" - No Relationship selected.");
                    }

                    //name
                    if (nokName.Text == "")
                    {
                        er.Add(" - No Name specified.");
                    }
                    if (nokName.Text == null)
                    {
                        er.Add(" - No Name specified.");
                    }

                    //ic no.
                    if (s_nokICNo == null)
                    {
                        er.Add(" - No IC No. specified.");
                    }
                    else if (s_nokICNo.Replace("-", "").Replace(" ", "").Length != 12)
                    {
                        er.Add(" - No IC No. specified.");
                    }
                    else if (s_nokICNo.Replace("-", "").Replace(" ", "").Substring(0, 6) != nokDOB.Date.ToString("yyMMdd", System.Globalization.CultureInfo.InvariantCulture))
                    {
                        er.Add(" - The Date of Birth specified is not same with IC No. specified.");
                    }

                    if (gender.SelectedIndex == -1)
                    {
                        er.Add("No Gender selected.");
                    }
                    if (maritalStatus.SelectedIndex < 0)
                    {
                        er.Add("No Marital Status selected.");
                    }

                    //virify same IC number
                    foreach (var item in actualLstnok)
                    {
                        if (item.icnew == s_nokICNo)
                        {
                            icinMylist = true;
                        }
                    }

                    if (icinMylist == true)
                    {
                        er.Add(" - Same IC No. found in your Next of Kin list.");
                    }
                }

                catch (Exception e2)
                {
                    e2.ToString();
                };

                // All errors are collected first and then shown in one alert, one per line.
                if (er.Count >= 1)
                {
                    string error = "";
                    foreach (var x in er)
                    {
                        error += x + Environment.NewLine;
                    }
                    await DisplayAlert("Invalid input(s).", error, "OK");
                }
                else
                {
                    // Safe to index here because an empty relationship selection already added an
                    // error above.
                    string relationshipText = relationship.Items[relationship.SelectedIndex];
                    string relationshipCode = "";
                    int chldDisable = 0;
                    string chldDisableDesc = "";
                    int chldTertiaryEdu = 0;
                    string tertiaryEducDate = "";

                    // The relationship is found again by display text. If two entries share a
                    // text, the code and type of the last match win.
                    foreach (var item in relationshipLst)
                    {
                        if (item.relationship == relationshipText)
                        {
                            relationshipCode = item.relationshipcode;
                            // Disability and tertiary values are read only for CHILDREN
                            // relationships. For other relationships they are sent as 0 and empty
                            // strings.
                            if (item.relationshipType == "CHILDREN")
                            {
                                foreach (var val in childDisable)
                                {
                                    // The guard skips the lookup when nothing is selected, leaving
                                    // the code at 0 ("No").
                                    if (childDisablePicker.SelectedIndex >= 0 && val.Key == childDisablePicker.Items[childDisablePicker.SelectedIndex])
                                    {
                                        chldDisable = val.Value;
                                    }
                                }

                                // The description is sent only when the disability code is 1
                                // ("Yes").
                                if (chldDisable == 1)
                                {
                                    chldDisableDesc = disableDesc.Text;
                                }

                                foreach (var val in tertEducation)
                                {
                                    // tertEducationPicker always has index 0 or a user choice
                                    // here, because both places that build it set SelectedIndex to
                                    // 0.
                                    if (val.Key == tertEducationPicker.Items[tertEducationPicker.SelectedIndex])
                                    {
                                        chldTertiaryEdu = val.Value;
                                    }
                                }

                                // The tertiary date is sent for every CHILDREN relationship. When
                                // the tertiary section was never shown, it is the date picker's
                                // default.
                                tertiaryEducDate = tertEduDate.Date.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                            }
                        }
                    }

                    // Maps the gender text to its code: 1 for Male, 2 for Female. It stays 0 if
                    // nothing matches.
                    int empGndr = 0;
                    foreach (var val in genderType)
                    {
                        // Validation has already rejected an unselected gender, so the index is
                        // valid when this loop runs.
                        if (val.Key == gender.Items[gender.SelectedIndex])
                        {
                            empGndr = val.Value;
                        }
                    }

                    // Safe for the same reason: an unselected marital status added an error above,
                    // so this branch is not reached without a choice.
                    string maritalStatusText = maritalStatus.Items[maritalStatus.SelectedIndex];
                    string marriedStatusCode = "";
                    foreach (var item in maritalStatusLst)
                    {
                        if (item.description == maritalStatusText)
                        {
                            marriedStatusCode = item.marriedcode;
                        }
                    }

                    Parameter m_Param = new Parameter();
                    m_Param.action_name = "personnel.create_nok";
                    m_Param.tokenid = App.token;
                    m_Param.access_key_id = main.access_key_id;
                    // The timestamp uses the device's default date format. It is sent as the same
                    // string that goes into the signature.
                    m_Param.timestamp = DateTime.Now.ToString();
                    // The signature hashes tokenid, action name, timestamp and access key
                    // concatenated in that order, keyed with secretkey plus token. The server must
                    // rebuild the same order, so the four values must not change between here and
                    // the send.
                    m_Param.signature = Encode.GenerateHash(m_Param.tokenid + m_Param.action_name + m_Param.timestamp + m_Param.access_key_id, main.secretkey + App.token);
    
                    Dictionary<string, object> u_Param = new Dictionary<string, object>();
                    u_Param.Add("name", nokName.Text);
                    // The IC is sent exactly as typed, dashes and spaces included, even though
                    // validation checked a cleaned copy.
                    u_Param.Add("icno", nokICNo.Text);
                    u_Param.Add("relationshipcode", relationshipCode);
                    u_Param.Add("dob", s_nokDOBSelectedDate);
                    u_Param.Add("gender", empGndr.ToString());
                    u_Param.Add("maritalstatuscode", marriedStatusCode);
                    u_Param.Add("childdisablecode", chldDisable.ToString());
                    u_Param.Add("disabilitydesc", chldDisableDesc);
                    u_Param.Add("tertiaryeducode", chldTertiaryEdu.ToString());
                    u_Param.Add("tertiaryedudate", tertiaryEducDate);

                    m_Param.input = u_Param;
                    GETWebRequest crt = new GETWebRequest();

                    try
                    {
                        // The call returns the decoded outer reply as a dictionary. It is kept in
                        // dict for the status check, while resultSubmit is reused below for the
                        // inner payload.
                        Dictionary<string, object> resultSubmit = crt.sendRequest(m_Param);
                        Dictionary<string, object> dict = resultSubmit;
                        HRHelper.printMsg(resultSubmit.ToString());
                        Object o = "";
                        // The payload is taken from "results" and parsed as a JSON object. Without
                        // it, the "error_msg" text is shown by the catch below.
                        if (resultSubmit.TryGetValue("results", out o))
                        {
                            o = resultSubmit["results"];
                        }
                        else
                        {
                            // A reply without "results" must carry "error_msg". Its text becomes
                            // the exception message shown by the catch at the end.
                            throw new Exception(resultSubmit["error_msg"].ToString());
                        }
                        HRHelper.printMsg(o.ToString());
                        // The inner payload must itself be JSON text describing an object. Parsing
                        // it gives the wfid, reply and errormsg fields read below.
                        resultSubmit = JsonConvert.DeserializeObject<Dictionary<string, object>>(o.ToString());

                        bool isSubmit = false;
                        bool pop_done = false;

                        string wfidnum = "";
                        string msg = "";
                        string replyCode = "";
                        // Success is judged on the outer response status, and the fields are read
                        // from the inner payload.
                        foreach (var k in dict)
                        {
                            // The status test is a substring match, so any status text that
                            // contains "success" is accepted.
                            if (k.Key.ToString().Equals("status") && k.Value.ToString().Contains("success"))
                            {
                                foreach (var j in resultSubmit)
                                {
                                    if (j.Key.ToString() == "wfid")
                                    {
                                        // wfid identifies the created record. The attachment
                                        // upload below sends it so the file is tied to that
                                        // record.
                                        wfidnum = JsonConvert.DeserializeObject<string>(j.Value.ToString()).ToString();
                                    }

                                    if (j.Key.ToString() == "reply")
                                    {
                                        // The reply value is read as a JSON string. Its text is
                                        // later parsed as a whole number, for example "0" or "-1".
                                        replyCode = JsonConvert.DeserializeObject<string>(j.Value.ToString()).ToString();
                                    }

                                    if (j.Key.ToString() == "errormsg")
                                    {
                                        msg = j.Value.ToString();
                                    }
                                }

                                // A reply of -1 or lower means the record was not created. In that
                                // case no attachment is sent and the final else shows msg. A reply
                                // that is missing or not a number throws into the outer catch.
                                if (Int32.Parse(replyCode) > -1)
                                {
                                    // The multipart boundary is "----" followed by the current
                                    // ticks in hex, so it changes on every submit.
                                    string boundary = "----" + DateTime.Now.Ticks.ToString("x");

                                    if (streamContentList != null && streamContentList.Count > 0)
                                    {
                                        foreach (var content in streamContentList)
                                        {
                                            // Each queued file gets its own multipart body and its
                                            // own upload request, all sharing the same boundary
                                            // string.
                                            multipartContent = new MultipartFormDataContent(boundary);
                                            // The default Content-Type is replaced so the header
                                            // carries exactly the boundary built above.
                                            multipartContent.Headers.Remove("Content-Type");
                                            multipartContent.Headers.TryAddWithoutValidation("Content-Type", "multipart/form-data; boundary=" + boundary);
                                            multipartContent.Add(content);

                                            if (multipartContent != null)
                                            {
                                                //Send request to server
                                                GETMultipartWebRequest multipartRequest = new GETMultipartWebRequest();
                                                string s = "personnel.submit_nok_attachment";
                                                // A fresh timestamp is taken for the upload rather
                                                // than reusing the one from the create request.
                                                string timeAction = DateTime.Now.ToString();

                                                StringContent httpContentActionName = new StringContent(s);
                                                // Each text field keeps only a form-data
                                                // Content-Disposition with its quoted name, and no
                                                // Content-Type header.
                                                httpContentActionName.Headers.Remove("Content-Type");
                                                httpContentActionName.Headers.Remove("Content-Disposition");
                                                httpContentActionName.Headers.TryAddWithoutValidation("Content-Disposition", "form-data; name=" + "\"action_name\"");

                                                StringContent httpContentToken = new StringContent(App.token);
                                                httpContentToken.Headers.Remove("Content-Type");
                                                httpContentToken.Headers.Remove("Content-Disposition");
                                                httpContentToken.Headers.TryAddWithoutValidation("Content-Disposition", "form-data; name=" + "\"tokenid\"");

                                                StringContent httpContentAccessKey = new StringContent(main.access_key_id);
                                                httpContentAccessKey.Headers.Remove("Content-Type");
                                                httpContentAccessKey.Headers.Remove("Content-Disposition");
                                                httpContentAccessKey.Headers.TryAddWithoutValidation("Content-Disposition", "form-data; name=" + "\"access_key_id\"");

                                                StringContent httpContentTimestamp = new StringContent(timeAction);
                                                httpContentTimestamp.Headers.Remove("Content-Type");
                                                httpContentTimestamp.Headers.Remove("Content-Disposition");
                                                httpContentTimestamp.Headers.TryAddWithoutValidation("Content-Disposition", "form-data; name=" + "\"timestamp\"");

                                                // The upload is signed with the same scheme as
                                                // create_nok, but with its own action name and a
                                                // fresh timestamp. That timestamp must be the same
                                                // string sent in the timestamp field.
                                                StringContent httpContentSignature = new StringContent(Encode.GenerateHash(App.token + s + timeAction + main.access_key_id, main.secretkey + App.token));
                                                httpContentSignature.Headers.Remove("Content-Type");
                                                httpContentSignature.Headers.Remove("Content-Disposition");
                                                httpContentSignature.Headers.TryAddWithoutValidation("Content-Disposition", "form-data; name=" + "\"signature\"");

                                                StringContent httpContentWfid = new StringContent(wfidnum);
                                                httpContentWfid.Headers.Remove("Content-Type");
                                                httpContentWfid.Headers.Remove("Content-Disposition");
                                                httpContentWfid.Headers.TryAddWithoutValidation("Content-Disposition", "form-data; name=" + "\"wfid\"");

                                                multipartContent.Add(httpContentActionName, "action_name");
                                                multipartContent.Add(httpContentToken, "tokenid");
                                                multipartContent.Add(httpContentAccessKey, "access_key_id");
                                                multipartContent.Add(httpContentTimestamp, "timestamp");
                                                multipartContent.Add(httpContentSignature, "signature");
                                                // The wfid from the create reply ties this upload to
                                                // the new record. When the reply had no wfid, an
                                                // empty string is sent.
                                                multipartContent.Add(httpContentWfid, "wfid");
                                                try
                                                {
                                                    // Every key in the upload reply is checked. A reply
                                                    // that has neither a success status nor a
                                                    // "security-error" key leaves isSubmit false for
                                                    // this file.
                                                    var resultSubmitAttachmentMultiPart = multipartRequest.sendRequest(multipartContent);

                                                    foreach (var ka in resultSubmitAttachmentMultiPart)
                                                    {
                                                        if (ka.Key.ToString().Equals("status") && ka.Value.ToString().Contains("success"))
                                                        {
                                                            isSubmit = true;
                                                            pop_done = true;
                                                        }
                                                        // A security-error counts as submitted but not
                                                        // uploaded. Its text is shown as the attachment
                                                        // remark.
                                                        if (ka.Key.ToString() == "security-error")
                                                        {
                                                            isSubmit = true;
                                                            pop_done = false;
                                                            msg = ka.Value.ToString();
                                                        }
                                                    }
                                                }
                                                catch (Exception eear)
                                                {
                                                    string error = "";
                                                    eear.GetOriginalException(ref error);
                                                    await DisplayAlert("Remark", error + Environment.NewLine + "Please try again!", "OK");
                                                    // The record itself was created, so it is
                                                    // reported as submitted without the attachment.
                                                    isSubmit = true;
                                                }
                                            }
                                            else
                                            {
                                                isSubmit = true;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        isSubmit = true;
                                    }
                                }
                            }
                        }
                        // The outcome branches, checked in order: record only (no attachment list
                        // or an empty one), record with attachment, record saved but attachment
                        // rejected, and otherwise a server error message.
                        if (isSubmit && streamContentList == null && !pop_done)
                        {
                            await DisplayAlert("Submitted!", "Your Next of Kin information successfully submitted!", "OK");
                            this.LeftPanel.Opacity = 0;
                            await Navigation.PopAsync();
                        }
                        else if (isSubmit && streamContentList != null && streamContentList.Count == 0 && !pop_done)
                        {
                            await DisplayAlert("Submitted!", "Your Next of Kin information successfully submitted!", "OK");
                            this.LeftPanel.Opacity = 0;
                            await Navigation.PopAsync();
                        }
                        else if (isSubmit && pop_done)
                        {
                            await DisplayAlert("Submitted!", "Your Next of Kin information with attachment successfully submitted!", "OK");
                            this.LeftPanel.Opacity = 0;
                            await Navigation.PopAsync();
                        }
                        else if (isSubmit && streamContentList != null && streamContentList.Count > 0 && !pop_done)
                        {
                            if (msg != "")
                            {
                                // msg holds the security-error text from the upload, or the
                                // payload's errormsg when no security-error came back. The remark
                                // is shown only when that text is not empty.
                                await DisplayAlert("Remark!", "Attachment Submission " + msg, "OK");
                            }
                            await DisplayAlert("Submitted!", "Your Next of Kin information successfully submitted! However, unable to submit the attachment.", "OK");
                            this.LeftPanel.Opacity = 0;
                            await Navigation.PopAsync();
                        }
                        else
                        {
                            // A negative reply shows the errormsg from the payload. Any other
                            // failure shows error_msg from the payload instead.
                            if (Int32.Parse(replyCode) < 0)
                            {
                                await DisplayAlert("Remark", msg, "OK");
                            }
                            else
                            {
                                string msgError = "";
                                foreach (var k in resultSubmit)
                                {
                                    if (k.Key.ToString().Equals("error_msg"))
                                    {
                                        msgError = k.Value.ToString();
                                    }
                                }
                                await DisplayAlert("Remark", msgError, "OK");
                            }
                        }
                    }
                    catch (Exception e1)
                    {
                        string error = "";
                        e1.GetOriginalException(ref error);
                        await DisplayAlert("Error!", error + Environment.NewLine + "Please try again!", "OK");
                    }
                }
            }
        }

        /// <summary>
        /// Logout removes the stored token and profile rows locally before calling the server. The
        /// local session is therefore gone even if the server call fails.
        /// </summary>
        private async void OnLogoutButtonClicked(Object sender, System.EventArgs e)
        {
            // Choosing "No" keeps the user logged in, and nothing is deleted.
            if (await DisplayAlert("Logout", "Do you want to logout?", "Yes", "No"))
            {
                // The logged-in flag and the stored rows are cleared before the server is
                // contacted. A failed logout call therefore still leaves the device without a
                // saved session.
                App.IsUserLoggedIn = false;
                SQLiteConnection cnn = DependencyService.Get<SQLiteInterface>().GetConnection();

                // CreateTable makes sure the table exists, so the query does not fail on a fresh
                // database.
                cnn.CreateTable<Token>();
                // Only the first row of each table is deleted, so this removes exactly one token
                // row and one profile row.
                Token usr = cnn.Table<Token>().FirstOrDefault();
                if (usr != null)
                    cnn.Delete(usr);
                SQLiteConnection cnn2 = DependencyService.Get<SQLiteInterface>().GetConnection();
                cnn2.CreateTable<UserProfile>();
                UserProfile uprof = cnn2.Table<UserProfile>().FirstOrDefault();
                if (uprof != null)
                {
                    cnn2.Delete(uprof);
                }

                Parameter p = new Parameter();
                p.action_name = "logout";
                p.tokenid = App.token;
                p.access_key_id = main.access_key_id;
                p.timestamp = DateTime.Now.ToString();

                // The signature still uses App.token, which is cleared only after the server has
                // replied.
                p.signature = Encode.GenerateHash(p.tokenid + p.action_name + p.timestamp + p.access_key_id, main.secretkey + App.token);
                GETWebRequest rsw = new GETWebRequest();
                try
                {
                    Dictionary<string, object> results = rsw.sendRequest(p);
                    bool isSuccess = false;
                    foreach (var k in results)
                    {
                        if (k.Key.ToString().Equals("status") && k.Value.ToString().Contains("success"))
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
                    // The token is cleared and the app returns to login whether the server
                    // reported success or not.
                    App.token = null;
                    // Replacing MainPage with a new navigation root showing the login page
                    // discards this page's navigation stack.
                    Application.Current.MainPage = new NavigationPage(new LoginPage()) { BarBackgroundColor = main.darkGreyColor, BarTextColor = Color.White };
                    await Navigation.PopToRootAsync();
                }
                catch (Exception ek)
                {
                    string error = "";
                    ek.GetOriginalException(ref error);
                    await DisplayAlert("Error!", error + Environment.NewLine + "Please try again!", "OK");
                }
            }
        }

        /// <summary>
        /// Mirrors the header's back action: the side panel is faded out first so it does not show
        /// during the pop.
        /// </summary>
        private async void CancelButton_Clicked(object sender, EventArgs e)
        {
            this.LeftPanel.Opacity = 0;
            await Navigation.PopAsync();
        }
    }
}
