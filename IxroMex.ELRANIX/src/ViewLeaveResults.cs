/*
 * Builds a page listing the leave applications handed in by the caller, newest start date first,
 * each shown as a stack of labels for type, dates, duration, reason, status and approver comment.
 * The constructor does all the work: it maps each CLeave into a CViewLeave with parsed dates,
 * sorts them, builds one label stack per record, then places header, scrolling list and footer in
 * a grid whose rows differ on iOS, and wires the side-panel and back taps. LeftPanel opacity is
 * shared state: the constructor and the back tap set it to 0, and OnAppearing sets it back to 1.
 * Two handlers send signed requests through GETWebRequest: one loads the user profile and opens
 * the Profile page, the other clears the stored Token and UserProfile rows, calls logout and
 * replaces the main page with the login page.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Net.Http;
using Xamarin.Forms;
using SQLite;
using XLabs.Ioc;
using System.Globalization;
using ScnSideMenu;
using ScnSideMenu.Forms;
using System.Linq;

namespace IxroMex.ELRANIX
{
	public class ViewLeaveResults : SideBarPage
	{
		/// <summary>
		/// The gtr and param fields serve OnProfileButtonClicked; the logout handler builds its own
		/// local instances under the same names instead.
		/// </summary>
		GETWebRequest gtr;
        Parameter param;
		int zyear;
        /// <summary>
        /// leavetype only picks which text heads each record ("All" shows leavetypedesc, anything
        /// else shows description); leavestatus only appears in the notice text; the list c is
        /// shown whatever its contents.
        /// </summary>
        public ViewLeaveResults(List<CLeave> c, string leavetype, string leavestatus) : base(PanelSetEnum.psLeftRight)
        {
			gtr = new GETWebRequest();
            param = new Parameter();
			var dt = DateTime.Now;
			zyear = dt.Year;

            Title = main.pageTitle;

            #region Header
            // The page draws its own header bar with a back tap (HeaderStack below), so the system
            // navigation bar is hidden; the iOS back title only matters if a page is pushed above
            // this one.
            if (Device.RuntimePlatform == Device.iOS)
            {
                NavigationPage.SetBackButtonTitle(this, "Back");
            }
            NavigationPage.SetHasNavigationBar(this, false);
            BackgroundColor = Color.White;
            #endregion

            #region Declarations
            Grid mainGrid = new Grid();
            mainGrid.ColumnSpacing = 0;
            mainGrid.RowSpacing = 0;
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });

            Label bNotice = new Label
            {
                FontSize = 18,
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(10, 5, 10, 5)
            };
            // leavestatus is shown as given, so "Approved" gives "Leave Applications Status
            // (Approved)".
            bNotice.Text = "Leave Applications Status (" + leavestatus.ToString() + ")";
            var Barnotice = new FreshEssentials.AdvancedFrame
            {
                BackgroundColor = Color.FromHex("2a2a2b"),
                Content = bNotice,
                Margin = new Thickness(10, 5, 10, 0),
            };
            mainGrid.Children.Add(Barnotice, 0, 0);
            #endregion

            StackLayout ltRow = new StackLayout();

            // Declared outside the loop and overwritten for every record, so nothing carries over
            // from one record to the next.
            string stdate = "";
            string eddate = "";
            List<CViewLeave> cLeaveList = new List<CViewLeave>();

            foreach (CLeave newCLeave in c)
            {
                CViewLeave newCV = new CViewLeave();

                newCV.leavetypedesc = newCLeave.leavetypedesc;
                newCV.description = newCLeave.description;

                // A non-empty startdate1 marks a ranged leave and both ends are parsed from
                // startdate1 and enddate1; otherwise the record is a half day and both dates come
                // from halfdayleave, so stDate equals edDate. ParseExact uses main.dateFormat with
                // the invariant culture and throws FormatException on a non-matching or null
                // string, which nothing here catches, so the constructor fails.
                if (newCLeave.startdate1 != "" && newCLeave.startdate1 != null)
                {
                    newCV.stDate = DateTime.ParseExact(newCLeave.startdate1, main.dateFormat, CultureInfo.InvariantCulture);
                    newCV.edDate = DateTime.ParseExact(newCLeave.enddate1, main.dateFormat, CultureInfo.InvariantCulture);
                }
                else
                {
                    newCV.stDate = DateTime.ParseExact(newCLeave.halfdayleave, main.dateFormat, CultureInfo.InvariantCulture);
                    newCV.edDate = DateTime.ParseExact(newCLeave.halfdayleave, main.dateFormat, CultureInfo.InvariantCulture);
                }

                newCV.appstaffname = newCLeave.appstaffname;
                newCV.appcomment = newCLeave.appcomment;
                newCV.halfdayleave = newCLeave.halfdayleave;
                newCV.halfdaytype = newCLeave.halfdaytype;
                newCV.duration = newCLeave.duration;
                newCV.status = newCLeave.status;
                newCV.reason = newCLeave.reason;

                cLeaveList.Add(newCV);
            }

            HRHelper.printMsg(cLeaveList.Count.ToString());
            // Sorting on parsed DateTime values rather than the raw strings keeps the order
            // chronological, so the record with the latest start date comes first whatever the
            // text format.
            List<CViewLeave> listCLeave = cLeaveList.OrderByDescending(r => r.stDate).ToList();
            HRHelper.printMsg(cLeaveList.Count.ToString());

            foreach (CViewLeave v in listCLeave)
            {
                #region Declarations
                Grid ltGrid = new Grid() { ColumnSpacing = 0, RowSpacing = 0 };
                ltGrid.BackgroundColor = main.gridBackgroundColor;
                ltGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                ltGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(75) });
                ltGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });

                Label applicationType = new Label()
                {
                    TextColor = Color.Black,
                    FontAttributes = FontAttributes.Bold,
                    Margin = new Thickness(20, 0, 20, 0),
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Center
                };
                if (leavetype == "All")
                {
                    applicationType.Text = v.leavetypedesc;
                }
                else
                {
                    applicationType.Text = v.description;
                }

                Label leaveDates = new Label()
                {
                    TextColor = Color.Black,
                    Margin = new Thickness(20, 0, 20, 0),
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Center
                };

                Label leaveDuration = new Label()
                {
                    TextColor = Color.Black,
                    Margin = new Thickness(20, 0, 20, 0),
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Center
                };

                // A halfdaytype of "", "-" or null counts as a full-day leave, and the end date
                // shown is edDate; any other value is a half day and the end date repeats stDate.
                // The condition at the next if is the same test, only reordered.
                if (v.halfdaytype == "" || v.halfdaytype == "-" || v.halfdaytype == null)
                {
                    eddate = v.edDate.ToString("dd/MM/yyyy");
                }
                else
                {
                    eddate = v.stDate.ToString("dd/MM/yyyy");
                }

                // Full day with duration 3 shows "start - end" and "Duration: 3 days". Half day
                // with halfdaytype "am" shows "start (AM)" and always "Duration: 0.5 days",
                // ignoring v.duration.
                if (v.halfdaytype == "-" || v.halfdaytype == "" || v.halfdaytype == null)
                {
                    stdate = v.stDate.ToString("dd/MM/yyyy");
                    leaveDates.Text = stdate + " - " + eddate;
                    var durationText = "Duration: ";
                    durationText += v.duration + " days";
                    leaveDuration.Text = durationText;
                }
                else
                {
                    stdate = v.stDate.ToString("dd/MM/yyyy") + " (" + v.halfdaytype.ToUpper() + ")";
                    leaveDates.Text = stdate;
                    leaveDuration.Text = "Duration: 0.5 days";
                }

                Label rReason = new Label()
                {
                    Text = "Reason: " + v.reason,
                    TextColor = Color.Black,
                    Margin = new Thickness(20, 0, 20, 0),
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Center
                };

                // Status checks are exact and case-sensitive: "Pending" gets main.outlineColor and
                // the approver name appended (for example "Pending with Approver " followed by
                // appstaffname), "Approved" green, "Rejected" red, and any other value black with
                // its raw text.
                Color statColor = new Color();
                string statText = "";
                if (v.status == "Pending")
                {
                    statColor = main.outlineColor;
                    statText = v.status + " with Approver " + v.appstaffname;
                }
                else
                {
                    statText = v.status;
                    if (v.status == "Approved")
                    {
                        statColor = Color.Green;
                    }
                    else if (v.status == "Rejected")
                    {
                        statColor = Color.Red;
                    }
                    else
                    {
                        statColor = Color.Black;
                    }
                }

                Label leaveStatus = new Label()
                {
                    Text = statText,
                    TextColor = statColor,
                    Margin = new Thickness(20, 0, 20, 0),
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Center
                };

                Label appRemarks = new Label()
                {
                    Text = "Comment: " + v.appcomment,
                    TextColor = Color.Black,
                    Margin = new Thickness(20, 0, 20, 0),
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Center
                };

                // The thin BoxView closes each record's stack and acts as the divider between
                // records in the list.
                BoxView separator = new BoxView()
                {
                    HeightRequest = 1,
                    WidthRequest = mainGrid.WidthRequest,
                    Color = main.separatorColor
                };

                // Child order sets the visual order: type, dates, duration, reason, status,
                // comment, separator.
                StackLayout appListInner = new StackLayout();
                appListInner.Children.Add(applicationType);
                appListInner.Children.Add(leaveDates);
                appListInner.Children.Add(leaveDuration);
                // Reason and comment rows are left out only for an empty string; a null value is
                // not equal to "" and still adds the row, showing just "Reason: " or "Comment: ".
                if (v.reason != "")
                {
                    appListInner.Children.Add(rReason);
                }
                appListInner.Children.Add(leaveStatus);
                if (v.appcomment != "")
                {
                    appListInner.Children.Add(appRemarks);
                }
                appListInner.Children.Add(separator);
                #endregion

                ltRow.Children.Add(appListInner);
            }

            LeftSwipeSize = 10;
            TransparentSize = new Thickness(50, 0, 50, 20);
			//
			//side menu nav
			//
			var menuClick = new TapGestureRecognizer();
			// Tapping the header's menu icon flips the left panel between shown and hidden.
			menuClick.Tapped += (s, e) =>
			{
				IsShowLeftPanel = !IsShowLeftPanel;
			};
			HeaderStack hBar = new HeaderStack((int)MenuEnum.PageInner, false);
			hBar.hSideMenu.GestureRecognizers.Add(menuClick);
			hBar.headerTitle.Text = "View Leave Status".ToUpper();
			//end side menu nav

            StackLayout clayout = new StackLayout();
            clayout.Children.Add(ltRow);

            var mainScroll = new ScrollView { Content = clayout };
            FooterStack footer = new FooterStack();
            // On iOS the footer gets 30 units of bottom padding and, below, its row height comes
            // from main.FooterHeight instead of the fixed 40.
            if (Device.RuntimePlatform == Device.iOS)
            {
                footer.Padding = new Thickness(0, 0, 0, 30);
            }
            Grid grid = new Grid();
            grid.ColumnSpacing = 0;
            grid.RowSpacing = 0;
            grid.VerticalOptions = LayoutOptions.FillAndExpand;
            // iOS gets four rows (top bar, header, list, footer) and other platforms three
            // (header, list, footer). The list row is the only star-sized row, so it takes
            // whatever height is left after the fixed rows.
            if (Device.RuntimePlatform == Device.iOS)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(main.TopBarHeight) });
            }
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(main.headerfooterBarHeight) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(5.3, GridUnitType.Star) });
            if (Device.RuntimePlatform == Device.iOS)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(main.FooterHeight) });
            }
            else
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
            }
            // Child row indices must match the row set built above: on iOS the top bar takes row 0
            // and everything shifts down by one. Changing one block without the other puts content
            // in the wrong row.
            if (Device.RuntimePlatform == Device.iOS)
            {
                grid.Children.Add(new TopBarStack(), 0, 0);
                grid.Children.Add(hBar, 0, 1);
                grid.Children.Add(mainScroll, 0, 2);
                grid.Children.Add(footer, 0, 3);
            }
            else
            {
                grid.Children.Add(hBar, 0, 0);
                grid.Children.Add(mainScroll, 0, 1);
                grid.Children.Add(footer, 0, 2);
            }

            // The side menu uses the same height as the header and footer bars, and tapping its
            // header closes the panel.
            SideBarPanel menuLayout = new SideBarPanel(main.headerfooterBarHeight);
			var tapGestureRecognizer = new TapGestureRecognizer();
			tapGestureRecognizer.Tapped += (s, e) =>
			{
				ClosePanel();
			};
            menuLayout.headerMenu.GestureRecognizers.Add(tapGestureRecognizer);
            menuLayout.BackgroundColor = main.sideMenuBgColor;

			// The panel starts invisible and OnAppearing makes it visible, so it is hidden while
			// the page is being built.
			LeftPanel.Opacity = 0;

			// set delay time for animate panel
			SpeedAnimatePanel = 200;
			// set content for panel
			LeftPanel.Content = menuLayout;

			var tapBack = new TapGestureRecognizer();
			// The back tap hides the panel and pops this page.
			tapBack.Tapped += async(s, e) =>
			{
				LeftPanel.Opacity = 0;
				await Navigation.PopAsync();
			};
			hBar.hBackMenu.GestureRecognizers.Add(tapBack);

			ContentLayout.Children.Add(grid);
		}

		/// <summary>
		/// Restores the panel opacity that the constructor and the back tap set to 0, so the panel
		/// is shown again each time this page appears or becomes visible on return.
		/// </summary>
		protected override async void OnAppearing()
		{
			base.OnAppearing();
			LeftPanel.Opacity = 1;
		}

		/// <summary>
		/// Sends a signed "personnel.view_profile" request with an empty input dictionary, reads
		/// results then object from the response, fills defaults into the CProfile and pushes a
		/// Profile page. Any failure (request, missing key, JSON) is caught and shown as an alert
		/// built from GetOriginalException's text.
		/// </summary>
		async void OnProfileButtonClicked(object sender, EventArgs e)
		{
            param.action_name = "personnel.view_profile";
            param.tokenid = App.token;
            param.access_key_id = main.access_key_id;
            // The timestamp is DateTime.Now in the current culture's string format; the same
            // string is sent and folded into the signature, so both must stay identical.
            param.timestamp = System.DateTime.Now.ToString();
            // The hash input is tokenid, action name, timestamp and access key joined in that
            // order, keyed with main.secretkey followed by App.token; the logout handler builds
            // its signature the same way.
            param.signature = Encode.GenerateHash(param.tokenid + param.action_name + param.timestamp + param.access_key_id, main.secretkey + App.token);

			param.input = new Dictionary<string, object>();
            try
            {
                var profileResponse = gtr.sendRequest(param);

                // The "results" value is serialized back to text and parsed again as a dictionary,
                // then its "object" entry is parsed a third time as CProfile.
                var jsonObjectResp = JsonConvert.DeserializeObject<Dictionary<string, object>>(profileResponse["results"].ToString());
				var profileResult = jsonObjectResp["object"];

                CProfile cProfile = JsonConvert.DeserializeObject<CProfile>(profileResult.ToString());

                HRHelper.printMsg(profileResult.ToString());
                // An empty photourl falls back to a bundled picture by gender: 1 means male, any
                // other value female. genderdesc is set only in this branch, so a profile with a
                // photo keeps whatever genderdesc the JSON gave. A non-empty photourl is a
                // relative path and gets main.photourl put in front.
                if (cProfile.photourl == "")
                {
                    if (cProfile.gender == 1)
                    {
						cProfile.genderdesc = "Male";
                        cProfile.photourl = "profilepic.png";
                    }
                    else
                    {
						cProfile.genderdesc = "Female";
                        cProfile.photourl = "profilefemale.png";
                    }
                }
                else
                {
                    cProfile.photourl = main.photourl + cProfile.photourl;
                }

                // Empty contact and address fields become "-"; a null value is left as is.
                if (cProfile.homephone == "")
                {
                    cProfile.homephone = "-";
                }

                if (cProfile.handphone == "")
                {
					cProfile.handphone = "-";
                }

                if (cProfile.officephone == "")
                {
					cProfile.officephone = "-";
                }

                if (cProfile.postcode == "")
                {
					cProfile.postcode = "-";
                }

                if (cProfile.city == "")
                {
					cProfile.city = "-";
                }

                if (cProfile.icold == "")
                {
					cProfile.icold = "-";
                }
                // The three address lines are joined with no separator, so "A", "B" and "C" give
                // "ABC".
                cProfile.address = cProfile.address1 + cProfile.address2 + cProfile.address3;
                Profile proPage = new Profile(cProfile);
                await Navigation.PushAsync(proPage);
            }
            catch (Exception exc)
            {
                string ex = "";
                ExceptionExtensions.GetOriginalException(exc, ref ex);
                await DisplayAlert("Error!", ex + System.Environment.NewLine + "Please try again!", "OK");
            }
		}

        /// <summary>
        /// After a Yes, local login state is removed before the server is told: the flag is cleared
        /// and the first Token and first UserProfile rows are deleted. CreateTable creates each
        /// table only if it is missing, so the query also works on a fresh database. If the request
        /// throws, the local rows are already gone and the flag is false, but App.token is not
        /// cleared and the page stays.
        /// </summary>
        async void OnLogoutButtonClicked(object sender, EventArgs e)
		{
			if (await DisplayAlert("Logout", "Do you want to logout?", "Yes", "No"))
			{
				App.IsUserLoggedIn = false;
				var db = DependencyService.Get<SQLiteInterface>().GetConnection();
                db.CreateTable<Token>();
                var tDelete = db.Table<Token>().FirstOrDefault();
                if (tDelete != null)
                    db.Delete(tDelete);

                var db2 = DependencyService.Get<SQLiteInterface>().GetConnection();
                db2.CreateTable<UserProfile>();
                var uDelete = db2.Table<UserProfile>().FirstOrDefault();

                if (uDelete != null)
                {
                    db2.Delete(uDelete);
                }

                // A fresh local Parameter and GETWebRequest are used here, so the fields keep
                // whatever the profile handler set.
                Parameter param = new Parameter();
                param.action_name = "logout";
                param.tokenid = App.token;
                param.access_key_id = main.access_key_id;
                param.timestamp = System.DateTime.Now.ToString();
                param.signature = Encode.GenerateHash(param.tokenid + param.action_name + param.timestamp + param.access_key_id, main.secretkey + App.token);

                GETWebRequest gtr = new GETWebRequest();
                try
                {
                    var getLogoutRes = gtr.sendRequest(param);
                    bool lgstatus = false;

                    // Every key is scanned and only "status" is checked; Contains means any status
                    // text holding "success" counts as success.
                    foreach (KeyValuePair<string, object> keyPair in getLogoutRes)
                    {
                        if (keyPair.Key.ToString().Equals("status"))
                        {
                            if (keyPair.Value.ToString().Contains("success"))
                            {
                                lgstatus = true;
                            }
                        }
                    }

                    if (lgstatus == true)
                    {
                        await DisplayAlert("Success", "Logout successful!", "OK");
                    }
                    else {
                        await DisplayAlert("Error", "Logout unsuccessful!", "OK");
                    }
                    // The token is cleared and the login page becomes the root whether the server
                    // reported success or not; the alert shown before is the only difference.
                    App.token = null;
                    // The main page is replaced before PopToRootAsync runs, so the pop acts on
                    // this page's old navigation stack, not the new login stack.
                    Application.Current.MainPage = new NavigationPage(new LoginPage()) { BarBackgroundColor = main.darkGreyColor, BarTextColor = Color.White };
                    await Navigation.PopToRootAsync();
                }

                catch(Exception exc){
                    string ex = "";
                    ExceptionExtensions.GetOriginalException(exc, ref ex);
                    await DisplayAlert("Error!", ex + System.Environment.NewLine + "Please try again!", "OK");
                }
			}
		}

		/// <summary>
		/// Shows the given text in an alert with one OK button; being async void, a caller cannot
		/// await it or catch its errors.
		/// </summary>
		public async void displayCLeave(string c){
			await DisplayAlert("Bla", c, "OK");
		}

		Image bAnnouncement { get; set; }
        Image bProfile { get; set; }
        Image bSearch { get; set; }
        Image bCalendar { get; set; }
	}
}
