/*
 * Shows one named attachment full-screen inside the side-menu page frame, choosing a zoomable
 * image or a web view from the content type passed in. Images are requested in the constructor
 * through a signed photo request and streamed into the image view. PDFs are downloaded to local
 * storage when the page appears, unless a file with that name already exists, and the web view is
 * then given its local path. The header, scrolling content and footer sit in a grid whose rows
 * move down by one on iOS to make room for a top bar. Each server call is signed the same way, and
 * the profile and logout handlers reuse that signing to open the profile page or end the session.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IxroMex.ELRANIX;
using Plugin.Connectivity;
using ScnSideMenu.Forms;
using SQLite;
using Xamarin.Forms;

namespace IxroMex.ELRANIX
{
	public class ViewAttachmentPage : SideBarPage
	{
		/// <summary>
		/// Shared by the image request and the profile handler, and the profile handler overwrites
		/// its fields before sending.
		/// </summary>
		Parameter param = new Parameter();
		private GETWebRequest gtr = new GETWebRequest();
		private ZoomImage attachmentImage { get; set; }
		private CustomWebView customWebView { get; set; }
		private int zyear;
		private string actionName;
		private string filename { get; set; }
		public StackLayout contentStack { get; set; }
		private string contentType { get; set; }
		private Uri url { get; set; }
		/// <summary>
		/// The title is the header text and the folder segment of the image URL, and it picks the
		/// leave PDF action when it equals LEAVE. The type is matched by substring, so a type such
		/// as image/png takes the image path.
		/// </summary>
		public ViewAttachmentPage(string title, string name, string type) : base(PanelSetEnum.psLeftRight)
		{
			zyear = DateTime.Now.Year;
			Title = main.pageTitle;
			NavigationPage.SetHasNavigationBar(this, false);
			actionName = title;
			filename = name;
			contentType = type;

			BackgroundColor = Color.White;

			LeftSwipeSize = 10;

			TransparentSize = new Thickness(50, 0, 50, 20);

			var burgerGesture = new TapGestureRecognizer();
			burgerGesture.Tapped += (s, e) =>
			{
				IsShowLeftPanel = !IsShowLeftPanel;
			};

			var headerMenu = new HeaderStack((int)MenuEnum.PageInner, false, this);
			headerMenu.hSideMenu.GestureRecognizers.Add(burgerGesture);
			// Only the displayed header is upper-cased, and actionName keeps the original case, so
			// the LEAVE comparison in OnAppearing is case-sensitive.
			headerMenu.headerTitle.Text = title.ToUpper();

			contentStack = new StackLayout()
			{
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center
			};

			// The two checks are independent, so a type containing both pdf and image adds both
			// views, and a type containing neither leaves the content stack empty.
			if (contentType.Contains("pdf"))
			{
				customWebView = new CustomWebView()
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.FillAndExpand
				};
				contentStack.Children.Add(customWebView);
			}

			if (contentType.Contains("image"))
			{
				param = new Parameter();
				// For example, a title of LEAVE and a file named a.jpg give photourl followed by
				// LEAVE/a.jpg, and this string is also part of the signature.
				param.action_name = main.photourl + title + "/" + filename;
				param.tokenid = App.token;
				param.access_key_id = main.access_key_id;
				param.timestamp = DateTime.Now.ToString();
				// The signed string is token, action, timestamp and access key joined in that
				// order, and the hash key is main.secretkey followed by the token.
				param.signature = Encode.GenerateHash(param.tokenid + param.action_name + param.timestamp + param.access_key_id, main.secretkey + App.token);

				Dictionary<string, Object> dict = new Dictionary<string, Object>();
				// The content type travels with the photo request in the input dictionary.
				dict.Add("contenttype", contentType);
				param.input = dict;
				gtr = new GETWebRequest();
				attachmentImage = new ZoomImage();
				// Loading starts before the image is sized or added to the stack, and the source
				// is assigned later on the main thread.
				PrepareImage(param, attachmentImage);

				attachmentImage.HorizontalOptions = LayoutOptions.FillAndExpand;
				attachmentImage.VerticalOptions = LayoutOptions.FillAndExpand;
				contentStack.Children.Add(attachmentImage);
			}

			ScrollView scroll = new ScrollView()
			{
				Content = contentStack
			};

			FooterStack footerMenu = new FooterStack();

			var grid = new Grid();
			grid.ColumnSpacing = 0;
			grid.RowSpacing = 0;
			grid.VerticalOptions = LayoutOptions.FillAndExpand;

			// iOS gets an extra top-bar row, so every later row index is one higher there, and the
			// row comments use the iOS numbering.
			if (Device.RuntimePlatform == Device.iOS)
			{
				grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(main.TopBarHeight, GridUnitType.Absolute) }); //row 0
			}
			grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(main.headerfooterBarHeight, GridUnitType.Absolute) }); //row 1
			// The star row gives the scrolling content all the height left after the fixed bars.
			grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });  // row 2
			grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(main.headerfooterBarHeight, GridUnitType.Absolute) }); //row 3

			if (Device.RuntimePlatform == Device.iOS)
			{
				grid.Children.Add(new TopBarStack(), 0, 0);
				grid.Children.Add(headerMenu, 0, 1);
				grid.Children.Add(scroll, 0, 2);
				grid.Children.Add(footerMenu, 0, 3);
			}
			else
			{
				grid.Children.Add(headerMenu, 0, 0);
				grid.Children.Add(scroll, 0, 1);
				grid.Children.Add(footerMenu, 0, 2);
			}

			SideBarPanel sideMenuBar = new SideBarPanel(main.headerfooterBarHeight);

			var closePanelGesture = new TapGestureRecognizer();
			closePanelGesture.Tapped += (s, e) =>
			{
				ClosePanel();
			};
			sideMenuBar.headerMenu.GestureRecognizers.Add(closePanelGesture);

			sideMenuBar.BackgroundColor = main.sideMenuBgColor;
			// The left panel stays invisible until OnAppearing sets it back to 1, and the back tap
			// hides it again before popping.
			LeftPanel.Opacity = 0;
			SpeedAnimatePanel = 200;
			LeftPanel.Content = sideMenuBar;

			var backGesture = new TapGestureRecognizer();
			backGesture.Tapped += async (s, e) =>
			{
				LeftPanel.Opacity = 0;
				await Navigation.PopAsync();
			};
			headerMenu.hBackMenu.GestureRecognizers.Add(backGesture);

			ContentLayout.Children.Add(grid);
		}

		/// <summary>
		/// The byte request runs inside the stream factory when the image control reads the source,
		/// not when this method runs.
		/// </summary>
		private void PrepareImage(Parameter param, ZoomImage image)
		{
			Task.Run(() =>
			{
				try
				{
					Device.BeginInvokeOnMainThread(() => image.Source = ImageSource.FromStream(() => new System.IO.MemoryStream(gtr.sendPhotoRequest(param))));
				}
				catch (Exception)
				{
				}
			});
		}

		/// <summary>
		/// Runs on every appearance, once the page has a size, so the viewers take Width and Height
		/// here, with 80 units taken off the height.
		/// </summary>
		protected async override void OnAppearing()
		{
			base.OnAppearing();
			LeftPanel.Opacity = 1;
			if (contentType.Contains("pdf"))
			{
				Parameter paramCView = new Parameter();
				// Announcement is the default action, and only the exact title LEAVE switches to
				// the leave endpoint.
				paramCView.action_name = "announcement.view_attachment";
				if (actionName.Equals("LEAVE"))
				{
					paramCView.action_name = "leave.view_attachment";
				}
				paramCView.tokenid = App.token;
				paramCView.access_key_id = main.access_key_id;
				paramCView.timestamp = DateTime.Now.ToString();
				paramCView.signature = Encode.GenerateHash(paramCView.tokenid + paramCView.action_name + paramCView.timestamp + paramCView.access_key_id, main.secretkey + App.token);
				string durl = main.webserviceattachmenturl;
				// Repeats the signed fields and adds the file name for the download post.
				PostReqObj postReqObj = new PostReqObj();
				postReqObj.action_name = paramCView.action_name;
				postReqObj.tokenid = paramCView.tokenid;
				postReqObj.access_key_id = paramCView.access_key_id;
				postReqObj.timestamp = paramCView.timestamp;
				postReqObj.signature = paramCView.signature;
				postReqObj.filename = filename;
				// A file already stored under this name is reused as is, with no new download.
				if (!await FileManager.ExistsAsync(filename))
				{
					await FileManager.DownloadDocumentsAsync(durl, postReqObj, filename);
				}
				// The web view is given the local file path, not the server URL.
				customWebView.Uri = FileManager.GetFilePathFromRoot(filename);
				customWebView.FileName = filename;
				customWebView.WidthRequest = Width;
				customWebView.HeightRequest = Height - 80;
			}
			// Only Android sets an explicit image size, and on other platforms the FillAndExpand
			// options alone size it.
			if (contentType.Contains("image") && Device.RuntimePlatform == Device.Android)
			{
				attachmentImage.WidthRequest = Width;
				attachmentImage.HeightRequest = Height - 80;
			}
		}

		/// <summary>
		/// Fetches the signed profile, unwraps it from the reply, fills in display defaults and
		/// pushes the profile page.
		/// </summary>
		async void OnProfileButtonClicked(object sender, EventArgs e)
		{
			param.action_name = "personnel.view_profile";
			param.tokenid = App.token;
			param.access_key_id = main.access_key_id;
			param.timestamp = DateTime.Now.ToString();
			param.signature = Encode.GenerateHash(param.tokenid + param.action_name + param.timestamp + param.access_key_id, main.secretkey + App.token);
			param.input = new Dictionary<string, Object>();
			try
			{
				var results = gtr.sendRequest(param);
				// The reply is nested, with results holding a JSON object whose object entry is
				// the profile, so each level is turned back into text with ToString and parsed
				// again.
				var resultsTemp = results["results"];
				var resultConT = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(resultsTemp.ToString());
				var resultCon = resultConT["object"];
				CProfile cp = Newtonsoft.Json.JsonConvert.DeserializeObject<CProfile>(resultCon.ToString());

				HRHelper.printMsg(resultCon.ToString());

				// An empty photourl falls back to a bundled picture chosen by gender, where 1
				// gives the male picture and any other value the female one. A non-empty value is
				// appended to main.photourl.
				if (cp.photourl == "")
				{
					if (cp.gender == 1)
					{
						cp.genderdesc = "Male";
						cp.photourl = ("profilepic.png");
					}
					else
					{
						cp.genderdesc = "Female";
						cp.photourl = ("profilefemale.png");
					}
				}
				else
				{
					cp.photourl = main.photourl + cp.photourl;
				}
				// Empty contact fields become a dash for display, while null values stay as they
				// are.
				if (cp.homephone == "") { cp.homephone = "-"; }
				if (cp.handphone == "") { cp.handphone = "-"; }
				if (cp.officephone == "") { cp.officephone = "-"; }
				if (cp.postcode == "") { cp.postcode = "-"; }
				if (cp.city == "") { cp.city = "-"; }
				if (cp.icold == "") { cp.icold = "-"; }
				// The three address lines are joined with no separator, so "12 Road" and "Town"
				// give "12 RoadTown".
				cp.address = cp.address1 + cp.address2 + cp.address3;
				Profile pn = new Profile(cp);
				await Navigation.PushAsync(pn);
			}
			catch (Exception excp)
			{
				string getmessage = "";
				// getmessage is passed by reference so the helper can fill in the text shown to
				// the user.
				excp.GetOriginalException(ref getmessage);
				await DisplayAlert("Error!", getmessage + Environment.NewLine + "Please try again!", "OK");
				return;
			}

		}
		/// <summary>
		/// After confirmation, local session rows are removed first and then the server is told.
		/// The user is sent to the login page whether or not the server reports success, unless the
		/// request throws.
		/// </summary>
		async void OnLogoutButtonClicked(object sender, EventArgs e)
		{
			var confirm = await DisplayAlert("Logout", "Do you want to logout?", "Yes", "No");
			if (confirm)
			{
				App.IsUserLoggedIn = false;
				SQLiteInterface SQLite = DependencyService.Get<SQLiteInterface>();
				var db = SQLite.GetConnection();
				// CreateTable runs before the read so the query works even when the table was
				// never made.
				db.CreateTable<Token>();
				// Only the first stored token row is deleted.
				Token tk = db.Table<Token>().FirstOrDefault();
				if (tk != null)
					db.Delete(tk);

				SQLiteInterface SQLite2 = DependencyService.Get<SQLiteInterface>();
				var db2 = SQLite2.GetConnection();
				db2.CreateTable<UserProfile>();
				UserProfile up = db2.Table<UserProfile>().FirstOrDefault();
				if (up != null)
				{
					db2.Delete(up);
				}

				Parameter param = new Parameter();
				param.action_name = "logout";
				param.tokenid = App.token;
				param.access_key_id = main.access_key_id;
				param.timestamp = DateTime.Now.ToString();
				// The token is still sent here, because it is cleared only after the reply.
				param.signature = Encode.GenerateHash(param.tokenid + param.action_name + param.timestamp + param.access_key_id, main.secretkey + App.token);
				GETWebRequest gtr = new GETWebRequest();
				try
				{
					var results = gtr.sendRequest(param);
					var check = false;
					foreach (var result in results)
					{
						// Success needs a status key whose value contains success, and any other
						// reply counts as failure.
						if (result.Key.ToString().Equals("status") && result.Value.ToString().Contains("success"))
						{
							check = true;
						}
					}
					if (check)
					{
						await DisplayAlert("Success", "Logout successful!", "OK");
					}
					else
					{
						await DisplayAlert("Error", "Logout unsuccessful!", "OK");
					}
					App.token = null;
					// Replacing MainPage with a new login navigation stack discards this page's
					// stack.
					Application.Current.MainPage = new NavigationPage(new LoginPage())
					{
						BarBackgroundColor = main.darkGreyColor,
						BarTextColor = Color.White
					};
					await Navigation.PopToRootAsync();
				}
				catch (Exception excp)
				{
					string getmessage = "";
					excp.GetOriginalException(ref getmessage);
					await DisplayAlert("Error!", getmessage + Environment.NewLine + "Please try again!", "OK");
					return;
				}
			}
		}
	}
}
