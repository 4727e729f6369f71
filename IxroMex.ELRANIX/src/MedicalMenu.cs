/*
 * Builds a side-menu page with a header, a two-entry list, a footer and a left panel, laid out in
 * a grid whose rows differ on iOS. Picking "Clinic/Hospital List" pushes SearchPanelClinics.
 * Picking "View Medical Balance" sends a signed GET request, unpacks the nested JSON in its
 * "results" into CMedicalBalance records, and pushes ViewMedicalBalance with them. Request or
 * parsing failures are shown in an alert instead. The static items collection is rebuilt by each
 * constructor call and reordered by OnRefresh.
 */
using Newtonsoft.Json;
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static IxroMex.ELRANIX.ExceptionExtensions;
using ScnSideMenu.Forms;


namespace IxroMex.ELRANIX
{
    public class MedicalMenu : SideBarPage
    {
        private Image bAnnouncement { get; set; }
        private Image bProfile { get; set; }
        private Image bSearch { get; set; }
        private Image bCalendar { get; set; }

        /// <summary>
        /// Static, so every MedicalMenu instance shares it; each constructor replaces it with a new
        /// collection filled from medicalLst.
        /// </summary>
        public static ObservableCollection<CMedicalMenuModel> items { get; set; }

        /// <summary>
        /// Keys are the row text and are also compared as exact strings in the selection handlers.
        /// Values are image file names bound to each row's Image.
        /// </summary>
        private Dictionary<string, string> medicalLst = new Dictionary<string, string>
        {
        {"View Medical Balance", $"medicalmenu3.png"},
        {"Clinic/Hospital List", $"medicalmenu4.png" }
        };

