/*
 * Shows a single image loaded from a URI under a fixed "Personnel" header bar and a "Next of Kin"
 * title row, all drawn over a full-page background picture. The constructor builds the whole
 * visual tree once. A spinner is bound to the image's own loading flag, so it needs no code to
 * start or stop it. Only the placement of that spinner differs between iOS and other platforms.
 */
using System;
using System.Linq.Expressions;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxroMex.ELRANIX
{
    public class NOK_AttachmentPage : ContentPage
    {

        public CLeave c { get; set; }
        public LabelWId l { get; set; }
        public Editor commentsEditor { get; set; }

        ActivityIndicator indicator { get; set;}
        ActivityIndicator indicator1 { get; set; }

        Image attachmentImage { get; set; }

        Uri url { get; set; }
        private ProgressBar progressBar { get; set; }

        /// <summary>
        /// The given Uri is kept in url and handed straight to the image source, so the download
        /// starts as soon as the page is built, before it appears.
        /// </summary>
        public NOK_AttachmentPage(Uri imgUrl)
        {
            Title = IxroMex.ELRANIX.main.pageTitle;
            // This sets the back-button text shown on pages pushed on top of this one, not on this
            // page itself.
            if (Device.RuntimePlatform == Device.iOS) NavigationPage.SetBackButtonTitle(this, "Back");
            url = imgUrl;

            var headerlabel = new Label
            {
                Text = "Personnel",
                FontSize = 22,
                TextColor = Color.White,
                HeightRequest = 50,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };
            var iconForNewRequest = new Image
            {
                Aspect = Aspect.AspectFit,

                Source = ImageSource.FromFile("personnellogoicon.png")
            };
            var titleIcon = new Image
            {
                Aspect = Aspect.AspectFit,
                Source = ImageSource.FromFile("personnelmenutitle4.png"),
            };
            var titleLabel = new Label
            {
                Text = "Next of Kin",
                FontSize = 22,
                TextColor = Color.Black,
                HeightRequest = 40,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold
            };
            var seperator = new BoxView
            {
                HeightRequest = 1,
                WidthRequest = 360,
                Color = main.separatorColor
            };

            progressBar = new ProgressBar();

            attachmentImage = new Image();
            attachmentImage.Margin = new Thickness(10, 10, 10, 10);
            attachmentImage.Source = ImageSource.FromUri(url);


            var stackLayout1 = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = main.headerBarColor,
                HeightRequest = 60,
                Padding = new Thickness(10, 0, 0, 0),
                Children = {
                    iconForNewRequest,
                    headerlabel
                }
            };
            var stackLayout2 = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(10, 0, 0, 0),
                Children = {
                    titleIcon,
                    titleLabel
                }
            };
            // The children stack vertically in this order: header bar, title row, separator line,
            // then the attachment image taking the remaining space.
            StackLayout imageStack = new StackLayout()
            {
                Children =
                {
                    stackLayout1,
                    stackLayout2,
                    seperator,
                    attachmentImage
                }
            };
            // Because BindingContext is the image itself, the "IsLoading" binding path below
            // resolves against Image.IsLoading. The spinner therefore runs while the image source
            // is loading and stops when loading ends.
            this.indicator1 = new ActivityIndicator
            {
                Color = main.activityIndicatorColor,
                HeightRequest = 100,
                WidthRequest = 100,
                BindingContext = attachmentImage
            };
            indicator1.SetBinding(ActivityIndicator.IsRunningProperty, "IsLoading");
            var grid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                Children =
                {
                    imageStack
                }
            };

            // RelativeLayout draws children in the order they are added, so the background goes in
            // first and everything added after it is drawn over it.
            var logoBackground = new Image()
            {
                Source = main.contentBgImage,
                Aspect = Aspect.Fill
            };
            var newpagestacklayout = new RelativeLayout();

            newpagestacklayout.Children.Add(
                logoBackground,
                Constraint.Constant(0),
                Constraint.Constant(0),
                Constraint.RelativeToParent(parent => parent.Width),
                Constraint.RelativeToParent(parent => parent.Height)
                );
            // The grid is stretched to the full width and height of the page, so the image stack
            // sits directly on top of the background.
            newpagestacklayout.Children.Add(
                grid,
                Constraint.Constant(0),
                Constraint.Constant(0),
                Constraint.RelativeToParent(parent => parent.Width),
                Constraint.RelativeToParent(parent => parent.Height)
                );

            // On iOS the indicator is given the whole page as its bounds. Elsewhere only x and y
            // are constrained, so the indicator keeps its own measured size and is centred. For
            // example, on a 400-wide page with a 100-wide indicator, x = 400/2 - 100/2 = 150.
            if (Device.RuntimePlatform == Device.iOS)
            {
                newpagestacklayout.Children.Add(indicator1,
                        Constraint.Constant(0),
                        Constraint.Constant(0),
                        Constraint.RelativeToParent(parent => parent.Width),
                        Constraint.RelativeToParent(parent => parent.Height));
            }
            else
            {
                newpagestacklayout.Children.Add(indicator1,
                        Constraint.RelativeToParent((parent) => { return parent.Width / 2 - indicator1.Width / 2; }),
                        Constraint.RelativeToParent((parent) => { return parent.Height / 2 - indicator1.Height / 2; }));
            }
            Content = newpagestacklayout;
        }

        /// <summary>
        /// Nothing runs here beyond the base call, since all setup and the image load already start
        /// in the constructor.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

    }


}
