/*
 * Builds a dashboard menu page whose rows come from a fixed table of names and image files. The
 * constructor styles the header, the indicator and the list, then fills a shared observable
 * collection that the list view displays. Tapping a row runs OnSelection, which matches the row's
 * name and pushes the matching page onto the navigation stack. Pull-to-refresh reverses the order
 * of the rows.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using IxroMex.ELRANIX.RSAExtensions;
using PCLCrypto;
using FreshEssentials;
using Plugin.Connectivity;
using System.Net.Http;


namespace IxroMex.ELRANIX
{
    public partial class DashboardMenu : ContentPage
    {  
        /// <summary>
        /// Static, so every instance of this page shares one collection, and each constructor call
        /// replaces it; OnRefresh works on whichever collection was set last.
        /// </summary>
        public static ObservableCollection<CDashboardMenuModel> items { get; set; }
        /// <summary>
        /// The keys are both the row text and the strings OnSelection compares against, so renaming
        /// one means changing both places. The values are image file names.
        /// </summary>
        Dictionary<string, string> dashboardLst = new Dictionary<string, string>()
        {
            {"Manpower Headcount", "timemgmtmenu4.png"},
            {"Leave & Training Calendar", "dashboardmenu1.png"} 
        };
        public DashboardMenu()
        {
            InitializeComponent();

            Title = main.pageTitle;

            if (Device.RuntimePlatform == Device.iOS)
            {
                NavigationPage.SetBackButtonTitle(this, "Back");
            }

            indicator.Color = main.activityIndicatorColor;
            indicator.HeightRequest = 100;
            indicator.WidthRequest = 100;
            // The indicator is set running but hidden, so it already spins whenever something
            // makes it visible.
            indicator.IsVisible = false;
            indicator.IsRunning = true;
            indicator.IsEnabled = true; 

            indicator.BindingContext = this;

            headerStack.Orientation = StackOrientation.Horizontal;
            headerStack.Padding = new Thickness(10, 0, 0, 0);
            headerStack.BackgroundColor = main.headerBarColor;
            headerStack.HeightRequest = 60;
            contentStack.Orientation = StackOrientation.Vertical;

            logo.Aspect = Aspect.AspectFit;
            logo.Source = ImageSource.FromFile("dashboardlogoicon.png");

            titleView.Text = "Dashboard";
            titleView.FontSize = 22;
            titleView.TextColor = Color.White;
            titleView.HorizontalTextAlignment = TextAlignment.Start;
            titleView.VerticalTextAlignment = TextAlignment.Center;
           
            contentStack.Padding = new Thickness(10, 0, 10, 0);

            items = new ObservableCollection<CDashboardMenuModel>();

            // Adds one model per dictionary entry, in the dictionary's enumeration order.
            foreach (var entry in dashboardLst)
            {
                items.Add(new CDashboardMenuModel { Name = entry.Key, Image = entry.Value });
            }

            // Set the ItemsSource
            csLstView.ItemsSource = items;
            csLstView.BackgroundColor = Color.Transparent;
            csLstView.SeparatorColor = main.submenuSeparatorColor;
            csLstView.HorizontalOptions = LayoutOptions.StartAndExpand;
        }

        /// <summary>
        /// Handles a row selection by comparing the selected model's Name with fixed strings and
        /// calling the matching navigation method.
        /// </summary>
        void OnSelection(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection below raises this event again with a null item, and this
            // return stops that second call.
            if (e.SelectedItem == null)
            {
                return;
            }

            CDashboardMenuModel getCSMenu = (CDashboardMenuModel)e.SelectedItem;

            // Clearing the selection before navigating lets the same row be chosen again after the
            // user comes back.
            if (getCSMenu.Name == "Manpower Headcount")
            {
                ((ListView)sender).SelectedItem = null;
                OnManpowerClicked(sender, e);
            }
            if (getCSMenu.Name == "Leave & Training Calendar")
            {
                ((ListView)sender).SelectedItem = null;
                OnLeaveTrainingCalendarClicked(sender, e);
            }
            if (getCSMenu.Name == "Leave Calendar")
            {
                ((ListView)sender).SelectedItem = null;
                OnLeaveCalendarClicked(sender, e);
            }
        }

        void OnRefresh(object sender, EventArgs e)
        {
            var list = (ListView)sender;
            // The reversed copy is taken before Clear empties the source. For example, [Manpower
            // Headcount, Leave & Training Calendar] becomes [Leave & Training Calendar, Manpower
            // Headcount], and a second pull flips it back.
            List<CDashboardMenuModel> refreshList = items.Reverse().ToList();
            // Clearing and re-adding the items, instead of replacing the collection, keeps the
            // list view's ItemsSource pointing at the same observable collection, which raises
            // change events.
            items.Clear();
            foreach (CDashboardMenuModel element in refreshList)
            {
                items.Add(element);
            };
            // Turns off the list's pull-to-refresh spinner once the reorder is done.
            list.IsRefreshing = false;
        }

        async void OnLeaveTrainingCalendarClicked(Object sender, SelectedItemChangedEventArgs e)
        {
            var view = new ViewDashboardCalendar();

            await Navigation.PushAsync(view);
        }

        async void OnLeaveCalendarClicked(Object sender, SelectedItemChangedEventArgs e)
        {
            ViewDashboardCalendar view = new ViewDashboardCalendar();

            await Navigation.PushAsync(view);
        }
         
        async void OnManpowerClicked(Object sender, EventArgs e)
        {
            // The Dashboard page is opened with an empty list of entries.
            var view = new Dashboard(new List<CDashboard>());
           
            await Navigation.PushAsync(view);
        }

        /// <summary>
        /// A cell with a centred 80-unit label inside padded, transparent wrapping. Binding the
        /// label to "." shows the bound item itself as its text.
        /// </summary>
        public class textViewCell : ViewCell
        {
            public textViewCell()
            {
                var cellWrapper = new StackLayout { Padding = new Thickness(0, 10, 0, 10), BackgroundColor = Color.Transparent, HeightRequest = 80 };
                var itemLabel = new Label();
                itemLabel.SetBinding(Label.TextProperty, ".");

                itemLabel.FontSize = 20;
                itemLabel.TextColor = Color.Black;
                itemLabel.BackgroundColor = Color.Transparent;
                itemLabel.HorizontalTextAlignment = TextAlignment.Center;
                itemLabel.VerticalTextAlignment = TextAlignment.Center;
                itemLabel.HeightRequest = 80;
                itemLabel.HorizontalOptions = LayoutOptions.Center;
                itemLabel.VerticalOptions = LayoutOptions.Center;

                cellWrapper.Children.Add(itemLabel);
                View = cellWrapper;
            }
        }
    }
}
