/*
 * Lets the user edit one next-of-kin record and send it to the server. The constructor fills
 * entries and pickers from the record and the two lookup lists. It shows child-only and tertiary
 * education fields based on the relationship type and whole-year age, and sets the grid rows by
 * platform and workflow status. Handlers share state through fields: the IC entry and date picker
 * both refresh the age label, the relationship picker rebuilds the child sections, and the
 * attachment picker keeps one prepared file in streamContentList. Submit validates the inputs,
 * maps picker text back to codes, sends a signed "personnel.update_nok" request, uploads any file
 * as signed multipart form data, then reports the result.
 */
using ExpandableView.Forms.Plugin.Abstractions;
using FreshEssentials;
using Newtonsoft.Json;
using Plugin.Media;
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
    /// Side-menu page whose controls are kept in properties so that event handlers can read them on
    /// submit or replace them when a section is rebuilt. The record being edited and the lookup
    /// lists come only from the constructor.
    /// </summary>
    public class UpdateStaffNextOfKin : SideBarPage
    {
        /// <summary>
        /// Picker items are added in this dictionary's order, and submit turns the chosen text back
        /// into its code by matching the key. So the display text here must stay the same as the
        /// picker items.
        /// </summary>
        private Dictionary<string, int> genderType = new Dictionary<string, int>
        {
            { "Male", 1 },
            { "Female", 2 },
        };

        /// <summary>
        /// Display text to disability code. Submit sends the matched value, and only value 1 makes
        /// it read a disability description.
        /// </summary>
        Dictionary<string, int> childDisable = new Dictionary<string, int>
        {
            { "No", 0 },
            { "Yes", 1 },

        };

        /// <summary>
        /// Display text to tertiary education code. Pickers are filled in this order and start on
        /// the first entry, so its code is sent when the user changes nothing.
        /// </summary>
        Dictionary<string, int> tertEducation = new Dictionary<string, int>
        {
            { "NA", 0 },
            { "Local", 1 },
            { "Overseas", 2 },

        };

        public int mediaCount;

        public static string dateFormat = "dd/MM/yyyy";
        /// <summary>
        /// Request helper used by the profile lookup only. The submit and logout handlers each
        /// create their own local instance.
        /// </summary>
        GETWebRequest gtr = new GETWebRequest();
        /// <summary>
        /// Shared by the profile lookup, which overwrites every field on each call. Submit and
        /// logout build their own local Parameter.
        /// </summary>
        Parameter param = new Parameter();
        /// <summary>
        /// The record being edited. Its fields seed the controls, its nonok and wfid go back in the
        /// update request, and wfstatus decides whether the attachment section and footer exist.
        /// </summary>
        public CNextOfKin c { get; set; }
        public List<CNextOfKin> actualLstnok { get; set; }
        /// <summary>
        /// Lookup entries with description, code and type. The relationship picker shows only
        /// descriptions, so the handlers and submit find the code and type again by matching the
        /// description text.
        /// </summary>
        public List<CRelationship> relationshipLst { get; set; }
        /// <summary>
        /// Marital lookup entries. The picker shows descriptions, and submit recovers marriedcode
        /// by matching the selected description.
        /// </summary>
        public List<CMaritalStatus> maritalStatusLst { get; set; }
        public NOKLabelWId l { get; set; }
        int zyear = DateTime.Now.Year;
        ActivityIndicator indicator { get; set; }
        ActivityIndicator indicator1 { get; set; }
        Entry nokName { get; set; }
        Entry nokICNo { get; set; }
        /// <summary>
        /// Stays null until "Yes" is picked in a disability picker during this page's life. Submit
        /// falls back to the stored description while it is null.
        /// </summary>
        Entry disableDesc { get; set; }
        DatePicker nokDOB { get; set; }
        DatePicker tertEduDate { get; set; }
        Picker relationship { get; set; }
        /// <summary>
        /// Exists only after a CHILDREN relationship has been shown, either at load or through the
        /// relationship handler. Submit reads it only when the chosen relationship is of type
        /// CHILDREN, and each rebuild replaces it with a new picker.
        /// </summary>
        Picker childDisablePicker { get; set; }
        /// <summary>
        /// Created in the constructor and replaced by the relationship handler when an 18 to 25
        /// year old child is chosen. Submit always reads whichever instance is current.
        /// </summary>
        Picker tertEducationPicker { get; set; }
        Label nokageLbl { get; set; }
        Picker maritalStatus { get; set; }
        Picker gender { get; set; }
        AdvancedFrame frameDisableDesc { get; set; }
        /// <summary>
        /// Placeholder for the disability picker and its label. It is cleared and refilled by the
        /// relationship handler.
        /// </summary>
        StackLayout relationChildrenStack { get; set; }
        /// <summary>
        /// Placeholder for the disability description field. It is cleared on every disability
        /// choice and every relationship change.
        /// </summary>
        StackLayout disabilityStack { get; set; }
        /// <summary>
        /// Placeholder for the tertiary education fields. It is filled only for children aged 18 to
        /// 25.
        /// </summary>
        StackLayout tertEducationStack { get; set; }
        Label media1 { get; set; }
        Entry attachmentfield { get; set; }
        MultipartFormDataContent multipartContent { get; set; }
        /// <summary>
        /// Holds the prepared file part for upload. AddAttachment clears it and adds at most one
        /// entry, and submit uploads what it holds after the record update succeeds.
        /// </summary>
        List<StreamContent> streamContentList { get; set; }
        public string disableSelected { get; set; }
        public string tertEduSelected { get; set; }
        public Label childDisableLabel { get; private set; }
        Image bAnnouncement { get; set; }
        Image bProfile { get; set; }
        Image bSearch { get; set; }
        Image bCalendar { get; set; }
        public SideBarPanel sideBar { get; set; }
        public int ageYear { get; set; }

        /// <summary>
        /// The record and both lookup lists are used directly, so null lists make the foreach loops
        /// throw. A stored birth date that Convert.ToDateTime cannot parse also throws before the
        /// page is built.
        /// </summary>
        public UpdateStaffNextOfKin(CNextOfKin nok, NOKLabelWId lbl, List<CRelationship> relation, List<CMaritalStatus> maritalstatus, List<CNextOfKin> cnok)
        : base(PanelSetEnum.psLeftRight)
        {

            Title = main.pageTitle;

            // On iOS the back button of a page pushed over this one is titled "Back".
            if (Device.RuntimePlatform == "iOS")
            {
                NavigationPage.SetBackButtonTitle(this, "Back");
            }

            // The platform bar is hidden because the page draws its own header, with back and menu
            // icons, through HeaderStack in the first grid rows.
            NavigationPage.SetHasNavigationBar(this, false);

            BackgroundColor = Color.White;

            // These assignments must come first, because every picker and the child-section check
            // below read c and the two lists.
            c = nok;
            l = lbl;
            actualLstnok = cnok;
            relationshipLst = relation;
            maritalStatusLst = maritalstatus;

            Image pict1 = new Image
            {
                Aspect = Aspect.AspectFit,
                Source = ImageSource.FromFile("personnelmenutitle4.png"),
            };

            Label profileHeader = new Label
            {
                FontSize = 22,
                Text = "Next of Kin",
                TextColor = Color.Black,
                HeightRequest = 40,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold,
            };

            BoxView b1 = new BoxView
            {
                HeightRequest = 1,
                WidthRequest = 360,
                Color = main.separatorColor,
            };

            Label nameLbl = new Label
            {
                Text = "Name",
                FontSize = 12,
                TextColor = Color.Black,
                Margin = new Thickness(10, 10, 0, 0),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
            };

            // Seeded with the stored name. Submit sends the Text as typed and rejects it when null
            // or empty.
            nokName = new Entry
            {
                Text = c.nokname,
                FontSize = 12,
                TextColor = main.inputTextColor,
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(10, 0, 10, 0)
            };
            // On iOS the entry fills its rounded frame with no inner margin; elsewhere it keeps 10
            // units at each side.
            if (Device.RuntimePlatform == "iOS")
            {
                nokName.Margin = new Thickness(0, 0, 0, 0);
            }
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

            Label genderLbl = new Label
            {
                Text = "Gender",
                FontSize = 12,
                TextColor = Color.Black,
                Margin = new Thickness(10, 0, 0, 0),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
            };

            gender = new Picker
            {
                TextColor = main.inputTextColor,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(10, 0, 10, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };


            // When noksex matches neither code, the picker keeps index -1 and submit reports that
            // no gender was selected.
            foreach (var g in genderType)
            {
                gender.Items.Add(g.Key);
                if (g.Value == c.noksex)
                {
                    // Codes 1 and 2 map to picker positions 0 and 1 only because the dictionary
                    // lists Male then Female in code order. Adding or reordering entries breaks
                    // this preselection.
                    gender.SelectedIndex = g.Value - 1;
                }
            }


            AdvancedFrame sexFrame = new AdvancedFrame
            {
                OutlineColor = main.outlineColor,
                BackgroundColor = main.textBoxColor,
                Corners = RoundedCorners.all,
                CornerRadius = 20,
                Margin = new Thickness(10, 0, 10, 0),
                HeightRequest = 40,
                Content = gender,
                HorizontalOptions = LayoutOptions.FillAndExpand

            };
            // The picker takes the frame's height request of 40. The frame has no width request
            // set here, so the picker's width is still decided by layout.
            gender.WidthRequest = sexFrame.WidthRequest;
            gender.HeightRequest = sexFrame.HeightRequest;


            Label nokicNoLbL = new Label
            {
                Text = "IC No.",
                FontSize = 12,
                TextColor = Color.Black,
                Margin = new Thickness(10, 0, 0, 0),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
            };

            // Seeded with the stored icnew value. Submit checks its digit count and its first six
            // digits against the date picker.
            nokICNo = new Entry
            {
                Text = c.icnew,
                FontSize = 12,
                TextColor = main.inputTextColor,
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(10, 0, 10, 0)
            };
            if (Device.RuntimePlatform == "iOS")
            {
                nokICNo.Margin = new Thickness(0, 0, 0, 0);
            }

            // Typing a full IC number fills the birth date and age from its first six digits.
            nokICNo.TextChanged += NokICNo_TextChanged;

            AdvancedFrame nokicNoFrame = new AdvancedFrame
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

            Label dobLbl = new Label
            {
                Text = "Date of Birth",
                FontSize = 12,
                TextColor = Color.Black,
                Margin = new Thickness(10, 0, 0, 0),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
            };

            // The stored string is parsed with the invariant culture, which reads a slash date
            // month first: "03/05/1990" becomes the fifth of March. Submit sends dates day first
            // with "dd/MM/yyyy".
            nokDOB = new DatePicker
            {
                Format = "MMM d, yyyy",
                TextColor = main.inputTextColor,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Date = Convert.ToDateTime(c.nokdob, System.Globalization.CultureInfo.InvariantCulture),
                Margin = new Thickness(10, 0, 10, 0)
            };
            // Captured once so that the maximum date is fixed for the life of the page.
            DateTime now = DateTime.Now;
            // A birth date cannot be later than today.
            nokDOB.MaximumDate = now.Date;
            // The handler is attached after the initial Date is set, so loading does not raise it.
            // The age label below is therefore computed separately from the stored date.
            nokDOB.DateSelected += NokDOB_DateSelected;

            AdvancedFrame dobFrame = new AdvancedFrame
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

            // The age shown at load counts from the stored birth date to today. Parts that are
            // zero are left out, for example " 20 Year(s) 3 Day(s)".
            CAge age = new CAge(Convert.ToDateTime(c.nokdob, System.Globalization.CultureInfo.InvariantCulture).Date, DateTime.Now.Date);
            // Stored so the relationship handler can decide on the tertiary fields later without
            // parsing the date again.
            ageYear = age.Years;
            // Each part adds its own leading space, so the text begins with a space. A birth date
            // of today has zero years, months and days and gives an empty age label.
            string ageStr = "";

            if (age.Years > 0)
            {
                ageStr = ageStr + " " + age.Years.ToString() + " Year(s)";
            }
            if (age.Months > 0)
            {
                ageStr = ageStr + " " + age.Months.ToString() + " Month(s)";
            }
            if (age.Days > 0)
            {
                ageStr = ageStr + " " + age.Days.ToString() + " Day(s)";
            }

            Label ageLbl = new Label
            {
                Text = "Age",
                FontSize = 12,
                TextColor = Color.Black,
                Margin = new Thickness(10, 0, 0, 0),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
            };

            // Read-only age display, rewritten by both the IC and birth date handlers.
            nokageLbl = new Label
            {
                Text = ageStr,
                TextColor = main.outlineColor,
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(20, 10, 20, 10),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
            };

            Label relationshipLbl = new Label
            {
                Text = "Relationship",
                FontSize = 12,
                TextColor = Color.Black,
                Margin = new Thickness(10, 0, 0, 0),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
            };



            relationship = new Picker
            {
                TextColor = main.inputTextColor,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(10, 0, 10, 0)
            };

            // Counts items as they are added, so it equals each entry's position in
            // relationshipLst and in the picker. If several entries carry the stored code, the
            // last one stays selected.
            int selectedindex = 0;
            foreach (var re in relationshipLst)
            {
                relationship.Items.Add(re.relationship);
                // The stored code selects its description. When no code matches, the picker stays
                // unselected, and submit then reports a missing relationship.
                if (re.relationshipcode == c.relationship)
                {
                    relationship.SelectedIndex = selectedindex;
                }
                selectedindex++;
            }

            // Attached after the preselection, so loading does not run the rebuild. The
            // constructor adds the child fields itself further down.
            relationship.SelectedIndexChanged += RelationshipPicker_SelectedIndexChanged;



            AdvancedFrame relationshipFrame = new AdvancedFrame
            {
                OutlineColor = main.outlineColor,
                BackgroundColor = main.textBoxColor,
                Corners = RoundedCorners.all,
                CornerRadius = 20,
                Margin = new Thickness(10, 0, 10, 0),
                HeightRequest = 40,
                Content = relationship,
            };
            relationship.WidthRequest = relationshipFrame.WidthRequest;
            relationship.HeightRequest = relationshipFrame.HeightRequest;

            Label maritalStatusLbl = new Label
            {
                Text = "Marital Status",
                FontSize = 12,
                TextColor = Color.Black,
                Margin = new Thickness(10, 0, 0, 0),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
            };

            maritalStatus = new Picker
            {
                TextColor = main.inputTextColor,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(10, 0, 10, 0)
            };

            // Same position counting as for relationships. With duplicate marital codes the last
            // match is the one selected.
            int selectedIndex = 0;
            foreach (var ms in maritalStatusLst)
            {
                maritalStatus.Items.Add(ms.description);
                // The stored marital code preselects its description. When none matches, the
                // picker stays unselected, and submit rejects it.
                if (ms.marriedcode == c.marriedcode)
                {
                    maritalStatus.SelectedIndex = selectedIndex;
                }
                selectedIndex++;
            }

            AdvancedFrame maritalFrame = new AdvancedFrame
            {
                OutlineColor = main.outlineColor,
                BackgroundColor = main.textBoxColor,
                Corners = RoundedCorners.all,
                CornerRadius = 20,
                Margin = new Thickness(10, 0, 10, 0),
                HeightRequest = 40,
                Content = maritalStatus,
            };

            maritalStatus.WidthRequest = maritalFrame.WidthRequest;
            maritalStatus.HeightRequest = maritalFrame.HeightRequest;

            Label tertEduDescLabel = new Label
            {
                Text = "Tertiary Education",
                FontSize = 12,
                TextColor = Color.Black,
                Margin = new Thickness(10, 0, 0, 0),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
            };

            tertEducationPicker = new Picker
            {
                TextColor = main.inputTextColor,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(10, 0, 10, 0)
            };

            // Adds "NA", "Local" and "Overseas" in dictionary order. Submit depends on these keys
            // matching the picker text.
            foreach (var ted in tertEducation)
            {
                tertEducationPicker.Items.Add(ted.Key.ToString());

            }
            // "NA" (code 0) is the default tertiary education choice.
            tertEducationPicker.SelectedIndex = 0;
            // Records the text of the default choice, the first key.
            tertEduSelected = tertEducationPicker.Items[tertEducationPicker.SelectedIndex].ToString();

            AdvancedFrame tertEduFrame = new AdvancedFrame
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

            Label tertEduDateLabel = new Label
            {
                Text = "Last Date of Tertiary Education (dd/mm/yyyy)",
                FontSize = 12,
                TextColor = Color.Black,
                Margin = new Thickness(10, 0, 0, 0),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
            };

            // The default last date of tertiary education is 31 December of the current year.
            tertEduDate = new DatePicker
            {
                Format = "MMM d, yyyy",
                TextColor = main.inputTextColor,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Date = DateTime.Parse("31 December" + DateTime.Today.Year.ToString(), System.Globalization.CultureInfo.InvariantCulture),
                Margin = new Thickness(10, 0, 10, 0)
            };

            // Built whether or not it is shown. The constructor adds it only for children aged 18
            // to 25, but submit reads tertEduDate for any child relationship.
            AdvancedFrame tertEduDateFrame = new AdvancedFrame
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

            // Created here, before any tap can reach AddAttachment, which clears and fills this
            // list.
            streamContentList = new List<StreamContent>();

            // Shows the chosen file name after a successful pick, and "No file chosen" again after
            // an oversized one is rejected.
            media1 = new Label
            {
                Text = "No file chosen",
                TextColor = main.outlineColor,
                BackgroundColor = Color.Transparent,
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(20, 10, 20, 10),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };

            // Tapping this icon calls AddAttachment with null sender and arguments, which that
            // method does not read.
            var attachmentImage = new Image
            {
                Aspect = Aspect.AspectFill,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(0, 10, 10, 10),
                Source = ImageSource.FromFile(main.attachmentImage),
                HeightRequest = 20,
                WidthRequest = 20,
            };
            attachmentImage.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    AddAttachment(null, null);
                })
            });

            Button addAttachment = new Button
            {
                TextColor = Color.White,
                Text = "Choose File".ToUpper(),
                FontSize = 12,
                BorderRadius = 15,
                WidthRequest = 150,
                HeightRequest = 40,
                BackgroundColor = main.buttonBgColor,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
            };
            addAttachment.Clicked += AddAttachment;

            // The row holds only the file name label and the icon, so the icon tap is how a file
            // is chosen in this layout.
            StackLayout attachmentLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center,
                Children = {
                            media1,
                            attachmentImage,
                           }
            };

            // Sized to three menu image widths and bound to the validation and update flow in
            // SubmitButton_Clicked.
            Button buttonSubmit = new Button()
            {
                BackgroundColor = main.buttonOrangeColor,
                Text = "Update".ToUpper(),
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.End,
                HeightRequest = main.buttonHeight,
                WidthRequest = 3 * main.menu_image_width,
                Margin = new Thickness(10, 0, 10, 0)
            };

            buttonSubmit.Clicked += SubmitButton_Clicked;




            // Tapping Cancel leaves the page without sending anything.
            Label cancelLabel = new Label
            {
                Text = "Cancel",
                TextColor = main.headerBarColor,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };

            cancelLabel.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    CancelButton_Clicked(null, null);
                })
            });

            // Holds Update and Cancel. It gets a grid row only when wfstatus is not 1.
            StackLayout footerLayout = new StackLayout
            {
                BackgroundColor = Color.White,
                Children = { buttonSubmit, cancelLabel },
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 0, 0),
            };

            LeftSwipeSize = 10;
            TransparentSize = new Thickness(50, 0, 50, 20);

            // Tapping the header's side-menu icon toggles the left panel open or shut.
            GestureRecognizer gestureRecognizerMenu = new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    IsShowLeftPanel = !IsShowLeftPanel;
                }),
            };

            // PageInner header. Its back icon is wired further down to pop this page.
            var headerLayout = new HeaderStack((int)MenuEnum.PageInner);
            headerLayout.hSideMenu.GestureRecognizers.Add(gestureRecognizerMenu);
            headerLayout.headerTitle.Text = "Next Of Kin".ToUpper();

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

            // The three placeholder stacks come last in this order: disability picker,
            // description, tertiary fields. That keeps them under marital status and above the
            // attachment section, whatever order the handlers fill them in.
            StackLayout bodyLayout = new StackLayout
            {
                Children = { nameLbl, nameFrame, genderLbl, sexFrame, nokicNoLbL, nokicNoFrame, dobLbl, dobFrame, ageLbl, nokageLbl, relationshipLbl, relationshipFrame, maritalStatusLbl, maritalFrame, relationChildrenStack, disabilityStack, tertEducationStack }
            };

            // Child-only fields are shown at load when the stored relationship code is of type
            // CHILDREN.
            foreach (var re in relationshipLst)
            {
                // Each matching entry of type CHILDREN adds its own set of child fields, so a code
                // listed twice would add them twice.
                if (re.relationshipcode == c.relationship)
                {
                    if (re.relationshipType == "CHILDREN")
                    {
                        childDisableLabel = new Label
                        {
                            Text = "Child Disabled?",
                            FontSize = 12,
                            TextColor = Color.Black,
                            Margin = new Thickness(10, 0, 0, 0),
                            HorizontalTextAlignment = TextAlignment.Start,
                            VerticalTextAlignment = TextAlignment.Center,
                        };
                        childDisablePicker = new Picker
                        {
                            TextColor = main.inputTextColor,
                            VerticalOptions = LayoutOptions.Center,
                            BackgroundColor = Color.Transparent,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            Margin = new Thickness(10, 0, 10, 0)
                        };
                        int index = 0;
                        foreach (var cd in childDisable)
                        {
                            childDisablePicker.Items.Add(cd.Key.ToString());
                            // The stored disability code preselects "No" (0) or "Yes" (1). Any
                            // other value leaves the picker without a selection.
                            if (cd.Value == c.childdisable)
                            {
                                childDisablePicker.SelectedIndex = index;
                            }
                            index++;
                        }
                        // Attached after the preselection, so a stored "Yes" does not build the
                        // description entry at load. disableDesc therefore stays null, and submit
                        // sends the stored description unless "Yes" is chosen again.
                        childDisablePicker.SelectedIndexChanged += childDisablePicker_SelectedIndexChanged;

                        AdvancedFrame childDisableFrame = new AdvancedFrame
                        {
                            OutlineColor = main.outlineColor,
                            BackgroundColor = main.textBoxColor,
                            Corners = RoundedCorners.all,
                            CornerRadius = 20,
                            Margin = new Thickness(10, 0, 10, 0),
                            HeightRequest = 50,
                            Content = childDisablePicker,
                            VerticalOptions = LayoutOptions.Center,
                            HorizontalOptions = LayoutOptions.FillAndExpand
                        };
                        // The label is kept in the public childDisableLabel property. The
                        // relationship handler builds its own local label instead.
                        relationChildrenStack.Children.Add(childDisableLabel);
                        relationChildrenStack.Children.Add(childDisableFrame);
                        // Tertiary education applies only to children aged 18 to 25 inclusive, by
                        // whole years at page load.
                        if (age.Years >= 18 && age.Years < 26)
                        {
                            // These are the same tertiary picker and date picker created earlier,
                            // so submit reads exactly what is shown here.
                            tertEducationStack.Children.Add(tertEduDescLabel);
                            tertEducationStack.Children.Add(tertEduFrame);
                            tertEducationStack.Children.Add(tertEduDateLabel);
                            tertEducationStack.Children.Add(tertEduDateFrame);
                        }
                    }
                }
            }

            // Three rows: a heading, the file name and icon row, and a note on the size limit. The
            // limit itself is enforced in AddAttachment from main.attachmentFileSize.
            StackLayout attachmentLayout1 = new StackLayout
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                Children = {
                            new Label{Margin = new Thickness(10, 0, 0, 0),FontSize =  12, Text = "Attachment", TextColor = Color.Black,},
                            attachmentLayout,
                            new Label{Margin = new Thickness(10, 0, 0, 0),FontSize  = 12, Text = "**Maximum image file size is 5MB.", TextColor = Color.Black,FontAttributes = FontAttributes.Italic, HorizontalTextAlignment = TextAlignment.Center}
                }
            };

            // A workflow status of 1 hides the attachment section and, through the grid rows
            // below, the Update/Cancel footer.
            if (c.wfstatus != 1)
            {

                // Appended after the placeholder stacks, so the attachment section is always the
                // last part of the scrolling body.
                bodyLayout.Children.Add(attachmentLayout1);
            }

            // Only the body scrolls. Header, footer buttons and bottom bar sit in fixed grid rows.
            var contentLayout = new ScrollView
            {
                Content = bodyLayout
            };


            // Bottom bar. On iOS it gets 30 units of bottom padding.
            var footLayout = new FooterStack();
            if (Device.RuntimePlatform == "iOS")
            {
                footLayout.Padding = new Thickness(0, 0, 0, 30);
            }

            // One column. The rows defined next depend on platform and on wfstatus, and the child
            // placement further down must use the same indexes.
            Grid mGrid = new Grid()
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };



            // iOS adds a top bar row first, so every later row index is shifted by one compared
            // with other platforms.
            if (Device.RuntimePlatform == "iOS")
            {
                // Absolute height top bar, added only on iOS.
                mGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(main.TopBarHeight, GridUnitType.Absolute) });
            }

            // Absolute height row for the page header.
            mGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(main.headerfooterBarHeight, GridUnitType.Absolute) });

            // With the footer present, content and footer share the space 4.5 : 0.8. Otherwise the
            // content takes all of it.
            if (c.wfstatus != 1)
            {
                mGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(4.5, GridUnitType.Star) });
                mGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0.8, GridUnitType.Star) });
            }
            else
            {
                // Without the footer buttons the content row takes all star space.
                mGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            }

            if (Device.RuntimePlatform == "iOS")
            {
                // iOS uses main.FooterHeight for the bottom bar; other platforms use a fixed 40.
                mGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(main.FooterHeight, GridUnitType.Absolute) });
            }
            else
            {
                mGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(40, GridUnitType.Absolute) });
            }

            // These row indexes must match the rows added above for the same platform and workflow
            // status.
            if (Device.RuntimePlatform == "iOS")
            {
                mGrid.Children.Add(new TopBarStack(), 0, 0);
                mGrid.Children.Add(headerLayout, 0, 1);
                mGrid.Children.Add(contentLayout, 0, 2);
                if (c.wfstatus != 1)
                {
                    mGrid.Children.Add(footerLayout, 0, 3);
                    mGrid.Children.Add(footLayout, 0, 4);
                }
                else
                {
                    mGrid.Children.Add(footLayout, 0, 3);
                }
            }
            else
            {
                // On Android with wfstatus 0: row 0 header, row 1 content at 4.5 star, row 2
                // Update/Cancel at 0.8 star, row 3 bottom bar. With wfstatus 1 the bottom bar
                // moves up to row 2.
                mGrid.Children.Add(headerLayout, 0, 0);
                mGrid.Children.Add(contentLayout, 0, 1);
                if (c.wfstatus != 1)
                {
                    mGrid.Children.Add(footerLayout, 0, 2);
                    mGrid.Children.Add(footLayout, 0, 3);
                }
                else
                {
                    mGrid.Children.Add(footLayout, 0, 2);
                }
            }
            // Side menu
            sideBar = new SideBarPanel(main.headerfooterBarHeight);

            // Tapping the side panel's header closes the panel.
            GestureRecognizer gestureRecognizerSide = new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    ClosePanel();
                }),
            };
            sideBar.headerMenu.GestureRecognizers.Add(gestureRecognizerSide);
            sideBar.BackgroundColor = main.sideMenuBgColor;
            // The panel starts fully transparent. OnAppearing sets it to 1 once the page shows.
            LeftPanel.Opacity = 0;
            SpeedAnimatePanel = 200;
            LeftPanel.Content = sideBar;

            headerLayout.hBackMenu.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    // The side panel is hidden before leaving the page and shown again in
                    // OnAppearing.
                    LeftPanel.Opacity = 0;
                    await Navigation.PopAsync();
                })
            });

            // The whole grid goes into the base page's content area, beside the side panel.
            ContentLayout.Children.Add(mGrid);
        }

        /// <summary>
        /// Runs each time this page becomes visible, including on return from a page pushed over
        /// it. It restores the panel opacity that the back, cancel and submit paths set to 0.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            LeftPanel.Opacity = 1;
        }

        /// <summary>
        /// Runs on every keystroke and does nothing until the text, without dashes, is exactly 12
        /// characters. Non-digit characters in the first six make Convert.ToInt32 throw, and the
        /// catch only prints the message.
        /// </summary>
        private void NokICNo_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // The text can be null before anything is typed, so the length check is guarded.
                if (nokICNo.Text != null)
                {
                    string icNo = nokICNo.Text;
                    // Only dashes are stripped before the length check. The date digits below are
                    // read from the first six characters of the text as typed.
                    if (icNo.Replace("-", "").Length == 12)
                    {
                        bool isDateSet = false;
                        // The first two characters as typed give the year. A dash within them
                        // leads to the parse exception that is caught below.
                        int year = Convert.ToInt32(icNo.Substring(0, 2));
                        // Two-digit year pivot. A value above the current year's last two digits
                        // is taken as 19xx, anything else as 20xx. For example, in 2024 "85"
                        // becomes 1985 and "10" becomes 2010.
                        if (year > DateTime.Now.Year % 100)
                        {
                            year = 1900 + year;
                        }
                        else
                        {
                            year = 2000 + year;
                        }
                        // Characters 3–4 give the month and 5–6 the day; an IC starting 900305
                        // yields year 90, month 3, day 5.
                        int month = Convert.ToInt32(icNo.Substring(2, 2));
                        int day = Convert.ToInt32(icNo.Substring(4, 2));

                        // Month must be 1..12 and day 1..31. The day is not checked against the
                        // month, so a value such as 31 April throws in the DateTime constructor
                        // and the catch below leaves the birth date unchanged.
                        if (month > 0 && month < 13)
                        {
                            isDateSet = true;
                            if (day > 0 && day < 32)
                            {
                                isDateSet = true;
                            }
                            else
                            {
                                isDateSet = false;
                            }
                        }
                        else
                        {
                            isDateSet = false;
                        }

                        if (isDateSet)
                        {
                            // Reached only with month 1–12 and day 1–31. An impossible pair such
                            // as day 31 in a 30-day month throws here.
                            DateTime dt = new DateTime(year, month, day);
                            // Setting the date raises DateSelected as well, so the age label and
                            // ageYear are also refreshed there.
                            this.nokDOB.Date = dt;
                            CAge age = new CAge(nokDOB.Date, DateTime.Now);
                            string ageStr = "";

                            if (age.Years > 0)
                            {
                                ageStr = ageStr + " " + age.Years.ToString() + " Year(s)";
                            }
                            if (age.Months > 0)
                            {
                                ageStr = ageStr + " " + age.Months.ToString() + " Month(s)";
                            }
                            if (age.Days > 0)
                            {
                                ageStr = ageStr + " " + age.Days.ToString() + " Day(s)";
                            }

                            // Overwrites the label with the text built here, the same text that
                            // the DateSelected handler builds.
                            nokageLbl.Text = ageStr;
                        }

                    }
                }
            }
            catch (Exception exception)
            {
                // Errors are printed only. The entry keeps its text and the date picker keeps its
                // last date.
                string error = "";
                exception.GetOriginalException(ref error);
                HRHelper.printMsg(error);
            }
        }

        /// <summary>
        /// Loads the signed-in user's profile with "personnel.view_profile" and no input. It fills
        /// blank fields for display and pushes a Profile page built from the result.
        /// </summary>
        async void OnProfileButtonClicked(object sender, EventArgs e)
        {
            param.action_name = "personnel.view_profile";
            param.tokenid = App.token;
            param.access_key_id = main.access_key_id;
            // The timestamp is the current culture's default date-time text. The same string goes
            // into the signature, so both carry identical values.
            param.timestamp = DateTime.Now.ToString();
            // The request is signed with the hash of token + action + timestamp + access key,
            // keyed with the secret key + token.
            param.signature = Encode.GenerateHash(param.tokenid + param.action_name + param.timestamp + param.access_key_id, main.secretkey + App.token);
            param.input = new Dictionary<string, object>();
            try
            {

                // The reply is a dictionary whose "results" entry holds JSON with the profile
                // under "object". A missing key throws and ends in the error alert below.
                var result = gtr.sendRequest(param);

                var results = result["results"];
                var dict = JsonConvert.DeserializeObject<Dictionary<string, object>>(results.ToString());
                var data = dict["object"];

                // Deserialized again from the "object" JSON text into CProfile.
                var profile = JsonConvert.DeserializeObject<CProfile>(data.ToString());

                HRHelper.printMsg(data.ToString());

                // With no photo, a default picture is chosen by gender. Any gender code other than
                // 1 is treated as Female.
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
                    // A stored photo name is relative and is prefixed with the base photo URL.
                    profile.photourl = main.photourl + profile.photourl;
                }

                // Empty contact fields are shown as "-".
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

                // Address lines are joined with no separator.
                profile.address = profile.address1 + profile.address2 + profile.address3;
                // The page is built from the adjusted profile, with the default photo names, the
                // "-" placeholders and the joined address.
                Profile p = new Profile(profile);
                await Navigation.PushAsync(p);
            }
            catch (Exception exception)
            {
                // Any failure, whether network, missing key or JSON, shows the error text and
                // stays on this page.
                string error = "";
                exception.GetOriginalException(ref error);
                await DisplayAlert("Error!", error + Environment.NewLine + "Please try again!", "OK");
                return;
            }
        }

        /// <summary>
        /// Runs on every user change of relationship. It also clears the disability description,
        /// although disableDesc still refers to the last entry built. A non-child choice leaves all
        /// three sections empty.
        /// </summary>
        private async void RelationshipPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Both dynamic sections are rebuilt from scratch on each relationship change, so the
            // old pickers are dropped along with any values entered in them.
            relationChildrenStack.Children.Clear();
            tertEducationStack.Children.Clear();
            disabilityStack.Children.Clear();
            foreach (var re in relationshipLst)
            {
                // The match is by display text because the picker holds only descriptions.
                // Duplicate descriptions would match more than one entry.
                if (re.relationship == relationship.Items[relationship.SelectedIndex] && re.relationshipType == "CHILDREN")
                {
                    // A local label, unlike the constructor, which stores it in childDisableLabel.
                    Label childDisableLabel = new Label
                    {
                        Text = "Child Disabled?",
                        FontSize = 12,
                        TextColor = Color.Black,
                        Margin = new Thickness(10, 0, 0, 0),
                        HorizontalTextAlignment = TextAlignment.Start,
                        VerticalTextAlignment = TextAlignment.Center,
                    };
                    // The new picker replaces the field and has no preselection. The stored
                    // disability code is not applied here, so it stays at -1 until the user picks.
                    childDisablePicker = new Picker
                    {
                        TextColor = main.inputTextColor,
                        VerticalOptions = LayoutOptions.Center,
                        BackgroundColor = Color.Transparent,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Margin = new Thickness(10, 0, 10, 0)
                    };

                    // Adds "No" then "Yes". The disability handler relies on "No" being index 0.
                    foreach (var cd in childDisable.Keys)
                    {
                        childDisablePicker.Items.Add(cd);
                    }

                    // Picking "Yes" builds the description entry under this picker.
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
                    // ageYear is the whole-year age of the stored birth date, or of the one
                    // picked since in NokDOB_DateSelected.
                    if (ageYear >= 18 && ageYear < 26)
                    {
                        // The rebuilt labels use font size 16 where the constructor uses 12.
                        Label tertEduDescLabel = new Label
                        {
                            Text = "Tertiary Education",
                            FontSize = 16,
                            TextColor = Color.Black,
                            Margin = new Thickness(10, 0, 0, 0),
                            HorizontalTextAlignment = TextAlignment.Start,
                            VerticalTextAlignment = TextAlignment.Center,
                        };

                        // Replaces the field only inside this age range. Otherwise the hidden
                        // constructor picker stays current and submit reads its value.
                        tertEducationPicker = new Picker
                        {
                            TextColor = main.inputTextColor,
                            VerticalOptions = LayoutOptions.Center,
                            BackgroundColor = Color.Transparent,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            Margin = new Thickness(10, 5, 10, 5)
                        };

                        foreach (var ted in tertEducation)
                        {
                            tertEducationPicker.Items.Add(ted.Key.ToString());

                        }
                        // Like the constructor, it starts on the first key, so "NA" with code 0 is
                        // sent unless changed.
                        tertEducationPicker.SelectedIndex = 0;
                        tertEduSelected = tertEducationPicker.Items[tertEducationPicker.SelectedIndex].ToString();

                        AdvancedFrame tertEduFrame = new AdvancedFrame
                        {
                            OutlineColor = main.outlineColor,
                            BackgroundColor = main.textBoxColor,
                            Corners = RoundedCorners.all,
                            CornerRadius = 20,
                            Margin = new Thickness(10, 0, 10, 0),
                            HeightRequest = 50,
                            Content = tertEducationPicker,
                            VerticalOptions = LayoutOptions.Center,
                            HorizontalOptions = LayoutOptions.FillAndExpand
                        };

                        Label tertEduDateLabel = new Label
                        {
                            Text = "Last Date of Tertiary Education (dd/mm/yyyy)",
                            FontSize = 16,
                            TextColor = Color.Black,
                            Margin = new Thickness(10, 0, 0, 0),
                            HorizontalTextAlignment = TextAlignment.Start,
                            VerticalTextAlignment = TextAlignment.Center,
                        };

                        // Replaces tertEduDate as well, resetting any date picked before.
                        tertEduDate = new DatePicker
                        {
                            Format = "MMM d, yyyy",
                            TextColor = main.inputTextColor,
                            BackgroundColor = Color.Transparent,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            Date = DateTime.Parse("31 December" + DateTime.Today.Year.ToString(), System.Globalization.CultureInfo.InvariantCulture),
                            Margin = new Thickness(10, 5, 10, 5)
                        };

                        AdvancedFrame tertEduDateFrame = new AdvancedFrame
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
                        // Tertiary controls go to their own stack, which sits below the disability
                        // stacks in the body, so the order of these Add calls does not change what
                        // the user sees.
                        tertEducationStack.Children.Add(tertEduDescLabel);
                        tertEducationStack.Children.Add(tertEduFrame);
                        tertEducationStack.Children.Add(tertEduDateLabel);
                        tertEducationStack.Children.Add(tertEduDateFrame);
                    }

                    // Added after the tertiary block, but shown above it because
                    // relationChildrenStack comes first in the body.
                    relationChildrenStack.Children.Add(childDisableLabel);
                    relationChildrenStack.Children.Add(childDisableFrame);
                }
            }


        }

        /// <summary>
        /// Reads the field childDisablePicker, which always refers to the latest picker because
        /// each rebuild replaces it. Every change rebuilds the description section from empty.
        /// </summary>
        private async void childDisablePicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            disabilityStack.Children.Clear();
            // Index 0 is "No" in childDisable, so the description field appears only when "Yes" is
            // chosen. It is cleared whenever the choice changes.
            if (childDisablePicker.SelectedIndex != 0)
            {
                Label disableLabel = new Label
                {
                    Text = "Disability Description",
                    FontSize = 12,
                    TextColor = Color.Black,
                    Margin = new Thickness(10, 0, 0, 0),
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Center,
                };

                // A new entry on every "Yes" choice, so text typed earlier is dropped. Submit
                // reads this field's Text.
                disableDesc = new Entry
                {
                    FontSize = 12,
                    TextColor = main.inputTextColor,
                    BackgroundColor = Color.Transparent,
                    Margin = new Thickness(10, 0, 10, 0)
                };

                if (Device.RuntimePlatform == "iOS")
                {
                    disableDesc.Margin = new Thickness(0, 0, 0, 0);
                }

                AdvancedFrame disableDescFrame = new AdvancedFrame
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
                // Kept so the current description frame can be reached outside this handler.
                frameDisableDesc = disableDescFrame;
                disabilityStack.Children.Add(disableLabel);
                disabilityStack.Children.Add(frameDisableDesc);
            }
        }

        /// <summary>
        /// Lets the user pick one photo from the device library. It checks the size and, if
        /// accepted, stores a multipart file part for submit to upload. Both the icon tap and the
        /// button call it.
        /// </summary>
        private async void AddAttachment(object sender, EventArgs e)
        {
            // mediaCount only records that a pick was attempted. It is set to 1 on the first call
            // and never reset here.
            if (mediaCount == 0)
            {
                mediaCount = 1;
            }

            // Without photo picking support, nothing changes and any earlier attachment stays in
            // the list.
            if (!CrossMedia.Current.IsPickPhotoSupported)
            {
                await DisplayAlert("Photos Not Supported", "Permission not granted to photos.", "OK");
                return;
            }
            // Shows the platform photo picker through the media plugin; the call waits until the
            // user chooses or cancels.
            var file = await CrossMedia.Current.PickPhotoAsync();
            if (file == null)
                return;

            // A cancelled pick returns null and leaves any earlier attachment in place.
            string filePath = file.Path.ToString();
            using Stream stream = file.GetStream();
            // The stream's Length is the file size in bytes that is compared with the limit below.
            HRHelper.printMsg("File Size   >>>>>>>>>>>>>>>> " + stream.Length.ToString());

            // Clearing the list first keeps at most one attachment. A rejected or new pick
            // discards the previous one.
            streamContentList.Clear();
            // The limit is in bytes. Integer division gives whole MB in the message, for example
            // 5242880 becomes 5.
            if (stream.Length > main.attachmentFileSize)
            {
                // The oversized file is released and the label reset. Since the list was already
                // cleared, nothing will be uploaded.
                file.Dispose();
                media1.Text = "No file chosen";
                await DisplayAlert("Error!", "Attachment must not exceed " + ((main.attachmentFileSize) / 1024 / 1024).ToString() + " MB in size." + Environment.NewLine + main.try_again, "OK");
                return;
            }

            // A fresh stream is taken from the file for the upload. The MIME type is "image/"
            // followed by the extension without its dot.
            streamContentList.Add(GETMultipartWebRequest.CreateFileContent(file.GetStream(), Path.GetFileName(filePath), "image/" + Path.GetExtension(filePath).TrimStart('.')));
            file.Dispose();
            // The label shows only the file name, for example "photo.jpg" from a full path ending
            // in that name.
            media1.Text = Path.GetFileName(filePath);
        }

        /// <summary>
        /// Raised by a user pick and by the IC handler setting Date. The age counts from the picked
        /// date to the current moment, so the label can differ from the load-time text, which used
        /// today's date.
        /// </summary>
        private void NokDOB_DateSelected(object sender, DateChangedEventArgs e)
        {
            CAge age = new CAge(nokDOB.Date, DateTime.Now);
            string ageStr = "";

            if (age.Years > 0)
            {
                ageStr = ageStr + " " + age.Years.ToString() + " Year(s)";
            }
            if (age.Months > 0)
            {
                ageStr = ageStr + " " + age.Months.ToString() + " Month(s)";
            }
            if (age.Days > 0)
            {
                ageStr = ageStr + " " + age.Days.ToString() + " Day(s)";
            }
            // Keeps the whole-year age for RelationshipPicker_SelectedIndexChanged to decide on
            // the tertiary education fields.
            ageYear = age.Years;
            nokageLbl.Text = ageStr;
        }

        /// <summary>
        /// Runs only after the user confirms. It gathers all validation errors into one alert; with
        /// none, it builds codes from the pickers, sends the update, uploads any attachment linked
        /// by the returned workflow id, and shows one of several outcome alerts.
        /// </summary>
        private async void SubmitButton_Clicked(object sender, EventArgs e)
        {
            // Choosing "No" returns without validating or sending.
            if (await DisplayAlert("Information", "Are you sure?", "Yes", "No"))
            {
                // The birth date is sent day first with the invariant culture, for example the
                // fifth of March 1990 as "05/03/1990".
                var picDate = nokDOB.Date.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                var icNoIC = nokICNo.Text;
                bool isDuplicatedIC = false;
                // Every failed check adds one line, so the user sees all problems at once.
                List<string> errorList = new List<string>();
                try
                {
                    // Index -1 means no relationship is selected, which happens when the stored
                    // code matched no list entry.
                    if (relationship.SelectedIndex < 0)
                    {
                        errorList.Add(" - No Relationship selected.");
                    }
                    // Both an empty and a null name are rejected with the same message.
                    if (nokName.Text == "")
                    {
                        errorList.Add(" - No Name specified.");
                    }
                    if (nokName.Text == null)
                    {
                        errorList.Add(" - No Name specified.");
                    }
                    // A null IC is reported with the same text as a wrong length.
                    if (icNoIC == null)
                    {
                        errorList.Add(" - No IC No. specified.");
                    }
                    else
                    {
                        // Both dashes and spaces are ignored when the 12-digit length is counted.
                        // A wrong length is reported with the same message as a missing IC.
                        if (icNoIC.Replace("-", "").Replace(" ", "").Length != 12)
                        {
                            errorList.Add(" - No IC No. specified.");
                        }
                        else
                        {
                            // The IC's first six digits after removing dashes and spaces, which
                            // must match the birth date picker.
                            string getDate = icNoIC.Replace("-", "").Replace(" ", "").Substring(0, 6);
                            // The first six IC digits must equal the picked birth date as yyMMdd.
                            // For example, a date of 5 Mar 1990 needs the IC to start with
                            // "900305".
                            if (getDate != nokDOB.Date.ToString("yyMMdd", System.Globalization.CultureInfo.InvariantCulture))
                            {
                                errorList.Add(" - The Date of Birth specified is not same with IC No. specified.");
                            }
                        }
                    }

                    // Gender is -1 when the stored noksex matched neither code and the user did
                    // not choose one.
                    if (gender.SelectedIndex == -1)
                    {
                        errorList.Add("No Gender selected.");
                    }
                    if (maritalStatus.SelectedIndex < 0)
                    {
                        errorList.Add("No Marital Status selected.");
                    }


                    if (isDuplicatedIC)
                    {
                        errorList.Add(" - Same IC No. found in your Next of Kin list.");
                    }
                }
                catch (Exception errC)
                {
                    errC.ToString();
                }

                // The lines are joined with new lines and followed by "Please try again.", for
                // example " - No Name specified." then "No Gender selected." The page stays open
                // for correction.
                if (errorList.Count >= 1)
                {
                    string error = "";
                    foreach (string err in errorList)
                    {
                        error = error + err + Environment.NewLine;
                    }
                    await DisplayAlert("Invalid input(s).", error + "Please try again.", "OK");
                    return;
                }
                else
                {
                    // The lookups below run only after validation, so the relationship, gender and
                    // marital pickers all have a selection here.
                    var entryRelationship = relationship.Items[relationship.SelectedIndex];
                    // Empty when no entry has the selected description. With duplicate
                    // descriptions the last match supplies the code.
                    var relationCode = "";
                    // These defaults are what a non-child relationship sends: disability 0, empty
                    // description, tertiary 0 and an empty date.
                    int childDisableSelectedItem = 0;
                    string childDesc = "";
                    int tertSelectedItem = 0;
                    string tertDate = "";
                    // Finds the relationship code and, for CHILDREN types, reads the disability
                    // and tertiary controls created by the constructor or the relationship
                    // handler.
                    foreach (var re in relationshipLst)
                    {
                        if (re.relationship == entryRelationship)
                        {
                            relationCode = re.relationshipcode;
                            if (re.relationshipType == "CHILDREN")
                            {
                                foreach (var cd in childDisable)
                                {
                                    // The guard skips the lookup when nothing is selected, leaving
                                    // the code at 0 ("No").
                                    if (childDisablePicker.SelectedIndex >= 0 && cd.Key == childDisablePicker.Items[childDisablePicker.SelectedIndex])
                                    {
                                        childDisableSelectedItem = cd.Value;
                                    }
                                }
                                // Value 1 is "Yes". disableDesc exists only after that choice is
                                // made here; a stored "Yes" left as it is keeps its stored
                                // description.
                                if (childDisableSelectedItem == 1)
                                {
                                    // Sent only with "Yes". A "No" sends an empty description,
                                    // even if one is stored.
                                    childDesc = disableDesc != null ? disableDesc.Text : c.disabilityDesc;
                                }
                                foreach (var te in tertEducation)
                                {
                                    // The tertiary code and date are sent for every child
                                    // relationship. When the education fields were never shown,
                                    // the picker still sits on "NA" (0) from construction.
                                    if (te.Key == tertEducationPicker.Items[tertEducationPicker.SelectedIndex])
                                    {
                                        tertSelectedItem = te.Value;
                                    }
                                }
                                // For any child relationship the date is sent day first, for
                                // example 31 December as "31/12/" plus the year shown.
                                tertDate = tertEduDate.Date.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                            }
                        }
                    }


                    // Safe to index because validation already required a gender; the key match
                    // gives 1 for Male and 2 for Female.
                    int genderSelectedItem = 0;
                    foreach (var g in genderType)
                    {
                        if (g.Key == gender.Items[gender.SelectedIndex])
                        {
                            genderSelectedItem = g.Value;
                        }
                    }

                    // The marital code is recovered by matching the description shown in the
                    // picker against the list.
                    var maritalDesc = maritalStatus.Items[maritalStatus.SelectedIndex];
                    var maritalCode = "";
                    foreach (var m in maritalStatusLst)
                    {
                        if (m.description == maritalDesc)
                        {
                            maritalCode = m.marriedcode;
                        }
                    }

                    // A new local Parameter, separate from the field used by the profile lookup.
                    Parameter param = new Parameter();
                    param.action_name = "personnel.update_nok";
                    param.tokenid = App.token;
                    param.access_key_id = main.access_key_id;
                    param.timestamp = DateTime.Now.ToString();
                    param.signature = Encode.GenerateHash(param.tokenid + param.action_name + param.timestamp + param.access_key_id, main.secretkey + App.token);
                    // Every value is sent as text. Numeric codes are converted with ToString, and
                    // nokno and wfid come from the loaded record.
                    param.input = new Dictionary<string, object>()
                {
                        {"nokno", c.nonok.ToString()},
                       {"wfid", c.wfid.ToString()},
                       {"name", nokName.Text},
                       {"icno", nokICNo.Text},
                       {"relationshipcode", relationCode},
                       {"dob", picDate},
                       {"gender", genderSelectedItem.ToString()},
                       {"maritalstatuscode", maritalCode},
                       {"childdisablecode", childDisableSelectedItem.ToString()},
                       {"disabilitydesc", childDesc},
                       {"tertiaryeducode", tertSelectedItem.ToString()},
                       {"tertiaryedudate", tertDate},

                    };

                    // A new request helper for this submit, separate from the gtr field.
                    var gtr = new GETWebRequest();
                    try
                    {
                        // Sent before any upload. If the attachment step fails later, this update
                        // is not rolled back.
                        var result = gtr.sendRequest(param);
                        HRHelper.printMsg(result.ToString());
                        object resultData = "";
                        // The server puts the payload under "results" on success, parsed as a JSON
                        // object below, and its message under "error_msg" otherwise, shown by the
                        // catch.
                        if (result.TryGetValue("results", out resultData))
                        {
                            resultData = result["results"];
                        }
                        else
                        {
                            // A reply with neither "results" nor "error_msg" throws
                            // KeyNotFoundException, which the outer catch reports as well.
                            throw new Exception(result["error_msg"].ToString());
                        }
                        HRHelper.printMsg(resultData.ToString());
                        // The parsed payload is read for wfid, reply and errormsg, and for
                        // error_msg in the last branch.
                        var resultDict = JsonConvert.DeserializeObject<Dictionary<string, object>>(resultData.ToString());
                        // Both flags stay false unless a success status is found at the top level
                        // of the reply.
                        bool isUpdateDone = false;
                        bool isAttachmentAccepted = false;

                        string wfID = "";
                        string mFileLogID = "";
                        string errormsg = "";
                        // Only a top-level "status" containing "success" leads on to the payload
                        // fields and the upload.
                        foreach (KeyValuePair<string, object> pair in result)
                        {
                            if (pair.Key.ToString().Equals("status") && pair.Value.ToString().Contains("success"))
                            {
                                foreach (KeyValuePair<string, object> res in resultDict)
                                {
                                    if (res.Key.ToString() == "wfid")
                                    {
                                        // Values arrive as JSON-encoded strings, so they are
                                        // deserialized once more to drop the quotes.
                                        wfID = JsonConvert.DeserializeObject<string>(res.Value.ToString()).ToString();

                                    }
                                    if (res.Key.ToString() == "reply")
                                    {
                                        // The "reply" value is read as a JSON string and converted
                                        // to a number just below, for example "\"12\"" gives 12.
                                        mFileLogID = JsonConvert.DeserializeObject<string>(res.Value.ToString()).ToString();
                                    }
                                    if (res.Key.ToString() == "errormsg")
                                    {
                                        // Kept for the remark alerts that follow a negative reply
                                        // or a rejected attachment.
                                        errormsg = res.Value.ToString();

                                    }
                                }

                                // A "reply" of zero or more means the update was logged, which
                                // allows the attachment upload. A negative value falls through to
                                // the remark branch further down.
                                if (Convert.ToInt32(mFileLogID) > -1)
                                {
                                    // The boundary is unique per request, for example
                                    // "----8dbf3c2a1e4b7f0" from the tick count in hex.
                                    string boundary = "----" + DateTime.Now.Ticks.ToString("x");

                                    // With no prepared file, the update counts as done straight
                                    // away, and the "no file" alert is shown later.
                                    if (streamContentList != null && streamContentList.Count > 0)
                                    {
                                        // AddAttachment keeps one entry at most, so this loop
                                        // normally sends a single upload.
                                        foreach (var streamContent in streamContentList)
                                        {
                                            // A new multipart body per file, using the boundary
                                            // made above.
                                            multipartContent = new MultipartFormDataContent(boundary);

                                            // The default header is replaced so that the boundary
                                            // is written unquoted in the Content-Type.
                                            multipartContent.Headers.Remove("Content-Type");
                                            multipartContent.Headers.TryAddWithoutValidation("Content-Type", "multipart/form-data; boundary=" + boundary);

                                            // The file part goes in first, ahead of the signed
                                            // form fields.
                                            multipartContent.Add(streamContent);
                                            if (multipartContent != null)
                                            {
                                                // Multipart uploads have their own request helper;
                                                // the JSON update used GETWebRequest.
                                                GETMultipartWebRequest gmtr = new GETMultipartWebRequest();
                                                var action = "personnel.submit_nok_attachment";
                                                // One timestamp string feeds both the timestamp
                                                // field and the signature, so the two match.
                                                var timeStamp = DateTime.Now.ToString();
                                                var f1 = new StringContent(action);
                                                // Each form field drops its default text
                                                // Content-Type and carries only a plain form-data
                                                // disposition naming the field.
                                                f1.Headers.Remove("Content-Type");
                                                f1.Headers.Remove("Content-Disposition");
                                                f1.Headers.TryAddWithoutValidation("Content-Disposition", "form-data; name=\"action_name\"");
                                                var f2 = new StringContent(App.token);
                                                f2.Headers.Remove("Content-Type");
                                                f2.Headers.Remove("Content-Disposition");
                                                f2.Headers.TryAddWithoutValidation("Content-Disposition", "form-data; name=\"tokenid\"");
                                                var f3 = new StringContent(main.access_key_id);
                                                f3.Headers.Remove("Content-Type");
                                                f3.Headers.Remove("Content-Disposition");
                                                f3.Headers.TryAddWithoutValidation("Content-Disposition", "form-data; name=\"access_key_id\"");
                                                var f4 = new StringContent(timeStamp);
                                                f4.Headers.Remove("Content-Type");
                                                f4.Headers.Remove("Content-Disposition");
                                                f4.Headers.TryAddWithoutValidation("Content-Disposition", "form-data; name=\"timestamp\"");
                                                // The upload is signed the same way as the JSON
                                                // calls: the hash of token + action + timestamp +
                                                // access key, keyed with the secret key + token.
                                                var f5 = new StringContent(Encode.GenerateHash(App.token + action + timeStamp + main.access_key_id, main.secretkey + App.token));
                                                f5.Headers.Remove("Content-Type");
                                                f5.Headers.Remove("Content-Disposition");
                                                f5.Headers.TryAddWithoutValidation("Content-Disposition", "form-data; name=\"signature\"");
                                                // The workflow id returned by the update links the
                                                // attachment to the submitted record.
                                                var f6 = new StringContent(wfID);
                                                f6.Headers.Remove("Content-Type");
                                                f6.Headers.Remove("Content-Disposition");
                                                f6.Headers.TryAddWithoutValidation("Content-Disposition", "form-data; name=\"wfid\"");
                                                // The six form fields follow the file part, in the
                                                // same order as the signed JSON parameters, with
                                                // wfid last.
                                                multipartContent.Add(f1, "action_name");
                                                multipartContent.Add(f2, "tokenid");
                                                multipartContent.Add(f3, "access_key_id");
                                                multipartContent.Add(f4, "timestamp");
                                                multipartContent.Add(f5, "signature");
                                                multipartContent.Add(f6, "wfid");

                                                // Becomes 1 only when the upload call throws, which
                                                // stops the flow with the alert below.
                                                int ret = 0;
                                                Exception uploadException = null;

                                                try
                                                {
                                                    // The reply is read only for a top-level success
                                                    // status or a "security-error" key.
                                                    var result1 = gmtr.sendRequest(multipartContent);

                                                    foreach (KeyValuePair<string, object> pair1 in result1)
                                                    {
                                                        if (pair1.Key.ToString().Equals("status") && pair1.Value.ToString().Contains("success"))
                                                        {
                                                            isUpdateDone = true;
                                                            isAttachmentAccepted = true;
                                                        }
                                                        // A "security-error" marks the upload as attempted
                                                        // but not accepted, and keeps the server message for
                                                        // the remark shown later.
                                                        if (pair1.Key.ToString() == "security-error")
                                                        {
                                                            isUpdateDone = true;
                                                            isAttachmentAccepted = false;
                                                            errormsg = pair1.Value.ToString();
                                                        }
                                                    }
                                                }
                                                catch (Exception e1)
                                                {
                                                    uploadException = e1;
                                                    ret = 1;
                                                }
                                                // An exception during upload stops the flow with an
                                                // alert and does not pop the page. The record update
                                                // itself has already been sent by this point.
                                                if (ret == 1)
                                                {
                                                    string error1 = "";
                                                    uploadException.GetOriginalException(ref error1);
                                                    await DisplayAlert("Remark", error1 + Environment.NewLine + "Please try again!", "OK");
                                                    return;
                                                }
                                            }
                                            else
                                            {
                                                isUpdateDone = true;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // No file to upload, so the update alone counts as done.
                                        isUpdateDone = true;
                                    }
                                }
                            }
                        }
                        // isUpdateDone means the update succeeded and any upload was
                        // attempted. isAttachmentAccepted means the attachment was accepted. The
                        // branches below pick the message from these two flags and from whether a
                        // file was chosen.
                        if (isUpdateDone && streamContentList == null && !isAttachmentAccepted)
                        {
                            await DisplayAlert("Submitted!", "Your updated Next of Kin details successfully submitted!", "OK");
                            LeftPanel.Opacity = 0;
                            await Navigation.PopAsync();
                        }
                        else
                        if (isUpdateDone && streamContentList != null && streamContentList.Count == 0 && !isAttachmentAccepted)
                        {
                            // Reached when the update succeeded and no file was chosen. The page
                            // pops after the alert.
                            await DisplayAlert("Submitted!", "Your updated Next of Kin details successfully submitted!", "OK");
                            LeftPanel.Opacity = 0;
                            await Navigation.PopAsync();
                        }
                        else
                      if (isUpdateDone && isAttachmentAccepted)
                        {

                            if (isAttachmentAccepted)
                            {
                                // The update and the attachment were both accepted, so the page
                                // pops after this alert.
                                await DisplayAlert("Submitted!", "Your updated Next of Kin details with attachment successfully submitted!", "OK");
                                LeftPanel.Opacity = 0;
                                await Navigation.PopAsync();
                            }
                        }
                        else if (isUpdateDone && streamContentList != null && streamContentList.Count > 0 && !isAttachmentAccepted)
                        {
                            // The upload came back with "security-error". The server's message is
                            // shown first when present, then the submission is confirmed without
                            // the attachment.
                            if (errormsg != "")
                            {
                                await DisplayAlert("Remark!", "Attachment Submission " + errormsg, "OK");
                            }
                            await DisplayAlert("Submitted!", "Your updated Next of Kin details successfully submitted! However, unable to submit the attachment.", "OK");

                            LeftPanel.Opacity = 0;
                            await Navigation.PopAsync();
                        }
                        else
                    if (Convert.ToInt32(mFileLogID) < 0)
                        {
                            // A negative "reply" shows the payload's errormsg, and the user stays
                            // on the page to try again.
                            await DisplayAlert("Remark", errormsg, "OK");
                        }
                        else
                        {
                            // Reached when the update succeeded but the upload reply had neither
                            // success nor "security-error", for example. The alert shows the
                            // payload's error_msg, or is empty when that key is absent, and the
                            // page stays open.
                            string remark = "";
                            foreach (KeyValuePair<string, object> pair in resultDict)
                            {
                                if (pair.Key.ToString().Equals("error_msg"))
                                {
                                    remark = pair.Value.ToString();
                                }
                            }
                            await DisplayAlert("Remark", remark, "OK");
                        }
                    }
                    catch (Exception exception)
                    {
                        // Covers request failures, missing reply keys, failed JSON parsing and a
                        // non-numeric "reply". The message is shown and the page stays open.
                        string error = "";
                        exception.GetOriginalException(ref error);
                        await DisplayAlert("Error!", error + Environment.NewLine + "Please try again!", "OK");
                        return;
                    }

                }

            }
        }

        /// <summary>
        /// After confirmation, clears the logged-in flag and the stored token and profile rows,
        /// sends a signed logout, then replaces the app's main page with the login page.
        /// </summary>
        async void OnLogoutButtonClicked(object sender, EventArgs e)
        {
            if (await DisplayAlert("Logout", "Do you want to logout?", "Yes", "No"))
            {
                App.IsUserLoggedIn = false;

                // The connection comes from the platform implementation registered for
                // SQLiteInterface.
                SQLiteConnection conn = DependencyService.Get<SQLiteInterface>().GetConnection();

                // CreateTable makes sure the table exists before it is queried.
                conn.CreateTable<Token>();
                var token = conn.Table<Token>().FirstOrDefault();
                // The local token and profile are removed before the server logout. A failed
                // request therefore still leaves the device signed out locally.
                if (token != null)
                    conn.Delete(token);

                // A second connection is fetched for the profile table; the code does not reuse
                // the first one.
                SQLiteConnection con = DependencyService.Get<SQLiteInterface>().GetConnection();

                con.CreateTable<UserProfile>();
                var userProfile = con.Table<UserProfile>().FirstOrDefault();
                if (userProfile != null)
                {
                    con.Delete(userProfile);
                }
                // The logout request has no input fields, only the signed header values.
                Parameter param = new Parameter();
                param.action_name = "logout";
                param.tokenid = App.token;
                param.access_key_id = main.access_key_id;
                param.timestamp = DateTime.Now.ToString();
                param.signature = Encode.GenerateHash(param.tokenid + param.action_name + param.timestamp + param.access_key_id, main.secretkey + App.token);
                var gtr = new GETWebRequest();
                try
                {
                    // Only a top-level "status" containing "success" counts as a successful
                    // logout. Any other reply still signs the user out in the app.
                    var result = gtr.sendRequest(param);

                    bool found = false;

                    foreach (KeyValuePair<string, object> pair in result)
                    {
                        if (pair.Key.ToString().Equals("status") && pair.Value.ToString().Contains("success"))
                        {
                            found = true;
                        }
                    }
                    if (found)
                    {
                        await DisplayAlert("Success", "Logout successful!", "OK");
                    }
                    else
                    {
                        await DisplayAlert("Error", "Logout unsuccessful!", "OK");
                    }
                    // The token is cleared only after the logout request, which needs it for the
                    // signature.
                    App.token = null;
                    // Replacing MainPage with the login page resets the navigation stack.
                    Application.Current.MainPage = new NavigationPage(new LoginPage())
                    {
                        BarBackgroundColor = main.darkGreyColor,
                        BarTextColor = Color.White
                    };
                    // Called after the main page has been replaced, on this page's navigation.
                    await Navigation.PopToRootAsync();
                }
                catch (Exception exception)
                {
                    // If the request throws, App.token keeps its value and the login page is not
                    // shown, although the local rows are already deleted.
                    string error = "";
                    exception.GetOriginalException(ref error);
                    await DisplayAlert("Error!", error + Environment.NewLine + "Please try again!", "OK");
                    return;
                }
            }
        }

        /// <summary>
        /// Leaves without sending anything, so edits and any chosen attachment are dropped.
        /// </summary>
        async void CancelButton_Clicked(object sender, EventArgs e)
        {
            LeftPanel.Opacity = 0;
            await Navigation.PopAsync();
        }
    }
}
