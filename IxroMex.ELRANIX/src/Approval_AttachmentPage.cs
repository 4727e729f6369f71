/*
 * Shows one approval attachment as an image loaded from a URL. The page has a coloured header bar
 * with a logo, a title row, a separator line and a full-page background image. An activity
 * indicator bound to the image spins while the download runs. The constructor builds the whole
 * view tree; nothing is rebuilt later.
 */
using System;
using Xamarin.Forms;

namespace IxroMex.ELRANIX
{
	public class Approval_AttachmentPage : ContentPage
	{	
		public CLeave c
		{
			get;set;
		}


		public LabelWId l
		{
			get;set;
		}

		public Editor commentsEditor
		{
			get;set;
		}
		ActivityIndicator indicator, indicator1;
		Image attachmentImage;
		Uri url;
		/// <summary>
		/// Stores imgUrl in the url field, then uses that field as the image source, so the URL
		/// passed here is the only image the page ever shows.
		/// </summary>
		public Approval_AttachmentPage (Uri imgUrl)
		{
			this.Title = main.pageTitle;
			// Only iOS gets a "Back" back-button title; other platforms keep their default.
			if (Device.RuntimePlatform == "iOS")
			{
				NavigationPage.SetBackButtonTitle(this, "Back");
			}

			url = imgUrl;

			Label headerLabel = new Label{ Text="Leave", FontSize=22, TextColor=Color.White, HeightRequest=50, HorizontalTextAlignment=TextAlignment.Start, VerticalTextAlignment=TextAlignment.Center};
			Image logo = new Image{ Source = ImageSource.FromFile("leavelogoicon.png"),Aspect=Aspect.AspectFit};

			Image titleImage = new Image{ Source = ImageSource.FromFile("leavemenutitle5.png"),Aspect=Aspect.AspectFit};

			Label l1 = new Label{ Text="Pending My Approval", FontSize=22, TextColor=Color.Black,HeightRequest=40, HorizontalTextAlignment=TextAlignment.Start, VerticalTextAlignment=TextAlignment.Center};
			l1.FontAttributes = FontAttributes.Bold;

			BoxView line = new BoxView ();
			line.HeightRequest = 1;
			line.WidthRequest = 360;
			line.Color = main.separatorColor;

			progressBar = new ProgressBar ();

			attachmentImage = new Image{ Margin = new Thickness (10, 10, 10, 10) };
			// FromUri starts a remote fetch, and the Image reports IsLoading as true until it
			// ends.
			attachmentImage.Source = ImageSource.FromUri(url);

			var StackLayoutNavigationBar = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				BackgroundColor = main.headerBarColor,
				HeightRequest = 60,
				Padding = new Thickness(10, 0, 0, 0),
				Children = {
					logo,
					headerLabel,
				}
			};

			var StackLayoutPageName = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Padding = new Thickness(10, 0, 0, 0),
				Children = {
					titleImage,
					l1,
				}
			};

			StackLayout SLStack = new StackLayout {
				Children = {
					StackLayoutNavigationBar,
					StackLayoutPageName,
					line,
					attachmentImage
				}
			};

			// BindingContext is the attachment image, so the "IsLoading" path below reads the
			// image's own loading flag rather than a view model.
			indicator1 = new ActivityIndicator
			{
				Color = Color.FromHex("f69322"),
				HeightRequest = 100,
				WidthRequest=100,
				BindingContext = attachmentImage
			};



			indicator1.SetBinding (ActivityIndicator.IsRunningProperty, "IsLoading");

			var abClose = new Grid {
				ColumnSpacing=0,
				RowSpacing=0
			};

			abClose.Children.Add(SLStack);



			var backgroundImage = new Image {Source = main.contentBgImage,Aspect=Aspect.Fill};

			// RelativeLayout draws children in the order they are added: background, then content
			// grid, then the indicator on top.
			var pageLayout = new RelativeLayout {};
			pageLayout.Children.Add(backgroundImage,
				xConstraint:Constraint.Constant(0),
				yConstraint:Constraint.Constant(0),
				widthConstraint:Constraint.RelativeToParent(parent=>parent.Width),
				heightConstraint:Constraint.RelativeToParent(parent=>parent.Height));



			pageLayout.Children.Add(abClose,
				xConstraint:Constraint.Constant(0),
				yConstraint:Constraint.Constant(0),
				widthConstraint:Constraint.RelativeToParent(parent=>parent.Width),
				heightConstraint:Constraint.RelativeToParent(parent=>parent.Height));

			// On iOS the indicator is stretched over the whole page. Elsewhere it is centred from
			// its own size, e.g. a 360-wide page and 100-wide indicator give x = 180 - 50 = 130.
			if (Device.RuntimePlatform == "iOS") {
				pageLayout.Children.Add(indicator1, 
					xConstraint:Constraint.Constant(0),
					yConstraint:Constraint.Constant(0),
					widthConstraint:Constraint.RelativeToParent(parent=>parent.Width),
					heightConstraint:Constraint.RelativeToParent(parent=>parent.Height));
			} else {
				pageLayout.Children.Add (indicator1, Constraint.RelativeToParent (parent => parent.Width / 2 - indicator1.Width / 2),
					Constraint.RelativeToParent (parent => parent.Height / 2 - indicator1.Height / 2));
			}


			this.Content = pageLayout;
		}

		ProgressBar progressBar;


		protected override void OnAppearing ()
		{
			base.OnAppearing ();
		}


	}
}
