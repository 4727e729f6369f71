/*
 * Builds the login screen and runs its sign-in flow. The constructor lays out username and
 * password fields over a full-screen background, adds an activity indicator, and disables login on
 * a rooted or jailbroken device. On tap, OnLoginButtonClicked checks that both fields are filled,
 * encrypts the password with main.secretKey, and passes a User to App.Database.login. If that
 * succeeds, MainPage replaces this page on the navigation stack. If it fails, an alert is shown
 * and the password field is cleared.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

using Xamarin.Forms;
using FreshEssentials;
using Acr.UserDialogs;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using EntryCustomReturn.Forms.Plugin.Abstractions;

using IxroMex.ELRANIX.RSAExtensions;


namespace IxroMex.ELRANIX
{	public class LoginPage : ContentPage
	{
        /// <summary>
        /// The controls are kept as properties so the event handlers, validateRoot and the
        /// return-key commands can reach them after the constructor finishes.
        /// </summary>
        public Entry usernameEntry { get; set; }
        public Entry passwordEntry { get; set; }
        public Button LoginButton { get; set; }
        public ActivityIndicator indicator { get; private set; }
        public Label rootedLabel { get; set; }

        public LoginPage()
		{ 
			Title = main.pageTitle;

			//starts login code here
			NavigationPage.SetHasNavigationBar(this, false);

			// The warning text is picked by platform: "Android" gets the rooted wording, and any
			// other platform gets the jailbroken wording.
			string root_msg = "";
			if (Xamarin.Forms.Device.RuntimePlatform == "Android")
			{
				root_msg = "Rooted Device, Access Denied";
			}
			else
			{
				root_msg = "Jailbroken Device, Access Denied";
			}
			rootedLabel = new Label{
				Margin = new Thickness(10, 0, 0, 0),
				FontSize = 14,
				Text = root_msg,
				TextColor = Color.White,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HorizontalTextAlignment = TextAlignment.Center,
				IsVisible = false,
			};

			Image imageUsername = new Image { Source = "userlogo.png" };
			Image imagePassword = new Image { Source = "pwdlogo.png" };

			// The three star columns split the width 0.2 : 3 : 0.2, so the middle column gets
			// 3/3.4 of it; on 340 units that is 20, 300 and 20.
			Grid grdUserPwd = new Grid
			{ 
				ColumnSpacing = 0,
				RowSpacing = 0,
				ColumnDefinitions =
				{
					new ColumnDefinition { Width = new GridLength(0.2, GridUnitType.Star)},
					new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star)},
					new ColumnDefinition { Width = new GridLength(0.2, GridUnitType.Star)},
				},
				Margin = new Thickness (0, 290, 0, 3),
			};

			AdvancedFrame frame = new AdvancedFrame
                {		
                    Corners = RoundedCorners.all,
                };
            frame.Margin = new Thickness(30, 290, 30, 0);
			frame.VerticalOptions = LayoutOptions.Start;
			frame.BackgroundColor = main.semiTransparentColor;
			frame.HeightRequest = 120;
			frame.WidthRequest = main.menu_image_width * 4.0;
			frame.Content = grdUserPwd;


			

			usernameEntry = new Entry { Placeholder = "Username",PlaceholderColor = Color.White, TextColor = Color.White, BackgroundColor = Color.Transparent, HorizontalOptions = LayoutOptions.FillAndExpand };
			CustomReturnEffect.SetReturnType(usernameEntry, ReturnType.Next);
			// This command refers to passwordEntry before that field is assigned below. That works
			// because the lambda only runs when the user presses Next, long after the constructor
			// has finished.
			CustomReturnEffect.SetReturnCommand(usernameEntry,
												new Command(() =>
                {
                    passwordEntry.Focus();
                }));



			passwordEntry = new Entry {  Placeholder = "Password",PlaceholderColor = Color.White,IsPassword=true, TextColor = Color.White, BackgroundColor = Color.Transparent, HorizontalOptions = LayoutOptions.FillAndExpand };
			CustomReturnEffect.SetReturnType(passwordEntry, ReturnType.Done);
			// Pressing Done only closes the keyboard; the user still has to tap the button to log
			// in.
			CustomReturnEffect.SetReturnCommand(passwordEntry,
												new Command(() =>
                {
                    passwordEntry.Unfocus();
                }));

			StackLayout usernamelayout = new StackLayout
			{ 
				Orientation = StackOrientation.Horizontal,
				Margin = new Thickness(0,1),
				Children = {
					imageUsername,
					usernameEntry
				} 
			};

			StackLayout pwdlayout = new StackLayout
			{ 
				Orientation = StackOrientation.Horizontal,
				Margin = new Thickness(0,1),
				Children = {
					imagePassword,
					passwordEntry
				} 
			};

			AdvancedFrame frameUsername = new AdvancedFrame
			{
				Corners = RoundedCorners.all,
				Margin = new Thickness(10,3,10,0),
				BackgroundColor = main.semiTransparentColor,
				HeightRequest = 40,
				WidthRequest = main.menu_image_width * 3.5,
				Content = usernamelayout
			};

			AdvancedFrame framePwd = new AdvancedFrame
			{
				Corners = RoundedCorners.all,
				Margin = new Thickness(10,3,10,0),
				BackgroundColor = main.semiTransparentColor,
				HeightRequest = 40,
				WidthRequest = main.menu_image_width * 3.5,
				Content = pwdlayout
			};

			// Username goes in row 0 and password in row 1, both in the wide middle column, which
			// leaves the narrow side columns as padding.
			grdUserPwd.Children.Add(frameUsername, 1, 0);
			grdUserPwd.Children.Add(framePwd, 1, 1);

			Grid buttonLayout = new Grid
			{ 
				ColumnSpacing = 0,
				RowSpacing = 0,
				ColumnDefinitions =
				{
					new ColumnDefinition { Width = new GridLength(0.2, GridUnitType.Star)},
					new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star)},
					new ColumnDefinition { Width = new GridLength(0.2, GridUnitType.Star)},
				}
			};

			LoginButton = new Button { Margin = new Thickness(10, 0, 10, 0), BackgroundColor = main.buttonOrangeColor, TextColor = Color.White, HeightRequest = 40, WidthRequest = main.menu_image_width * 3.5, Text = "LOGIN".ToUpper(),FontSize=14 };
			LoginButton.Clicked += OnLoginButtonClicked;

			buttonLayout.Children.Add(LoginButton, 1, 0);


			Label lblcopyright = new Label {VerticalTextAlignment=TextAlignment.End, HorizontalTextAlignment=TextAlignment.Center,Text = main.copyright + System.Environment.NewLine + main.poweredBy, FontSize=8, Margin = new Thickness(10, 0, 10, 0), TextColor = main.copyrightColor };

			StackLayout layout = new StackLayout {
				VerticalOptions = LayoutOptions.Center,
				Children = {
					rootedLabel,
					grdUserPwd,
					buttonLayout,
					lblcopyright
				}
			};

			ScrollView scrollView = new ScrollView
			{
				Content = layout
			};

			indicator = new ActivityIndicator
			{
				Color = main.activityIndicatorColor,
				HeightRequest = 100,
				WidthRequest = 100,
				IsVisible = false,
				IsRunning = true,
				IsEnabled = true,
				BindingContext = this
			};

			Grid loginLayout = new Grid
			{ 
				ColumnSpacing = 0,
				RowSpacing = 0,
				Children = {
					scrollView
				}
			};

			Image backgroundImage = new Image();
			backgroundImage.Source = main.loginBgImage;
			backgroundImage.Aspect = Aspect.AspectFill;

			RelativeLayout layout_bg=new RelativeLayout ();
			// The background and the form are each pinned at 0,0 and sized to the parent, so the
			// form sits on top of the image.
			layout_bg.Children.Add ( backgroundImage, Constraint.Constant (0), Constraint.Constant (0), Constraint.RelativeToParent((parent)=>{return parent.Width;}), Constraint.RelativeToParent((parent)=>{return parent.Height;}));
			layout_bg.Children.Add ( loginLayout, Constraint.Constant (0), Constraint.Constant (0), Constraint.RelativeToParent((parent)=>{return parent.Width;}), Constraint.RelativeToParent((parent)=>{return parent.Height;}));

			// On iOS the indicator fills the whole layout. On other platforms it is centred by
			// subtracting half its own size: a 400-wide parent and a 100-wide indicator put it at
			// x = 150.
			if (Xamarin.Forms.Device.RuntimePlatform == "iOS") {
				layout_bg.Children.Add ( indicator, Constraint.Constant (0), Constraint.Constant (0), Constraint.RelativeToParent((parent)=>{return parent.Width;}), Constraint.RelativeToParent((parent)=>{return parent.Height;}));
			} else {
				layout_bg.Children.Add ( indicator, Constraint.RelativeToParent((parent)=>{return parent.Width/2-indicator.Width/2;}), Constraint.RelativeToParent((parent)=>{return parent.Height/2-indicator.Height/2;}) );
			}

			Content = layout_bg;

			// This must run after LoginButton and rootedLabel are created, because it changes both
			// of them.
			validateRoot ();
		}

		void validateRoot()
		{
			// When main.isRooted is set, the label is shown and the button is disabled, so
			// OnLoginButtonClicked cannot be reached by tapping.
			if (main.isRooted) {
				LoginButton.IsEnabled = false;
				rootedLabel.IsVisible = true;
			}
		}


		public void Message(string title, string message, string button)
		{
			try
			{
				// The alert is queued on the main thread so this method can be called from a
				// background thread. The alert is not awaited, so the caller continues straight
				// away.
				Xamarin.Forms.Device.BeginInvokeOnMainThread(() => 
				{
					DisplayAlert(title, message, button);
				});

			}
			catch (Exception ex)
			{
				ex.StackTrace.ToString();
			}
		}

		async void OnLoginButtonClicked(object sender, EventArgs e)
		{
			string username = usernameEntry.Text;
			string pwd = passwordEntry.Text;

			List<string> liMsg = new List<string> ();

			try {
				// A string cannot be both null and empty, so each field adds at most one message.
				if (username == null) {
					liMsg.Add(" - No Username provided.");
				} 

				if (username == "") {
					liMsg.Add(" - No Username provided.");
				} 

				if (pwd == null) {
					liMsg.Add(" - No Password provided.");
				} 

				if (pwd == "") {
					liMsg.Add(" - No Password provided.");
				} 

			} catch (Exception ex) {
				ex.ToString ();
			}

			// All messages go into a single alert, one per line, and the method returns before any
			// encryption or database call.
			if (liMsg.Count >= 1) 
			{
				string msg = "";
				foreach(string m in liMsg)
				{
					msg += m + System.Environment.NewLine;
				}

				await DisplayAlert("Invalid Input(s)!", "Refer belows for more details:-" + System.Environment.NewLine + msg + System.Environment.NewLine + main.try_again, "OK");
				return;
			}

			// pwd is known to be non-null and non-empty here. Every "=" in the encrypted text is
			// then replaced with %3D, so "ab=" becomes "ab%3D".
			string epin = RijndaelAlgorithm.EncryptStr(pwd,main.secretKey);
			epin = epin.Replace ("=", "%3D");

			User user = new User
			{
				username = username,
				password = epin,
			};

			if (AreCredentialsCorrect(user))
			{
				App.IsUserLoggedIn = true;
				// Inserting MainPage below this page and then popping leaves MainPage on top and
				// removes the login page from the stack, so Back cannot return to it. This needs
				// the page to be inside a NavigationPage.
				Navigation.InsertPageBefore(new MainPage(), this);
				await Navigation.PopAsync();

			}
			else
			{
				// If main.ex_error_msg holds text, it is appended under the generic failure line.
				if (main.ex_error_msg != "") {
					await DisplayAlert("Login Failed", "Login failed!" + System.Environment.NewLine + main.ex_error_msg, "OK");
				} else {
					await DisplayAlert("Login Failed", "Login failed!", "OK");
				}
				// Only the password is cleared, so the username stays filled in for the next try.
				passwordEntry.Text = string.Empty;
			}
		}

        /// <summary>
        /// The result comes straight from App.Database.login, using the encrypted password built
        /// above.
        /// </summary>
        bool AreCredentialsCorrect(User user)
        {
			return App.Database.login(user);
        }
		protected override void OnAppearing()
		{
			base.OnAppearing ();
			// main.loadCount is reset each time this page comes into view, including after
			// returning to it.
			main.loadCount = 0;
		}
	}
}
