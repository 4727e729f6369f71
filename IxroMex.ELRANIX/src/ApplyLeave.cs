/*
 * Builds a leave-application form and submits it to a web service. The constructor lays out the
 * leave type, date range, optional half day, remark, reason, backup person and outstanding work
 * fields, and it takes its initial visibility flags from a preselected "AL" type. Changing the
 * type rebuilds the sick-leave and attachment sections and refetches remarks, and the illness list
 * for sick types, through signed requests. Handlers that push another page first copy the form
 * into static fields on main, and OnAppearing copies them back and then resets them. The submit
 * validates against the selected type's flags, posts leave.submit_leave, and then uploads any
 * picked image in a separate multipart request keyed by the returned leave_no.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Net.Http;

using Xamarin.Forms;

using Newtonsoft.Json;
using FreshEssentials;
using Plugin.Media;

namespace IxroMex.ELRANIX
{
    /// <summary>
    /// The base SideBarPage is created with psLeftRight, and this page fills its LeftPanel and
    /// ContentLayout. Controls that a later handler reads or changes are kept as fields. Controls
    /// used only while the layout is built stay local to the constructor.
    /// </summary>
    public class ApplyLeave : ScnSideMenu.Forms.SideBarPage
    {
        public int mediaCount;
        private Label startDateLbl { get; set; }
        private Label endDateLbl { get; set; }
        private DatePicker startDatePicker { get; set; }
        private DatePicker endDatePicker { get; set; }
        private AdvancedFrame frame2 { get; set; }

        private Picker typePicker { get; set; }
        /// <summary>
        /// These four flags, with attachmentmandatory, mirror the selected leave type. The
        /// constructor sets them only when an "AL" type is listed, and the type handler sets them
        /// on every change. If no "AL" type is offered they keep their defaults: hidereason 0 shows
        /// the reason field, showattachment 0 leaves the attachment section unbuilt, and
        /// halfdayaccess false hides the half-day row.
        /// </summary>
        public int hidereason;
        public int reasoncompulsory;
        public int showattachment;
        public bool halfdayaccess;

        // remark
        private Label remarkLbl { get; set; }
        private Picker remarkPicker { get; set; }

        public StackLayout halfdayStack { get; set; }

        //reason
        private Label reasonLbl { get; set; }
        private Editor MyEditor { get; set; }
        private AdvancedFrame frame4 { get; set; }
        /// <summary>
        /// This is the full leave-type list given to the constructor. Every later lookup by picker
        /// text scans it for a matching mobiledescription: in the type handler, in the remark
        /// refetch in OnAppearing, and at submit.
        /// </summary>
        private List<CLeave> cleave { get; set; }
        /// <summary>
        /// Set from the last illness fetch. The submit scans it for the entry whose illdescription
        /// equals the picked illness text and sends that entry's code and name.
        /// </summary>
        private List<CIllness> cillness { get; set; }
        private List<CRemark> cremark { get; set; }

        //attachment

        private Label media1 { get; set; }
        private Label media2 { get; set; }
        private Label media3 { get; set; }
        private Label media4 { get; set; }
        private Label media5 { get; set; }
        /// <summary>
        /// Rebuilt for each attachment upload in SubmitButton_Clicked. It holds the file part
        /// together with the signed text fields of that one request.
        /// </summary>
        private MultipartFormDataContent multipartContent { get; set; }
        /// <summary>
        /// Holds the picked image as upload content. AddAttachment keeps at most one entry and the
        /// type handler empties it. Across a pushed page, the same instance is handed over through
        /// main.streamcontentlist.
        /// </summary>
        private List<StreamContent> streamContentList { get; set; }
        private ActivityIndicator indicator { get; set; }

        /// <summary>
        /// medicalStack and attachmentStack are fixed slots in the form that the type handler
        /// empties and refills. Both start empty. The constructor fills only attachmentStack, and
        /// only when the preselected type shows attachments.
        /// </summary>
        private StackLayout medicalStack { get; set; }
        private StackLayout attachmentStack { get; set; }
        private StackLayout backupPersonStack { get; set; }
        /// <summary>
        /// Null until a sick-leave type has been chosen in the type picker. Several handlers test
        /// it for null to learn whether the clinic and illness controls exist yet.
        /// </summary>
        private Picker clinictype { get; set; }

        /// <summary>
        /// The keys become the clinic type picker items. The selected index, not the dictionary
        /// value, is what Clinictype_SelectedIndexChanged branches on and what the submit sends as
        /// is_panel.
        /// </summary>
        private Dictionary<string, int> panelType = new Dictionary<string, int>()
        {
            {"Non Panel", 0 },{"Panel", 1}
        };

        /// <summary>
        /// The submit treats an empty panelcliniccode as meaning no panel clinic was chosen. In
        /// this class these two values are filled only from main in OnAppearing, after a pushed
        /// page returns.
        /// </summary>
        public string panelcliniccode = "";

        public string panelclinicid = "";
        /// <summary>
        /// panelclinicname is a read-only Label for the panel case, and nonpanelClinicName is an
        /// Entry for the non-panel case. frame6 holds whichever one matches the chosen clinic type.
        /// </summary>
        private Label panelclinicname { get; set; }
        private Entry nonpanelClinicName { get; set; }
        private Picker illnessType { get; set; }
        private AdvancedFrame frame6 { get; set; }
        private Image searchButton { get; set; }

        /// <summary>
        /// illnessLst is refilled by each illness fetch and then copied to cillness, and remarklst
        /// feeds remarkPicker in the same way. Each fetch first sets them to new empty lists, so a
        /// failed fetch leaves them empty rather than holding the previous type's entries.
        /// </summary>
        public List<CIllness> illnessLst { get; set; }
        public List<CRemark> remarklst { get; set; }

        /// <summary>
        /// These sick-leave controls are created again each time a sick type is selected. A
        /// reference taken before a type change therefore points to a control that is no longer on
        /// screen.
        /// </summary>
        public Entry medicalChitNo { get; set; }
        public AdvancedFrame medicalChitframe { get; set; }
        public Entry nonpanelReason { get; set; }
        public AdvancedFrame nonpanelReasonFrame { get; set; }
        public Label nonpanelReasonLbl { get; set; }

        /// <summary>
        /// backupStaffNo and backupStaffName are set only in OnAppearing, from main. The submit
        /// checks backupStaffNo when the type makes a backup person mandatory, and it sends both
        /// values.
        /// </summary>
        public string backupStaffNo = "";
        public string backupStaffName = "";
        public string outstandingWorkTxt = "";
        private Editor outstandingWorkEditor { get; set; }
        private AdvancedFrame outstandingWorkFrame { get; set; }
        /// <summary>
        /// Starts at 1 but only matters together with showattachment. With the default
        /// showattachment of 0, the submit asks for no attachment at all.
        /// </summary>
        public int attachmentmandatory = 1;

        private Image bAnnouncement { get; set; }
        private Image bProfile { get; set; }
        private Image bSearch { get; set; }
        private Image bCalendar { get; set; }
        /// <summary>
        /// sideBar is placed in LeftPanel at the end of the constructor. Tapping its header menu
        /// closes the panel again.
        /// </summary>
        public SideBarPanel sideBar { get; set; }
        /// <summary>
        /// The single row that shows media1 beside the attachment icon. The same instance is moved
        /// into attachmentStack each time that section is rebuilt, so it is never recreated.
        /// </summary>
        public StackLayout attachStack { get; set; }
        public Label backupStaffNameLbl { get; set; }
        public Image searchBackupStaffButton { get; set; }
        public Label halfdayLbl { get; set; }
        public Picker halfdayPicker { get; set; }
        /// <summary>
        /// Builds every control once. Picker items and the flag fields are settled before the
        /// controls whose visibility reads them, and handlers are subscribed after their initial
        /// values are set. The clinic and illness controls are not built here; they appear only
        /// after a sick type is chosen in the type picker.
        /// </summary>
        public ApplyLeave(List<CLeave> c) : base(ScnSideMenu.Forms.PanelSetEnum.psLeftRight)
        {
            cleave = c;
            // The navigation bar is hidden a few lines below, so the title seen on screen is the
            // header text set later in the constructor.
            Title = main.pageTitle;

            // On iOS, pages pushed from this one show "Back" as their back button text.
            if (Device.RuntimePlatform == "iOS")
                NavigationPage.SetBackButtonTitle(this, "Back");

            NavigationPage.SetHasNavigationBar(this, false);
            this.BackgroundColor = Color.White;

            startDateLbl = new Label
            {
                Margin = new Thickness(10, 0, 0, 0),
                FontSize = 12,
                Text = "Start Date",
                TextColor = Color.Black,
            };

            // Both date pickers share these limits. Each limit text combines a day, an English
            // month name and the year one below or one above the current year. Parsing with the
            // invariant culture reads the month name the same way whatever the device locale is.
            startDatePicker = new DatePicker
            {
                Format = "ddd, MMM d, yyyy",
                TextColor = main.inputTextColor,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(10, 0, 10, 0),
                MinimumDate = DateTime.Parse("1 January" + (DateTime.Today.Year - 1).ToString(), System.Globalization.CultureInfo.InvariantCulture),
                MaximumDate = DateTime.Parse("31 December" + (DateTime.Today.Year + 1).ToString(), System.Globalization.CultureInfo.InvariantCulture)
            };

            // frame1 has margins of 10 on the left and 5 on the right, and frame2 has 5 on the
            // left and 10 on the right. The two date boxes therefore sit 10 units apart, with
            // 10-unit gaps at the page edges.
            AdvancedFrame frame1 = new AdvancedFrame
            {
                OutlineColor = main.outlineColor,
                BackgroundColor = main.textBoxColor,
                Corners = RoundedCorners.all,
                CornerRadius = 20,
                Margin = new Thickness(10, 0, 5, 0),
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = startDatePicker
            };

            // Only the start picker is wired. Choosing a start date moves the end date to match,
            // and the user then moves the end date forward if needed.
            startDatePicker.DateSelected += DatePicker_SelectedDateChanged;

            endDateLbl = new Label
            {
                Margin = new Thickness(5, 0, 0, 0),
                FontSize = 12,
                Text = "End Date",
                TextColor = Color.Black
            };

            // The end picker has no handler of its own. Its value is read only when the form is
            // saved to main and at submit, where it must not be earlier than the start date.
            endDatePicker = new DatePicker
            {

                Format = "ddd, MMM d, yyyy",
                TextColor = main.inputTextColor,
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(10, 0, 10, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                MinimumDate = DateTime.Parse("1 January" + (DateTime.Today.Year - 1).ToString(), System.Globalization.CultureInfo.InvariantCulture),
                MaximumDate = DateTime.Parse("31 December" + (DateTime.Today.Year + 1).ToString(), System.Globalization.CultureInfo.InvariantCulture)
            };

            frame2 = new AdvancedFrame
            {
                OutlineColor = main.outlineColor,
                BackgroundColor = main.textBoxColor,
                Corners = RoundedCorners.all,
                CornerRadius = 20,
                Margin = new Thickness(5, 0, 10, 0),
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = endDatePicker
            };


            // The labels and the date frames sit in two separate grids with identical equal-star
            // columns, so each label lines up above its own date box.
            Grid startendDateGrid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0),
                ColumnDefinitions =
                        {
                            new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                            new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        },
            };
            startendDateGrid.Children.Add(startDateLbl, 0, 0);
            startendDateGrid.Children.Add(endDateLbl, 1, 0);

            Grid fullDateGrid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0),
                ColumnDefinitions =
                        {
                            new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                            new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        },
            };
            fullDateGrid.Children.Add(frame1, 0, 0);
            fullDateGrid.Children.Add(frame2, 1, 0);


            remarkLbl = new Label
            {
                Margin = new Thickness(10, 0, 0, 0),
                FontSize = 12,
                Text = "Remark",
                TextColor = Color.Black,
            };

            // Starts empty. The remark fetch in OnAppearing or in the type handler fills it. At
            // submit its selected text is sent as the remark, or an empty remark if nothing is
            // picked.
            remarkPicker = new Picker
            {
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(10, 0, 10, 0),
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = main.inputTextColor,
            };
            AdvancedFrame frame3 = new AdvancedFrame
            {
                OutlineColor = main.outlineColor,
                BackgroundColor = main.textBoxColor,
                Corners = RoundedCorners.all,
                CornerRadius = 20,
                Margin = new Thickness(10, 0, 10, 0),
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = remarkPicker
            };


            // Lists the leave types the user may apply for. Its items are plain description
            // strings, so the CLeave behind an item can only be found again by matching text in
            // cleave.
            typePicker = new Picker
            {
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(10, 0, 10, 0),
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = main.inputTextColor,
            };

            AdvancedFrame frame1_1 = new AdvancedFrame
            {
                OutlineColor = main.outlineColor,
                BackgroundColor = main.textBoxColor,
                Corners = RoundedCorners.all,
                CornerRadius = 20,
                Margin = new Thickness(10, 0, 10, 0),
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = typePicker
            };
            // Items are added in mobiledescription order. Later lookups match on mobiledescription
            // text, not on position, so the other sort orders used elsewhere do not affect which
            // type is found.
            foreach (CLeave cl in c.OrderBy(r => r.mobiledescription).ToList())
            {
                // A gender of 0 means the type applies to everyone. Otherwise it must equal the
                // signed-in user's gender. accesscontrol must be 0 for the type to be offered at
                // all.
                if (cl.accesscontrol == 0 && (cl.gender == 0 || cl.gender == App.gender))
                {
                    // An empty stafftypelist means no staff-type restriction. Otherwise the type
                    // is listed only when the user's staff type appears in the list.
                    if (cl.stafftypelist.Count > 0)
                    {
                        // App.stafftype is compared as text, so a list entry must equal its
                        // ToString form. For example, a stafftype of 3 matches the entry "3".
                        for (int i = 0; i < cl.stafftypelist.Count; i++)
                        {
                            if (cl.stafftypelist[i] == App.stafftype.ToString())
                            {
                                typePicker.Items.Add(cl.mobiledescription.ToString());
                            }
                        }
                    }
                    else
                        typePicker.Items.Add(cl.mobiledescription.ToString());

                    // "AL" is preselected when it was listed. Its flags seed the reason,
                    // attachment and half-day settings before the controls that read them are
                    // built below.
                    if (cl.leavetypecode == ("AL") && typePicker.Items.Contains(cl.mobiledescription.ToString()))
                    {
                        typePicker.SelectedIndex = typePicker.Items.IndexOf(cl.mobiledescription.ToString());
                        hidereason = cl.hidereason;
                        attachmentmandatory = cl.attachmentmandatory;
                        reasoncompulsory = cl.reasoncompulsory;
                        showattachment = cl.showattachment;
                        halfdayaccess = cl.halfdayaccess;
                    }
                }
            }

            // Subscribed only after the initial SelectedIndex is set, so building the page does
            // not trigger a remark or illness fetch. OnAppearing fetches the remarks instead.
            typePicker.SelectedIndexChanged += TypePicker_SelectedIndexChanged;

            halfdayLbl = new Label
            {
                Margin = new Thickness(10, 0, 0, 0),
                FontSize = 12,
                Text = "Time",
                TextColor = Color.Black,
            };

            // Holds a blank, AM and PM, at indexes 0, 1 and 2 in that order. At submit, the
            // selected text (AM or PM) is sent as half_day_type1.
            halfdayPicker = new Picker
            {
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(10, 0, 10, 0),
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = main.inputTextColor,
            };
            // The blank first entry lets the user go back to no half day. The submit treats index
            // 0 the same as -1.
            halfdayPicker.Items.Add("");
            halfdayPicker.Items.Add("AM");
            halfdayPicker.Items.Add("PM");
            // -1 means a full-day request by default.
            halfdayPicker.SelectedIndex = -1;

            AdvancedFrame halfdayFrame = new AdvancedFrame
            {
                OutlineColor = main.outlineColor,
                BackgroundColor = main.textBoxColor,
                Corners = RoundedCorners.all,
                CornerRadius = 20,
                Margin = new Thickness(10, 0, 10, 0),
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = halfdayPicker
            };

            // Visibility is taken from the halfdayaccess value captured from the preselected type
            // in the loop above.
            halfdayStack = new StackLayout()
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                IsVisible = halfdayaccess,
                Children =
                {
                    halfdayLbl,
                    halfdayFrame
                }
            };

            // Created hidden. The hidereason check below decides whether it is shown for the
            // preselected type.
            reasonLbl = new Label
            {
                Margin = new Thickness(10, 0, 0, 0),
                FontSize = 12,
                Text = "Reason",
                TextColor = Color.Black,
                IsVisible = false,
            };

            // Holds the free-text reason. Its Text is null until the user types into it or
            // OnAppearing restores it. At submit it is sent as reason.
            MyEditor = new Editor
            {
                TextColor = main.inputTextColor,
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(10, 0, 10, 0),
                FontSize = 12,
            };
            frame4 = new AdvancedFrame
            {
                OutlineColor = main.outlineColor,
                BackgroundColor = main.textBoxColor,
                Corners = RoundedCorners.all,
                CornerRadius = 20,
                Margin = new Thickness(10, 0, 10, 0),
                HeightRequest = 40,
                Content = MyEditor,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false
            };

            // hidereason is non-zero when the type has no reason field. The submit only requires a
            // reason when this field is shown.
            if (hidereason != 0)
            {
                reasonLbl.IsVisible = false;
                frame4.IsVisible = false;
            }
            else
            {
                reasonLbl.IsVisible = true;
                frame4.IsVisible = true;
            }

            // This is a Label, not an Entry, so the backup name can only arrive from the staff
            // search page, through main in OnAppearing.
            backupStaffNameLbl = new Label
            {
                Text = "",
                FontSize = 12,
                TextColor = main.inputTextColor,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(10, 0, 10, 0),
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };


            AdvancedFrame backupStaffNameFrame = new AdvancedFrame
            {
                OutlineColor = main.outlineColor,
                BackgroundColor = main.textBoxColor,
                Corners = RoundedCorners.all,
                CornerRadius = 20,
                Margin = new Thickness(10, 0, 10, 0),
                HeightRequest = 40,
                Content = backupStaffNameLbl,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            searchBackupStaffButton = new Image
            {
                HeightRequest = 30,
                WidthRequest = 30,
                Margin = new Thickness(0, 0, 10, 0),
                BackgroundColor = Color.Transparent,
                Source = ImageSource.FromFile(main.searchImage),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Aspect = Aspect.AspectFit
            };

            // The tap forwards to SearchBackupStaffButton_Clicked without awaiting it. That method
            // saves the form to main itself before it leaves the page.
            var searchBackupStaffTap = new TapGestureRecognizer();
            searchBackupStaffTap.Tapped += async (s, e) =>
            {
                SearchBackupStaffButton_Clicked(s, e);
            };
            searchBackupStaffButton.GestureRecognizers.Add(searchBackupStaffTap);


            backupPersonStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children =
                 {
                     backupStaffNameFrame,
                     searchBackupStaffButton
                 },
            };

            // MaxLength limits outstanding work to 250 characters as the user types. The text is
            // sent as myoutstandingwork.
            outstandingWorkEditor = new Editor
            {
                TextColor = main.inputTextColor,
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(10, 0, 10, 0),
                FontSize = 12,
                MaxLength = 250,
            };

            outstandingWorkFrame = new AdvancedFrame
            {
                OutlineColor = main.outlineColor,
                BackgroundColor = main.textBoxColor,
                Corners = RoundedCorners.all,
                CornerRadius = 20,
                Margin = new Thickness(10, 0, 10, 0),
                HeightRequest = 40,
                Content = outstandingWorkEditor,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
            // Created empty here. OnAppearing may replace it with the instance saved in main, and
            // the submit reads whichever instance the field holds at that moment.
            streamContentList = new List<StreamContent>();

            // media1 is the only filename label placed on screen. Its text is both what the user
            // sees and the marker the submit reads: "No file chosen" at first, "CHOOSE FILE" after
            // a type change, or a file name once an image is picked.
            media1 = new Label
            {
                Text = "No file chosen",
                TextColor = main.outlineColor,
                BackgroundColor = Color.Transparent,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(20, 10, 20, 10)
            };

            media2 = new Label
            {
                Margin = new Thickness(10, 0, 0, 0),
                FontSize = 12,
                WidthRequest = 150,
                Text = "No file chosen",
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Center,
            };
            media3 = new Label
            {
                Margin = new Thickness(10, 0, 0, 0),
                FontSize = 12,
                WidthRequest = 150,
                Text = "No file chosen",
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Center,
            };
            media4 = new Label
            {
                Margin = new Thickness(10, 0, 0, 0),
                FontSize = 12,
                WidthRequest = 150,
                Text = "No file chosen",
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Center,
            };
            media5 = new Label
            {
                Margin = new Thickness(10, 0, 0, 0),
                FontSize = 12,
                WidthRequest = 150,
                Text = "No file chosen",
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Center,
            };

            // The attachment trigger placed in the layout. It sits beside media1 in attachStack.
            Image addAttachmentImg = new Image
            {
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 10, 10, 10),
                Source = ImageSource.FromFile(main.attachmentImage),
                HeightRequest = 20,
                WidthRequest = 20,
            };

            var addAttachmentTap = new TapGestureRecognizer();
            addAttachmentTap.Tapped += async (s, e) =>
            {
                AddAttachment(s, e);
            };

            addAttachmentImg.GestureRecognizers.Add(addAttachmentTap);

            Button addAttachment1 = new Button
            {
                TextColor = Color.White,
                Text = "Choose File".ToUpper(),
                FontSize = 12,
                WidthRequest = 150,
                HeightRequest = 40,
                BackgroundColor = main.buttonBgColor,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                BorderRadius = 15
            };
            addAttachment1.Clicked += AddAttachment;

            Button addAttachment2 = new Button
            {
                TextColor = Color.White,
                Text = "Choose File".ToUpper(),
                FontSize = 12,
                WidthRequest = 150,
                HeightRequest = 40,
                BackgroundColor = main.buttonBgColor,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                BorderRadius = 15
            };
            addAttachment2.Clicked += AddAttachment;

            Button addAttachment3 = new Button
            {
                TextColor = Color.White,
                Text = "Choose File".ToUpper(),
                FontSize = 12,
                WidthRequest = 150,
                HeightRequest = 40,
                BackgroundColor = main.buttonBgColor,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                BorderRadius = 15
            };
            addAttachment3.Clicked += AddAttachment;

            Button addAttachment4 = new Button
            {
                TextColor = Color.White,
                Text = "Choose File".ToUpper(),
                FontSize = 12,
                WidthRequest = 150,
                HeightRequest = 40,
                BackgroundColor = main.buttonBgColor,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                BorderRadius = 15
            };
            addAttachment4.Clicked += AddAttachment;

            Button addAttachment5 = new Button
            {
                TextColor = Color.White,
                Text = "Choose File".ToUpper(),
                FontSize = 12,
                WidthRequest = 150,
                BackgroundColor = main.buttonBgColor,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                BorderRadius = 15
            };

            addAttachment5.Clicked += AddAttachment;
            // Built once and kept in a field. Clearing attachmentStack detaches it and re-adding
            // puts the same row back, so media1 is the same label object across every rebuild.
            attachStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center,
                Children =
                    {
                        media1,
                        addAttachmentImg
                    }
            };

            // Its width is three menu-image widths taken from main. A click runs all validation
            // before any request is sent.
            var submitButton = new Button
            {
                BackgroundColor = main.buttonOrangeColor,
                Text = "Apply".ToUpper(),
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.End,
                HeightRequest = main.buttonHeight,
                WidthRequest = main.menu_image_width * 3,
                Margin = new Thickness(10, 0, 10, 0)
            };
            submitButton.Clicked += SubmitButton_Clicked;

            // Cancel pops the page without saving anything to main, so nothing is restored on a
            // later visit.
            Label cancelLabel = new Label
            {
                Text = "Cancel",
                TextColor = main.headerBarColor,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
            };

            var cancelGesture = new TapGestureRecognizer();
            cancelGesture.Tapped += async (s, e) =>
            {
                CancelButton_Clicked(s, e);
            };

            cancelLabel.GestureRecognizers.Add(cancelGesture);

            var footerStack = new StackLayout
            {
                Children = { submitButton, cancelLabel },
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 0, 0),
            };

            LeftSwipeSize = 10;
            TransparentSize = new Thickness(50, 0, 50, 20);

            var sideMenutap = new TapGestureRecognizer();
            // Tapping the header's menu icon toggles the left panel between shown and hidden.
            sideMenutap.Tapped += (s, e) =>
            {
                IsShowLeftPanel = !IsShowLeftPanel;
            };

            // The header's back and menu icons get their tap handlers further down in the
            // constructor.
            HeaderStack headerStack = new HeaderStack((int)MenuEnum.PageInner, false);
            headerStack.hSideMenu.GestureRecognizers.Add(sideMenutap);

            headerStack.headerTitle.Text = "Apply Leave".ToUpper();

            medicalStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
            };

            attachmentStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
            };

            StackLayout leaveTypeStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    frame1_1,
                }
            };

            // Children appear top to bottom in this order. medicalStack and attachmentStack come
            // last, so sick-leave and attachment fields always appear after the outstanding work
            // field, whichever type is chosen.
            StackLayout AllInputStackArrangement = new StackLayout
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                Children =
                 {
                     new Label{Margin=new Thickness(10,10,0,0),FontSize=12, Text="Leave Type",TextColor=Color.Black},
                     leaveTypeStack,
                     startendDateGrid,
                     fullDateGrid,
                     halfdayStack,
                     remarkLbl,
                     frame3,
                     reasonLbl,
                     frame4,
                     new Label{Margin=new Thickness(10,0,0,0),FontSize=12, Text="My Backup Person",TextColor=Color.Black},
                     backupPersonStack,
                     new Label{Margin=new Thickness(10,0,0,0),FontSize=12, Text="My Outstanding Work",TextColor=Color.Black},
                     outstandingWorkFrame,
                     medicalStack,
                     attachmentStack,
                 },
            };

            // The attachment section is only built when the preselected type allows attachments.
            // TypePicker_SelectedIndexChanged clears and rebuilds it on every type change.
            if (showattachment > 0)
            {
                attachmentStack.Children.Add(new Label { Margin = new Thickness(10, 0, 0, 0), FontSize = 12, Text = "Attachment", TextColor = Color.Black });
                attachmentStack.Children.Add(attachStack);

                attachmentStack.Children.Add(new Label
                {
                    Margin = new Thickness(10, 0, 0, 0),
                    FontSize = 12,
                    Text = "**Maximum image file size is 5MB.",
                    TextColor = Color.Black,
                    FontAttributes = FontAttributes.Italic,
                    HorizontalTextAlignment = TextAlignment.Center
                });
            }

            // Only the input stack scrolls. The header, the Apply area and the footer stay fixed
            // in their own grid rows.
            ScrollView ContentScrollView = new ScrollView
            {
                Content = AllInputStackArrangement
            };

            // On iOS the footer gets 30 units of bottom padding.
            FooterStack fs = new FooterStack();
            if (Device.RuntimePlatform == "iOS")
            {
                fs.Padding = new Thickness(0, 0, 0, 30);
            }

            // On iOS a top-bar row comes first, so every later child moves down one row index; the
            // scroll view, for example, is in row 2 on iOS and row 1 elsewhere. The two star rows
            // split the leftover height 4.5 to 0.8. That gives the form about 85 percent (4.5 /
            // 5.3) and the Apply area about 15 percent.
            Grid layout = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            if (Device.RuntimePlatform == "iOS")
            {
                layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(main.TopBarHeight, GridUnitType.Absolute) });
            }
            layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(main.headerfooterBarHeight, GridUnitType.Absolute) });
            layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(4.5, GridUnitType.Star) });
            layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.8, GridUnitType.Star) });
            if (Device.RuntimePlatform == "iOS")
            {
                layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(main.FooterHeight, GridUnitType.Absolute) });
            }
            else
            {
                // On other platforms the footer row is a fixed 40 units high.
                layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) });
            }

            if (Device.RuntimePlatform == "iOS")
            {
                layout.Children.Add(new TopBarStack(), 0, 0);
                layout.Children.Add(headerStack, 0, 1);
                layout.Children.Add(ContentScrollView, 0, 2);
                layout.Children.Add(footerStack, 0, 3);
                layout.Children.Add(fs, 0, 4);
            }
            else
            {
                layout.Children.Add(headerStack, 0, 0);
                layout.Children.Add(ContentScrollView, 0, 1);
                layout.Children.Add(footerStack, 0, 2);
                layout.Children.Add(fs, 0, 3);
            }

            // sideBar is assigned to LeftPanel below. Tapping its header menu calls ClosePanel.
            sideBar = new SideBarPanel(main.headerfooterBarHeight);
            var tapGestureRecognizersideMenutap = new TapGestureRecognizer();
            tapGestureRecognizersideMenutap.Tapped += (s, e) =>
            {
                ClosePanel();
            };
            sideBar.headerMenu.GestureRecognizers.Add(tapGestureRecognizersideMenutap);

            sideBar.BackgroundColor = main.sideMenuBgColor;

            // LeftPanel starts fully transparent and OnAppearing makes it visible. Every path that
            // pops this page sets the opacity back to 0 first.
            LeftPanel.Opacity = 0;
            SpeedAnimatePanel = 200u;
            LeftPanel.Content = sideBar;

            var backMenusidebar = new TapGestureRecognizer();
            // Back pops without saving anything to main, so the input on this page is not restored
            // on a later visit.
            backMenusidebar.Tapped += async (s, e) =>
            {
                LeftPanel.Opacity = 0;
                await Navigation.PopAsync();
            };

            headerStack.hBackMenu.GestureRecognizers.Add(backMenusidebar);

            // The finished grid goes into ContentLayout, which comes from the base page and holds
            // the main content next to its side panels.
            ContentLayout.Children.Add(layout);
        }

        /// <summary>
        /// Rebuilds everything that depends on the leave type: remark list, type flags, reason
        /// visibility, half-day row, sick-leave controls and attachment section. The two stacks are
        /// cleared first, so switching types never leaves the previous type's fields on screen.
        /// </summary>
        private async void TypePicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            // cl2 is sorted by description, but entries are matched on mobiledescription. If two
            // types shared a mobiledescription, the body would run for each one, and the last in
            // description order would leave its flags and sections in place.
            List<CLeave> cl2 = cleave.OrderBy(r => r.description).ToList();
            // Both sections are emptied before any network call, so they stay empty if the handler
            // returns early on an error response.
            medicalStack.Children.Clear();
            attachmentStack.Children.Clear();

            foreach (var cl in cl2)
            {
                // The picker holds mobiledescription text, so the selected type is found by
                // comparing text, not by index.
                if (cl.mobiledescription == typePicker.Items[typePicker.SelectedIndex])
                {

                    Parameter p = new Parameter();
                    var dic = new Dictionary<string, object>();
                    GETWebRequest client = new GETWebRequest();
                    // The leave type code is the only input, so the remarks returned belong to
                    // this type.
                    dic.Add("leavetype", cl.leavetypecode);

                    p.action_name = "mobile.leave_remark_listing";
                    p.tokenid = App.token;
                    p.access_key_id = main.access_key_id;
                    // The same timestamp string goes into the request and into the signature, so
                    // it is taken once for each request.
                    p.timestamp = DateTime.Now.ToString();
                    // Every request is signed the same way. The HMAC input is tokenid +
                    // action_name + timestamp + access_key_id in that order, and the key is the
                    // secret key followed by the session token. Changing the order breaks
                    // verification.
                    p.signature = Encode.GenerateHash(p.tokenid + p.action_name + p.timestamp + p.access_key_id, main.secretkey + App.token);
                    p.input = dic;
                    remarklst = new List<CRemark>();
                    remarklst.Clear();

                    try
                    {
                        main.ex_error_msg = "";
                        // sendRequest returns the outer response as a dictionary. The lines below
                        // branch on whether that dictionary has a "results" key.
                        Dictionary<string, object> result = client.sendRequest(p);
                        object results = "";
                        // A response carries either "results" or "error_msg". An error message
                        // stops the handler before any control is changed.
                        if (result.TryGetValue("results", out results))
                            results = result["results"];
                        else
                        {
                            // If the response has neither key, this indexer throws
                            // KeyNotFoundException. The catch below only logs it, and the handler
                            // carries on with an empty remark list.
                            results = result["error_msg"];
                            main.ex_error_msg = result["error_msg"].ToString();
                        }
                        HRHelper.printMsg(results.ToString());
                        if (main.ex_error_msg != "")
                        {
                            await DisplayAlert("Remark", main.ex_error_msg + Environment.NewLine + "Please try again!", "OK");
                            return;
                        }
                        // The "results" value is JSON text and is parsed again into a dictionary.
                        // Each value in that dictionary is then turned back into JSON text and
                        // parsed into typed objects.
                        result = JsonConvert.DeserializeObject<Dictionary<string, object>>(results.ToString());

                        foreach (var r in result)
                        {
                            var remark = new List<CRemark>();
                            // Only the "leaveremarklist" entry holds remarks. They are sorted by
                            // description for display.
                            if (r.Key == "leaveremarklist")
                            {
                                remark = JsonConvert.DeserializeObject<List<CRemark>>(r.Value.ToString());
                                remarklst = remark.OrderBy(r1 => r1.description).ToList();
                            }
                        }
                        cremark = remarklst;

                    }

                    catch (Exception ex)
                    {

                        string strError = "";
                        // Failures are only logged. No alert is shown, and the rest of the handler
                        // still runs with whatever remarklst holds.
                        ex.GetOriginalException(ref strError);
                        HRHelper.printMsg(strError + Environment.NewLine);
                    }

                    // Refilled from remarklst, which is empty if the fetch failed. The picker then
                    // offers no remarks rather than the previous type's.
                    remarkPicker.Items.Clear();
                    foreach (var c in remarklst)
                    {
                        remarkPicker.Items.Add(c.description);
                    }

                    // The type's flags are copied to fields, because SubmitButton_Clicked reads
                    // reason and attachment rules from these fields.
                    attachmentmandatory = cl.attachmentmandatory;
                    hidereason = cl.hidereason;
                    reasoncompulsory = cl.reasoncompulsory;
                    showattachment = cl.showattachment;
                    halfdayaccess = cl.halfdayaccess;
                    halfdayStack.IsVisible = cl.halfdayaccess;
                    // Resets half day on every type change, so an AM or PM choice is never carried
                    // into a type without half-day access.
                    halfdayPicker.SelectedIndex = -1;
                    if (cl.hidereason != 0)
                    {
                        reasonLbl.IsVisible = false;
                        frame4.IsVisible = false;
                    }
                    else
                    {
                        reasonLbl.IsVisible = true;
                        frame4.IsVisible = true;
                    }

                    // issick > 0 marks a sick-leave type. Only then is the illness list fetched
                    // and the clinic and illness controls created.
                    if (cl.issick>0 )
                    {
                        // A second signed request, built the same way as the remark request but
                        // with an empty input dictionary.
                        Parameter p2 = new Parameter();
                        var dic2 = new Dictionary<string, object>();
                        GETWebRequest ilnessClient = new GETWebRequest();

                        // The action name is sent as written here and must match the web service's
                        // name.
                        p2.action_name = "mobile.ilness_listing";
                        p2.tokenid = App.token;
                        p2.access_key_id = main.access_key_id;
                        p2.timestamp = DateTime.Now.ToString();
                        p2.signature = Encode.GenerateHash(p2.tokenid + p2.action_name + p2.timestamp + p2.access_key_id, main.secretkey + App.token);
                        p2.input = dic2;
                        illnessLst = new List<CIllness>();
                        illnessLst.Clear();

                        try
                        {
                            main.ex_error_msg = "";
                            Dictionary<string, object> result = ilnessClient.sendRequest(p2);
                            object results = "";
                            if (result.TryGetValue("results", out results))
                                results = result["results"];
                            else
                            {
                                results = result["error_msg"];
                                main.ex_error_msg = result["error_msg"].ToString();
                            }
                            HRHelper.printMsg(results.ToString());
                            if (main.ex_error_msg != "")
                            {
                                await DisplayAlert("Remark", main.ex_error_msg + Environment.NewLine + "Please try again!", "OK");
                                // Returning here leaves both medicalStack and attachmentStack
                                // empty for this type, because they were cleared at the top and
                                // the rebuild below is skipped.
                                return;
                            }
                            result = JsonConvert.DeserializeObject<Dictionary<string, object>>(results.ToString());

                            foreach (var r in result)
                            {
                                var ilness = new List<CIllness>();
                                // Illness entries come only from "illnesslist", sorted by
                                // illdescription.
                                if (r.Key == "illnesslist")
                                {
                                    ilness = JsonConvert.DeserializeObject<List<CIllness>>(r.Value.ToString());
                                    illnessLst = ilness.OrderBy(r1 => r1.illdescription).ToList();
                                }
                            }
                            cillness = illnessLst;

                        }

                        catch (Exception ex)
                        {

                            string strError = "";
                            ex.GetOriginalException(ref strError);
                            // As with remarks, a failure is only logged. The controls below are
                            // still built, with an empty illness list.
                            HRHelper.printMsg(strError + Environment.NewLine);
                        }




                        // These controls are created fresh for each sick type. Earlier clinic
                        // input is discarded unless OnAppearing restores it from main.
                        medicalChitNo = new Entry
                        {
                            TextColor = main.inputTextColor,
                            BackgroundColor = Color.Transparent,
                            Margin = new Thickness(10, 0, 10, 0),
                            FontSize = 12,
                        };
                        // On iOS the entry has no margin of its own, and the surrounding frame
                        // supplies the inset.
                        if (Device.RuntimePlatform == "iOS")
                        {
                            medicalChitNo.Margin = new Thickness(0, 0, 0, 0);
                        };

                        medicalChitframe = new AdvancedFrame
                        {
                            OutlineColor = main.outlineColor,
                            BackgroundColor = main.textBoxColor,
                            Corners = RoundedCorners.all,
                            CornerRadius = 20,
                            Margin = new Thickness(10, 0, 10, 0),
                            HeightRequest = 40,
                            Content = medicalChitNo,
                            HorizontalOptions = LayoutOptions.FillAndExpand
                        };
                        // The clinic type starts unselected at index -1. Neither the panel search
                        // nor the non-panel fields are active until the user picks one, and until
                        // then the submit reports a missing clinic type.
                        clinictype = new Picker
                        {
                            VerticalOptions = LayoutOptions.Center,
                            BackgroundColor = Color.Transparent,
                            Margin = new Thickness(10, 0, 10, 0),
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            TextColor = main.inputTextColor,
                        };

                        AdvancedFrame clinictypeframe = new AdvancedFrame
                        {
                            OutlineColor = main.outlineColor,
                            BackgroundColor = main.textBoxColor,
                            Corners = RoundedCorners.all,
                            CornerRadius = 20,
                            Margin = new Thickness(10, 0, 10, 0),
                            HeightRequest = 40,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            Content = clinictype
                        };

                        // Item order follows the dictionary: index 0 is "Non Panel" and index 1 is
                        // "Panel". Clinictype_SelectedIndexChanged and the submit depend on that
                        // mapping.
                        foreach (string text in panelType.Keys)
                        {
                            clinictype.Items.Add(text);
                        }

                        // Subscribed after the items are added, so filling the picker does not
                        // trigger it. Only the user's choice, or a restore in OnAppearing, swaps
                        // the content of frame6.
                        clinictype.SelectedIndexChanged += Clinictype_SelectedIndexChanged;
                        panelclinicname = new Label
                        {
                            Text = "",
                            FontSize = 12,
                            TextColor = main.inputTextColor,
                            VerticalOptions = LayoutOptions.Center,
                            Margin = new Thickness(10, 0, 10, 0),
                            BackgroundColor = Color.Transparent,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                        };

                        nonpanelClinicName = new Entry
                        {
                            TextColor = main.inputTextColor,
                            BackgroundColor = Color.Transparent,
                            Margin = new Thickness(10, 0, 10, 0),
                            FontSize = 12,
                        };
                        if (Device.RuntimePlatform == "iOS")
                        {
                            nonpanelClinicName.Margin = new Thickness(0, 0, 0, 0);
                        };


                        // frame6 starts out holding the panel name label.
                        // Clinictype_SelectedIndexChanged replaces its content with the non-panel
                        // Entry and back again.
                        frame6 = new AdvancedFrame
                        {
                            OutlineColor = main.outlineColor,
                            BackgroundColor = main.textBoxColor,
                            Corners = RoundedCorners.all,
                            CornerRadius = 20,
                            Margin = new Thickness(10, 0, 10, 0),
                            HeightRequest = 40,
                            Content = panelclinicname,
                            HorizontalOptions = LayoutOptions.FillAndExpand
                        };

                        searchButton = new Image
                        {
                            HeightRequest = 30,
                            WidthRequest = 30,
                            Margin = new Thickness(0, 0, 10, 0),
                            BackgroundColor = Color.Transparent,
                            Source = ImageSource.FromFile(main.searchImage),
                            VerticalOptions = LayoutOptions.Center,
                            HorizontalOptions = LayoutOptions.Center,
                            Aspect = Aspect.AspectFit
                        };

                        var searchClinicTap = new TapGestureRecognizer();
                        // The tap forwards to SearchButton_Clicked, which saves the form to main
                        // before it pushes the clinic search page.
                        searchClinicTap.Tapped += async (s, ex) =>
                        {
                            SearchButton_Clicked(s, ex);
                        };
                        searchButton.GestureRecognizers.Add(searchClinicTap);

                        // The reason label and its frame start hidden and appear only when
                        // non-panel is chosen. This matches the submit, which asks for a non-panel
                        // reason only in that case.
                        nonpanelReasonLbl = new Label
                        {
                            Margin = new Thickness(10, 0, 0, 0),
                            FontSize = 12,
                            Text = "Reason(s) for not consulting panel clinic/hospital",
                            TextColor = Color.Black,
                            IsVisible = false
                        };

                        nonpanelReason = new Entry
                        {
                            TextColor = main.inputTextColor,
                            BackgroundColor = Color.Transparent,
                            Margin = new Thickness(10, 0, 10, 0),
                            FontSize = 12,
                        };
                        if (Device.RuntimePlatform == "iOS")
                        {
                            nonpanelReason.Margin = new Thickness(0, 0, 0, 0);
                        };

                        nonpanelReasonFrame = new AdvancedFrame
                        {
                            OutlineColor = main.outlineColor,
                            BackgroundColor = main.textBoxColor,
                            Corners = RoundedCorners.all,
                            CornerRadius = 20,
                            Margin = new Thickness(10, 0, 10, 0),
                            HeightRequest = 40,
                            Content = nonpanelReason,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            IsVisible = false,
                        };

                        illnessType = new Picker
                        {
                            VerticalOptions = LayoutOptions.Center,
                            BackgroundColor = Color.Transparent,
                            Margin = new Thickness(10, 0, 10, 0),
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            TextColor = main.inputTextColor,
                        };

                        AdvancedFrame illnessTypeframe = new AdvancedFrame
                        {
                            OutlineColor = main.outlineColor,
                            BackgroundColor = main.textBoxColor,
                            Corners = RoundedCorners.all,
                            CornerRadius = 20,
                            Margin = new Thickness(10, 0, 10, 0),
                            HeightRequest = 40,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            Content = illnessType
                        };
                        // Items follow the sorted order of illnessLst. The item text is what links
                        // a choice back to its illness code at submit.
                        foreach (var c in illnessLst)
                        {
                            illnessType.Items.Add(c.illdescription);
                        }
                        // The first illness is preselected, so the illness check at submit only
                        // fails when the list is empty.
                        illnessType.SelectedIndex = 0;

                        // The name frame and the search icon share one horizontal row, and the
                        // icon is hidden while non-panel is selected.
                        StackLayout panelClinicStack = new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal,
                            Children =
                            {
                                frame6,
                                searchButton,
                            }
                        };

                        // The medical chit field is shown only when showmedicalchitno is exactly
                        // 1. The submit uses the same test before reading it.
                        if (cl.showmedicalchitno == 1)
                        {
                            medicalStack.Children.Add(new Label { Margin = new Thickness(10, 0, 0, 0), FontSize = 12, Text = "Medical Chit No", TextColor = Color.Black });
                            medicalStack.Children.Add(medicalChitframe);
                        }


                        // The clinic type, the clinic name row, the non-panel reason and the
                        // illness type are added for every sick type, always in this order.
                        medicalStack.Children.Add(new Label { Margin = new Thickness(10, 0, 0, 0), FontSize = 12, Text = "Clinic / Hospital Type", TextColor = Color.Black });
                        medicalStack.Children.Add(clinictypeframe);
                        medicalStack.Children.Add(new Label { Margin = new Thickness(10, 0, 0, 0), FontSize = 12, Text = "Clinic / Hospital Name", TextColor = Color.Black });
                        medicalStack.Children.Add(panelClinicStack);

                        medicalStack.Children.Add(nonpanelReasonLbl);
                        medicalStack.Children.Add(nonpanelReasonFrame);

                        medicalStack.Children.Add(new Label { Margin = new Thickness(10, 0, 0, 0), FontSize = 12, Text = "Type of Illness", TextColor = Color.Black });
                        medicalStack.Children.Add(illnessTypeframe);
                    }

                    // Picking a new type clears any picked attachment and resets the label to
                    // "CHOOSE FILE". The submit treats that label as "nothing attached".
                    media1.Text = "Choose File".ToUpper();
                    streamContentList.Clear();
                    // The section is rebuilt only when the new type allows attachments. Otherwise
                    // attachmentStack stays empty and the submit does not ask for an attachment.
                    if (cl.showattachment > 0)
                    {


                        attachmentStack.Children.Add(new Label { Margin = new Thickness(10, 0, 0, 0), FontSize = 12, Text = "Attachment", TextColor = Color.Black });
                        attachmentStack.Children.Add(attachStack);
                        attachmentStack.Children.Add(new Label
                        {
                            Margin = new Thickness(10, 0, 0, 0),
                            FontSize = 12,
                            Text = "**Maximum image file size is 5MB.",
                            TextColor = Color.Black,
                            FontAttributes = FontAttributes.Italic,
                            HorizontalTextAlignment = TextAlignment.Center
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Saves the form to main before opening the clinic search, because OnAppearing restores
        /// from there when this page shows again.
        /// </summary>
        private async void SearchButton_Clicked(object sender, EventArgs e)
        {

            // This field-by-field copy is repeated in the other handlers that leave the page. Any
            // value saved here needs a matching restore and reset in OnAppearing.
            main.startdatepicker = startDatePicker.Date;
            main.enddatepicker = endDatePicker.Date;
            main.typepicker = typePicker.SelectedIndex;
            main.remarkpicker = remarkPicker.SelectedIndex;
            main.myeditor = MyEditor.Text;
            main.backupStaffNo = backupStaffNo;
            main.backupStaffName = backupStaffName;
            main.outstandingWorkTxt = outstandingWorkEditor.Text;
            main.streamcontentlist = streamContentList;
            main.media1 = media1.Text;

            // clinictype is null until a sick type has been chosen. Without this check, the clinic
            // fields would be read from controls that do not exist yet.
            if (clinictype != null)
            {
                main.clinictype = clinictype.SelectedIndex;
                main.panelclinicname = panelclinicname.Text;
                main.panelcliniccode = panelcliniccode;
                main.illnesstype = illnessType.SelectedIndex;
            }

            // Because a page is pushed, OnAppearing runs on this page again when that page is
            // popped, and it restores what was just saved.
            SearchPanelClinics spc = new SearchPanelClinics(2);

            await Navigation.PushAsync(spc);
        }

        /// <summary>
        /// Saves the form the same way, then fetches the olevel listing and passes it to the
        /// employee search page.
        /// </summary>
        private async void SearchBackupStaffButton_Clicked(object sender, EventArgs e)
        {

            // The form is saved before the network call. If the listing request fails and the
            // search page never opens, these values stay in main until the next OnAppearing.
            main.startdatepicker = startDatePicker.Date;
            main.enddatepicker = endDatePicker.Date;
            main.typepicker = typePicker.SelectedIndex;
            main.remarkpicker = remarkPicker.SelectedIndex;
            main.myeditor = MyEditor.Text;
            main.backupStaffNo = backupStaffNo;
            main.backupStaffName = backupStaffName;
            main.outstandingWorkTxt = outstandingWorkEditor.Text;
            main.streamcontentlist = streamContentList;
            main.media1 = media1.Text;

            if (clinictype != null)
            {
                main.clinictype = clinictype.SelectedIndex;
                main.panelclinicname = panelclinicname.Text;
                main.panelcliniccode = panelcliniccode;
                main.illnesstype = illnessType.SelectedIndex;
            }

            GETWebRequest client = new GETWebRequest();
            Parameter p = new Parameter();
            var dic = new Dictionary<string, object>();
            // The olevel listing takes no input, and the whole returned list is handed to the
            // search page.
            p.action_name = "mobile.olevel_listing";
            p.tokenid = App.token;
            p.access_key_id = main.access_key_id;
            p.timestamp = DateTime.Now.ToString();
            p.signature = Encode.GenerateHash(p.tokenid + p.action_name + p.timestamp + p.access_key_id, main.secretkey + App.token);
            p.input = dic;

            try
            {
                Dictionary<string, object> result = client.sendRequest(p);
                object results = "";
                // When the response carries error_msg instead, that text is parsed as a JSON
                // object next. If it is not one, the exception reaches the catch below and its
                // text is shown.
                if (result.TryGetValue("results", out results))
                    results = result["results"];
                else
                    results = result["error_msg"];

                HRHelper.printMsg(results.ToString());

                List<COLevel> list = new List<COLevel>();

                result = JsonConvert.DeserializeObject<Dictionary<string, object>>(results.ToString());
                foreach (KeyValuePair<string, object> entry in result)
                {
                    // Only "olevellist" is read. If it is missing, the search page gets an empty
                    // list.
                    if (entry.Key.Equals("olevellist"))
                    {
                        list = JsonConvert.DeserializeObject<List<COLevel>>(entry.Value.ToString());
                    }
                }
                SearchEmployee backSearchPage = new SearchEmployee(list, 1);

                await Navigation.PushAsync(backSearchPage);
            }
            catch (Exception ex)
            {
                string strError = "";
                ex.GetOriginalException(ref strError);
                await DisplayAlert("Error!", strError + Environment.NewLine + "Please try again!", "OK");
                return;
            }

        }

        /// <summary>
        /// Restores the form after a pushed page (clinic search, staff search, photo picker)
        /// returns. The pushing handlers copy the form into the shared fields on main first, and
        /// this method copies them back and then resets them. The reset at the end must stay after
        /// the restore, or the values are lost. It must also happen at all, or a later, unrelated
        /// visit to this page would show stale input.
        /// </summary>
        protected override async void OnAppearing()
        {
            // Runs on the first showing and again each time a pushed page is popped. Because it
            // always ends by resetting main, a later showing after a reset applies those reset
            // values, such as DateTime.Now for both dates.
            base.OnAppearing();
            // Makes the side panel visible again, undoing the zero opacity set in the constructor
            // and before each pop.
            LeftPanel.Opacity = 1;
            // Start is set before end on purpose. Changing the start date raises DateSelected,
            // whose handler copies the start date into the end date. Setting end afterwards keeps
            // the saved end date; in the other order it would be overwritten.
            startDatePicker.Date = main.startdatepicker;
            endDatePicker.Date = main.enddatepicker;
            // -1 means no saved selection, and the constructor's default type stays as it is.
            // Setting SelectedIndex here fires TypePicker_SelectedIndexChanged, which rebuilds the
            // medical and attachment sections.
            if (main.typepicker > -1)
            {
                // If no error alert is awaited, the type handler runs to its end before the next
                // line. By then remarkPicker has been refilled and, for a sick type, clinictype
                // exists. Setting the index the picker already has raises no event, so the
                // existing sections are kept.
                typePicker.SelectedIndex = main.typepicker;
            }

            // A saved remark index means the remark list from before navigation is still in the
            // picker. Only when none was saved is the list fetched again for the current leave
            // type.
            if (main.remarkpicker > -1)
            {
                // The saved index is applied by position to the items now in remarkPicker. Those
                // items were either kept from before navigation or refilled by the type handler
                // just above.
                remarkPicker.SelectedIndex = main.remarkpicker;
            }
            else if (typePicker.SelectedIndex > -1)
            {
                // Same lookup and fetch as in the type handler, but only the remark list is
                // refreshed. The type flags and both sections are left as they are.
                List<CLeave> cl2 = cleave.OrderBy(r => r.description).ToList();

                foreach (var cl in cl2)
                {
                    if (cl.mobiledescription == typePicker.Items[typePicker.SelectedIndex])
                    {

                        Parameter p = new Parameter();
                        var dic = new Dictionary<string, object>();
                        GETWebRequest client = new GETWebRequest();
                        dic.Add("leavetype", cl.leavetypecode);

                        p.action_name = "mobile.leave_remark_listing";
                        p.tokenid = App.token;
                        p.access_key_id = main.access_key_id;
                        p.timestamp = DateTime.Now.ToString();
                        p.signature = Encode.GenerateHash(p.tokenid + p.action_name + p.timestamp + p.access_key_id, main.secretkey + App.token);
                        p.input = dic;
                        remarklst = new List<CRemark>();
                        remarklst.Clear();

                        try
                        {
                            main.ex_error_msg = "";
                            Dictionary<string, object> result = client.sendRequest(p);
                            object results = "";
                            if (result.TryGetValue("results", out results))
                                results = result["results"];
                            else
                            {
                                results = result["error_msg"];
                                main.ex_error_msg = result["error_msg"].ToString();
                            }
                            HRHelper.printMsg(results.ToString());
                            if (main.ex_error_msg != "")
                            {
                                await DisplayAlert("Remark", main.ex_error_msg + Environment.NewLine + "Please try again!", "OK");
                                return;
                            }
                            result = JsonConvert.DeserializeObject<Dictionary<string, object>>(results.ToString());

                            foreach (var r in result)
                            {
                                var remark = new List<CRemark>();
                                if (r.Key == "leaveremarklist")
                                {
                                    remark = JsonConvert.DeserializeObject<List<CRemark>>(r.Value.ToString());
                                    remarklst = remark.OrderBy(r1 => r1.description).ToList();
                                }
                            }
                            cremark = remarklst;

                        }

                        catch (Exception ex)
                        {

                            string strError = "";
                            ex.GetOriginalException(ref strError);
                            HRHelper.printMsg(strError + Environment.NewLine);
                        }

                        remarkPicker.Items.Clear();
                        foreach (var c in remarklst)
                        {
                            remarkPicker.Items.Add(c.description);
                        }
                    }
                }
            }

            // After a reset, main.myeditor is an empty string, so from here on the reason Text is
            // "" rather than null. The submit treats both as no reason.
            MyEditor.Text = main.myeditor;

            backupStaffNo = main.backupStaffNo;
            backupStaffName = main.backupStaffName;
            outstandingWorkEditor.Text = main.outstandingWorkTxt;

            // The name label is filled only when a staff number came back. The name is shown, but
            // the number is what the submit sends and validates.
            if (backupStaffNo != null && backupStaffNo != "")
            {
                backupStaffNameLbl.Text = backupStaffName;
            }
            else
                backupStaffNameLbl.Text = "";

            // Takes back the same list instance that was handed to main before navigation, so an
            // attachment picked earlier is still sent on submit.
            if (main.streamcontentlist != null)
            {
                streamContentList = main.streamcontentlist;
            }

            // An empty saved label means nothing was stored, so the placeholder set up earlier is
            // kept.
            if (main.media1 != "")
            {
                media1.Text = main.media1;
            }

            // clinictype is only non-null once a sick-leave type has built the medical controls.
            // Without that check, a saved clinic index would be applied to controls that do not
            // exist.
            if (main.clinictype > -1 && clinictype != null)
            {
                // The clinic type is applied first because Clinictype_SelectedIndexChanged empties
                // the name field it shows. The saved panel name is written after it and so
                // survives.
                clinictype.SelectedIndex = main.clinictype;
                panelclinicid = main.panelclinicid;
                panelclinicname.Text = main.panelclinicname;
                panelcliniccode = main.panelcliniccode;
                // The saved illness index is applied by position to the current illness items.
                illnessType.SelectedIndex = main.illnesstype;
            }

            // Resets the shared state to its "nothing saved" values. The -1 picker indexes and the
            // empty strings are the sentinels the checks above test for, so the same state is
            // never restored twice.
            main.startdatepicker = DateTime.Now;
            main.enddatepicker = DateTime.Now;
            main.typepicker = -1;
            main.remarkpicker = -1;
            main.myeditor = "";
            main.backupStaffNo = "";
            main.backupStaffName = "";
            main.outstandingWorkTxt = "";
            main.streamcontentlist = null;
            main.media1 = "";
            main.clinictype = -1;
            main.panelclinicname = "";
            main.panelcliniccode = "";
            main.panelclinicid = "";

            main.illnesstype = -1;
        }

        /// <summary>
        /// Index 0 (non-panel) swaps in a free-text name and shows the required reason field. Index
        /// 1 (panel) shows a read-only name filled by the clinic search.
        /// </summary>
        private void Clinictype_SelectedIndexChanged(object sender, EventArgs e)
        {

            // Index -1 matches neither branch, so nothing changes while no clinic type is
            // selected.
            if (clinictype.SelectedIndex == 0)
            {
                // Switching to non-panel always blanks the typed name, so a name never carries
                // over from an earlier non-panel choice.
                nonpanelClinicName.Text = "";
                // frame6 shows one of the two name controls at a time. Both keep their own text,
                // and the submit reads the one that matches the selected type.
                frame6.Content = nonpanelClinicName;
                searchButton.IsVisible = false;
                nonpanelReasonLbl.IsVisible = true;
                nonpanelReasonFrame.IsVisible = true;
            }
            else if (clinictype.SelectedIndex == 1)
            {
                // Switching to panel blanks the shown name. panelcliniccode itself is not changed
                // here, so the submit still sees any code that was set earlier.
                panelclinicname.Text = "";
                frame6.Content = panelclinicname;
                searchButton.IsVisible = true;
                nonpanelReasonLbl.IsVisible = false;
                nonpanelReasonFrame.IsVisible = false;
            }
        }

        private void DatePicker_SelectedDateChanged(object sender, EventArgs e)
        {
            // Keeps a single-day request one tap away. The submit still rejects an end date before
            // the start date.
            endDatePicker.Date = startDatePicker.Date;
        }


        /// <summary>
        /// Saves the form before the photo picker opens, since returning from it runs OnAppearing,
        /// which restores from main.
        /// </summary>
        private async void AddAttachment(object sender, EventArgs e)
        {

            // Besides the fields the other saving handlers copy, this one also writes the clinic
            // id and the non-panel clinic name to main.
            main.startdatepicker = startDatePicker.Date;
            main.enddatepicker = endDatePicker.Date;
            main.typepicker = typePicker.SelectedIndex;
            main.remarkpicker = remarkPicker.SelectedIndex;
            main.myeditor = MyEditor.Text;
            main.backupStaffNo = backupStaffNo;
            main.backupStaffName = backupStaffName;
            main.outstandingWorkTxt = outstandingWorkEditor.Text;
            main.streamcontentlist = streamContentList;
            main.media1 = media1.Text;

            if (clinictype != null)
            {
                main.clinictype = clinictype.SelectedIndex;
                main.panelclinicid = panelclinicid;
                main.panelcliniccode = panelcliniccode;
                main.panelclinicname = panelclinicname.Text;
                main.nonpanelclinicname = nonpanelClinicName.Text;
                main.illnesstype = illnessType.SelectedIndex;
            }


            if (mediaCount == 0)
                mediaCount = 1;

            // When picking photos is not supported, the alert is shown and the saved values stay
            // in main until the next OnAppearing.
            if (!CrossMedia.Current.IsPickPhotoSupported)
            {

                await DisplayAlert("Photos Not Supported", "Permission not granted to photos.", "OK");
                return;
            }

            // PickPhotoAsync returns null when the user cancels. The method then returns with
            // media1 and the list unchanged.
            var file = await CrossMedia.Current.PickPhotoAsync();

            if (file == null)
                return;

            // The path supplies both the upload file name and the content type. A picked
            // "photo.jpg", for example, is sent under the name "photo.jpg" with the content type
            // "image/jpg".
            string path = file.Path.ToString();
            // The using declaration disposes this first stream when the method ends. It is only
            // read for its Length.
            using var stream = file.GetStream();

            // stream.Length is the size in bytes. It is logged here and compared with
            // main.attachmentFileSize below.
            HRHelper.printMsg("File Size   >>>>>>>>>>>>>>>> " + stream.Length.ToString());
            // The list is cleared before the size check, so at most one attachment is ever held.
            // An oversized pick leaves none.
            streamContentList.Clear();
            // The size limit comes from main.attachmentFileSize. The note on screen tells the user
            // it is 5MB.
            if (stream.Length > main.attachmentFileSize)
            {
                file.Dispose();
                // Resetting the label to the initial placeholder makes a mandatory-attachment
                // check at submit fail again, which matches the list emptied above.
                media1.Text = "No file chosen";
                await DisplayAlert("Error!", "Unable to attach the selected image file as the file size is more than the allowed size." + Environment.NewLine
                     + main.try_again, "OK");

                return;
            }

            // The stream is opened a second time for the upload. The first stream was used only to
            // read its length.
            streamContentList.Add(GETMultipartWebRequest.CreateFileContent(file.GetStream(), Path.GetFileName(path), "image/" + Path.GetExtension(path).TrimStart('.')));
            file.Dispose();
            // The label doubles as the "attached" marker. Any text other than the two placeholders
            // counts as an attachment at submit.
            media1.Text = Path.GetFileName(path);

        }

        /// <summary>
        /// Checks all rules first and lists every failure in one alert. Only a clean form builds
        /// and sends the request.
        /// </summary>
        private async void SubmitButton_Clicked(object sender, EventArgs e)
        {

            // The reason is read once here. The same value is validated and later sent.
            string reason = MyEditor.Text;
            List<string> validation = new List<string>();

            try
            {
                // With no type selected, the per-type checks are skipped. The reason, attachment
                // and date checks below still run with the current flag fields.
                if (typePicker.SelectedIndex < 0)
                {
                    validation.Add(" - No leave type selected.");
                }

                else
                {
                    // cleave is scanned unsorted, and each entry whose mobiledescription matches
                    // the picked text adds its own checks.
                    foreach (var r in cleave)
                    {
                        if (r.mobiledescription.ToString() == typePicker.Items[typePicker.SelectedIndex].ToString())
                        {
                            // If the sick-leave controls were never built, for instance after a
                            // failed illness fetch, clinictype is null inside this block. The
                            // exception is then caught below and shown as an error alert instead
                            // of the validation list.
                            if (r.issick > 0)
                            {

                                // For sick leave, a clinic type is required. Non-panel needs a
                                // typed name and a reason. Panel needs a clinic code from the
                                // search.
                                if (clinictype.SelectedIndex < 0)
                                {
                                    validation.Add(" - No Clinic type selected.");
                                }

                                else if (clinictype.SelectedIndex == 0)
                                {
                                    // A null Text (never typed) and an empty one give the same
                                    // message. Text made only of spaces passes this check.
                                    if (nonpanelClinicName.Text == null)
                                    {
                                        validation.Add(" - No Clinic Name provided.");
                                    }
                                    else if (nonpanelClinicName.Text == "")
                                    {
                                        validation.Add(" - No Clinic Name provided.");
                                    }


                                    if (nonpanelReason.Text == null)
                                    {
                                        validation.Add(" - No reason(s) for not consulting panel clinic/hospital provided.");

                                    }
                                    else if (nonpanelReason.Text == "")
                                    {
                                        validation.Add(" - No reason(s) for not consulting panel clinic/hospital provided.");
                                    }


                                }
                                else if (panelcliniccode == "")
                                {
                                    // For a panel clinic only the code is checked. The text of the
                                    // name label is not.
                                    validation.Add(" - No Clinic Name selected.");
                                }


                                // The illness type is enforced only when the type's
                                // illnessmandatory is positive.
                                if (r.illnessmandatory > 0)
                                {
                                    if (illnessType.SelectedIndex < 0)
                                    {
                                        validation.Add(" - No Type of Illness selected.");
                                    }

                                }
                            }

                            if (r.isbackuppersonmandatory > 0)
                            {
                                // backupStaffNo only comes from the staff search through main, so
                                // this check fails until a staff member has been chosen there.
                                if (backupStaffNo == null)
                                {
                                    validation.Add(" - Please provide backup staff.");
                                }
                                else if (backupStaffNo == "")
                                {
                                    validation.Add(" - Please provide backup staff.");
                                }


                            }

                            if (r.oworkmandatory > 0)
                            {
                                // A restored empty string and a never-touched null both count as
                                // missing outstanding work.
                                if (outstandingWorkEditor.Text == null)
                                {
                                    validation.Add(" - Please provide outstanding work.");
                                }
                                else if (outstandingWorkEditor.Text == "")
                                {
                                    validation.Add(" - Please provide outstanding work.");
                                }


                            }
                        }
                    }


                }

                // A reason is required only when the field is shown (hidereason == 0) and the type
                // makes it compulsory.
                if (hidereason == 0 && reasoncompulsory != 0)
                {
                    if (reason == null)
                    {
                        validation.Add(" - No reason provided.");
                    }
                    else if (reason == "")
                    {
                        validation.Add(" - No reason provided.");
                    }

                }


                if (showattachment > 0 && attachmentmandatory != 0)
                {

                    // "No file chosen" is the initial label and "CHOOSE FILE" is the label after a
                    // type change. Either one means no attachment was picked.
                    if (media1.Text.Contains("No file chosen") || media1.Text.Contains("CHOOSE FILE"))
                    {
                        validation.Add(" - No attachment provided.");
                    }
                }

                // The same date is allowed, so a single-day request passes.
                if (endDatePicker.Date < startDatePicker.Date)
                {
                    validation.Add(" - Selected End Date must be same or more than selected Start Date");
                }
            }
            catch(Exception ex)
            {
                var exError = ex.ToString();
                await DisplayAlert("Error!", ex.Message + Environment.NewLine + "Please try again!", "OK");
                return;
            }

            // Each failure becomes one line of the alert. For example, no type picked and an end
            // date before the start date give two lines, with the missing type first.
            if (validation.Count >= 1)
            {
                string errorMsg = "";
                foreach (var c in validation)
                {
                    errorMsg += c + Environment.NewLine;
                }
                await DisplayAlert("Invalid input(s).", errorMsg, "OK");
                return;
            }
            else
            {
                string start;
                string end;
                string remarkText = "";
                // Index -1 means no remark was picked. remarkText stays empty and is sent as an
                // empty string.
                if (remarkPicker.SelectedIndex > -1)
                {
                    remarkText = remarkPicker.Items[remarkPicker.SelectedIndex].ToString();
                }
                // The service takes dd/MM/yyyy. The fifth of March becomes "05/03/" followed by
                // the four-digit year.
                start = startDatePicker.Date.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                end = endDatePicker.Date.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                string leaveType = typePicker.Items[typePicker.SelectedIndex].ToString();

                Parameter p = new Parameter();
                var dic = new Dictionary<string, object>();
                string staffNo;

                GETWebRequest leaveClient = new GETWebRequest();
                p.action_name = "leave.submit_leave";
                p.tokenid = App.token;
                p.access_key_id = main.access_key_id;
                p.timestamp = DateTime.Now.ToString();
                // Only the four request values are hashed, not the input dictionary, so the
                // signature can be made before dic is filled.
                p.signature = Encode.GenerateHash(p.tokenid + p.action_name + p.timestamp + p.access_key_id, main.secretkey + App.token);

                string leaveTypeDesc = typePicker.Items[typePicker.SelectedIndex].ToString();

                foreach (var a in cleave)
                {
                    if (a.mobiledescription.ToString() == leaveTypeDesc)
                    {
                        // leave_type carries the code of the matched type, not the description
                        // shown in the picker.
                        dic.Add("leave_type", a.leavetypecode);

                        if (a.issick > 0)
                        {
                            // is_panel is the picker index as text, "0" for non-panel and "1" for
                            // panel, following the dictionary order.
                            dic.Add("is_panel", clinictype.SelectedIndex.ToString());
                            if (clinictype.SelectedIndex == 0)
                            {
                                // Non-panel sends the typed name and its reason, while panel sends
                                // the clinic code and the name label's text. A request carries
                                // only one of the two pairs.
                                dic.Add("clinic_other", nonpanelClinicName.Text);
                                dic.Add("reason_clinic", nonpanelReason.Text);
                            }
                            else
                            {
                                dic.Add("clinic_code", panelcliniccode);
                                dic.Add("clinic_name", panelclinicname.Text);
                            }

                            if(a.showmedicalchitno==1)
                            {
                                // medicalChitNo exists only for sick types, and its text is sent
                                // only when the type shows the chit field.
                                dic.Add("medicalchit_no", medicalChitNo.Text);

                            }


                            // The illness is found again by matching its description against the
                            // selected picker text, and both code and name are sent.
                            foreach (var b in cillness)
                            {
                                // The picked illness text is matched back to its entry in
                                // cillness, which holds the illness list fetched when the type was
                                // chosen.
                                if (b.illdescription == illnessType.Items[illnessType.SelectedIndex].ToString())
                                {
                                    dic.Add("illness_code", b.illnesscode);
                                    dic.Add("illness_name", b.illdescription);

                                }
                            }
                        }
                    }



                }

                // leave_no is always sent as "0" from this page. The number used for attachments
                // is the one the response returns.
                dic.Add("leave_no", "0");

                staffNo = "";

                // The staff number is taken from the last leave entry that carries a non-empty
                // one.
                foreach (var c in cleave)
                {
                    if (c.staffno != null && c.staffno != "")
                    {
                        staffNo = c.staffno;
                    }
                }

                // app_staff_no is the number found above, or an empty string when no entry carries
                // one.
                dic.Add("app_staff_no", staffNo);
                dic.Add("application_type", "leaveapplication");
                dic.Add("contact_no", "");
                dic.Add("reason", reason);
                dic.Add("ref_app_staff_no", "");
                // The blank entry (index 0) means no half day, so it is set back to -1 before the
                // test below.
                if (halfdayPicker.SelectedIndex == 0)
                {
                    halfdayPicker.SelectedIndex = -1;
                }

                // A half-day request leaves every date range empty and sends the start date as
                // half_day_leave1 with AM or PM. The end date is not sent. Otherwise the range
                // goes in slot 1. The unused slots are always sent empty.
                if (halfdayPicker.SelectedIndex > -1)
                {

                    dic.Add("start_date1", "");
                    dic.Add("end_date1", "");
                    dic.Add("remark1", "");

                    dic.Add("start_date2", "");
                    dic.Add("end_date2", "");

                    dic.Add("start_date3", "");
                    dic.Add("end_date3", "");

                    dic.Add("start_date4", "");
                    dic.Add("end_date4", "");

                    dic.Add("start_date5", "");
                    dic.Add("end_date5", "");

                    // For example, a PM half day starting on the fifth of March sends
                    // half_day_leave1 as "05/03/" plus the year and half_day_type1 as "PM". The
                    // remark goes under remarkhalfday1 instead of remark1.
                    dic.Add("half_day_leave1", start);
                    dic.Add("half_day_type1", halfdayPicker.Items[halfdayPicker.SelectedIndex].ToString());
                    dic.Add("remarkhalfday1", remarkText);
                }
                else
                {
                    dic.Add("start_date1", start);
                    dic.Add("end_date1", end);
                    dic.Add("remark1", remarkText);

                    dic.Add("start_date2", "");
                    dic.Add("end_date2", "");

                    dic.Add("start_date3", "");
                    dic.Add("end_date3", "");

                    dic.Add("start_date4", "");
                    dic.Add("end_date4", "");

                    dic.Add("start_date5", "");
                    dic.Add("end_date5", "");

                    dic.Add("half_day_leave1", "");
                    dic.Add("half_day_type1", "");
                    dic.Add("remarkhalfday1", "");
                }

                // Slots 2 and 3 of the half-day fields are always sent empty, just as date slots 2
                // to 5 are.
                dic.Add("half_day_leave2", "");
                dic.Add("half_day_type2", "");
                dic.Add("remarkhalfday2", "");
                dic.Add("half_day_leave3", "");
                dic.Add("half_day_type3", "");
                dic.Add("remarkhalfday3", "");

                // A null or empty number sends both backup keys as empty strings, so the keys are
                // always present in the request.
                if (backupStaffNo != null & backupStaffNo != "")
                {
                    dic.Add("mybackupstaffno", backupStaffNo);
                    dic.Add("mybackupstaffname", backupStaffName);
                }
                else
                {
                    dic.Add("mybackupstaffno", "");
                    dic.Add("mybackupstaffname", "");
                }

                // The key is left out when the editor was never touched and its Text is null.
                if (outstandingWorkEditor.Text != null)
                {
                    dic.Add("myoutstandingwork", outstandingWorkEditor.Text);
                }

                // The input is complete only at this point. Dictionary.Add throws on a repeated
                // key, so each key above must be added at most once on any path.
                p.input = dic;

                try
                {
                    main.ex_error_msg = "";
                    Dictionary<string, object> result = leaveClient.sendRequest(p);
                    // outerResult keeps the outer response, whose "status" decides success. result is
                    // then replaced by the inner "results" object, which holds leave_no, rejected
                    // and errormsg.
                    Dictionary<string, object> outerResult = result;
                    HRHelper.printMsg(result.ToString());
                    object results = "";

                    if (result.TryGetValue("results", out results))
                        results = result["results"];
                    else
                    {
                        results = result["error_msg"];
                        main.ex_error_msg = result["error_msg"].ToString();
                    }
                    HRHelper.printMsg(results.ToString());
                    if (main.ex_error_msg != "")
                    {
                        await DisplayAlert("Remark", main.ex_error_msg + Environment.NewLine + "Please try again!", "OK");
                        return;
                    }


                    // Logs each outer entry before the inner results are parsed.
                    foreach (KeyValuePair<string, object> entry in result)
                    {
                        HRHelper.printMsg(entry.Value.ToString());
                    }
                    // From here on, result is the inner dictionary. The final error branch reads
                    // error_msg from it.
                    result = JsonConvert.DeserializeObject<Dictionary<string, object>>(results.ToString());
                    bool success = false;
                    bool attachmentStored = false;

                    string leaveNo = "";
                    string errorMessage = "";
                    string rejected = "";

                    // Only a status value containing "success" leads to reading the inner values
                    // and uploading. Any other status leaves success false and falls through to
                    // the error branches below.
                    foreach (KeyValuePair<string, object> entry in outerResult)
                    {
                        if (entry.Key.ToString().Equals("status") && entry.Value.ToString().Contains("success"))
                        {
                            foreach (KeyValuePair<string, object> entry2 in result)
                            {
                                if (entry2.Key.ToString() == "leave_no")
                                {
                                    // leave_no and rejected are parsed again as JSON strings,
                                    // while errormsg is kept as the value's plain text.
                                    leaveNo = JsonConvert.DeserializeObject<string>(entry2.Value.ToString()).ToString();
                                }
                                if (entry2.Key.ToString() == "rejected")
                                {
                                    rejected = JsonConvert.DeserializeObject<string>(entry2.Value.ToString()).ToString();
                                }
                                if (entry2.Key.ToString() == "errormsg")
                                {
                                    errorMessage = entry2.Value.ToString();
                                }

                            }
                            // A rejected value of "1" means the application was not accepted. No
                            // attachment is uploaded, and errormsg is shown below.
                            if (rejected != "1")
                            {
                                // The boundary is "----" plus the current ticks in hex. The
                                // Content-Type header is rewritten by hand so the boundary appears
                                // unquoted.
                                string boundary = "----" + DateTime.Now.Ticks.ToString("x");

                                if (streamContentList != null)
                                {
                                    if (streamContentList.Count > 0)
                                    {
                                        // Each attachment goes in its own multipart request,
                                        // signed the same way as the JSON calls. It is tied to the
                                        // application by the leave_no returned above.
                                        foreach (var streamContent in streamContentList)
                                        {
                                            // One boundary string, taken before the loop, serves
                                            // every attachment of this submit.
                                            multipartContent = new MultipartFormDataContent(boundary);
                                            multipartContent.Headers.Remove("Content-Type");
                                            multipartContent.Headers.TryAddWithoutValidation("Content-Type", "multipart/form-data; boundary=" + boundary);
                                            multipartContent.Add(streamContent);

                                            if (multipartContent != null)
                                            {
                                                GETMultipartWebRequest client2 = new GETMultipartWebRequest();


                                                // Each upload is signed with its own new timestamp.
                                                // The hash input keeps the same order as the JSON
                                                // calls: token, action name, timestamp, access key
                                                // id.
                                                string action_name = "leave.submit_attachment";
                                                string timestamp = DateTime.Now.ToString();
                                                StringContent actionNamePart = new StringContent(action_name);
                                                actionNamePart.Headers.Remove("Content-Type");
                                                actionNamePart.Headers.Remove("Content-Disposition");
                                                actionNamePart.Headers.TryAddWithoutValidation("Content-Disposition", "form-data; name=\"action_name\"");
                                                StringContent tokenid = new StringContent(App.token);
                                                tokenid.Headers.Remove("Content-Type");
                                                tokenid.Headers.Remove("Content-Disposition");
                                                tokenid.Headers.TryAddWithoutValidation("Content-Disposition", "form-data; name=\"tokenid\"");
                                                StringContent access_key_id = new StringContent(main.access_key_id);
                                                access_key_id.Headers.Remove("Content-Type");
                                                access_key_id.Headers.Remove("Content-Disposition");
                                                access_key_id.Headers.TryAddWithoutValidation("Content-Disposition", "form-data; name=\"access_key_id\"");
                                                StringContent timestampPart = new StringContent(timestamp);
                                                timestampPart.Headers.Remove("Content-Type");
                                                timestampPart.Headers.Remove("Content-Disposition");
                                                timestampPart.Headers.TryAddWithoutValidation("Content-Disposition", "form-data; name=\"timestamp\"");
                                                StringContent signature = new StringContent(Encode.GenerateHash(App.token + action_name + timestamp + main.access_key_id, main.secretkey + App.token));
                                                signature.Headers.Remove("Content-Type");
                                                signature.Headers.Remove("Content-Disposition");
                                                signature.Headers.TryAddWithoutValidation("Content-Disposition", "form-data; name=\"signature\"");
                                                // leave_no here is the number from the submit
                                                // response, which links the uploaded image to the
                                                // new application.
                                                StringContent leave_no = new StringContent(leaveNo);
                                                leave_no.Headers.Remove("Content-Type");
                                                leave_no.Headers.Remove("Content-Disposition");
                                                leave_no.Headers.TryAddWithoutValidation("Content-Disposition", "form-data; name=\"leave_no\"");
                                                multipartContent.Add(actionNamePart, "action_name");
                                                multipartContent.Add(tokenid, "tokenid");
                                                multipartContent.Add(access_key_id, "access_key_id");
                                                multipartContent.Add(timestampPart, "timestamp");
                                                multipartContent.Add(signature, "signature");
                                                multipartContent.Add(leave_no, "leave_no");

                                                try
                                                {

                                                    // A reply with neither a success status nor a
                                                    // security-error key leaves success false. The
                                                    // success alerts below are then skipped and the
                                                    // final error branch runs.
                                                    Dictionary<string, object> result3 = client2.sendRequest(multipartContent);
                                                    foreach (KeyValuePair<string, object> entry3 in result3)
                                                    {
                                                        // "success" in status means the attachment was
                                                        // stored. A "security-error" key means the leave was
                                                        // saved but the upload refused, and its text is
                                                        // shown to the user.
                                                        if (entry3.Key.ToString().Equals("status") && entry3.Value.ToString().Contains("success"))
                                                        {
                                                            success = true;
                                                            attachmentStored = true;
                                                        }
                                                        if (entry3.Key.ToString() == "security-error")
                                                        {
                                                            success = true;
                                                            attachmentStored = false;
                                                            errorMessage = entry3.Value.ToString();
                                                        }
                                                    }
                                                }

                                                catch (Exception ex)
                                                {
                                                    // An upload exception shows its text and returns.
                                                    // The page stays open even though the leave itself
                                                    // was already accepted.
                                                    string strError = "";
                                                    ex.GetOriginalException(ref strError);
                                                    await DisplayAlert("Remark", strError + Environment.NewLine + "Please try again!", "OK");
                                                    return;
                                                }
                                            }
                                            else
                                            {
                                                success = true;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // An empty list means there is nothing to upload, so the
                                        // accepted leave alone counts as success.
                                        success = true;

                                    }
                                }
                                else
                                {
                                    // A null list is treated the same way as an empty one.
                                    success = true;
                                }
                            }
                        }
                    }

                    // success means the leave itself was accepted. attachmentStored means an attachment
                    // was also stored. The branches pick the alert to match: plain success,
                    // success with attachment, or leave saved without attachment.
                    if (success && streamContentList == null && !attachmentStored)
                    {

                        await DisplayAlert("Submitted!", "Leave application successfully submitted!", "OK");
                        LeftPanel.Opacity = 0;
                        await Navigation.PopAsync();

                    }
                    else if (success && streamContentList != null && streamContentList.Count == 0 && !attachmentStored)
                    {
                        await DisplayAlert("Submitted!", "Leave application successfully submitted!", "OK");
                        LeftPanel.Opacity = 0;
                        await Navigation.PopAsync();
                    }
                    else if (success && attachmentStored)
                    {
                        await DisplayAlert("Submitted!", "Leave application with attachment successfully submitted!", "OK");
                        LeftPanel.Opacity = 0;
                        await Navigation.PopAsync();
                    }
                    else if (success && streamContentList != null && streamContentList.Count > 0 && !attachmentStored)
                    {
                        // The server's security-error text is shown first, followed by the general
                        // notice that the attachment was not stored.
                        if (errorMessage != "")
                        {
                            await DisplayAlert("Remark!", "Attachment Submission " + errorMessage, "OK");
                        }
                        await DisplayAlert("Submitted!", "Leave application successfully submitted! However, unable to submit the attachment.", "OK");
                        LeftPanel.Opacity = 0;
                        await Navigation.PopAsync();
                    }
                    else if (rejected == "1")
                    {
                        // A rejected application keeps the page open with the form as entered, so
                        // the user can change it and apply again.
                        await DisplayAlert("Remark", errorMessage, "OK");
                    }
                    else
                    {
                        // Reached when the status was not a success, or when an upload reply set
                        // neither flag. error_msg is read from the inner results and may be empty.
                        string errorMsg = "";
                        foreach (KeyValuePair<string, object> entry in result)
                        {
                            if (entry.Key.ToString().Equals("error_msg"))
                            {
                                errorMsg = entry.Value.ToString();
                            }
                        }
                        await DisplayAlert("Remark", errorMsg, "OK");
                    }
                }

                catch (Exception ex)
                {

                    string strError = "";
                    ex.GetOriginalException(ref strError);
                    await DisplayAlert("Remark", strError + Environment.NewLine + "Please try again!", "OK");
                    return;
                }


            }
        }

        private async void CancelButton_Clicked(object sender, EventArgs e)
        {

            // Cancel hides the side panel and pops, the same exit used after a successful submit.
            LeftPanel.Opacity = 0;
            await Navigation.PopAsync();
        }

        /// <summary>
        /// Removes the stored token and profile rows before calling logout. CreateTable makes sure
        /// each table exists before it is queried.
        /// </summary>
        private async void OnLogoutButtonClicked(object sender, EventArgs e)
        {
            // Only a Yes answer continues; No leaves the user signed in and changes nothing.
            bool answer = await DisplayAlert("Logout", "Do you want to logout?", "Yes", "No");
            if (answer)
            {
                // The local sign-in flag is cleared before the server is asked, so it stays
                // cleared even if the logout request fails.
                App.IsUserLoggedIn = false;
                SQLite.SQLiteConnection database1 = DependencyService.Get<SQLiteInterface>().GetConnection();
                database1.CreateTable<Token>();
                // Only the first Token row, if there is one, is deleted.
                Token token = database1.Table<Token>().FirstOrDefault();
                if (token != null)
                    database1.Delete(token);

                SQLite.SQLiteConnection database2 = DependencyService.Get<SQLiteInterface>().GetConnection();
                database2.CreateTable<UserProfile>();
                // Likewise, only the first UserProfile row is deleted.
                UserProfile profile = database2.Table<UserProfile>().FirstOrDefault();
                if (profile != null)
                {
                    database2.Delete(profile);
                }
                Parameter p = new Parameter();
                p.action_name = "logout";
                p.tokenid = App.token;
                p.access_key_id = main.access_key_id;
                p.timestamp = DateTime.Now.ToString();
                // Signed in the same token, action name, timestamp, access key id order as every
                // other request. The logout request has no input.
                p.signature = Encode.GenerateHash(p.tokenid + p.action_name + p.timestamp + p.access_key_id, main.secretkey + App.token);
                GETWebRequest client = new GETWebRequest();
                try
                {
                    Dictionary<string, object> result = client.sendRequest(p);
                    bool success = false;
                    foreach (KeyValuePair<string, object> entry in result)
                    {
                        if (entry.Key.ToString().Equals("status") && entry.Value.ToString().Contains("success"))
                            success = true;
                    }
                    // The alert only reports the server's answer. The sign-out steps that follow
                    // run in both cases.
                    if (success)
                        await DisplayAlert("Success", "Logout successful!", "OK");
                    else
                        await DisplayAlert("Error", "Logout unsuccessful!", "OK");

                    // The token is cleared and the login page shown whether or not the server
                    // confirmed the logout.
                    App.token = null;

                    // The login page becomes the new root and replaces the navigation stack that
                    // held this page.
                    Application.Current.MainPage = new NavigationPage(new LoginPage())
                    {
                        BarBackgroundColor = main.darkGreyColor,
                        BarTextColor = Color.White
                    };
                    await Navigation.PopToRootAsync();
                }

                catch (Exception ex)
                {
                    string strError = "";
                    ex.GetOriginalException(ref strError);
                    // On an exception the token and main page are left as they were, and only the
                    // alert is shown.
                    await DisplayAlert("Error!", strError + Environment.NewLine + "Please try again!", "OK");
                    return;
                }
            }
        }

        private async void OnProfileButtonClicked(object sender, EventArgs e)
        {
            Parameter p = new Parameter();
            // The profile request sends an empty input. The profile comes back under results and
            // then object.
            p.action_name = "personnel.view_profile";
            p.tokenid = App.token;
            p.access_key_id = main.access_key_id;
            p.timestamp = DateTime.Now.ToString();
            p.signature = Encode.GenerateHash(p.tokenid + p.action_name + p.timestamp + p.access_key_id, main.secretkey + App.token);
            Dictionary<string, object> dic = new Dictionary<string, object>();
            p.input = dic;
            GETWebRequest client = new GETWebRequest();
            try
            {
                Dictionary<string, object> result = client.sendRequest(p);
                // There is no error_msg branch here. If results or object is missing, the indexer
                // throws and the catch shows the error.
                result = JsonConvert.DeserializeObject<Dictionary<string, object>>(result["results"].ToString());
                object user = result["object"];
                var profile = JsonConvert.DeserializeObject<CProfile>(user.ToString());
                HRHelper.printMsg(user.ToString());
                // An empty photourl falls back to a bundled picture chosen by gender, where 1 is
                // male. Otherwise the relative path is prefixed with main.photourl.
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
                    // A stored photo path is prefixed with main.photourl before the Profile page
                    // loads it.
                    profile.photourl = main.photourl + profile.photourl;
                }
                // Empty contact and address fields are shown as "-".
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
                // The three address lines are joined with no separator.
                profile.address = profile.address1 + profile.address2 + profile.address3;
                Profile p2 = new Profile(profile);
                await Navigation.PushAsync(p2);

            }

            catch (Exception ex)
            {
                string strError = "";
                ex.GetOriginalException(ref strError);
                await DisplayAlert("Error!", strError + Environment.NewLine + "Please try again!", "OK");
                return;
            }
        }
        public static string dateFormat = "yyyy-MM-DD'T'HH:MM:s.sss'Z'";
    }
}
