/*
 * Shows the Appraisal menu with two entries. Tapping an entry sends a signed "pms.view_appraisal"
 * request, with viewtype "1" for the user's own history and "2" for subordinates. The handler then
 * reads the "historylist" array from the results and pushes a page that lists it. The shared
 * main.ex_error_msg is cleared at the start of each request and tells a server error apart from a
 * usable result. Pull-to-refresh only reverses the order of the menu rows.
 */
using System;
using Acr.UserDialogs;
using Newtonsoft.Json;
using Syncfusion.SfChart.XForms;
using Xamarin.Forms;

using System.Collections.ObjectModel;
using System.Collections.Generic;             
using System.Linq;                  

namespace IxroMex.ELRANIX
{
    public partial class AppraisalMenu : ContentPage
    {
        /// <summary>
        /// The field is static, so each new AppraisalMenu replaces the collection with its own two
        /// entries.
        /// </summary>
        public static ObservableCollection<CAppraisalMenuModel> items { get; set; }
        /// <summary>
        /// The two request handlers create their own local param and gtr, which hide these fields.
        /// </summary>
        GETWebRequest gtr = new GETWebRequest();
        Parameter param = new Parameter();
        int zyear = DateTime.Now.Year;
        /// <summary>
        /// Each key is both the row label and the text OnSelection compares against. Renaming a key
        /// means changing the matching string in OnSelection, or the tap does nothing.
        /// </summary>
        Dictionary<string, string> menuLst = new Dictionary<string, string>
        {
            {"My Appraisal History", "appraisalmenu1.png"},
            {"Subordinates Appraisal History", "appraisalmenu2.png"}
        };
        public AppraisalMenu()
        {
            InitializeComponent();
            this.Title = main.pageTitle;

            if (Device.RuntimePlatform == "iOS")
            {
                NavigationPage.SetBackButtonTitle(this, "Back");
            }

            indicator.Color = main.activityIndicatorColor;
            indicator.HeightRequest = 100;
            indicator.WidthRequest = 100;
            indicator.IsVisible = false;
            // The indicator keeps running the whole time; the handlers show or hide it only
            // through IsVisible.
            indicator.IsRunning = true;
            indicator.IsEnabled = true;
            indicator.BindingContext = this;

            //Header
            headerStack.Orientation = StackOrientation.Horizontal;
            headerStack.Padding = new Thickness(10, 0, 0, 0);
            headerStack.BackgroundColor = main.headerBarColor;
            headerStack.HeightRequest = 60;

            //Header
            contentStack.Orientation = StackOrientation.Vertical;
            logo.Aspect = Aspect.AspectFit;
            logo.Source = ImageSource.FromFile("appraisallogoicon.png");
            titleView.Text = "Appraisal";
            titleView.FontSize = 22;
            titleView.TextColor = Color.White;
            titleView.HorizontalTextAlignment = TextAlignment.Start;
            titleView.VerticalTextAlignment = TextAlignment.Center;
            contentStack.Padding = new Thickness(10, 0, 10, 0);

            items = new ObservableCollection<CAppraisalMenuModel>();
            foreach (var s in menuLst)
            {
                items.Add(new CAppraisalMenuModel { Name = s.Key, Image = s.Value });
            }

            appraisalLstView.ItemsSource = items;

            appraisalLstView.BackgroundColor = Color.Transparent;
            appraisalLstView.SeparatorColor = main.submenuSeparatorColor;
            appraisalLstView.HorizontalOptions = LayoutOptions.StartAndExpand;
        }

        /// <summary>
        /// Clears the selection before navigating, so tapping the same row again raises the event
        /// again.
        /// </summary>
        void OnSelection(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null)
            {
                return; //ItemSelected is called on deselection, which results in SelectedItem being set to null
            }

            CAppraisalMenuModel item = (CAppraisalMenuModel)e.SelectedItem;

