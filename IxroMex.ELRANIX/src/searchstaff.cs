/*
 * Shows a staff search page with a text editor and Cancel and Search buttons over a full-size
 * background image, with an activity indicator added on top. Search reads the editor text and
 * shows an alert if it is empty or null. Otherwise it fills the shared Parameter field with an
 * action name, token, timestamp and hash signature, and sends it through the GETWebRequest field.
 * The "results" value of the response, or "error_msg" if that key is absent, is parsed as JSON
 * into CProfile records. These are sorted by staff name and passed to a results page that is
 * pushed onto the navigation stack; an empty list shows a remark alert instead. Cancel pops this
 * page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FreshEssentials;
using Xamarin.Forms;

namespace IxroMex.ELRANIX
{
    public class SearchStaff : ContentPage
    {
        /// <summary>
        /// SearchButton_Clicked reads the search text from this editor each time it runs.
        /// </summary>
        public Editor myEditor { get; set; }
        /// <summary>
        /// Created hidden but already running, so setting IsVisible alone is enough to show a
        /// spinning indicator.
        /// </summary>
        ActivityIndicator indicator { get; set; }
        GETWebRequest gtr = new GETWebRequest();
		/// <summary>
		/// One instance is reused for every search; each click overwrites its fields before
		/// sending.
		/// </summary>
		private Parameter param = new Parameter();
        public SearchStaff()
        {
			Title = main.pageTitle;
			if (Device.RuntimePlatform == Device.iOS)
			{
				// Sets the label of the back button on pages pushed from this one, such as the
				// results page.
				NavigationPage.SetBackButtonTitle(this, "Back");
			}
			BackgroundColor = Color.White;
            var titleLabel = new Label()
            {
                Text = "Employee Directory",
                TextColor = Color.White,
                FontSize = 22,
                HeightRequest = 50,
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalTextAlignment = TextAlignment.Start
            };

			var titleIcon = new Image()
			{
				Aspect = Aspect.AspectFit,
				Source = ImageSource.FromFile("employeedirectorylogoicon.png")
			};

			var menuIcon = new Image()
			{
				Aspect = Aspect.AspectFit,
				Source = ImageSource.FromFile("personnelmenutitle3.png")
			};

            var menuLabel = new Label()
            {
                Text = "Search Staff",
                TextColor = Color.Black,
                FontSize = 22,
                HeightRequest = 40,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
				FontAttributes = FontAttributes.Bold
            };

			var separator = new BoxView()
			{
				HeightRequest = 1,
				WidthRequest = 360,
				Color = main.separatorColor
			};

            var fieldLabel = new Label()
            {
                Text = "Staff No. / Staff Name",
                TextColor = Color.Black,
                FontSize = 20,
                Margin = new Thickness(10,0,10,0),
                XAlign = TextAlignment.Center,
                YAlign = TextAlignment.Center,
            };

			myEditor = new Editor()
			{
				TextColor = main.inputTextColor,
				BackgroundColor = Color.Transparent,
				Margin = new Thickness(10, 5, 10, 5),
			};

			AdvancedFrame textFrame = new AdvancedFrame
			{
				OutlineColor = main.outlineColor,
				BackgroundColor = main.textBoxColor,
				Corners = RoundedCorners.all,
				CornerRadius = 20,
				Margin = new Thickness(10, 0, 10, 0),
				HeightRequest = 50,
				Content = myEditor,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};

            var cancelButton = new Button
            {
                TextColor = Color.White,
                Text = "Cancel".ToUpper(),
                FontSize = 16,
                WidthRequest = 100,
                BorderRadius = 15,
                Margin = new Thickness(10, 10, 10, 10),
                BackgroundColor = main.outlineColor,
                HorizontalOptions = LayoutOptions.Start,
            };
			cancelButton.Clicked += CancelButton_Clicked;

			var searchButton = new Button
			{
				TextColor = Color.White,
				Text = "Search".ToUpper(),
				FontSize = 16,
				WidthRequest = 100,
				BorderRadius = 15,
				Margin = new Thickness(10, 10, 10, 10),
				BackgroundColor = main.outlineColor,
				HorizontalOptions = LayoutOptions.End,
			};
			searchButton.Clicked += SearchButton_Clicked;

			// Three equal star columns with buttons only in the first and third keep the middle
			// third empty, which pushes Cancel and Search to opposite edges.
			var buttonGrid = new Grid
			{
				ColumnSpacing = 0,
				RowSpacing = 0,
				ColumnDefinitions =
				{
					new ColumnDefinition {Width = new GridLength (1, GridUnitType.Star)},
					new ColumnDefinition {Width = new GridLength (1, GridUnitType.Star)},
					new ColumnDefinition {Width = new GridLength (1, GridUnitType.Star)}
				},
				Children =
				{
					{ cancelButton, 0, 0 },
					{ searchButton, 2, 0 }
				}
			};

			var titleSection = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				BackgroundColor = main.headerBarColor,
				HeightRequest = 60,
				Padding = new Thickness(10, 0, 0, 0),
				Children = { titleIcon, titleLabel}
			};

			var menuSection = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Padding = new Thickness(10, 0, 0, 0),
				Children = { menuIcon, menuLabel }
			};

			var childSection = new StackLayout
			{
				VerticalOptions = LayoutOptions.StartAndExpand,
                Children = { fieldLabel, textFrame, buttonGrid }
			};

			var stackSection = new StackLayout
            {
				Children =
				{
					titleSection,
					menuSection,
					separator,
					childSection
				}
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

			var grid = new Grid
			{
				ColumnSpacing = 0,
				RowSpacing = 0,
				Children = {
					stackSection
				}
			};

			var backgroundImage = new Image
			{
				Source = main.contentBgImage,
				Aspect = Aspect.AspectFill
			};

			// Children are layered in the order they are added: background first, then the grid
			// holding the form, then the indicator on top. The first two are stretched to the
			// parent's full size.
			var relative = new RelativeLayout();
			relative.Children.Add(backgroundImage,
				Constraint.Constant(0),
				Constraint.Constant(0),
				Constraint.RelativeToParent((parent) =>
				{
					return parent.Width;
				}),
				Constraint.RelativeToParent((parent) =>
				{
					return parent.Height;
				}));
			
			relative.Children.Add(grid,
					Constraint.Constant(0),
					Constraint.Constant(0),
					Constraint.RelativeToParent((parent) =>
					{
						return parent.Width;
					}),
					Constraint.RelativeToParent((parent) =>
					{
						return parent.Height;
					}));
			// On iOS the indicator covers the whole page. Elsewhere it keeps its own size and is
			// centred by subtracting half its size from half the parent's; for example, a 400-wide
			// parent and a 100-wide indicator give x = 150.
			if (Device.RuntimePlatform == Device.iOS)
			{
				relative.Children.Add(indicator,
						Constraint.Constant(0),
						Constraint.Constant(0),
						Constraint.RelativeToParent((parent) =>
						{
							return parent.Width;
						}),
						Constraint.RelativeToParent((parent) =>
						{
							return parent.Height;
						}));
			}
			else
			{
				relative.Children.Add(indicator,
				Constraint.RelativeToParent((parent) =>
				{
					return parent.Width / 2 - indicator.Width / 2;
				}),
				Constraint.RelativeToParent((parent) =>
				{
					return parent.Height / 2 - indicator.Height / 2;
				}));
			}
			Content = relative;
		}

		async void SearchButton_Clicked(object sender, EventArgs e)
		{
			string _name = myEditor.Text;

			List<string> lstMessage = new List<string>();

			try
			{
				// Only empty or null text is rejected here; text made only of spaces still goes on
				// to the request.
				if (_name == "" || _name == null)
				{
					lstMessage.Add("Please enter Staff Name to start search.");
				}
			}catch(Exception ex)
			{
				ex.ToString();
			}

			// All messages are joined one per line into a single alert, and the return stops
			// before any request is built.
			if (lstMessage.Count >= 1)
			{
                string errorMessage = "";
				foreach (var item in lstMessage)
				{
					errorMessage = errorMessage + item + Environment.NewLine;
				}

				await DisplayAlert("Error", errorMessage, "OK");
				return;
			}

			Dictionary<string, object> _dic = new Dictionary<string, object>();
			// The search text is sent as the only input value, under the key "sch".
			_dic.Add("sch", _name.ToString());

            param.action_name = "personnel.search_profile";
            param.tokenid = App.token;
            param.access_key_id = main.access_key_id;
            // The same timestamp string must go into the signature below, so it is taken only
            // once.
            param.timestamp = DateTime.Now.ToString();
            // The signature is computed over the token, action name, timestamp and access key,
            // joined in that order, with the secret key plus the token as the key. Changing any of
            // these fields after this line would leave them out of step with the signature.
            param.signature = Encode.GenerateHash(param.tokenid + param.action_name + param.timestamp + param.access_key_id, main.secretkey + App.token);
            param.input = _dic;

			try
			{
				var responseDictionary = gtr.sendRequest(param);

				object _keyValue = "";

				if (responseDictionary.TryGetValue("results", out _keyValue))
				{
					_keyValue = responseDictionary["results"];
				}
				else
				{
					// The error text then goes through the same JSON parsing as results; text that
					// is not a JSON object throws and ends in the catch alert below.
					_keyValue = responseDictionary["error_msg"];
				}

				List<CProfile> _lstProfile = new List<CProfile>();

				HRHelper.printMsg(_keyValue.ToString());

				var _responseDics = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(_keyValue.ToString());

				// Each top-level value is parsed as a list of profiles, and each pass replaces the
				// previous list. For example, {"a":[2 items],"b":[3 items]} leaves 3 profiles.
				foreach (var _resDic in _responseDics)
				{
					_lstProfile = Newtonsoft.Json.JsonConvert.DeserializeObject<List<CProfile>>(_resDic.Value.ToString());
				}

				// OrderBy sorts ascending by staffname and keeps the original order among equal
				// names.
				var sortedProfileList = _lstProfile.OrderBy(r => r.staffname).ToList();

				// The count is checked on the unsorted list, which holds the same number of items
				// as the sorted copy.
				if (_lstProfile.Count > 0)
				{
					var srchStaffResults = new SearchStaffResults(sortedProfileList);
					await Navigation.PushAsync(srchStaffResults);
				}
				else
				{
					await DisplayAlert("Remark!", "Can't find any record based on your search criteria." + Environment.NewLine + "Please try again!", "OK");
				}
			}
			catch(Exception ex)
			{
				string _errMsg = "";
				// GetOriginalException writes its message into _errMsg through the ref argument.
				// The alert adds a retry prompt, and the page stays open so the user can search
				// again.
				ex.GetOriginalException(ref _errMsg);
				await DisplayAlert("Error!", _errMsg + Environment.NewLine + "Please try again!", "OK");
			}
		}

		async void CancelButton_Clicked(object sender, EventArgs e)
		{
			// Returns to the page that pushed this one.
			await Navigation.PopAsync();
		}
	}
}
