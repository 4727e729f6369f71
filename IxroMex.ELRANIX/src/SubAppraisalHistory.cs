/*
 * Builds a read-only page showing one staff member's appraisal history. The constructor lays out,
 * top to bottom, a header bar, a page title, the staff number and name, a fixed column-title row,
 * and a scrolling list with one row per non-blank score entry, newest year first. The flag
 * main.showAppraisalScore sets the columns: Year, Score and Overall Rating when it is true, or
 * only Year and Overall Rating when it is false. The whole layout is built once in the constructor
 * and placed over a full-size background image.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Linq;
using PCLStorage;

namespace IxroMex.ELRANIX
{
	public class SubAppraisalHistory : ContentPage
	{
		List<CAppraisal> l { get; set; }

		public int currentYear { get; set; }
		public StackLayout masterStack { get; set; }
		/// <summary>
		/// appraisal must not be null. Its appraisallist, and every scorelist inside it, must also be
		/// non-null. Within each entry, rating and score are read as strings. If the list is empty,
		/// only the headers are shown.
		/// </summary>
		public SubAppraisalHistory(CAppraisal appraisal)
		{
			Title = main.pageTitle;

			// The back button title is set only on iOS. Other platforms keep their default back
			// button.
			if (Device.RuntimePlatform == "iOS")
			{
				NavigationPage.SetBackButtonTitle(this, "Back");
			}

			this.BackgroundColor = Color.White;

			Label logoHeader = new Label
			{
				FontSize = 22,
				Text = "Appraisal",
				TextColor = Color.White,
				HeightRequest = 50,
				HorizontalTextAlignment = TextAlignment.Start,
				VerticalTextAlignment = TextAlignment.Center
			};

			Image logoAssets = new Image
			{
				Aspect = Aspect.AspectFit
			};
			logoAssets.Source = ImageSource.FromFile("appraisallogoicon.png");

			Image titleImage = new Xamarin.Forms.Image
			{
				Aspect = Aspect.AspectFit
			};
			titleImage.Source = ImageSource.FromFile("appraisalmenutitle2.png");

			Label titleName = new Label { FontSize = 22, Text = "Subordinates Appraisal History", TextColor = Color.Black, HeightRequest = 40, HorizontalTextAlignment = TextAlignment.Start, VerticalTextAlignment = TextAlignment.Center };
			titleName.FontAttributes = FontAttributes.Bold;

			BoxView boxViewe1 = new BoxView { HeightRequest = 1, WidthRequest = 360, Color = main.separatorColor };

			Label nameLabel = new Label
			{
				FontSize = 20,
                Text = appraisal.staffno + " - " + appraisal.staffname,
				TextColor = main.inputTextColor,
				HorizontalTextAlignment = TextAlignment.Start,
				VerticalTextAlignment = TextAlignment.Center,
				Margin = new Thickness(10, 10, 10, 10)
			};

			Grid gridList = new Grid
			{
				ColumnSpacing = 0,
				RowSpacing = 0
			};

			// The column-title grid gets two or three equal star columns. The count must match
			// where the frames are placed below and the columns of every data row. For example,
			// with the flag false, Year and Overall Rating each take half the width.
			gridList.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			gridList.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			if (main.showAppraisalScore)
			{
				gridList.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			}
			// This grid has only one row, so this star weight of 50 is not a pixel height. It only
			// shares out space, and a single row takes all of it.
			gridList.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50, GridUnitType.Star)});

			Label yearLabel = new Label
			{
				FontSize = 18,
				Text = "Year",
				TextColor = Color.White,
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalTextAlignment = TextAlignment.Center
			};

			FreshEssentials.AdvancedFrame yearFrame = new FreshEssentials.AdvancedFrame
			{
				BackgroundColor = Color.FromHex("2a2a2b"),
				Content = yearLabel,
				Margin = new Thickness(0, 0, 0, 0)
			};

			Label scoreLabel = new Label
			{
				FontSize = 18,
				Text = "Score",
				TextColor = Color.White,
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalTextAlignment = TextAlignment.Center
			};

			FreshEssentials.AdvancedFrame scoreFrame = new FreshEssentials.AdvancedFrame
			{
				BackgroundColor = Color.FromHex("2a2a2b"),
				Content = scoreLabel,
				Margin = new Thickness(0, 0, 0, 0)
			};

			Label ratingLabel = new Label
			{
				FontSize = 18,
				Text = "Overall Rating",
				TextColor = Color.White,
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalTextAlignment = TextAlignment.Center
			};

			FreshEssentials.AdvancedFrame ratingFrame = new FreshEssentials.AdvancedFrame
			{
				BackgroundColor = Color.FromHex("2a2a2b"),
				Content = ratingLabel,
				Margin = new Thickness(0, 0, 0, 0)
			};

			gridList.Children.Add(yearFrame, 0, 0);
			// When the score is hidden, the rating frame moves into column 1 and the score frame
			// is left out of the grid.
			if (!main.showAppraisalScore)
			{
				gridList.Children.Add(ratingFrame, 1, 0);
			}
			else {
				gridList.Children.Add(scoreFrame, 1, 0);
				gridList.Children.Add(ratingFrame, 2, 0);
			}

			StackLayout sll = new StackLayout
			{
				VerticalOptions = LayoutOptions.StartAndExpand
			};

			// Years are sorted newest first, so 2019, 2021 and 2020 are shown as 2021, 2020 and
			// 2019. Entries within one year keep their scorelist order, and a year with no
			// qualifying entries adds no rows.
			foreach (var y in appraisal.appraisallist.OrderByDescending(r => r.year).ToList())
			{
				foreach (var x in y.scorelist.ToList()) {
					// This is a plain string comparison. An entry is skipped only when rating is
					// exactly "0" and score is exactly "0.0". Rating "0" with score "3.5" is
					// shown, and so is score "0.00", since it is not "0.0".
					if (x.rating != "0" || x.score != "0.0")
					{

						// Each entry gets its own grid, built with the same star-column rule as
						// the title row. That keeps its cells under the matching titles when both
						// span the same width.
						Grid gridLists = new Grid
						{
							ColumnSpacing = 0,
							RowSpacing = 0,
							BackgroundColor = main.gridBackgroundColor
						};
							
						gridLists.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
						gridLists.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
						if (main.showAppraisalScore)
						{
							gridLists.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
						}

						Label yearData = new Label
						{
							Text = y.year.ToString(),
							TextColor = Color.Black,
							HorizontalTextAlignment = TextAlignment.Center,
							VerticalTextAlignment = TextAlignment.Center
						};

						Label scoreData = new Label
						{
							Text = x.score.ToString(),
							TextColor = Color.Black,
							HorizontalTextAlignment = TextAlignment.Center,
							VerticalTextAlignment = TextAlignment.Center
						};

						Label ratingData = new Label
						{
							Text = x.rating.ToString(),
							TextColor = Color.Black,
							HorizontalTextAlignment = TextAlignment.Center,
							VerticalTextAlignment = TextAlignment.Center
						};
						gridLists.Children.Add(yearData, 0, 0);
						// Cells are placed the same way as the title row, so Year, Score and
						// Rating fill the same column indexes.
						if (!main.showAppraisalScore)
						{
							gridLists.Children.Add(ratingData, 1, 0);
						}
						else {
							gridLists.Children.Add(scoreData, 1, 0);
							gridLists.Children.Add(ratingData, 2, 0);
                        }

						// A one-pixel separator follows each row, so the list alternates grid and
						// separator.
						BoxView boxViews = new BoxView { HeightRequest = 1, Color = main.separatorColor };

						sll.Children.Add(gridLists);
						sll.Children.Add(boxViews);
					}
				}
			}

			StackLayout sl = new StackLayout
			{
				Children = { sll }
			};

			StackLayout headerStack = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				BackgroundColor = main.headerBarColor,
				HeightRequest = 60,
				Padding = new Thickness(10, 0, 0, 0),
				Children = { logoAssets, logoHeader }
			};

			StackLayout titleStack = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Padding = new Thickness(10, 0, 0, 0),
				Children = { titleImage, titleName }
			};

			// Only the entry list sits inside the ScrollView. The header, title, name and column
			// titles above it stay fixed while the rows scroll.
			ScrollView moresv = new ScrollView
			{
				Content = sl
			};

			// This Children order sets the vertical order of the page sections.
			StackLayout moreslpage = new StackLayout
			{
				Children = { headerStack, titleStack, boxViewe1, nameLabel, gridList, moresv }
			};

			Grid masterGrid = new Grid
			{
				ColumnSpacing = 0,
				RowSpacing = 0,
				Children = {
				   moreslpage
				}
			};

			var imageBGs = new Image { Source = main.contentBgImage, Aspect = Aspect.AspectFill };

			var masterRel = new RelativeLayout();

			// The background image is added first and the content grid second, so the grid draws
			// on top. Both are pinned at 0,0 and sized to the parent's full width and height.
			masterRel.Children.Add(imageBGs,
				Constraint.Constant(0),
				Constraint.Constant(0),
				Constraint.RelativeToParent((parent) => { return parent.Width; }),
				Constraint.RelativeToParent((parent) => { return parent.Height; })
			);

			masterRel.Children.Add(masterGrid,
				Constraint.Constant(0),
				Constraint.Constant(0),
				Constraint.RelativeToParent((parent) => { return parent.Width; }),
				Constraint.RelativeToParent((parent) => { return parent.Height; })
			);

			Content = masterRel;
		}

		/// <summary>
		/// Shows an alert with a fixed title, the given text, and an OK button. It is async void,
		/// so callers cannot await it, and the call returns before the user dismisses the alert.
		/// </summary>
		public async void displayCLeave(string c)
		{
			await DisplayAlert("Bla", c, "OK");
		}
	}
}