            if (item.Name == "My Appraisal History")
            {
                ((ListView)sender).SelectedItem = null; //de-select
                OnMyAppraisalHistoryButtonClicked(sender, e);
            }

            if (item.Name == "Subordinates Appraisal History")
            {
                ((ListView)sender).SelectedItem = null; //de-select
                OnSubordinateAppraisalHistoryButtonClicked(sender, e);
            }
        }

        async void OnMyAppraisalHistoryButtonClicked(object sender, EventArgs e)
        {
            Parameter param = new Parameter();
            Dictionary<string, Object> input = new Dictionary<string, object>();
            param.action_name = "pms.view_appraisal";
            param.tokenid = App.token;
            param.access_key_id = main.access_key_id;
            param.timestamp = DateTime.Now.ToString();
            // The hashed text joins tokenid, action_name, timestamp and access_key_id, keyed with
            // secretkey plus the token. The timestamp string is the one stored in the field above,
            // so the field and the hash use the same value.
            param.signature = Encode.GenerateHash(param.tokenid + param.action_name + param.timestamp + param.access_key_id, main.secretkey + App.token);
            input.Add("viewtype", "1");
            param.input = input;
            GETWebRequest gtr = new GETWebRequest();
            try
            {
                main.ex_error_msg = "";
                // The request runs off the UI thread while indicator is shown.
                indicator.IsVisible = true;
                // sendRequest runs on a worker thread. The await then resumes on the UI context,
                // so the indicator and navigation calls after it run there.
                Dictionary<string, Object> getresult = await System.Threading.Tasks.Task.Run(() => gtr.sendRequest(param));
                indicator.IsVisible = false;
                Object rlist = "";
                // A reply without "results" is treated as an error. If "error_msg" is also
                // missing, the lookup throws and the catch block shows the alert.
                if (getresult.TryGetValue("results", out rlist))
                {
                    rlist = getresult["results"];
                }
                else
                {
                    rlist = getresult["error_msg"];
                    main.ex_error_msg = getresult["error_msg"].ToString();
                }
                HRHelper.printMsg(rlist.ToString());

                if (main.ex_error_msg != "")
                {
                    await DisplayAlert("Error!", main.ex_error_msg + System.Environment.NewLine + "Please try again!", "OK");
                }
                else
                {
                    List<CAppraisal> myHistory = new List<CAppraisal>();
                    // The results are read as a JSON object and only the "historylist" key is
                    // used. Without it, an empty list is passed to the next page.
                    var dictList = JsonConvert.DeserializeObject<Dictionary<string, Object>>(rlist.ToString());
                    foreach (KeyValuePair<string, Object> pair in dictList)
                    {
                        if (pair.Key == "historylist")
                        {
                            myHistory = JsonConvert.DeserializeObject<List<CAppraisal>>(pair.Value.ToString());
                        }

                    }
                    HRHelper.printMsg(myHistory.Count.ToString());
                    HRHelper.printMsg(myHistory.ToString());

                    MyAppraisalHistory newPage_1 = new MyAppraisalHistory(myHistory);
                    await Navigation.PushAsync(newPage_1);
                }
            }
            catch (Exception exc)
            {
                // Hidden here too, because the exception may come before the line that hides it
                // after the request.
                indicator.IsVisible = false;
                string error_msg = "";
                // error_msg is passed by reference to receive the text shown in the alert.
                exc.GetOriginalException(ref error_msg);
                await DisplayAlert("Error!", error_msg + System.Environment.NewLine + "Please try again!", "OK");
            }
        }

