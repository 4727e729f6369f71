/*
 * Builds a dashboard page that turns a list of CDashboard groups into collapsible sections, each
 * listing its sub-items as italic lines, and frames them with a header, a footer and a left side
 * panel. The constructor does all of the layout once. It walks the list and builds a title row and
 * a sub-item stack for each group, then hands both to CreateExpandable, which rotates an arrow as
 * the section opens or closes. Tapping certain leave-related sub-items leads to handlers that open
 * a page. The profile, leave-status and logout handlers build a signed Parameter, call
 * GETWebRequest.sendRequest and read the reply. Logout also deletes the locally stored token and
 * profile rows.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Xamarin.Forms;
using ScnSideMenu.Forms;
using SQLite;
using ScnPage.Plugin;
using FreshEssentials;
using Newtonsoft.Json;

namespace IxroMex.ELRANIX
{
	public class DashboardNotification : SideBarPage
	{
		/// <summary>
		/// Group list passed to the constructor, which reads it once to build the sections.
		/// </summary>
		public List<CDashboard> c { get; set; }
		/// <summary>
		/// Request helper used by the profile handler; the logout and leave-status handlers each
		/// create their own.
		/// </summary>
		private GETWebRequest gtr;
		private ActivityIndicator indicator { get; set; }
		private StackLayout contentGrid { get; set; }
		/// <summary>
		/// Reused by the profile handler, which overwrites every field on each call.
		/// </summary>
		Parameter param;
        public int row { get; set; }
        /// <summary>
        /// Set to the current year when the page is built; the leave-status handler works out its
        /// own year again at call time.
        /// </summary>
        int zyear;

        Image bAnnouncement { get; set; }
        Image bProfile { get; set; }
        Image bSearch { get; set; }
        Image bCalendar { get; set; }

        /// <summary>
        /// Builds the whole page synchronously. The section loop sits inside a try, so if one group
        /// throws, no further groups are added, but the header, footer and side panel are still
        /// built.
        /// </summary>
        public DashboardNotification(List<CDashboard> dashboardLst) : base(PanelSetEnum.psLeftRight)
		{
			gtr = new GETWebRequest();
			param = new Parameter();
            DateTime myDateTime = DateTime.Now;
            zyear = myDateTime.Year;
            Title = main.pageTitle;
   
			NavigationPage.SetHasNavigationBar(this, false);
			c = dashboardLst;
			BackgroundColor = Color.White;

			Xamarin.Forms.Image menuTitle = new Xamarin.Forms.Image
			{
				Aspect = Aspect.AspectFit,
				Source = ImageSource.FromFile("announcementmenutitle.png")
			};


			Label leaveMenu = new Label
			{
				FontSize = 22,
				Text = "All Announcements",
				HeightRequest = 40,
				TextColor = Color.Black,
				HorizontalTextAlignment = TextAlignment.Start,
				VerticalTextAlignment = TextAlignment.Center,
				FontAttributes = FontAttributes.Bold,
			};

			BoxView boxView3 = new BoxView
			{
				HeightRequest = 1,
				WidthRequest = 360,
				Color = main.separatorColor,
			};

            Grid table = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0
            };
            table.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            table.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50, GridUnitType.Absolute) });

            Label anno = new Label
            {
                FontSize = 16,
                Text = "Announcements",
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };

            AdvancedFrame border2;
            border2 = new AdvancedFrame
            {
                Corners = RoundedCorners.Top,
                CornerRadius = 20,
                OutlineColor = Color.White,
                BackgroundColor = Color.FromHex("2a2a2b"),
                Content = anno,
                Margin = new Thickness(0, 0, 0, 0)
            };

            table.Children.Add(border2, 0, 0);

			// Holds the content as pairs of children: one expandable section followed by one
			// separator per group.
			contentGrid = new StackLayout();
			row = 0;

			// A single recognizer instance is shared by every matching label, so each matching
			// label runs the same handler.
			var leaveTapGestureRecognizer = new TapGestureRecognizer();
			leaveTapGestureRecognizer.Tapped += OnLeaveApplicationsTapped;

			var approvalTapGestureRecognizer = new TapGestureRecognizer();
			approvalTapGestureRecognizer.Tapped += OnApprovalApplicationsTapped;

            try
            {
                foreach (CDashboard m in c)
                {
                    // The comparison is case-sensitive, so only a group titled exactly
                    // "Communications" is skipped. A null title would throw and end the loop
                    // through the catch below.
                    if (!m.title.Equals("Communications"))
                    { 
                    // Set when any sub-item in this group turns red, which makes the title row
                    // show the warning icon.
                    bool add = false;
                    StackLayout subStack = new StackLayout
                        {
                            Padding = new Thickness(20, 0),
                        };

                    StackLayout stack = new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal
                        };

                    Xamarin.Forms.Image arrowup = new Xamarin.Forms.Image
                        {
                            Margin = new Thickness(10, 0, 0, 0),
                            Source = ImageSource.FromFile("arrow.png"),
                            WidthRequest = 20,
                            HeightRequest = 20
                        };

                    Xamarin.Forms.Image warning = new Xamarin.Forms.Image
                        {
                            Margin = new Thickness(0, 0, 0, 0),
                            Source = ImageSource.FromFile("exclamation.png"),
                            WidthRequest = 20,
                            HeightRequest = 20
                        };

                    Label titleHdr = new Label
                        {
                            Margin = new Thickness(10, 0, 0, 0),
                            FontSize = 14,
                            VerticalTextAlignment =
                            TextAlignment.Center,
                            HorizontalTextAlignment = TextAlignment.Start
                        };
                        titleHdr.TextColor = main.headerBarColor;
                        titleHdr.Text = m.title;

                    // Each sub-item becomes one italic label, but only labels that end up with
                    // text are shown.
                    foreach (CDashboardSub a in m.sublist)
                    {
                        Label l = new Label
                        {
                            Margin = new Thickness(20, 0, 10, 0),
                            VerticalTextAlignment = TextAlignment.Center,
                            HorizontalTextAlignment = TextAlignment.Start,
                            FontAttributes = FontAttributes.Italic
                        };
                        l.TextColor = Color.Black;
                        // With no data, the label shows subtitle and count. For example, subtitle
                        // "Leave Applications" with count 3 gives "Leave Applications : 3". A
                        // subtitle of "Number" gets no text.
                        if (a.data == null)
                        {
                            if (!a.subtitle.Equals("Number"))
                            {
                                l.Text = string.Format("{0} : {1}", a.subtitle, a.count);
                            }

                            // Tap routing depends on exact title and subtitle matches, including
                            // spacing, and applies only to items whose data is null.
                            if (m.title.ToString().Equals("My Pending Application"))
                            {
                                if (a.subtitle.ToString().Equals("Leave Applications"))
                                {
                                    l.GestureRecognizers.Add(leaveTapGestureRecognizer);
                                }

                            } else if (m.title.ToString().Equals("Applications Pending My Approval / Verification"))
                            {
                                if (a.subtitle.ToString().Equals("Leave Applications "))
                                {
                                    l.GestureRecognizers.Add(approvalTapGestureRecognizer);
                                }
                            }
                        }
                        else
                            {
                                if (!a.subtitle.Equals("Number"))
                                {
                                    // With data present, the data value replaces the count, e.g.
                                    // "Status : Active".
                                    l.Text = a.subtitle + " : " + a.data;
                                }
                            }

                        // In any group except "Workforce", a positive count turns the label red
                        // and sets the warning flag. This happens even for "Number" rows, so a
                        // "Number" item with count 2 adds the icon although its own label is never
                        // shown.
                        if(!m.title.Equals("Workforce") && a.count > 0)
                            {
                                l.TextColor = Color.Red;
                                add = true;
                            }

                        // Labels without text, which are the "Number" rows, are left out of the
                        // expanded list.
                        if (l.Text != null)
                            {
                                subStack.Children.Add(l);
                            }
                        }

                    BoxView boxView4 = new BoxView
                        {
                            HeightRequest = 1,
                            WidthRequest = 360,
                            Color = main.separatorColor,
                        };

                        // The title row reads left to right: arrow, title, then the warning icon
                        // when a count was positive.
                        stack.Children.Add(arrowup);
                        stack.Children.Add(titleHdr);
                        if (add)
                        {
                            stack.Children.Add(warning);
                        }

                        {
                            // The arrow image goes to CreateExpandable so its rotation can follow
                            // the section's state.
                            contentGrid.Children.Add(CreateExpandable(stack, subStack, arrowup));
                            contentGrid.Children.Add(boxView4);
                            row++;
                        }
                   }
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
            }

			LeftSwipeSize = 10;
			TransparentSize = new Thickness(50, 0, 50, 20);
			var tapGestureRecognizer = new TapGestureRecognizer();
			// Tapping the header's side-menu icon opens the left panel if it is closed and closes
			// it if it is open.
			tapGestureRecognizer.Tapped += (s, e) =>
			{
				IsShowLeftPanel = !IsShowLeftPanel;
			};

			HeaderStack headerStack = new HeaderStack((int)MenuEnum.PageInner, false);
			headerStack.hSideMenu.GestureRecognizers.Add(tapGestureRecognizer);
			headerStack.headerTitle.Text = "Dashboard".ToUpper();

			StackLayout menuStack = new StackLayout
			{
				Children =
				{
					contentGrid
				}
			};

			Label NoteLbl = new Label
			{
				FontAttributes = FontAttributes.Bold,
				Text = "Click on each title to expand.",
				Margin = new Thickness(5,10,5,10),
                TextColor = Color.Black
			};

			ScrollView scrollLayout = new ScrollView
			{
				Content = menuStack
			};

			StackLayout stackLayout = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				Children = {
					NoteLbl,
					scrollLayout
				}
			};

			FooterStack footerStack = new FooterStack();
			// iOS gets 30 units of extra bottom padding under the footer.
			if (Device.RuntimePlatform == "iOS")
			{
				footerStack.Padding = new Thickness(0, 0, 0, 30);
			}

			Grid overallGrid = new Grid
			{
				ColumnSpacing = 0,
				RowSpacing = 0,
				VerticalOptions = LayoutOptions.FillAndExpand,
			};

            // iOS gets an extra top-bar row, so the grid has four rows there and three elsewhere.
            // The row indices used when adding children below shift by one to match.
            if (Device.RuntimePlatform == "iOS")
            {
                overallGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(main.TopBarHeight, GridUnitType.Absolute) });
            }

			overallGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(main.headerfooterBarHeight, GridUnitType.Absolute) });
			// The content row takes all the height left after the fixed-height rows.
			overallGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(5.3, GridUnitType.Star) });
            if (Device.RuntimePlatform == "iOS")
            {
                overallGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(main.FooterHeight, GridUnitType.Absolute) });
            }
            else
            {
                // Outside iOS the footer row has a fixed height of 40.
                overallGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) });
            }

            if (Device.RuntimePlatform == "iOS")
            {
                overallGrid.Children.Add(new TopBarStack(), 0, 0);
                overallGrid.Children.Add(headerStack, 0, 1);
                overallGrid.Children.Add(stackLayout, 0, 2);
                overallGrid.Children.Add(footerStack, 0, 3);
            }
            else
            {
                overallGrid.Children.Add(headerStack, 0, 0);
                overallGrid.Children.Add(stackLayout, 0, 1);
                overallGrid.Children.Add(footerStack, 0, 2);
            }

			//Below are side menu
			SideBarPanel panel = new SideBarPanel(main.headerfooterBarHeight);

			var tapGestureRecognizer3 = new TapGestureRecognizer();
			tapGestureRecognizer3.Tapped += (s, e) =>
			{
				ClosePanel();
			};

			panel.headerMenu.GestureRecognizers.Add(tapGestureRecognizer3);

			panel.BackgroundColor = main.sideMenuBgColor;
			// The panel starts hidden and OnAppearing makes it visible. The back handlers hide it
			// again before popping so it is not seen during the transition.
			LeftPanel.Opacity = 0;
			LeftPanel.Content = panel;
			SpeedAnimatePanel = 200;

			var tapGestureRecognizer4 = new TapGestureRecognizer();
			// Back arrow in the header: hides the panel and then pops this page.
			tapGestureRecognizer4.Tapped += async (s, e) =>
			{
				LeftPanel.Opacity = 0;
                await Navigation.PopAsync();
            };

			headerStack.hBackMenu.GestureRecognizers.Add(tapGestureRecognizer4);

			ContentLayout.Children.Add(overallGrid);
		}

		/// <summary>
		/// Runs each time the page is shown, including when returning from a pushed page, and makes
		/// the side panel visible again.
		/// </summary>
		protected override async void OnAppearing()
		{
			base.OnAppearing();
			LeftPanel.Opacity = 1;
		}

		/// <summary>
		/// Asks the server for the profile. The reply's "results" entry is itself JSON holding an
		/// "object" entry, which is deserialized into CProfile. Empty fields are then filled in
		/// before the Profile page is pushed. A missing key or malformed JSON ends in the error
		/// alert.
		/// </summary>
		async void OnProfileButtonClicked(object sender, EventArgs e) //To view profile
		{
			param.action_name = "personnel.view_profile";
			param.tokenid = App.token;
			param.access_key_id = main.access_key_id;
			param.timestamp = DateTime.Now.ToString();
			// The signature hashes tokenid, action_name, timestamp and access_key_id joined in
			// that order, keyed with main.secretkey plus the token. DateTime.Now.ToString()
			// follows the current culture's format.
			param.signature = Encode.GenerateHash(param.tokenid + param.action_name + param.timestamp + param.access_key_id, (main.secretkey + App.token));
			param.input = new Dictionary<string, object>();

			try
			{
				Dictionary<string, object> profileData = gtr.sendRequest(param);
				object results = profileData["results"];
				Dictionary<string, object> profileLst = JsonConvert.DeserializeObject<Dictionary<string, object>>(results.ToString());
				var objectResult = profileLst["object"];
				CProfile profile = JsonConvert.DeserializeObject<CProfile>(objectResult.ToString());

				HRHelper.printMsg(objectResult.ToString());

				// An empty photo URL picks a bundled image by gender: 1 means male and any other
				// value female. A non-empty URL is prefixed with main.photourl. A null URL is not
				// equal to "" and is also prefixed.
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

				// Empty contact and address fields are shown as "-"; null fields are left as they
				// are.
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
				// The three address lines are joined with no separator, so "1 Main St" and "Town"
				// become "1 Main StTown".
				profile.address = profile.address1 + profile.address2 + profile.address3;

				Profile profilepage = new Profile(profile);
				await Navigation.PushAsync(profilepage);
			}
			catch (Exception ex)
			{
				string msg = "";
				// msg is filled in from the exception and shown with a retry prompt.
				ex.GetOriginalException(ref msg);
				await DisplayAlert("Error!", msg + System.Environment.NewLine + "Please try again!", "OK");
				return;
			}
		}

		async void OnLogoutButtonClicked(object sender, EventArgs e)
		{
			// After the user confirms, the stored token and profile rows are deleted before the
			// server is contacted. The local login state is therefore cleared even if the request
			// fails.
			bool answer = await DisplayAlert("Logout", "Do you want to logout?", "Yes", "No");
			if (answer)
			{
				App.IsUserLoggedIn = false;
				SQLiteConnection cloginToken = DependencyService.Get<SQLiteInterface>().GetConnection();
				// CreateTable makes sure the table exists before it is queried. Only the first
				// row, if any, is deleted.
				cloginToken.CreateTable<Token>();
				Token token = cloginToken.Table<Token>().FirstOrDefault();
				if (token != null)
					cloginToken.Delete(token);

				SQLiteConnection cUserProfile = DependencyService.Get<SQLiteInterface>().GetConnection();
				cUserProfile.CreateTable<UserProfile>();
				UserProfile profile = cUserProfile.Table<UserProfile>().FirstOrDefault();

				if (profile != null)
				{
					cUserProfile.Delete(profile);
				}

				Parameter param = new Parameter();
				param.action_name = "logout";
				param.tokenid = App.token;
				param.access_key_id = main.access_key_id;
				param.timestamp = DateTime.Now.ToString();
				param.signature = Encode.GenerateHash(param.tokenid + param.action_name + param.timestamp + param.access_key_id, (main.secretkey + App.token));
				GETWebRequest gtr = new GETWebRequest();
				try
				{
					Dictionary<string, object> message = gtr.sendRequest(param);

					bool success = false;
					// Logout counts as successful when the "status" entry's text contains
					// "success".
					foreach (KeyValuePair<string, object> entry in message)
					{
						if (entry.Key.ToString().Equals("status") && entry.Value.ToString().Contains("success"))
						{
							success = true;
						}
					}

					if (success)
					{
						await DisplayAlert("Success", "Logout successful!", "OK");
					}
					else
					{
						await DisplayAlert("Error", "Logout unsuccessful!", "OK");
					}

					// Whatever status the server returned, the token is cleared and the login page
					// becomes the root. If the request throws, only the alert is shown, App.token
					// keeps its value and the page stays in place.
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
					string msg = "";
					ex.GetOriginalException(ref msg);
					await DisplayAlert("Error!", msg + System.Environment.NewLine + "Please try again!", "OK");
					return;
				}

			}
		}
		/// <summary>
		/// Wraps a title row and a sub-item stack in an ExpandableView whose title row handles the
		/// taps. The template returns the same subStack instance each time the section opens.
		/// </summary>
		private View CreateExpandable(StackLayout titlestack, StackLayout subStack, Xamarin.Forms.Image arrow)
		{
			var expand = new Expandable.ExpandableView
			{
				TouchHandlerView = titlestack,
			};

			expand.PrimaryView = new StackLayout { Children = { titlestack } };

			expand.SecondaryViewTemplate = new DataTemplate(() =>
			{
				return subStack;
			});

			// The arrow turns to 90 degrees when the section collapses and back to 0 when it
			// expands, over 250 ms. Any other status leaves value at -1 and nothing rotates.
			expand.StatusChanged += async (s, e) =>
			{
				int value = -1;

				switch (e.Status)
				{
					case Expandable.ExpandStatus.Collapsed:
						value = 90;
						break;

					case Expandable.ExpandStatus.Expanded:
						value = 0;
						break;
				}

				if (value != -1)
					await arrow.RotateTo(value, 250, Easing.BounceIn);
			};


			return expand;
		}

		/// <summary>
		/// Sends the current year as "zyear" with action leave.compose_leave. It reads "results",
		/// or "error_msg" when "results" is absent, parses that text as a JSON object and takes its
		/// "leavetypelist" entry. Without that entry an empty list is passed to ViewLeaveStatus. If
		/// neither key exists, or the text is not a JSON object, the code ends in the error alert.
		/// </summary>
		async void OnLeaveStatusButtonClicked(object sender, EventArgs e)
		{
			DateTime myDateTime = DateTime.Now;
			int zyear = myDateTime.Year;

			Parameter paramInput = new Parameter();
			Dictionary<string, object> dict = new Dictionary<string, object>();
			dict.Add("zyear", zyear.ToString());

			paramInput.action_name = "leave.compose_leave";
			paramInput.tokenid = App.token;
			paramInput.access_key_id = main.access_key_id;
			paramInput.timestamp = DateTime.Now.ToString();
			paramInput.signature = Encode.GenerateHash(paramInput.tokenid + paramInput.action_name + paramInput.timestamp + paramInput.access_key_id, (main.secretkey + App.token));
			paramInput.input = dict;

			GETWebRequest gtr = new GETWebRequest();

			try
			{
				Dictionary<string, object> message = gtr.sendRequest(paramInput);
				object obj = "";
				// TryGetValue already stores the value in obj, so the indexer read on the next
				// line returns the same object.
				if (message.TryGetValue("results", out obj))
				{
					obj = message["results"];
				}
				else
				{
					obj = message["error_msg"];
				}
				HRHelper.printMsg(obj.ToString());

				List<CLeave> leaveTypeList = new List<CLeave>();

				message = JsonConvert.DeserializeObject<Dictionary<string, object>>(obj.ToString());

				foreach (KeyValuePair<string, object> pair in message)
				{
					if (pair.Key == "leavetypelist")
					{
						leaveTypeList = JsonConvert.DeserializeObject<List<CLeave>>(pair.Value.ToString());
					}
				}

				ViewLeaveStatus page = new ViewLeaveStatus(leaveTypeList);
				await Navigation.PushAsync(page);
			}
			catch (Exception ex)
			{
				string msg = "";
				ex.GetOriginalException(ref msg);
				await DisplayAlert("Error!", msg + System.Environment.NewLine + "Please try again!", "OK");
				return;
			}
		}

		async void OnApprovalButtonClicked(object sender, EventArgs e)
		{
			Approval approvalPage = new Approval();
			await Navigation.PushAsync(approvalPage);
		}

		/// <summary>
		/// These wrappers call async void handlers without awaiting them; each handler deals with
		/// its own errors.
		/// </summary>
		async void OnLeaveApplicationsTapped(object s, EventArgs e)
		{
			OnLeaveStatusButtonClicked(s, e);
		}
		async void OnApprovalApplicationsTapped(object s, EventArgs e)
		{
			OnApprovalButtonClicked(s, e);
		}
		/// <summary>
		/// Same toggle as the header side-menu tap set up in the constructor.
		/// </summary>
		void OnSideMenuTapped(object s, EventArgs e)
		{
			IsShowLeftPanel = !IsShowLeftPanel;
		}
		void OnPanelHeaderTapped(object s, EventArgs e)
		{
			ClosePanel();
		}
        /// <summary>
        /// Same steps as the back-arrow lambda in the constructor: hide the panel, then pop.
        /// </summary>
        async void OnBackTapped(object s, EventArgs e)
		{
			LeftPanel.Opacity = 0;
			await Navigation.PopAsync();
		}
	}
}
