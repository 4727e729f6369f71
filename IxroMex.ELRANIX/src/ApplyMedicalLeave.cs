/*
 * Collects a leave application (start and end dates, a leave type taken from the caller's CLeave
 * list, a reason and one optional photo) and submits it in two server calls. The constructor
 * builds the form and wires its handlers. AddAttachment turns a picked photo into stream content
 * in streamContentList, and the submit handler reads that list later. On submit the form is
 * checked, a signed Parameter carrying an input dictionary goes out through GETWebRequest, and on
 * a "success" status the returned leave_no is used to post the photo through
 * GETMultipartWebRequest. The page pops on success, and every failure ends in an alert.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Net.Http;
using System.Linq;
using FreshEssentials;
using Plugin.Media;

namespace IxroMex.ELRANIX
{
    /// <summary>
    /// The page gets its leave-type list once, at construction. It keeps the form controls as
    /// properties so the event handlers can read the user's choices when they run.
    /// </summary>
    public class ApplyMedicalLeave : ContentPage
    {
        DatePicker startDatePicker { get; set; }
        DatePicker endDatePicker { get; set; }
        Picker typePicker { get; set; }
        Editor MyEditor { get; set; }
        /// <summary>
        /// The caller's list is used in three places: to fill the type picker, to map the chosen
        /// description back to a leave type code, and to find the staff number sent with the
        /// application.
        /// </summary>
        List<CLeave> cleave { get; set; }
        public static string dateFormat = "yyyy-MM-DD'T'HH:MM:s.sss'Z'";

        Label media1 { get; set; }
        Label media2 { get; set; }
        Label media3 { get; set; }
        Label media4 { get; set; }
        Label media5 { get; set; }
        public int mediaCount;

        /// <summary>
        /// Rebuilt for each attachment during submission; the property keeps only the last
        /// multipart body built.
        /// </summary>
        MultipartFormDataContent multipartContent { get; set; }
        /// <summary>
        /// AddAttachment writes this list and the submit handler reads it. Each successful pick
        /// clears the list first, so it holds at most one photo, and that photo is the latest one
        /// picked.
        /// </summary>
        List<StreamContent> streamContentList { get; set; }
        ActivityIndicator indicator { get; set; }

        public ApplyMedicalLeave(List<CLeave> c)
        {
            cleave = c;
            Title = main.pageTitle;

            if (Device.RuntimePlatform == Device.iOS)
            {
                NavigationPage.SetBackButtonTitle(this, "Back");
            }

            BackgroundColor = Color.White;

            Label headerLabel = new Label()
            {
                FontSize = 22,
                Text = "Leave",
                TextColor = Color.White,
                HeightRequest = 50,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
            };

            Image leaveLogo = new Image
            {
                Aspect = Aspect.AspectFit
            };
            leaveLogo.Source = ImageSource.FromFile("leavelogoicon.png");

            Image leaveMenuTitle = new Image
            {
                Aspect = Aspect.AspectFit
            };
            leaveMenuTitle.Source = ImageSource.FromFile("leavemenutitle1.png");

            Label label = new Label()
            {
                FontSize = 22,
                Text = "Apply Full Day Leave",
                TextColor = Color.Black,
                HeightRequest = 40,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold
            };

            // A one-unit-high line that separates the fixed title rows from the scrolling form.
            BoxView boxView = new BoxView { HeightRequest = 1, WidthRequest = 360, Color = main.separatorColor };

            startDatePicker = new DatePicker()
            {
                Format = "ddd, MMM d, yyyy",
                TextColor = main.inputTextColor,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            // The cap text joins "31 December" with next year's number, so a device date in 2025
            // gives the text for 2026. Both pickers share this cap.
            DateTime presentday = DateTime.Today;
            DateTime maxDate = DateTime.Parse("31 December" + (presentday.Year + 1).ToString(), System.Globalization.CultureInfo.InvariantCulture);

            startDatePicker.MaximumDate = maxDate;

            AdvancedFrame startDateFrame = new AdvancedFrame()
            {
                OutlineColor = main.outlineColor,
                BackgroundColor = main.textBoxColor,
                Corners = RoundedCorners.all,
                CornerRadius = 20,
                Margin = new Thickness(10, 0, 10, 0),
                HeightRequest = 50,
                Content = startDatePicker,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };


            // The handler is attached after the picker is built, so every later start pick also
            // moves the end date.
            startDatePicker.DateSelected += DatePicker_SelectedDateChanged;

            endDatePicker = new DatePicker()
            {
                Format = "ddd, MMM d, yyyy",
                TextColor = main.inputTextColor,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            // The end picker gets the same cap as the start picker.
            endDatePicker.MaximumDate = maxDate;

            AdvancedFrame endDateFrame = new AdvancedFrame()
            {
                OutlineColor = main.outlineColor,
                BackgroundColor = main.textBoxColor,
                Corners = RoundedCorners.all,
                CornerRadius = 20,
                Margin = new Thickness(10, 0, 10, 0),
                HeightRequest = 50,
                Content = endDatePicker,
                HorizontalOptions = LayoutOptions.FillAndExpand
       
            };

            typePicker = new Picker()
            {
                VerticalOptions = LayoutOptions.Center,
                TextColor = main.inputTextColor,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // The list is sorted by description before filtering, so the picker shows types
            // alphabetically. A type is offered only if issick is above zero, gender is 0 or
            // matches App.gender, and the description contains neither excluded phrase. Example:
            // an entry with issick 1 and gender 2 shows only when App.gender is 2.
            foreach (CLeave l in cleave.ToList().OrderBy(r => r.description))
            {
                if (l.issick > 0)
                {
                    if (l.gender == 0 || l.gender == App.gender)
                    {

                        if (!l.description.Contains("UNPAID LEAVE") && !l.description.Contains("MARRIAGE LEAVE"))
                        {
                            typePicker.Items.Add(l.description.ToString());
                        }

                        // The default selection is set right after the item is added, so IndexOf
                        // finds it. If no "ANNUAL LEAVE" entry passes the filters, SelectedIndex
                        // stays -1 and the submit check reports a missing type.
                        if (l.description == "ANNUAL LEAVE")
                        {
                            typePicker.SelectedIndex = typePicker.Items.IndexOf(l.description);
                        }
                    }
                    
                }
            }

            AdvancedFrame typeFrame = new AdvancedFrame()
            {
                OutlineColor = main.outlineColor,
                BackgroundColor = main.textBoxColor,
                Corners = RoundedCorners.all,
                CornerRadius = 20,
                Margin = new Thickness(10, 0, 10, 0),
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = typePicker
            };

            // The frame sets no WidthRequest, so the picker gets the default -1 (no request) for
            // width and 50 for height.
            typePicker.WidthRequest = typeFrame.WidthRequest;
            typePicker.HeightRequest = typeFrame.HeightRequest;


            MyEditor = new Editor
            {
                TextColor = main.inputTextColor,
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(10, 10, 10, 0)
            };

            AdvancedFrame reasonFrame = new AdvancedFrame()
            {
                OutlineColor = main.outlineColor,
                BackgroundColor = main.textBoxColor,
                Corners = RoundedCorners.all,
                CornerRadius = 20,
                Margin = new Thickness(10, 0, 10, 0),
                HeightRequest = 50,
                Content = MyEditor,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            // Created empty here so the submit handler can read Count even when no photo was
            // picked.
            streamContentList = new List<StreamContent>();

            // Shows the file name of the picked photo, or "No file chosen" until a pick succeeds.
            media1 = new Label()
            {
                Margin = new Thickness(10, 0, 0, 0),
                FontSize = 20,
                WidthRequest = 150,
                Text = "No file chosen",
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            media2 = new Label()
            {
                Margin = new Thickness(10, 0, 0, 0),
                FontSize = 20,
                WidthRequest = 150,
                Text = "No file chosen",
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            media3 = new Label()
            {
                Margin = new Thickness(10, 0, 0, 0),
                FontSize = 20,
                WidthRequest = 150,
                Text = "No file chosen",
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            media4 = new Label()
            {
                Margin = new Thickness(10, 0, 0, 0),
                FontSize = 20,
                WidthRequest = 150,
                Text = "No file chosen",
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            media5 = new Label()
            {
                Margin = new Thickness(10, 0, 0, 0),
                FontSize = 20,
                WidthRequest = 150,
                Text = "No file chosen",
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };

            // The only choose-file button placed in the layout; a tap opens the photo picker
            // through AddAttachment.
            Button attachmentButton = new Button
            {
                TextColor = Color.White,
                Text = "Choose File".ToUpper(),
                FontSize = 16,
                BorderRadius = 15,
                WidthRequest = 150,
                BackgroundColor = Color.FromHex("df882e"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };

            attachmentButton.Clicked += AddAttachment;

            Button chooseButton1 = new Button
            {
                TextColor = Color.White,
                Text = "Choose File",
                FontSize = 16,
                BorderRadius = 15,
                WidthRequest = 150,
                BackgroundColor = Color.FromHex("df882e"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };

            chooseButton1.Clicked += AddAttachment;

            Button chooseButton2 = new Button
            {
                TextColor = Color.White,
                Text = "Choose File",
                FontSize = 16,
                BorderRadius = 15,
                WidthRequest = 150,
                BackgroundColor = Color.FromHex("df882e"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };

            chooseButton2.Clicked += AddAttachment;
            
            Button chooseButton3 = new Button
            {
                TextColor = Color.White,
                Text = "Choose File",
                FontSize = 16,
                BorderRadius = 15,
                WidthRequest = 150,
                BackgroundColor = Color.FromHex("df882e"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };

            chooseButton3.Clicked += AddAttachment;
            
            Button chooseButton4 = new Button
            {
                TextColor = Color.White,
                Text = "Choose File",
                FontSize = 16,
                BorderRadius = 15,
                WidthRequest = 150,
                BackgroundColor = Color.FromHex("df882e"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };

            chooseButton4.Clicked += AddAttachment;

            // Leaves the page without sending anything.
            Button cancelButton = new Button
            {
                TextColor = Color.White,
                Text = "Cancel",
                FontSize = 16,
                BorderRadius = 15,
                WidthRequest = 100,
                Margin = new Thickness(10, 10, 10, 10),
                BackgroundColor = main.outlineColor,
                HorizontalOptions = LayoutOptions.Start
            };

            cancelButton.Clicked += CancelButton_Clicked;

            // Starts validation and both server calls.
            Button submitButton = new Button
            {
                TextColor = Color.White,
                Text = "Apply",
                FontSize = 16,
                BorderRadius = 15,
                WidthRequest = 100,
                Margin = new Thickness(10, 10, 10, 10),
                BackgroundColor = main.outlineColor,
                HorizontalOptions = LayoutOptions.End
            };

            submitButton.Clicked += SubmitButton_Clicked;

            // Three equal star columns put Cancel at the left edge and Apply at the right, with
            // the middle column left empty as a spacer.
            Grid centerGrid = new Grid();
            centerGrid.ColumnSpacing = 0;
            centerGrid.RowSpacing = 0;
            centerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            centerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            centerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            centerGrid.Children.Add(cancelButton, 0, 0);
            centerGrid.Children.Add(submitButton, 2, 0);

            // The header bar at the top, holding the logo and the "Leave" text.
            StackLayout headerPanel = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = main.headerBarColor,
                HeightRequest = 60,
                Padding = new Thickness(10, 0, 0, 0),
                Children =
                {
                    leaveLogo, headerLabel
                }
            };
            StackLayout logoPanel = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(10, 0, 0, 0),
                Children =
                {
                    leaveMenuTitle, label
                }
            };

            // The indicator is created stopped and hidden. It is added above the page content, so
            // it would draw over the form.
            indicator = new ActivityIndicator
            {
                Color = main.activityIndicatorColor,
                HeightRequest = 100,
                WidthRequest = 100,
                IsVisible = false,
                IsRunning = false,
                IsEnabled = true,
                BindingContext = this
            };

            // The children appear from top to bottom in the order the user fills the form: dates,
            // type, reason, attachment, then the buttons.
            StackLayout stackLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                Children =
                {
                    new Label
                    {
                        Margin = new Thickness(10, 0, 0, 0),
                        FontSize = 20,
                        Text = "Start Date",
                        TextColor = Color.Black
                    },
                    startDateFrame,
                    new Label
                    {
                        Margin = new Thickness(10, 0, 0, 0),
                        FontSize = 20,
                        Text = "End Date",
                        TextColor = Color.Black
                    },
                    endDateFrame,
                    new Label
                    {
                        Margin = new Thickness(10, 0, 0, 0),
                        FontSize = 20,
                        Text = "Leave Type",
                        TextColor = Color.Black
                    },
                    typeFrame,
                    new Label
                    {
                        Margin = new Thickness(10, 0, 0, 0),
                        FontSize = 20,
                        Text = "Reason",
                        TextColor = Color.Black
                    },
                    reasonFrame,
                    new Label
                    {
                        Margin = new Thickness(10, 0, 0, 0),
                        FontSize = 20,
                        Text = "Attachment(s):",
                        TextColor = Color.Black
                    },
                    media1,
                    attachmentButton,
                  
                    new Label
                    {
                        Margin = new Thickness(10, 0, 0, 0),
                        FontSize = 20,
                        Text = "**Maximum image file size is 20MB.",
                        TextColor = Color.Black,
                        HorizontalTextAlignment = TextAlignment.Center
                    },
                    centerGrid,                    
                }
            };

            // Only the form scrolls; the header, title row and separator stay fixed above it.
            ScrollView scrollView = new ScrollView
            {
                Content = stackLayout
            };

            StackLayout st = new StackLayout
            {
                Children =
                {
                    headerPanel,
                    logoPanel,
                    boxView,
                    scrollView
                }
            };

            Grid mainGrid = new Grid();
            mainGrid.ColumnSpacing = 0;
            mainGrid.RowSpacing = 0;
            mainGrid.Children.Add(st);

            Image contentBg = new Image()
            {
                Source = main.contentBgImage,
                Aspect = Aspect.AspectFill
            };

            // The background image and the grid both fill the parent. Children added later draw on
            // top, so the form sits over the image.
            Content = new RelativeLayout
            {
                Children = {
                    {contentBg, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToParent (parent => { return parent.Width; }), Constraint.RelativeToParent (parent => { return parent.Height; })},
                    {mainGrid, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToParent (parent => { return parent.Width; }), Constraint.RelativeToParent (parent => { return parent.Height; })}
                }
            };

            // On iOS the indicator is stretched over the whole page. On other platforms it is
            // centred from its own measured size: a 400-unit-wide parent with a 100-unit indicator
            // gives x = 150.
            if (Device.RuntimePlatform == Device.iOS)
            {
                ((RelativeLayout)Content).Children.Add(indicator, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToParent(parent => { return parent.Width; }), Constraint.RelativeToParent(parent => { return parent.Height; }));
            }
            else
            {
                ((RelativeLayout)Content).Children.Add(indicator, Constraint.RelativeToParent(parent => { return (parent.Width / 2) - (indicator.Width / 2); }), Constraint.RelativeToParent(parent => { return (parent.Height / 2) - (indicator.Height / 2); }));
            }
        }

        /// <summary>
        /// Choosing a start date resets the end to the same day, so a one-day leave needs only one
        /// pick. A later start pick overwrites any end date chosen before it.
        /// </summary>
        void DatePicker_SelectedDateChanged(object sender, EventArgs e)
        {
            endDatePicker.Date = startDatePicker.Date;
        }

        /// <summary>
        /// Lets the user pick one photo and prepares it as upload content; nothing is sent until
        /// Apply is tapped.
        /// </summary>
        async void AddAttachment(object sender, EventArgs e)
        {
            if (mediaCount == 0)
            {
                mediaCount = 1;
            }

            // When picking photos is not supported, the user gets an alert and the list keeps any
            // earlier photo.
            if (!CrossMedia.Current.IsPickPhotoSupported)
            {
                await DisplayAlert("Photos Not Supported", "Permission not granted to photos.", "OK");
                return;
            }
            var file = await CrossMedia.Current.PickPhotoAsync();

            // A null file means the pick was cancelled, so the earlier attachment and label stay
            // as they were.
            if (file == null)
                return;

            string filePath = file.Path.ToString();
            // Clearing before adding keeps a single attachment. A second pick replaces the first
            // rather than adding to it.
            streamContentList.Clear();
            // The content type is "image/" followed by the extension without its leading dot.
            streamContentList.Add(GETMultipartWebRequest.CreateFileContent(file.GetStream(), System.IO.Path.GetFileName(filePath),
                "image/" + System.IO.Path.GetExtension(filePath).TrimStart('.')));
            file.Dispose();
            // Example: a path ending in "IMG_1.jpg" shows "IMG_1.jpg" here and is sent with the
            // content type "image/jpg".
            media1.Text = System.IO.Path.GetFileName(filePath);
            mediaCount += 1;

        }

        /// <summary>
        /// Validates the form, submits the leave, uploads any attachment under the returned leave
        /// number, then reports the outcome.
        /// </summary>
        async void SubmitButton_Clicked(object sender, EventArgs e)
        {
            indicator.IsRunning = true;
            string reason = MyEditor.Text;

            // Each failed check adds one line, so the user sees every problem at once and not just
            // the first.
            List<string> invalidInputs = new List<string>();

            try
            {
                if (typePicker.SelectedIndex < 0)
                {
                    invalidInputs.Add(" - No leave type selected.");
                }

                // Only null or empty text fails this check, so a reason made of spaces is
                // accepted.
                if (reason == "" || reason == null)
                {
                    invalidInputs.Add(" - No reason provided.");
                }
            }
            catch (Exception eX)
            {
                eX.ToString();
            }

            // Example: with no type and no reason, the alert shows both lines, each ending in a
            // newline.
            if (invalidInputs.Count >= 1)
            {
                string err = "";

                foreach (string e1 in invalidInputs)
                {
                    err = err + e1 + Environment.NewLine;
                }

                await DisplayAlert("Invalid input(s).", err, "OK");
                return;
            }
            else
            {
                // Both dates are sent as day/month/year with the invariant culture, so 5 March
                // 2025 becomes "05/03/2025" whatever the device's regional settings.
                string startdate = startDatePicker.Date.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                string enddate = endDatePicker.Date.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);

                string ltype = typePicker.Items[typePicker.SelectedIndex];

                //Build parameter:
                Parameter p = new Parameter
                {
                    action_name = "leave.submit_leave",
                    tokenid = App.token,
                    access_key_id = main.access_key_id,
                    timestamp = DateTime.Now.ToString()
                };
                // The signature is a hash of tokenid, action_name, timestamp and access_key_id
                // joined in that order, keyed with the secret key followed by the token. Changing
                // the order or any of these fields changes the signature.
                p.signature = Encode.GenerateHash(p.tokenid + p.action_name + p.timestamp + p.access_key_id, main.secretkey + App.token);

                //Build input:
                Dictionary<string, object> input = new Dictionary<string, object>();
                string selectedItem = typePicker.Items[typePicker.SelectedIndex];

                // The chosen description is mapped back to its leave type code by comparing it
                // with every entry. If two entries shared a description, the second Add would
                // throw because the key already exists.
                foreach (CLeave j in cleave)
                {
                    if (j.description.ToString() == selectedItem)
                    {
                        input.Add("leave_type", j.leavetypecode);
                    }
                }

                input.Add("leave_no", "0");
                
                string staff = "";

                // Every entry with a non-empty staff number overwrites the last one, so the last
                // such entry in the list decides app_staff_no; if none has one, an empty string is
                // sent.
                foreach (CLeave s in cleave)
                {
                    if (s.staffno != null && s.staffno != "")
                    {
                        staff = s.staffno;
                    }
                }

                input.Add("app_staff_no", staff);
                input.Add("application_type", "leaveapplication");
                input.Add("start_date1", startdate);
                input.Add("end_date1", enddate);
                // Only the first date slot is used, so slots two to five, the contact number, the
                // referring staff number and the half-day fields are all sent as empty strings.
                input.Add("start_date2", "");
                input.Add("end_date2", "");
                input.Add("start_date3", "");
                input.Add("end_date3", "");
                input.Add("start_date4", "");
                input.Add("end_date4", "");
                input.Add("start_date5", "");
                input.Add("end_date5", "");
                input.Add("contact_no", "");
                input.Add("reason", reason);
                input.Add("ref_app_staff_no", "");
                input.Add("half_day_leave1", "");
                input.Add("half_day_type1", "");
                input.Add("half_day_leave2", "");
                input.Add("half_day_type2", "");
                input.Add("half_day_leave3", "");
                input.Add("half_day_type3", "");

                p.input = input;

                GETWebRequest getRequest = new GETWebRequest();

                try
                {
                    // The reply is an outer dictionary; outerResults keeps it for the status check
                    // after results is replaced below.
                    Dictionary<string, object> results = getRequest.sendRequest(p);
                    Dictionary<string, object> outerResults = results;
                    HRHelper.printMsg(results.ToString());

                    object resultDetail = "";
                    // The inner payload comes from "results" when present, otherwise from
                    // "error_msg". If neither key exists the indexer throws KeyNotFoundException,
                    // which the outer catch turns into an alert.
                    if (results.TryGetValue("results", out resultDetail))
                    {
                        resultDetail = results["results"];
                    }
                    else
                    {
                        resultDetail = results["error_msg"];
                    }
                    
                    HRHelper.printMsg(resultDetail.ToString());

                    foreach (var item in results)
                    {
                        HRHelper.printMsg(item.Value.ToString());
                    }

                    // From here on, results holds the parsed inner payload, while outerResults keeps the
                    // outer reply with the "status" key. A payload that is not a JSON object
                    // throws here and goes to the catch.
                    results = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(resultDetail.ToString());

                    // allsuccess starts false and becomes true only on a path that reaches
                    // success; leaveNo stays empty unless the payload carries leave_no.
                    bool allsuccess = false;
                    string leaveNo = "";

                    // The attachment step runs only when the outer reply has a "status" entry
                    // whose text contains "success"; otherwise allsuccess stays false and the
                    // error branch runs.
                    foreach (var item in outerResults)
                    {
                        if (item.Key.ToString().Equals("status") && item.Value.ToString().Contains("success"))
                        {
                            foreach (var item2 in results)
                            {
                                if (item2.Key.ToString() == "leave_no")
                                {
                                    // The value's text is parsed again as a JSON string before it
                                    // is used as the leave number.
                                    leaveNo = Newtonsoft.Json.JsonConvert.DeserializeObject<string>(item2.Value.ToString()).ToString();
                                }
                            }
                                                
                            // The boundary is "----" followed by the current tick count in hex,
                            // for example "----8dc5a1b2c3d4e5f".
                            string boundary = "----" + DateTime.Now.Ticks.ToString("x");

                            if (streamContentList.Count > 0)
                            {
                                foreach (StreamContent streamcontent in streamContentList)
                                {
                                    // Each attachment gets its own multipart body. The default
                                    // Content-Type header is replaced with one that carries the
                                    // boundary without quotes.
                                    multipartContent = new MultipartFormDataContent(boundary);
                                    multipartContent.Headers.Remove("Content-Type");
                                    multipartContent.Headers.TryAddWithoutValidation("Content-Type", "multipart/form-data; boundary=" + boundary);
                                    multipartContent.Add(streamcontent);

                                    if (multipartContent != null)
                                    {
                                        GETMultipartWebRequest getMultipartRequest = new GETMultipartWebRequest();

                                        // For each text field the Content-Type header is removed
                                        // and the Content-Disposition header is written by hand,
                                        // so the part carries only its form field name.
                                        var actionNamePart = new StringContent("leave.submit_attachment");
                                        actionNamePart.Headers.Remove("Content-Type");
                                        actionNamePart.Headers.Remove("Content-Disposition");
                                        actionNamePart.Headers.TryAddWithoutValidation("Content-Disposition", "form-data; name=\"action_name\"");

                                        var tokenIdPart = new StringContent(App.token);
                                        tokenIdPart.Headers.Remove("Content-Type");
                                        tokenIdPart.Headers.Remove("Content-Disposition");
                                        tokenIdPart.Headers.TryAddWithoutValidation("Content-Disposition", "form-data; name=\"tokenid\"");

                                        var leaveNoPart = new StringContent(leaveNo);
                                        leaveNoPart.Headers.Remove("Content-Type");
                                        leaveNoPart.Headers.Remove("Content-Disposition");
                                        leaveNoPart.Headers.TryAddWithoutValidation("Content-Disposition", "form-data; name=\"leave_no\"");

                                        // The file part goes first, followed by the action_name,
                                        // tokenid and leave_no fields that link the upload to the
                                        // leave just created.
                                        multipartContent.Add(actionNamePart, "action_name");
                                        multipartContent.Add(tokenIdPart, "tokenid");
                                        multipartContent.Add(leaveNoPart, "leave_no");
                                        try
                                        {
                                            // A "status" entry containing "success" in the upload
                                            // reply marks the whole submission as successful.
                                            Dictionary<string, object> attachmentResult = getMultipartRequest.sendRequest(multipartContent);

                                            foreach (var item3 in attachmentResult)
                                            {
                                                if (item3.Key.ToString().Equals("status") && item3.Value.ToString().Contains("success"))
                                                {
                                                    allsuccess = true;
                                                }
                                            }
                                        }
                                        catch (Exception eX) 
                                        {
                                            // The leave itself was already accepted at this point.
                                            // The error is shown and the method returns without
                                            // popping, so the page stays open.
                                            string error = "";

                                            ExceptionExtensions.GetOriginalException(eX, ref error);

                                            await DisplayAlert("Error!", error + Environment.NewLine + "Please try again!", "OK");
                                            return;
                                        }
                                    }
                                    else
                                    {
                                        allsuccess = true;
                                    }
                                }
                            }
                            else
                            {
                                // With no attachment, a successful status on the leave call is
                                // enough for success.
                                allsuccess = true;
                            }
                        }
                    }

                    // On success the user confirms the alert and the page is popped off the
                    // navigation stack.
                    if (allsuccess)
                    {
                        await DisplayAlert("Submitted!", "Leave application successfully submitted!", "OK");
                        await Navigation.PopAsync();
                    }
                    else 
                    {
                        // The message comes from "error_msg" in the inner payload, not from the
                        // upload reply, so it is empty when that payload has no such key.
                        string fallmsg = "";
                        foreach (var item in results)
                        {
                            if (item.Key.ToString().Equals("error_msg"))
                            {
                                fallmsg = item.Value.ToString();
                            }
                        }             
                        await DisplayAlert("Error", fallmsg, "OK");
                    }

                }
                catch (Exception eX)
                {
                    // This catch covers the leave request, both JSON parses and the missing-key
                    // case above; the page stays open so the user can retry.
                    string error = "";

                    ExceptionExtensions.GetOriginalException(eX, ref error);

                    await DisplayAlert("Error!", error + Environment.NewLine + "Please try again!", "OK");
                    return;
                }
            }
        }

        /// <summary>
        /// Pops the page straight away; nothing picked or typed is kept or sent.
        /// </summary>
        async void CancelButton_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }
    }
}