        /// <summary>
        /// Follows the same steps as OnMyAppraisalHistoryButtonClicked, but sends viewtype "2" and
        /// opens SubAppraisalHistoryMain with the list.
        /// </summary>
        async void OnSubordinateAppraisalHistoryButtonClicked(object sender, EventArgs e)
        {
            Parameter param = new Parameter();
            Dictionary<string, Object> input = new Dictionary<string, object>();
            param.action_name = "pms.view_appraisal";
            param.tokenid = App.token;
            param.access_key_id = main.access_key_id;
            param.timestamp = DateTime.Now.ToString();
            param.signature = Encode.GenerateHash(param.tokenid + param.action_name + param.timestamp + param.access_key_id, main.secretkey + App.token);
            input.Add("viewtype", "2");
            param.input = input;
            GETWebRequest gtr = new GETWebRequest();
            try
            {
                main.ex_error_msg = "";
                indicator.IsVisible = true;
                Dictionary<string, Object> getresult = await System.Threading.Tasks.Task.Run(() => gtr.sendRequest(param));
                indicator.IsVisible = false;
                Object rlist = "";
                if (getresult.TryGetValue("results", out rlist))
                {
                    rlist = getresult["results"];
                }
                else
                {
                    rlist = getresult["error_msg"];
                    main.ex_error_msg = getresult["error_msg"].ToString();
                }
                HRHelper.printMsg(rlist.ToString());

                // A non-empty ex_error_msg means the reply had no "results", and the history page
                // is not opened.
                if (main.ex_error_msg != "")
                {
                    await DisplayAlert("Error!", main.ex_error_msg + System.Environment.NewLine + "Please try again!", "OK");
                }
                else
                {
                    var dictList = JsonConvert.DeserializeObject<Dictionary<string, Object>>(rlist.ToString());
                    List<CAppraisal> subordinateHistory = new List<CAppraisal>();
                    foreach (KeyValuePair<string, Object> pair in dictList)
                    {
                        if (pair.Key == "historylist")
                        {
                            subordinateHistory = JsonConvert.DeserializeObject<List<CAppraisal>>(pair.Value.ToString());
                        }

                    }
                    SubAppraisalHistoryMain newPage_1 = new SubAppraisalHistoryMain(subordinateHistory);
                    await Navigation.PushAsync(newPage_1);
                }
            }
            catch (Exception exc)
            {
                indicator.IsVisible = false;
                string error_msg = "";
                exc.GetOriginalException(ref error_msg);
                await DisplayAlert("Error!", error_msg + System.Environment.NewLine + "Please try again!", "OK");
            }
        }

        /// <summary>
        /// Reverses the row order on each pull: [My, Subordinates] becomes [Subordinates, My], and
        /// the next pull restores it.
        /// </summary>
        void OnRefresh(object sender, EventArgs e)
        {
            var list = (ListView)sender;

            // The copy is taken before Clear, since clearing items would otherwise empty the
            // source being re-added.
            var dataOrg = items.ToList().AsEnumerable().Reverse().ToList();

            items.Clear();

            foreach (var s in dataOrg)
            {
                items.Add(s);
            }
            // Ends the pull-to-refresh spinner; without this it would keep spinning.
            list.IsRefreshing = false;
        }

        /// <summary>
        /// Cell holding a single centered label, 80 units tall.
        /// </summary>
        public class textViewCell : ViewCell
        {
            public textViewCell()
            {
                var nameLabel = new Label();

                StackLayout cellWrapper = new StackLayout();
                cellWrapper.Padding = new Thickness(0, 10, 0, 10);
                cellWrapper.BackgroundColor = Color.Transparent;
                cellWrapper.HeightRequest = 80;

                // The binding path "." binds to the whole item, so the label shows the item's
                // string form.
                nameLabel.SetBinding(Label.TextProperty, ".");
                nameLabel.FontSize = 20;
                nameLabel.TextColor = Color.Black;
                nameLabel.BackgroundColor = Color.Transparent;
                nameLabel.HorizontalTextAlignment = TextAlignment.Center;
                nameLabel.VerticalTextAlignment = TextAlignment.Center;
                nameLabel.HeightRequest = 80;
                nameLabel.HorizontalOptions = LayoutOptions.Center;
                nameLabel.VerticalOptions = LayoutOptions.Center;

                cellWrapper.Children.Add(nameLabel);

                View = cellWrapper;
            }
        }
    }
}