        public MedicalMenu() : base(PanelSetEnum.psLeftRight)
        {
            Title = main.pageTitle;
            if (Device.RuntimePlatform == Device.iOS)
            {
                NavigationPage.SetBackButtonTitle(this, "Back");
            }
            // The bar is hidden because headerStack supplies its own menu and back controls, wired
            // up below.
            NavigationPage.SetHasNavigationBar(this, false);

            BackgroundColor = Color.White;
            LeftSwipeSize = 10;
            TransparentSize = new Thickness(50, 0, 50, 20);

            var tapGesture = new TapGestureRecognizer();

            // Tapping the header's side-menu icon flips the left panel between shown and hidden.
            tapGesture.Tapped += (s, e) =>
            {
                IsShowLeftPanel = !IsShowLeftPanel;
            };

            var headerStack = new HeaderStack((int)MenuEnum.PageInner, false)
            {

            };
            headerStack.hSideMenu.GestureRecognizers.Add(tapGesture);
            headerStack.headerTitle.Text = "Medical".ToUpper();

            var brView2 = new BoxView()
            {
                HeightRequest = 1,
                WidthRequest = 360,
                Color = main.separatorColor
            };

            var brView = new BoxView()
            {
                HeightRequest = 1,
                WidthRequest = 360,
                Color = main.separatorColor
            };
            var listView = new ListView();

            items = new ObservableCollection<CMedicalMenuModel>();
            foreach (var keyval in medicalLst)
            {
                items.Add(new CMedicalMenuModel
                {

                    Name = keyval.Key,
                    Image = keyval.Value,

                });
            }


            listView.ItemsSource = items;
            listView.BackgroundColor = Color.Transparent;
            listView.SeparatorColor = main.submenuSeparatorColor;
            listView.HorizontalOptions = LayoutOptions.StartAndExpand;

            // Each branch clears the selection before navigating, because ItemSelected fires only
            // when the selection changes, and without this the same row could not be picked twice.
            // Clearing it raises ItemSelected again with a null item, which the guard returns
            // from.
            listView.ItemSelected += (object sender, SelectedItemChangedEventArgs e) =>
            {
                if (e.SelectedItem == null)
                {
                    return;
                }

                var viewmodel = (CMedicalMenuModel)(e.SelectedItem);

                // These strings must match the medicalLst keys exactly, or the tap does nothing.
                if (viewmodel.Name == "View Medical Balance")
                {
                    ((ListView)sender).SelectedItem = null;
                    OnMedicalBalanceButtonClicked(sender, e);


                }

                if (viewmodel.Name == "Clinic/Hospital List")
                {
                    ((ListView)sender).SelectedItem = null;
                    OnSearchPanelClinicsClicked(sender, e);

                }




            };





            // Each row is a horizontal stack of an icon and a label. The cell's View is the
            // services stack.
            var itemtemplate = new DataTemplate(() =>
            {
                var viewCell = new ViewCell();

                var itemGrid = new Grid()
                {
                    Margin = new Thickness(10, 10, 10, 10),
                    ColumnSpacing = 0,
                    RowSpacing = 5
                };


                itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.2, GridUnitType.Star) });
                itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.8, GridUnitType.Star) });
                itemGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                var image = new Image
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };

                var label = new Label
                {
                    TextColor = Color.Black,
                    BackgroundColor = Color.Transparent,
                    VerticalTextAlignment = TextAlignment.Center,

                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };


                // These bind to the Image and Name properties of each CMedicalMenuModel in items.
                image.SetBinding(Image.SourceProperty, "Image");
                label.SetBinding(Label.TextProperty, "Name");

                var services = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Padding = new Thickness(10, 10, 0, 10),
                    HorizontalOptions = LayoutOptions.Start,
                    BackgroundColor = Color.Transparent
                };


                services.Children.Add(image);
                services.Children.Add(label);
                viewCell.View = services;

                return viewCell;
            });

            listView.ItemTemplate = itemtemplate;





            var listStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.StartAndExpand
            };


            listStack.Children.Add(listView);

            var listScroll = new ScrollView()
            {
                Content = listStack,
            };

            var footerStack = new FooterStack();
            // Extra bottom padding on iOS keeps the footer content clear of the bottom edge of the
            // screen.
            if (Device.RuntimePlatform == Device.iOS)
            {
                footerStack.Padding = new Thickness(0, 0, 0, 30);
            }


            // On iOS a TopBarStack row comes first, so every later row index shifts by one: the
            // list sits in row 2 on iOS and row 1 elsewhere. The 5.3-star row is the only star
            // row, so it takes all height left after the fixed rows.
            var mainGrid = new Grid()
            {

                VerticalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                ColumnSpacing = 0

            };
            if (Device.RuntimePlatform == Device.iOS)
            {
                mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(main.TopBarHeight, GridUnitType.Absolute) });
            }
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(main.headerfooterBarHeight, GridUnitType.Absolute) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(5.3, GridUnitType.Star) });

            if (Device.RuntimePlatform == Device.iOS)
            {
                mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(main.FooterHeight, GridUnitType.Absolute) });
            }
            else
            {
                // Outside iOS the footer row has a fixed height of 40.
                mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) });
            }

            if (Device.RuntimePlatform == Device.iOS)
            {
                mainGrid.Children.Add(new TopBarStack(), 0, 0);
                mainGrid.Children.Add(headerStack, 0, 1);
                mainGrid.Children.Add(listScroll, 0, 2);
                mainGrid.Children.Add(footerStack, 0, 3);

            }
            else
            {
                mainGrid.Children.Add(headerStack, 0, 0);
                mainGrid.Children.Add(listScroll, 0, 1);
                mainGrid.Children.Add(footerStack, 0, 2);

            }

            var sideBar = new SideBarPanel(main.headerfooterBarHeight);
            var sideBarTapGesture = new TapGestureRecognizer();

            // Tapping the side bar's header closes the panel.
            sideBarTapGesture.Tapped += (s, e) =>
            {
                this.ClosePanel();
            };

            sideBar.headerMenu.GestureRecognizers.Add(sideBarTapGesture);
            sideBar.BackgroundColor = main.sideMenuBgColor;


            // The panel starts invisible and becomes visible in OnAppearing. The back handler
            // hides it again before popping.
            LeftPanel.Opacity = 0;
            SpeedAnimatePanel = 200;
            LeftPanel.Content = sideBar;


            var tapGestureLeft = new TapGestureRecognizer();

            // The header's back icon hides the left panel and then pops this page.
            tapGestureLeft.Tapped += async (s, e) =>
            {
                LeftPanel.Opacity = 0;
                await Navigation.PopAsync();


            };

            headerStack.hBackMenu.GestureRecognizers.Add(tapGestureLeft);

            ContentLayout.Children.Add(mainGrid);
        }


        /// <summary>
        /// Shows the left panel, which the constructor and the back handler leave at opacity 0.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            LeftPanel.Opacity = 1;

        }


        #region item selected

        /// <summary>
        /// Uses the same selection logic as the handler attached to the list in the constructor.
        /// </summary>
        void OnSelection(object sender, SelectedItemChangedEventArgs e)
        {


            if (e.SelectedItem == null)
            {
                return;
            }


            var viewmodel = (CMedicalMenuModel)(e.SelectedItem);


            if (viewmodel.Name == "View Medical Balance")
            {
                ((ListView)sender).SelectedItem = null;
                OnMedicalBalanceButtonClicked(sender, e);


            }

            if (viewmodel.Name == "Clinic/Hospital List")
            {
                ((ListView)sender).SelectedItem = null;
                OnSearchPanelClinicsClicked(sender, e);

            }


        }

        #endregion

        #region on refresh

        /// <summary>
        /// Reverses the order of the shared items in place. For example, [View Medical Balance,
        /// Clinic/Hospital List] becomes [Clinic/Hospital List, View Medical Balance].
        /// </summary>
        private void OnRefresh(object sender, EventArgs e)
        {



            var view = (ListView)sender;

            // ToList is needed because Reverse is deferred. Without it, the copy would be read
            // only after Clear below and would yield nothing.
            var reversedItems = items.Reverse().ToList();


            items.Clear();

            foreach (var item in reversedItems)
            {
                items.Add(item);
            }
            // Ends the pull-to-refresh indicator once the items are re-added.
            view.IsRefreshing = false;



        }

        #endregion on refresh





        #region Search Panel

        /// <summary>
        /// Pushes the clinic search page, passing the argument 1.
        /// </summary>
        async void OnSearchPanelClinicsClicked(object sender, EventArgs e)
        {
            var detailpage = new SearchPanelClinics(1);


            await Navigation.PushAsync(detailpage);

        }

        #endregion Search Panel

        #region View Medical Balance

        /// <summary>
        /// Builds a signed request for the "medical.view_medical_balance" action with an empty
        /// input. The signature hashes token, action name, timestamp and access key in that order,
        /// keyed with the secret key followed by the token. The timestamp string is computed once,
        /// so the value sent and the value signed are identical.
        /// </summary>
        async void OnMedicalBalanceButtonClicked(object sender, EventArgs e)
        {


            Parameter param = new Parameter();
            Dictionary<string, Object> input = new Dictionary<string, Object>();

            param.action_name = "medical.view_medical_balance";
            param.tokenid = App.token;
            param.access_key_id = main.access_key_id;
            param.timestamp = DateTime.Now.ToString();
            param.signature = Encode.GenerateHash((param.tokenid + param.action_name + param.timestamp + param.access_key_id), main.secretkey + App.token);
            param.input = input;

            GETWebRequest web = new GETWebRequest();

            try
            {
                // Any exception from the request itself also lands in the catch below and is shown
                // as an alert.
                Dictionary<string, Object> dict = web.sendRequest(param);



                Object content = "";

                // A response with neither "results" nor "error_msg" throws KeyNotFoundException
                // here, which is reported through the catch. An "error_msg" text is reported the
                // same way.
                if (dict.TryGetValue("results", out content))
                {
                    content = dict["results"];
                }
                else
                {
                    throw new Exception(dict["error_msg"].ToString());
                }

                // Prints the raw "results" text before it is parsed.
                HRHelper.printMsg(content.ToString());


                // Starts empty, so if "results" has no "medicalbalance" key, ViewMedicalBalance
                // receives an empty list.
                List<CMedicalBalance> result = new List<CMedicalBalance>();

                // The "results" value is itself JSON. It is parsed again into a dictionary, and
                // the "medicalbalance" entry's text is parsed a third time into the list.
                dict = JsonConvert.DeserializeObject<Dictionary<string, Object>>(content.ToString());

                foreach (var entry in dict)
                {
                    if (entry.Key == "medicalbalance")
                    {
                        result = JsonConvert.DeserializeObject<List<CMedicalBalance>>(entry.Value.ToString());
                    }
                }


                var detailpage = new ViewMedicalBalance(result);


                // Reached only when the request and every parsing step succeeded.
                await Navigation.PushAsync(detailpage);

            }
            catch (Exception ex)
            {
                // GetOriginalException fills content through the ref argument. The alert shows
                // that text followed by a retry prompt.
                string content = "";
                ex.GetOriginalException(ref content);
                await DisplayAlert("Error!", content + Environment.NewLine + "Please try again!", "OK");
            }
        }



        #endregion




        /// <summary>
        /// A list cell holding one centred 18-point label inside an 80-high stack.
        /// </summary>
        public class textViewCell : ViewCell
        {
            public textViewCell()
            {

                var menuStack = new StackLayout()
                {
                    BackgroundColor = Color.Transparent,
                    Padding = new Thickness(0, 10, 0, 10),
                    HeightRequest = 80
                };

                var optionName = new Label()
                {
                    FontSize = 18,
                    BackgroundColor = Color.Transparent,
                    HorizontalTextAlignment = TextAlignment.Center,
                    TextColor = Color.Black,
                    VerticalTextAlignment = TextAlignment.Center,
                    HeightRequest = 80,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                };

                // The "." path binds the label to the cell's whole binding context, so it suits
                // lists whose items are plain strings.
                optionName.SetBinding(Label.TextProperty, ".");


                menuStack.Children.Add(optionName);
                View = menuStack;



            }



        }



    }


}
