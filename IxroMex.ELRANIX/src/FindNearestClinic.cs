/*
 * Builds a white page with a title bar, an options picker inside a rounded frame, and Cancel and
 * Search buttons, all stacked in a scroll view. Cancel pops the page. Search puts
 * FindNearestClinic_Results into the navigation stack just below this page and then pops, so the
 * results page takes this page's place.
 */
using System;
using System.Collections.Generic;
using FreshEssentials;
using Xamarin.Forms;


namespace IxroMex.ELRANIX
{
	public class FindNearestClinic : ContentPage
	{
		/// <summary>
		/// Its keys become the picker's entries, in the order the loop below reads them.
		/// </summary>
		private Dictionary<string, int> options = new Dictionary<string, int>
		{
		{"Options",0 },
		{"All", 1},
		{"Panel Clinic", 2},
		{"Specialist", 3},
		{"Panel Dentist", 4},
		{"Hospital with GL", 5},
		{"Panel Dentist & Hospital with GL", 6}
	};


		public FindNearestClinic()
		{
			BackgroundColor = Color.White;

			var centerPicker = new Picker()
			{
				StyleId = "centrePicker",
				TextColor = main.inputTextColor,
				VerticalOptions = LayoutOptions.Center,
				BackgroundColor = Color.Transparent,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};

			var mainFrame = new AdvancedFrame()
			{
				OutlineColor = main.outlineColor,
				BackgroundColor = main.textBoxColor,
				Corners = RoundedCorners.all,
				CornerRadius = 20,
				Margin = new Thickness(10, 0, 10, 0),
				HeightRequest = 50
			};

			// Only the frame's height (50) is set above, so the picker gets that height and
			// whatever width the frame requests.
			centerPicker.WidthRequest = mainFrame.WidthRequest;
			centerPicker.HeightRequest = mainFrame.HeightRequest;

			// The picker is the frame's Content, so it shows inside the rounded frame.
			foreach (string keys in options.Keys)
			{
				centerPicker.Items.Add(keys);
			}
			mainFrame.Content = centerPicker;




			var cancelButton = new Button()
			{
				TextColor = Color.White,
				Text = "Cancel".ToUpper(),
				FontSize = 16,
				BorderRadius = 15,
				Margin = new Thickness(15, 15, 0, 0),
				BackgroundColor = Color.Red,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Start
			};

			cancelButton.Clicked += CancelButton_Clicked;

			// The top margin of -55 pulls this button up onto the same row as Cancel. End
			// alignment keeps it at the right edge while Cancel sits at Start.
			var searchButton = new Button()
			{
				TextColor = Color.White,
				Text = "Search".ToUpper(),
				FontSize = 16,
				BorderRadius = 15,
				Margin = new Thickness(0, -55, 25, 0),
				BackgroundColor = Color.Red,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.End
			};

			searchButton.Clicked += SearchButton_Clicked;

			var label = new Label
			{
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				FontSize = 22,
				Text = "Find Nearest Clinic",
				TextColor = Color.White
			};


			var topFrame = new AdvancedFrame()
			{
				OutlineColor = main.outlineColor,
				Corners = RoundedCorners.all,
				CornerRadius = 20,
				Margin = new Thickness(10, 5, 10, 5),
				HeightRequest = 50,
				BackgroundColor = main.outlineColor,

				Content = label


			};

			var content = new StackLayout();

			content.Children.Add(topFrame);

			content.Children.Add(new Label()
			{
				Margin = new Thickness(10, 0, 10, 0),

				FontSize = 20,
				Text = "Options",
				TextColor = Color.Black

			});
			content.Children.Add(mainFrame);

			content.Children.Add(cancelButton);
			content.Children.Add(searchButton);




			var scrollView = new ScrollView()
			{
				Content = content
			};

			Content = scrollView;





		}

		private async void SearchButton_Clicked(object sender, EventArgs e)
		{
			// The results page must be inserted while this page is still in the stack, because it
			// is placed before this page. Popping afterwards leaves the results page where this
			// page was, so going back from the results skips this page.
			Navigation.InsertPageBefore(new FindNearestClinic_Results(), this);

			await Navigation.PopAsync();
		}

		private async void CancelButton_Clicked(object sender, EventArgs e)
		{

			await Navigation.PopAsync();

		}
	}
}
