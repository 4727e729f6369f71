/*
 * Builds the app's home screen as a side-bar page: a scrollable grid of menu tiles sits between a
 * header and a footer, with a slide-in left panel. A tile tap either pushes another page directly
 * or sends a signed request through GETWebRequest first. In the second case it parses the JSON in
 * the reply's "results" entry with Newtonsoft.Json and passes the typed list or object to the next
 * page. Each signed request fills a Parameter with an action name, App.token, main.access_key_id,
 * a timestamp and a hash of those values. The Profile, Leave, Dashboard and Employee Directory
 * handlers share the param and gtr fields, while the other requests build their own. Tile sizes
 * come from the page width in the constructor and again in OnAppearing, which also sizes the side
 * menu and checks the installed version with the server.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using SQLite;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Maps;

using Newtonsoft.Json;

using IxroMex.ELRANIX;

using ScnSideMenu.Forms;

using FreshEssentials;

namespace IxroMex.ELRANIX
{
	/// <summary>
	/// Derives from SideBarPage with panels on both sides. The constructor fills LeftPanel.Content
	/// and ContentLayout, which come from the base class, rather than setting this page's Content.
	/// </summary>
	public class MainPage : SideBarPage
	{
		/// <summary>
		/// Shared request sender used by the Profile, Leave, Dashboard and Employee Directory
		/// handlers. The Medical, Logout and version-check code each create a local instance
		/// instead.
		/// </summary>
		GETWebRequest gtr = new GETWebRequest ();
		/// <summary>
		/// Shared request parameters. Each handler that uses this object overwrites action_name,
		/// tokenid, access_key_id, timestamp, signature and input before sending, so no value from
		/// an earlier tap is carried into the next request.
		/// </summary>
		Parameter param = new Parameter ();

		/// <summary>
		/// Calendar year, read once when the page is built. The leave request sends it as text
		/// under the "zyear" input key, and it is not refreshed later.
		/// </summary>
		int zyear;

		/// <summary>
		/// Tile images. Each one's width and height come from the page width in both sizing passes,
		/// and the ones with working tap handlers open a feature page.
		/// </summary>
		Image onDashboard { get; set; }
		Image onProfile { get; set; }
		Image onLeave { get; set; }
		Image onTimeManagement { get; set; }
		Image onTraining { get; set; }
		Image onClaim { get; set; }
		Image onIContract { get; set; }
		Image onAppraisal { get; set; }
		Image onMedical { get; set; }
		Image onAnnouncement { get; set; }
		Image onThijari { get; set; }
		Image onPMCare { get; set; }
		Image onEmployeeDirectory { get; set; }
		Image bAnnouncement { get; set; }
		Image bProfile { get; set; }
		Image bSearch { get; set; }
		Image bCalendar { get; set; }
		/// <summary>
		/// The profile picture sits inside pictureframe. Both are sized 20 units larger than a tile
		/// in each direction.
		/// </summary>
		Image profilepicture { get; set; }
		AdvancedFrame pictureframe { get; set; }
		/// <summary>
		/// Caption labels are created hidden, and both sizing passes switch them visible.
		/// </summary>
		Label dashboardLbl { get; set; }
		Label personnelLbl { get; set; }
		Label leaveLbl { get; set; }
		Label timeLbl { get; set; }
		Label trainingLbl { get; set; }
		Label claimLbl { get; set; }
		Label icontractLbl { get; set; }
		Label appraisalLbl { get; set; }
		Label medicalLbl { get; set; }
		Label announcementLbl { get; set; }
		Label employeeDirectoryLbl { get; set; }

		/// <summary>
		/// Holds the tile grid so the tiles can scroll when they are taller than the star-sized
		/// middle row of the content grid.
		/// </summary>
		public ScrollView scrollView { get; set; }
		/// <summary>
		/// Left side menu content. OnAppearing sets its menuView height from the measured page
		/// height.
		/// </summary>
		public SideBarPanel sideBar { get; set; }

		/// <summary>
		/// Builds the widgets in a fixed order: picture frame, tile grid, one image-caption stack
		/// per feature, a sizing pass, then header, scroll view, footer and the outer grid, and
		/// finally the side bar. The side bar must come after the header because it is constructed
		/// with the header's HeightRequest.
		/// </summary>
		public MainPage () : base (PanelSetEnum.psLeftRight)
		{
			DateTime now = DateTime.Now;
			// Captured once here and reused by every leave request made from this page.
			zyear = now.Year;

			Title = main.pageTitle;

			// On iOS, pages pushed from here show "Home" as their back button text. Other
			// platforms keep the default.
			if (Device.RuntimePlatform == "iOS") {
				NavigationPage.SetBackButtonTitle (this, "Home");
			}
			// The page draws its own HeaderStack, so the navigation bar is hidden.
			NavigationPage.SetHasNavigationBar (this, false);

			BackgroundColor = Color.White;

			var personnelstack = new StackLayout{ Orientation = StackOrientation.Horizontal };
			profilepicture = new Image ();
			profilepicture.Aspect = Aspect.Fill;
			profilepicture.HorizontalOptions = LayoutOptions.Center;
			profilepicture.VerticalOptions = LayoutOptions.Center;
			pictureframe = new AdvancedFrame ();
			pictureframe.OutlineColor = Color.White;
			pictureframe.BackgroundColor = Color.Transparent;
			pictureframe.Content = profilepicture;
			// Copies the frame's current size requests, which have not been set yet. The sizing
			// pass further down overwrites both values explicitly.
			profilepicture.HeightRequest = pictureframe.HeightRequest;
			profilepicture.WidthRequest = pictureframe.WidthRequest;
			personnelstack.Children.Add (pictureframe);
			personnelstack.HorizontalOptions = LayoutOptions.Center;
			personnelstack.VerticalOptions = LayoutOptions.Center;
			personnelstack.Margin = new Thickness (0, 10, 0, 10);

			Grid grid = new Grid {
				VerticalOptions = LayoutOptions.FillAndExpand
			};

			// Two equal star columns split the grid width evenly between the tiles in each row.
			grid.ColumnDefinitions.Add (new ColumnDefinition () { Width = new GridLength (1, GridUnitType.Star) });
			grid.ColumnDefinitions.Add (new ColumnDefinition () { Width = new GridLength (1, GridUnitType.Star) });

			grid.Margin = new Thickness (20, 20, 20, 20);

			// Three auto-height rows, each as tall as its tallest tile stack.
			grid.RowDefinitions.Add (new RowDefinition () { Height = new GridLength (1, GridUnitType.Auto) });
			grid.RowDefinitions.Add (new RowDefinition () { Height = new GridLength (1, GridUnitType.Auto) });
			grid.RowDefinitions.Add (new RowDefinition () { Height = new GridLength (1, GridUnitType.Auto) });

			// Dashboard Button
			onDashboard = new Image {
				Source = "imgDashboard.png",
				HorizontalOptions = LayoutOptions.Center,
				WidthRequest = main.menu_image_width,
				HeightRequest = main.menu_image_height
			};

			// The lambda only forwards to an async void handler that catches its own errors, so
			// nothing is awaited here. The other forwarding taps below follow the same pattern.
			var dashboardTapGestureRecognizer = new TapGestureRecognizer ();
			dashboardTapGestureRecognizer.Tapped += async (s, e) => {
				OnDashboardButtonClicked (s, e);
			};
			onDashboard.GestureRecognizers.Add (dashboardTapGestureRecognizer);

			dashboardLbl = new Label {
				Margin = new Thickness (10, 0, 10, 0), // it admits a Thickness object to configure its outer spacing
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
				FontSize = main.menu_font,
				Text = "Dashboard",
				TextColor = main.outlineColor,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
				IsVisible = false
			};

			// Each feature tile is a vertical stack of image over caption, spaced by
			// main.menu_margin.
			StackLayout stack = new StackLayout {
				Orientation = StackOrientation.Vertical,
				Children =
					{
						onDashboard,
						dashboardLbl
					},
				Margin = main.menu_margin
			};

			Frame fDashboard = new Frame {

				BackgroundColor = main.semiTransparentColorWhite,
				Content = stack
					
			};

			// Profile Button
			onProfile = new Image {
				Source = "imgPersonnel.png",
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				WidthRequest = main.menu_image_width,
				HeightRequest = main.menu_image_height
			};
			var profileTapGestureRecognizer = new TapGestureRecognizer ();
			profileTapGestureRecognizer.Tapped += async (s, e) => {
				OnProfileButtonClicked (s, e);
			};
			onProfile.GestureRecognizers.Add (profileTapGestureRecognizer);
			personnelLbl = new Label {
				Margin = new Thickness (10, 0, 10, 0), // it admits a Thickness object to configure its outer spacing
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				FontSize = main.menu_font,
				Text = "Profile",
				TextColor = main.outlineColor,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
				IsVisible = false
			};

			StackLayout stack1 = new StackLayout {
				Orientation = StackOrientation.Vertical,
				Children =
					{
						onProfile,
						personnelLbl
					},
				HorizontalOptions = LayoutOptions.Center,
				Margin = main.menu_margin
			};
			Frame fProfile = new Frame {
				BackgroundColor = main.semiTransparentColorWhite,
				OutlineColor = main.semiTransparentColor,
				Content = stack1
			};

			// Leave Button
			onLeave = new Image {
				Source = "imgLeave.png",
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				WidthRequest = main.menu_image_width,
				HeightRequest = main.menu_image_height
			};
			var leaveTapGestureRecognizer = new TapGestureRecognizer ();
			leaveTapGestureRecognizer.Tapped += async (s, e) => {
				OnLeaveMenuButtonClicked (s, e);
			};
			onLeave.GestureRecognizers.Add (leaveTapGestureRecognizer);
			leaveLbl = new Label {
				Margin = new Thickness (10, 0, 10, 0), // it admits a Thickness object to configure its outer spacing
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				FontSize = main.menu_font,
				Text = "Leave",
				TextColor = main.outlineColor,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
				IsVisible = false
			};

			StackLayout stack2 = new StackLayout {
				Orientation = StackOrientation.Vertical,
				Children =
					{
						onLeave,
						leaveLbl
					},
				HorizontalOptions = LayoutOptions.Center,
				Margin = main.menu_margin
			};
			Frame fLeave = new Frame {
				BackgroundColor = main.semiTransparentColorWhite,
				OutlineColor = main.semiTransparentColor,
				Content = stack2
			};

			// Time Management Button
			onTimeManagement = new Image {
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				WidthRequest = main.menu_image_width,
				HeightRequest = main.menu_image_height
			};
			var timeTapGestureRecognizer = new TapGestureRecognizer ();
			timeTapGestureRecognizer.Tapped += (s, e) => {
			};
			onTimeManagement.GestureRecognizers.Add (timeTapGestureRecognizer);
			timeLbl = new Label {
				Margin = new Thickness (10, 0, 10, 0), // it admits a Thickness object to configure its outer spacing
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				FontSize = main.menu_font,
				Text = "Time Mgmt",
				TextColor = main.outlineColor,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
				IsVisible = false
			};

			StackLayout stack3 = new StackLayout {
				Orientation = StackOrientation.Vertical,
				Children =
					{
						onTimeManagement,
						timeLbl
					},
				HorizontalOptions = LayoutOptions.Center
			};

			// Training Button
			onTraining = new Image {
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				WidthRequest = main.menu_image_width,
				HeightRequest = main.menu_image_height
			};
			var trainingTapGestureRecognizer = new TapGestureRecognizer ();
			trainingTapGestureRecognizer.Tapped += (s, e) => {
			};
			onTraining.GestureRecognizers.Add (trainingTapGestureRecognizer);
			trainingLbl = new Label {
				Margin = new Thickness (10, 0, 10, 0), // it admits a Thickness object to configure its outer spacing
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
				FontSize = main.menu_font,
				Text = "Training",
				TextColor = main.outlineColor,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
				IsVisible = false
			};

			StackLayout stack4 = new StackLayout {
				Orientation = StackOrientation.Vertical,
				Children =
					{
						onTraining,
						trainingLbl
					},
				HorizontalOptions = LayoutOptions.Center
			};

			// Claim Button
			onClaim = new Image {
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				WidthRequest = main.menu_image_width,
				HeightRequest = main.menu_image_height
			};
			var claimTapGestureRecognizer = new TapGestureRecognizer ();
			claimTapGestureRecognizer.Tapped += (s, e) => {
			};
			onClaim.GestureRecognizers.Add (claimTapGestureRecognizer);
			claimLbl = new Label {
				Margin = new Thickness (10, 0, 10, 0), // it admits a Thickness object to configure its outer spacing
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
				FontSize = main.menu_font,
				Text = "Claims",
				TextColor = main.outlineColor,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
				IsVisible = false
			};

			StackLayout stack5 = new StackLayout {
				Orientation = StackOrientation.Vertical,
				Children =
					{
						onClaim,
						claimLbl
					}
			};

			// iContract Button
			onIContract = new Image {
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				WidthRequest = main.menu_image_width,
				HeightRequest = main.menu_image_height
			};
			var icontractTapGestureRecognizer = new TapGestureRecognizer ();
			icontractTapGestureRecognizer.Tapped += (s, e) => {
			};
			onIContract.GestureRecognizers.Add (icontractTapGestureRecognizer);
			icontractLbl = new Label {
				Margin = new Thickness (10, 0, 10, 0), // it admits a Thickness object to configure its outer spacing
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
				FontSize = main.menu_font,
				Text = "iContract",
				TextColor = main.outlineColor,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
				IsVisible = false
			};

			StackLayout stack6 = new StackLayout {
				Orientation = StackOrientation.Vertical,
				Children =
					{
						onIContract,
						icontractLbl
					}
			};

			// Appraisal Button
			onAppraisal = new Image {
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				WidthRequest = main.menu_image_width,
				HeightRequest = main.menu_image_height
			};
			var appraisalTapGestureRecognizer = new TapGestureRecognizer ();
			appraisalTapGestureRecognizer.Tapped += async (s, e) => {
				// The Appraisal tap pushes AppraisalMenu directly, without sending any request
				// first.
				await Navigation.PushAsync (new AppraisalMenu ());
			};
			onAppraisal.GestureRecognizers.Add (appraisalTapGestureRecognizer);
			appraisalLbl = new Label {
				Margin = new Thickness (10, 0, 10, 0), // it admits a Thickness object to configure its outer spacing
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
				FontSize = main.menu_font,
				Text = "Appraisal",
				TextColor = main.outlineColor,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
				IsVisible = false
			};

			StackLayout stack7 = new StackLayout {
				Orientation = StackOrientation.Vertical,
				Children =
					{
						onAppraisal,
						appraisalLbl
					}
			};

			// Medical Button
			onMedical = new Image {
				Source = "imgMedical.png",
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				WidthRequest = main.menu_image_width,
				HeightRequest = main.menu_image_height
			};

			var medicalTapGestureRecognizer = new TapGestureRecognizer ();
			medicalTapGestureRecognizer.Tapped += async (s, e) => {
				OnMedicalBalanceButtonClicked (s, e);
			};
			onMedical.GestureRecognizers.Add (medicalTapGestureRecognizer);
			medicalLbl = new Label {
				Margin = new Thickness (10, 0, 10, 0), // it admits a Thickness object to configure its outer spacing
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
				FontSize = main.menu_font,
				Text = "Medical",
				TextColor = main.outlineColor,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
				IsVisible = false
			};

			StackLayout stack8 = new StackLayout {
				Orientation = StackOrientation.Vertical,
				Children =
					{
						onMedical,
						medicalLbl
					},
				Margin = main.menu_margin
			};

			Frame fMedical = new Frame {
				BackgroundColor = main.semiTransparentColorWhite,
				OutlineColor = main.semiTransparentColor,
				Content = stack8
			};


			// Announcement Button
			onAnnouncement = new Image {
				Source = "imgAnnouncement.png",
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				WidthRequest = main.menu_image_width,
				HeightRequest = main.menu_image_height
			};
			var announcementTapGestureRecognizer = new TapGestureRecognizer ();
			announcementTapGestureRecognizer.Tapped += async (s, e) => {
				OnAnnouncementButtonClicked (s, e);
			};
			onAnnouncement.GestureRecognizers.Add (announcementTapGestureRecognizer);
			announcementLbl = new Label {
				Margin = new Thickness (10, 0, 10, 0), // it admits a Thickness object to configure its outer spacing
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
				FontSize = main.menu_font,
				Text = "Announcement",
				TextColor = main.outlineColor,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
				IsVisible = false
			};

			StackLayout stack9 = new StackLayout {
				Orientation = StackOrientation.Vertical,
				Children =
					{
						onAnnouncement,
						announcementLbl
					},
				Margin = main.menu_margin
			};
			Frame fAnnouncement = new Frame {
				BackgroundColor = main.semiTransparentColorWhite,
				OutlineColor = main.semiTransparentColor,
				Content = stack9
			};

			// THiJARI
			onThijari = new Image {
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				WidthRequest = main.menu_image_width,
				HeightRequest = main.menu_image_height
			};
			var thijariTapGestureRecognizer = new TapGestureRecognizer ();
			thijariTapGestureRecognizer.Tapped += async (s, e) => {

				string url = "";
				string appurl = "";

				// On Android, both the store link and the launch link come from
				// main.urlTHiJARIAndroid. Every other platform takes them from two separate
				// fields.
				if (Device.RuntimePlatform == "Android") {
					url = main.urlTHiJARIAndroid;
					appurl = main.urlTHiJARIAndroid;
				} else {
					url = main.urlTHiJARIiOS;
					appurl = main.urlLaunchTHiJARIiOS;
				}

				// The external app opens only if the user picks "Yes". The first argument is false
				// here, while the version prompt in OnAppearing passes true.
				if (await DisplayAlert ("THiJARI", "Do you want to proceed to THiJARI application?", "Yes", "No")) {
					DependencyService.Get<IOpenApp> ().OpenExternalApp (false, url, appurl);
				}
			};
			onThijari.GestureRecognizers.Add (thijariTapGestureRecognizer);
			// Unlike the other captions, this label is visible from the start and is not kept in a
			// field, so the sizing passes never touch it.
			var thijariLbl = new Label {
				Margin = new Thickness (10, 0, 10, 0), // it admits a Thickness object to configure its outer spacing
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
				FontSize = main.menu_font,
				Text = "THiJARI",
				TextColor = main.outlineColor,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
				IsVisible = true
			};

			StackLayout stack10 = new StackLayout {
				Orientation = StackOrientation.Vertical,
				Children =
					{
						onThijari,
						thijariLbl
					}
			};

			// PMCare
			onPMCare = new Image {
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				WidthRequest = main.menu_image_width,
				HeightRequest = main.menu_image_height
			};
			var pmcareTapGestureRecognizer = new TapGestureRecognizer ();
			pmcareTapGestureRecognizer.Tapped += async (s, e) => {

				string url = "";
				string appurl = "";

				// Same platform split as the THiJARI tile, using the PMCare+ fields.
				if (Device.RuntimePlatform == "Android") {
					url = main.urlPMCareAndroid;
					appurl = main.urlPMCareAndroid;
				} else {
					url = main.urlPMCareiOS;
					appurl = main.urlLaunchPMCareiOS;
				}

				if (await DisplayAlert ("PMCare+", "Do you want to proceed to PMCare+ application?", "Yes", "No")) {
					DependencyService.Get<IOpenApp> ().OpenExternalApp (false, url, appurl);
				}
			};
			onPMCare.GestureRecognizers.Add (pmcareTapGestureRecognizer);
			var pmcareLbl = new Label {
				Margin = new Thickness (10, 0, 10, 0), // it admits a Thickness object to configure its outer spacing
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
				FontSize = main.menu_font,
				Text = "PMCare+",
				TextColor = main.outlineColor,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
				IsVisible = true
			};

			StackLayout stack11 = new StackLayout {
				Orientation = StackOrientation.Vertical,
				Children =
					{
						onPMCare,
						pmcareLbl
					}
			};

			// Employee Directory Menu
			onEmployeeDirectory = new Image {
				Source = "imgEmployeeDirectory.png",
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				WidthRequest = main.menu_image_width,
				HeightRequest = main.menu_image_height
			};
			var employeeDirectoryTapGestureRecognizer = new TapGestureRecognizer ();
			employeeDirectoryTapGestureRecognizer.Tapped += async (s, e) => {
				OnEmployeeDirectoryMenuButtonClicked (s, e);
			};
			onEmployeeDirectory.GestureRecognizers.Add (employeeDirectoryTapGestureRecognizer);
			employeeDirectoryLbl = new Label {
				Margin = new Thickness (10, 0, 10, 0), // it admits a Thickness object to configure its outer spacing
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				FontSize = main.menu_font,
				Text = "Employee Directory",
				TextColor = main.outlineColor,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
				IsVisible = false
			};

			StackLayout stack12 = new StackLayout {
				Orientation = StackOrientation.Vertical,
				Children =
					{
						onEmployeeDirectory,
						employeeDirectoryLbl
					},
				HorizontalOptions = LayoutOptions.Center,
				Margin = main.menu_margin
			};
			Frame fEmployeeDirectory = new Frame {
				BackgroundColor = main.semiTransparentColorWhite,
				OutlineColor = main.semiTransparentColor,
				Content = stack12
			};

			// Six stacks are placed in the grid. Row 0 holds Dashboard and Announcement, row 1
			// Profile and Leave, and row 2 Medical and Employee Directory. The second argument is
			// the column and the third is the row.
			grid.Children.Add (stack, 0, 0);
			grid.Children.Add (stack9, 1, 0);
			grid.Children.Add (stack1, 0, 1);
			grid.Children.Add (stack2, 1, 1);
			grid.Children.Add (stack8, 0, 2);
			grid.Children.Add (stack12, 1, 2);

			// These are whatever size the page reports before layout, so OnAppearing repeats this
			// whole pass once the page has been measured.
			double w = Width;
			double h = Height;

			// Each tile image is a square one fifth of the page width: half the width per column,
			// divided by 2.5. For a page 400 wide, cw = 400 / 2 / 2.5 = 80.
			double cw = w / 2 / 2.5;
			double ch = cw;

			onDashboard.WidthRequest = cw;
			onProfile.WidthRequest = cw;
			onLeave.WidthRequest = cw;
			onTimeManagement.WidthRequest = cw;
			onTraining.WidthRequest = cw;
			onClaim.WidthRequest = cw;
			onIContract.WidthRequest = cw;
			onAppraisal.WidthRequest = cw;
			onMedical.WidthRequest = cw;
			onAnnouncement.WidthRequest = cw;
			onThijari.WidthRequest = cw;
			onPMCare.WidthRequest = cw;
			onEmployeeDirectory.WidthRequest = cw;

			onDashboard.HeightRequest = ch;
			onProfile.HeightRequest = ch;
			onLeave.HeightRequest = ch;
			onTimeManagement.HeightRequest = ch;
			onTraining.HeightRequest = ch;
			onClaim.HeightRequest = ch;
			onIContract.HeightRequest = ch;
			onAppraisal.HeightRequest = ch;
			onMedical.HeightRequest = ch;
			onAnnouncement.HeightRequest = ch;
			onThijari.HeightRequest = ch;
			onPMCare.HeightRequest = ch;
			onEmployeeDirectory.HeightRequest = ch;
			// The frame and picture get 20 more than a tile in each direction, so an 80 tile gives
			// them 100 by 100.
			pictureframe.HeightRequest = ch + 20;
			pictureframe.WidthRequest = cw + 20;
			profilepicture.HeightRequest = ch + 20;
			profilepicture.WidthRequest = cw + 20;

			dashboardLbl.IsVisible = true;
			personnelLbl.IsVisible = true;
			leaveLbl.IsVisible = true;
			timeLbl.IsVisible = true;
			trainingLbl.IsVisible = true;
			claimLbl.IsVisible = true;
			icontractLbl.IsVisible = true;
			appraisalLbl.IsVisible = true;
			medicalLbl.IsVisible = true;
			announcementLbl.IsVisible = true;
			employeeDirectoryLbl.IsVisible = true;

			LeftSwipeSize = 10;
			TransparentSize = new Thickness (50, 0, 50, 20);
			var leftPanelTapGestureRecognizer = new TapGestureRecognizer ();
			// Tapping the header's side-menu icon toggles the left panel open or closed.
			leftPanelTapGestureRecognizer.Tapped += (s, e) => { IsShowLeftPanel = !IsShowLeftPanel; };
			// HeaderStack receives this page's MenuEnum value and false. Its HeightRequest is used
			// later to build the side bar.
			var header = new HeaderStack ((int)MenuEnum.PageHome, false);
			header.hSideMenu.GestureRecognizers.Add (leftPanelTapGestureRecognizer);
			var menuStack = new StackLayout ();
			menuStack.Children.Add (grid);
			scrollView = new ScrollView { Content = menuStack };

			var footer = new FooterStack ();

			// Adds 30 units of bottom padding to the footer, on iOS only.
			if (Device.RuntimePlatform == "iOS") {
				footer.Padding = new Thickness (0, 0, 0, 30);
			}

			Grid contentStack = new Grid {
				ColumnSpacing = 0,
				RowSpacing = 0,
				VerticalOptions = LayoutOptions.FillAndExpand
			};

			// The row layout differs by platform. iOS gets a TopBarStack row of main.TopBarHeight
			// first and a footer row of main.FooterHeight. Other platforms get a 40-high footer
			// row. The 40-high header row and the star row for the scroll view are common to both.
			if (Device.RuntimePlatform == "iOS") {
				contentStack.RowDefinitions.Add (new RowDefinition { Height = new GridLength (main.TopBarHeight, GridUnitType.Absolute) });
			}

			contentStack.RowDefinitions.Add (new RowDefinition { Height = new GridLength (40, GridUnitType.Absolute) });
			contentStack.RowDefinitions.Add (new RowDefinition { Height = new GridLength (1, GridUnitType.Star) });

			if (Device.RuntimePlatform == "iOS") {
				contentStack.RowDefinitions.Add (new RowDefinition { Height = new GridLength (main.FooterHeight, GridUnitType.Absolute) });
			} else {
				contentStack.RowDefinitions.Add (new RowDefinition { Height = new GridLength (40, GridUnitType.Absolute) });
			}

			// Row indices must match the definitions above. On iOS every part moves down one row
			// because row 0 is the top bar, so adding or removing a row definition means updating
			// these indices.
			if (Device.RuntimePlatform == "iOS") {
				contentStack.Children.Add (new TopBarStack (), 0, 0);
				contentStack.Children.Add (header, 0, 1);
				contentStack.Children.Add (scrollView, 0, 2);
				contentStack.Children.Add (footer, 0, 3);
			} else {
				contentStack.Children.Add (header, 0, 0);
				contentStack.Children.Add (scrollView, 0, 1);
				contentStack.Children.Add (footer, 0, 2);
			}

			// The panel is built from the header's HeightRequest, which is why the header is
			// created earlier.
			sideBar = new SideBarPanel (header.HeightRequest);
			var overlayTapGestureRecognizer = new TapGestureRecognizer ();
			// Tapping the side bar's header area closes the panel.
			overlayTapGestureRecognizer.Tapped += (s, e) => { ClosePanel (); };
			sideBar.headerMenu.GestureRecognizers.Add (overlayTapGestureRecognizer);

			sideBar.BackgroundColor = main.sideMenuBgColor;

			// The left panel stays invisible until OnAppearing sets its opacity back to 1.
			LeftPanel.Opacity = 0;

			SpeedAnimatePanel = 200;

			LeftPanel.Content = sideBar;

			// The outer grid goes into the base class's ContentLayout, which holds the page's
			// visible body.
			ContentLayout.Children.Add (contentStack);
		}

		/// <summary>
		/// Fetches the level list and opens SearchEmployee with it. It sends mobile.olevel_listing
		/// with an empty input through the shared param and gtr, then parses the "results" text as
		/// a JSON object. Only the "olevellist" key is read, as a List&lt;COLevel&gt;. If that key
		/// is missing, the page still opens with an empty list.
		/// </summary>
		async void OnEmployeeDirectoryMenuButtonClicked (object s, EventArgs e)
		{
			Dictionary<string, Object> param1 = new Dictionary<string, Object> ();
			param.action_name = "mobile.olevel_listing";
			param.tokenid = App.token;
			param.access_key_id = main.access_key_id;
			// DateTime.Now.ToString uses the device's current culture format. The exact same text
			// is both sent and fed into the hash.
			param.timestamp = DateTime.Now.ToString ();
			// The hash covers tokenid + action_name + timestamp + access_key_id in that order and
			// is keyed by main.secretkey + App.token. Every tile request uses this pattern, while
			// the version check keys with main.secretkey alone.
			param.signature = Encode.GenerateHash (param.tokenid + param.action_name + param.timestamp + param.access_key_id, main.secretkey + App.token);
			param.input = param1;

			try {
				// sendRequest returns the dictionary directly rather than a task, so this call
				// completes before anything below runs.
				Dictionary<string, Object> res = gtr.sendRequest (param);

				Object results = "";

				// If "results" is absent, "error_msg" is used instead. If neither key exists, the
				// indexer throws KeyNotFoundException and the catch shows an alert. An error_msg
				// that is not a JSON object makes the deserialize below throw, which ends in the
				// same alert.
				if (res.TryGetValue ("results", out results)) {
					results = res ["results"];
				} else {
					results = res ["error_msg"];
				}

				HRHelper.printMsg (results.ToString ());

				List<COLevel> levels = new List<COLevel> ();

				res = JsonConvert.DeserializeObject<Dictionary<string, Object>> (results.ToString ());

				foreach (KeyValuePair<string, Object> kvp in res) {
					if (kvp.Key.Equals ("olevellist")) {
						levels = JsonConvert.DeserializeObject<List<COLevel>> (kvp.Value.ToString ());
					}
				}

				SearchEmployee searchPage = new SearchEmployee (levels, 0);
				await Navigation.PushAsync (searchPage);
			} catch (Exception error) {
				string errorText = "";
				// GetOriginalException fills errorText by reference, and the alert adds a retry
				// prompt on a new line.
				error.GetOriginalException (ref errorText);
				await DisplayAlert ("Error!", errorText + System.Environment.NewLine + "Please try again!", "OK");
			}
		}

		/// <summary>
		/// Follows the same request pattern as the employee directory, with three differences. It
		/// uses local Parameter and GETWebRequest instances that shadow the fields. The action is
		/// medical.view_medical_balance. The "medicalbalance" key is parsed as
		/// List&lt;CMedicalBalance&gt; and passed to ViewMedicalBalance.
		/// </summary>
		async void OnMedicalBalanceButtonClicked (object sender, System.EventArgs e)
		{
			Parameter param = new Parameter ();
			Dictionary<string, Object> param1 = new Dictionary<string, Object> ();
			param.action_name = "medical.view_medical_balance";
			param.tokenid = App.token;
			param.access_key_id = main.access_key_id;
			param.timestamp = DateTime.Now.ToString ();
			param.signature = Encode.GenerateHash (param.tokenid + param.action_name + param.timestamp + param.access_key_id, (main.secretkey + App.token));
			param.input = param1;

			GETWebRequest gtr = new GETWebRequest ();

			try {

				Dictionary<string, Object> res = gtr.sendRequest (param);

				Object results = "";

				if (res.TryGetValue ("results", out results)) {
					results = res ["results"];
				} else {
					results = res ["error_msg"];
				}

				HRHelper.printMsg (results.ToString ());

				List<CMedicalBalance> medicalbalance = new List<CMedicalBalance> ();

				res = JsonConvert.DeserializeObject<Dictionary<string, object>> (results.ToString ());

				foreach (KeyValuePair<string, object> kvp in res) {
					// Only this key is read; other keys in the results object are ignored. If the
					// key is missing, the list stays empty and the page still opens.
					if (kvp.Key == "medicalbalance") {
						medicalbalance = JsonConvert.DeserializeObject<List<CMedicalBalance>> (kvp.Value.ToString ());
					}
				}

				ViewMedicalBalance viewMedicalbalance = new ViewMedicalBalance (medicalbalance);
				await Navigation.PushAsync (viewMedicalbalance);
			} catch (Exception error) {
				string errorText = "";
				error.GetOriginalException (ref errorText);
				await DisplayAlert ("Error!", errorText + System.Environment.NewLine + "Please try again!", "OK");
			}
		}

		/// <summary>
		/// Asks for confirmation, then clears local login state before telling the server. Because
		/// the local steps run first, a thrown request still leaves IsUserLoggedIn false and the
		/// stored rows deleted. In that case App.token is kept and the page is not replaced.
		/// </summary>
		async void OnLogoutButtonClicked (object sender, System.EventArgs e)
		{
			if (await DisplayAlert ("Logout", "Do you want to logout?", "Yes", "No")) {
				App.IsUserLoggedIn = false;

				// delete logged in token
				SQLiteConnection db = DependencyService.Get<SQLiteInterface> ().GetConnection ();
				// CreateTable makes sure the table exists before it is queried, so reading from a
				// fresh database does not fail.
				db.CreateTable<Token> ();
				// Only the first row is removed. FirstOrDefault returns null on an empty table,
				// and the null check skips the delete.
				var todelete = db.Table<Token> ().FirstOrDefault ();
				if (todelete != null)
					db.Delete (todelete);

				//delete all saved userprofile
				SQLiteConnection db2 = DependencyService.Get<SQLiteInterface> ().GetConnection ();
				db2.CreateTable<UserProfile> ();
				var todelete2 = db2.Table<UserProfile> ().FirstOrDefault ();
				if (todelete2 != null)
					db2.Delete (todelete2);

				// No input dictionary is set for this request. The token is still sent because
				// App.token is cleared only after the response arrives.
				Parameter param = new Parameter ();

				param.action_name = "logout";
				param.tokenid = App.token;
				param.access_key_id = main.access_key_id;
				param.timestamp = DateTime.Now.ToString ();
				param.signature = Encode.GenerateHash (param.tokenid + param.action_name + param.timestamp + param.access_key_id, (main.secretkey + App.token));

				GETWebRequest gtr = new GETWebRequest ();

				try {
					Dictionary<string, Object> res = gtr.sendRequest (param);

					bool success = false;

					foreach (KeyValuePair<string, Object> kvp in res) {
						// Success means some "status" entry whose text contains "success". Any
						// other reply shows the failure alert, but the steps after it run the same
						// way.
						if (kvp.Key.ToString ().Equals ("status") && kvp.Value.ToString ().Contains ("success")) {
							success = true;
						}
					}

					if (success) {
						await DisplayAlert ("Success", "Logout successful!", "OK");
					} else {
						await DisplayAlert ("Error", "Logout unsuccessful!", "OK");
					}

					// Cleared whether or not the server reported success, and the login page then
					// becomes the app's new root.
					App.token = null;

					// Replacing Application.Current.MainPage discards this page's navigation
					// stack. The login page gets a dark grey bar with white text.
					Application.Current.MainPage = new NavigationPage (new LoginPage ()) { BarBackgroundColor = main.darkGreyColor, BarTextColor = Color.White };

					await Navigation.PopToRootAsync ();
				} catch (Exception error) {
					string errorText = "";
					error.GetOriginalException (ref errorText);
					await DisplayAlert ("Error!", errorText + System.Environment.NewLine + "Please try again!", "OK");
				}
			}
		}

		/// <summary>
		/// Runs each time the page appears. It shows the left panel, repeats tile sizing with the
		/// page's Width at that moment, sizes the side menu, then checks the app version with the
		/// server. Being async void, the version request runs after the layout changes are already
		/// applied.
		/// </summary>
		protected override async void OnAppearing ()
		{
			base.OnAppearing ();

			// Pairs with the constructor setting the opacity to 0.
			LeftPanel.Opacity = 1;

			//Size stuff

			double w = Width;
			double h = Height;

			// Same formula as the constructor. For a page 360 wide, cw = 360 / 2 / 2.5 = 72, and
			// the picture frame becomes 92 by 92.
			double cw = w / 2 / 2.5;
			double ch = cw;

			onDashboard.WidthRequest = cw;
			onProfile.WidthRequest = cw;
			onLeave.WidthRequest = cw;
			onTimeManagement.WidthRequest = cw;
			onTraining.WidthRequest = cw;
			onClaim.WidthRequest = cw;
			onIContract.WidthRequest = cw;
			onAppraisal.WidthRequest = cw;
			onMedical.WidthRequest = cw;
			onAnnouncement.WidthRequest = cw;
			onThijari.WidthRequest = cw;
			onPMCare.WidthRequest = cw;
			onEmployeeDirectory.WidthRequest = cw;

			onDashboard.HeightRequest = ch;
			onProfile.HeightRequest = ch;
			onLeave.HeightRequest = ch;
			onTimeManagement.HeightRequest = ch;
			onTraining.HeightRequest = ch;
			onClaim.HeightRequest = ch;
			onIContract.HeightRequest = ch;
			onAppraisal.HeightRequest = ch;
			onMedical.HeightRequest = ch;
			onAnnouncement.HeightRequest = ch;
			onThijari.HeightRequest = ch;
			onPMCare.HeightRequest = ch;
			onEmployeeDirectory.HeightRequest = ch;
			pictureframe.HeightRequest = ch + 20;
			pictureframe.WidthRequest = cw + 20;
			profilepicture.HeightRequest = ch + 20;
			profilepicture.WidthRequest = cw + 20;

			dashboardLbl.IsVisible = true;
			personnelLbl.IsVisible = true;
			leaveLbl.IsVisible = true;
			timeLbl.IsVisible = true;
			trainingLbl.IsVisible = true;
			claimLbl.IsVisible = true;
			icontractLbl.IsVisible = true;
			appraisalLbl.IsVisible = true;
			medicalLbl.IsVisible = true;
			announcementLbl.IsVisible = true;
			employeeDirectoryLbl.IsVisible = true;

			// Side Menu	

			if (Device.RuntimePlatform == "iOS") {
				// Subtracts the 40-high header and footer rows, and iOS subtracts a further 20.
				// With a Height of 640 this gives 540 here and 560 on other platforms, and the
				// side menu then gets 580 or 600.
				main.contentStackHeight = Height - 40 - 40 - 20;
			} else {
				main.contentStackHeight = Height - 40 - 40;
			}

			// main.contentStackHeight is a shared value on main. Here the side menu adds 40 back
			// onto it.
			sideBar.menuView.HeightRequest = main.contentStackHeight + 40;

			/* Check for latest version */
			Parameter param = new Parameter ();
			param.action_name = "flex.mobile_version";
			param.tokenid = App.token;
			param.access_key_id = main.access_key_id;
			param.timestamp = DateTime.Now.ToString ();
			// Unlike the tile requests, this signature is keyed with main.secretkey alone. The
			// input carries main.versionName and main.platform.
			param.signature = Encode.GenerateHash (param.tokenid + param.action_name + param.timestamp + param.access_key_id, (main.secretkey));
			Dictionary<string, Object> param1 = new Dictionary<string, object> ();
			param1.Add ("version", main.versionName);
			param1.Add ("platform", main.platform);
			param.input = param1;

			GETWebRequest gtr = new GETWebRequest ();
			try {
				Dictionary<string, Object> res = gtr.sendRequest (param);

				bool error = false;

				foreach (KeyValuePair<string, Object> kvp in res) {
					// A status containing "error" triggers the update prompt. Any other reply, or
					// any exception, leaves the user undisturbed, because the catch below does
					// nothing.
					if (kvp.Key.ToString ().Equals ("status") && kvp.Value.ToString ().Contains ("error")) {
						error = true;
					}
				}

				if (error) {

					string appstore = "";
					string url = "";

					// Android uses main.urlAndroid with the Play Store wording. All other
					// platforms use main.urliOS with the App Store wording.
					if (Device.RuntimePlatform == "Android") {
						appstore = "Play Store";
						url = main.urlAndroid;
					} else {
						appstore = "App Store";
						url = main.urliOS;
					}


					// The store name is placed after main.getLatestUpdateMsg and followed by a
					// period. For example, "... Play Store." The store opens only when the user
					// picks "Update Now".
					if (await DisplayAlert ("Latest Version!", main.getLatestUpdateMsg + appstore + ".", "Update Now", "Later")) {
						// The same link is passed for both URL arguments here.
						DependencyService.Get<IOpenApp> ().OpenExternalApp (true, url, url);
					}
				}
			} catch (Exception) {
			}
		}

		/// <summary>
		/// Fetches the user's profile and opens Profile. Unlike the other handlers, it reads
		/// response["results"] directly, so a reply with only "error_msg" throws and goes to the
		/// alert. The results text must be a JSON object whose "object" entry deserializes to
		/// CProfile.
		/// </summary>
		async void OnProfileButtonClicked (object sender, System.EventArgs e)
		{
			param.action_name = "personnel.view_profile";
			param.tokenid = App.token;
			param.access_key_id = main.access_key_id;
			param.timestamp = DateTime.Now.ToString ();
			param.signature = Encode.GenerateHash (param.tokenid + param.action_name + param.timestamp + param.access_key_id, main.secretkey + App.token);
			// A fresh empty dictionary, so input keys from an earlier request on the shared param
			// are not sent again.
			param.input = new Dictionary<string, object> ();

			try {
				Dictionary<String, Object> response = gtr.sendRequest (param);

				Object results = "";

				results = response ["results"];

				results = JsonConvert.DeserializeObject<Dictionary<string, object>> (results.ToString ()) ["object"];

				CProfile profile = JsonConvert.DeserializeObject<CProfile> (results.ToString ());

				HRHelper.printMsg (results.ToString ());

				// An empty photourl picks a bundled picture by gender: 1 sets Male and
				// profilepic.png, and any other value sets Female and profilefemale.png. Otherwise
				// main.photourl is put in front, so "abc.jpg" becomes main.photourl + "abc.jpg".
				// Only the empty string triggers the default; a null photourl takes the else
				// branch.
				if (profile.photourl == "") {
					if (profile.gender == 1) {
						profile.genderdesc = "Male";
						profile.photourl = "profilepic.png";
					} else {
						profile.genderdesc = "Female";
						profile.photourl = "profilefemale.png";
					}
				} else {
					profile.photourl = main.photourl + profile.photourl;
				}

				// Empty contact and address fields become "-" for display. Null values are left as
				// they are, since each test compares against the empty string.
				if (profile.homephone == "") {
					profile.homephone = "-";
				}

				if (profile.handphone == "") {
					profile.handphone = "-";
				}

				if (profile.officephone == "") {
					profile.officephone = "-";
				}

				if (profile.postcode == "") {
					profile.postcode = "-";
				}

				if (profile.city == "") {
					profile.city = "-";
				}

				if (profile.icold == "") {
					profile.icold = "-";
				}

				// The three address lines are joined with no separator, so "A", "B" and "C" give
				// "ABC".
				profile.address = profile.address1 + profile.address2 + profile.address3;

				Profile p = new Profile (profile);
				await Navigation.PushAsync (p);
			} catch (Exception error) {
				string errorText = "";
				error.GetOriginalException (ref errorText);
				await DisplayAlert ("Error!", errorText + System.Environment.NewLine + "Please try again!", "OK");
			}
		}

		/// <summary>
		/// Requests leave entitlements for zyear and opens LeaveMenuDashboard with the result.
		/// </summary>
		async void OnLeaveMenuButtonClicked (object sender, System.EventArgs e)
		{
			Dictionary<string, Object> param1 = new Dictionary<string, Object> ();
			// The year is sent as its text form, not as a number.
			param1.Add ("zyear", zyear.ToString ());
			param.action_name = "leave.list_leave_entitlement";
			param.tokenid = App.token;
			param.access_key_id = main.access_key_id;
			param.timestamp = DateTime.Now.ToString ();
			param.signature = Encode.GenerateHash (
				param.tokenid + param.action_name + param.timestamp + param.access_key_id,
				(main.secretkey + App.token));
			param.input = param1;

			try {
				Dictionary<String, Object> response = gtr.sendRequest (param);

				Object results = "";

				if (response.TryGetValue ("results", out results)) {
					results = response ["results"];
				} else {
					results = response ["error_msg"];
				}

				HRHelper.printMsg (results.ToString ());

				List<CLeave> leaves = new List<CLeave> ();

				response = JsonConvert.DeserializeObject<Dictionary<string, Object>> (results.ToString ());

				foreach (KeyValuePair<string, Object> kvp in response) {
					// Each top-level value in the results object becomes one CLeave. For example,
					// {"x": {...}, "y": {...}} yields two entries in key order. A value that is
					// not a leave object makes the deserialize throw and leads to the alert.
					CLeave leave = JsonConvert.DeserializeObject<CLeave> (kvp.Value.ToString ());
					leaves.Add (leave);
				}

				LeaveMenuDashboard employeeleave = new LeaveMenuDashboard (leaves);
				await Navigation.PushAsync (employeeleave);
			} catch (Exception error) {
				string errorText = "";
				error.GetOriginalException (ref errorText);
				await DisplayAlert ("Error!", errorText + System.Environment.NewLine + "Please try again!", "OK");
			}
		}

		async void OnAnnouncementButtonClicked (object sender, EventArgs e)
		{
			// No request is sent. The try only guards building the announcements page and
			// navigating to it.
			try {
				AllAnnouncements announcement = new AllAnnouncements ();
				await Navigation.PushAsync (announcement);
			} catch (Exception error) {
				string errorText = "";
				error.GetOriginalException (ref errorText);
				await DisplayAlert ("Error!", errorText + System.Environment.NewLine + "Please try again!", "OK");
			}
		}

		/// <summary>
		/// Requests dashboard.main_dashboard with an empty input and opens DashboardNotification
		/// with the parsed list.
		/// </summary>
		async void OnDashboardButtonClicked (object sender, System.EventArgs e)
		{
			Dictionary<string, Object> param1 = new Dictionary<string, Object> ();

			param.action_name = "dashboard.main_dashboard";
			param.tokenid = App.token;
			param.access_key_id = main.access_key_id;
			param.timestamp = DateTime.Now.ToString ();
			param.signature = Encode.GenerateHash (
				param.tokenid + param.action_name + param.timestamp + param.access_key_id,
				main.secretkey + App.token);
			param.input = param1;

			try {

				Dictionary<String, Object> response = gtr.sendRequest (param);

				Object results = "";

				if (response.TryGetValue ("results", out results)) {
					results = response ["results"];
				} else {
					results = response ["error_msg"];
				}

				HRHelper.printMsg (results.ToString ());

				List<CDashboard> dashboard = new List<CDashboard> ();

				response = JsonConvert.DeserializeObject<Dictionary<string, Object>> (results.ToString ());

				foreach (KeyValuePair<string, Object> kvp in response) {
					// Every top-level value is parsed as List<CDashboard> and replaces the
					// previous one. If there are several keys, only the last one's list reaches
					// DashboardNotification.
					dashboard = JsonConvert.DeserializeObject<List<CDashboard>> (kvp.Value.ToString ());
				}

				DashboardNotification dashboardNotification = new DashboardNotification (dashboard);
				await Navigation.PushAsync (dashboardNotification);
			} catch (Exception error) {
				string errorText = "";
				error.GetOriginalException (ref errorText);
				await DisplayAlert ("Error!", errorText + System.Environment.NewLine + "Please try again!", "OK");
			}
		}

		/// <summary>
		/// Builds a horizontal row with a label that takes the free width and a switch pinned to
		/// the end. The switch starts off and has no handler attached.
		/// </summary>
		static View CreateComplexView (string text)
		{
			var layout = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand };

			layout.Children.Add (new Label {
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Text = text
			});

			layout.Children.Add (new Switch {
				HorizontalOptions = LayoutOptions.End
			});

			return layout;
		}

	}
}
