/*
 * Builds a four-icon footer bar and turns taps on it into navigation. The constructor places home,
 * dashboard, leave and medical images in equal grid columns and wires each one to a handler. Home
 * pops back to the root page. The other three build a signed Parameter, send it through
 * GETWebRequest, unpack the JSON under "results" into a list and push a page showing it, unless
 * that page type is already on top. The dashboard and leave handlers share the gtr and param
 * fields, while medical builds its own, and in these three any exception becomes an alert carrying
 * the inner-exception message chain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Newtonsoft.Json;

namespace IxroMex.ELRANIX
{
    public class FooterStack : StackLayout
    {

        /// <summary>
        /// Set once in the constructor, each with its tap recognizer; the public setters can
        /// replace the reference, but the grid keeps showing the image it was given at
        /// construction.
        /// </summary>
        public Image fHome { get; set; }
        public Image fDashboard { get; set; }
        public Image fMedical { get; set; }
        public Image fLeave { get; set; }

        /// <summary>
        /// Shared by the dashboard and leave handlers: each one overwrites every field of param
        /// before sending it, so a request never carries the other handler's action, signature or
        /// input.
        /// </summary>
        GETWebRequest gtr;
        Parameter param;
        /// <summary>
        /// The calendar year is read once at construction and sent as zyear by the leave request,
        /// so a footer created late in one year still sends that year after the year changes.
        /// </summary>
        int zyear;

        public FooterStack()
        {
            gtr = new GETWebRequest();
            param = new Parameter();

            DateTime datewithtime = DateTime.Now;
            zyear = datewithtime.Year;

            Orientation = StackOrientation.Horizontal;
            Padding = new Thickness(0, 0, 0, 0);
            BackgroundColor = main.headerBarColor;
            HeightRequest = 40;
            // On iOS the bottom padding is 10 while the height request stays 40, which leaves
            // about 30 units for the grid.
            if (Device.RuntimePlatform == Device.iOS)
            {              
                Padding = new Thickness(0, 0, 0, 10);
                HeightRequest = 40;
            }

                // Four star columns of weight 1 split the width evenly: on a footer 360 units
                // wide, each icon cell is 90 wide, with the image centred and its aspect kept.
                Grid footergrid = new Grid()
                {
                    ColumnSpacing = 0,
                    RowSpacing = 0,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    ColumnDefinitions =
                    {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star)}                  
                    },
                    RowDefinitions =
                    {
                     new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                    },
                };

                this.fHome = new Image
                {
                    Source = "footer_home.png",
                    HorizontalOptions = LayoutOptions.Center,
                    Aspect = Aspect.AspectFit,
                    Margin = new Thickness(5, 5)
                };

                // The recognizer only forwards to the handler, which is async void, so the awaits
                // inside the handler run without the recognizer waiting on them.
                var fHomeTap = new TapGestureRecognizer();
                fHomeTap.Tapped += async (s, e) =>
                {
                    OnFooterHomeButtonClicked(s, e);
                };
                fHome.GestureRecognizers.Add(fHomeTap);
                this.fDashboard = new Image
                {
                    Source = "footer_dashboard.png",
                    HorizontalOptions = LayoutOptions.Center,
                    Aspect = Aspect.AspectFit,
                    Margin = new Thickness(5, 5)
                };
                var fDashboardTap = new TapGestureRecognizer();
                fDashboardTap.Tapped += async (s, e) =>
                {
                    OnFooterDashboardButtonClicked(s, e);
                };
                fDashboard.GestureRecognizers.Add(fDashboardTap);

                this.fLeave = new Image
                {
                    Source = "footer_leave.png",
                    HorizontalOptions = LayoutOptions.Center,
                    Aspect = Aspect.AspectFit,
                    Margin = new Thickness(5, 5)
                };
                var fLeaveTap = new TapGestureRecognizer();
                fLeaveTap.Tapped += async (s, e) =>
                {
                    OnFooterLeaveMenuButtonClicked(s, e);
                };
                fLeave.GestureRecognizers.Add(fLeaveTap);
              

                this.fMedical = new Image
                {
                    Source = "footer_medical.png",
                    HorizontalOptions = LayoutOptions.Center,
                    Aspect = Aspect.AspectFit,
                    Margin = new Thickness(5, 5)
                };
                var fMedicalTap = new TapGestureRecognizer();
                fMedicalTap.Tapped += async (s, e) =>
                {
                    OnFooterMedicalButtonClicked(s, e);
                };
                fMedical.GestureRecognizers.Add(fMedicalTap);

                // The column order is home, dashboard, leave, medical.
                footergrid.Children.Add(this.fHome, 0, 0);
                footergrid.Children.Add(this.fDashboard, 1, 0);
                footergrid.Children.Add(this.fLeave, 2, 0);
                footergrid.Children.Add(this.fMedical, 3, 0);
                // Only the grid goes into the stack, so the horizontal StackLayout has a single
                // child holding all four icons.
                Children.Add(footergrid);

            

        }
        /// <summary>
        /// Requests the medical balance and opens ViewMedicalBalance with it. It builds its own
        /// Parameter and GETWebRequest, so the shared param and gtr fields stay as they were.
        /// </summary>
        private async void OnFooterMedicalButtonClicked(object s, EventArgs e)
        {
            try
            {
                Parameter p = new Parameter();
                Dictionary<string, object> inputvalue = new Dictionary<string, object>();
                p.action_name = "medical.view_medical_balance";
                p.tokenid = App.token;
                p.access_key_id = main.access_key_id;
                p.timestamp = DateTime.Now.ToString();
                // Signs token + action + timestamp + access key id, keyed by the secret key
                // followed by the token. With token "T", action "a", timestamp "t" and key id "k",
                // the signed text is "Tatk". The timestamp is DateTime.Now in the current
                // culture's default format.
                p.signature = Encode.GenerateHash(p.tokenid + p.action_name + p.timestamp + p.access_key_id, main.secretkey + App.token);
                p.input = inputvalue;
                GETWebRequest gtr = new GETWebRequest();
                // Count is checked first because Last() throws on an empty stack. When
                // ViewMedicalBalance is already on top, nothing is sent or pushed, so repeated
                // taps add no second copy.
                if (Navigation.NavigationStack.Count == 0 || Navigation.NavigationStack.Last().GetType() != typeof(ViewMedicalBalance))
                {
                    // sendRequest returns the dictionary itself rather than a task, so the full
                    // response is in hand before parsing starts.
                    Dictionary<string, object> results = gtr.sendRequest(p);
                    object j = "";
                    // TryGetValue already sets j; the index read below does the same lookup again.
                    // If neither "results" nor "error_msg" is present, the indexer throws and the
                    // catch reports it.
                    if (results.TryGetValue("results", out j))
                    {
                        j = results["results"];
                    }
                    else
                    {
                        j = results["error_msg"];
                    }
                    HRHelper.printMsg(j.ToString());
                    List<CMedicalBalance> lstmb = new List<CMedicalBalance>();
                    // The chosen value is parsed as a JSON object. If error_msg holds plain text
                    // instead, DeserializeObject throws and the catch shows it as an alert.
                    results = JsonConvert.DeserializeObject<Dictionary<string, object>>(j.ToString());
                    // Only the "medicalbalance" key is used. Other keys are ignored, and if this
                    // key is absent, an empty list reaches the page.
                    foreach (KeyValuePair<string, object> entry2 in results)
                    {
                        if (entry2.Key == "medicalbalance")
                        {
                            lstmb = JsonConvert.DeserializeObject<List<CMedicalBalance>>(entry2.Value.ToString());
                        }
                    }
                    ViewMedicalBalance vmb = new ViewMedicalBalance(lstmb);
                    await Navigation.PushAsync(vmb);
                }

            }
            catch (Exception ex)
            {
                string AllMsg = "";
                // GetOriginalException follows InnerException to the end and adds a newline plus
                // each message, outermost first. An exception wrapping one inner exception gives
                // "\nouter\ninner".
                ex.GetOriginalException(ref AllMsg);
                await Application.Current.MainPage.DisplayAlert("Error!", AllMsg + Environment.NewLine + "Please try again!", "OK");
            }

        }

        /// <summary>
        /// Pops every page above the root. A failure is caught, and its stack trace is kept only in
        /// a local, so the user sees no alert here.
        /// </summary>
        private async void OnFooterHomeButtonClicked(object sender, EventArgs e)
        {
            try
            {
                await Navigation.PopToRootAsync();

            }
            catch (Exception ex)
            {
                string msg = ex.StackTrace.ToString();
            }
        }
        /// <summary>
        /// Follows the same flow as the medical handler, for the dashboard action with an empty
        /// input, but it reuses the shared param and gtr fields.
        /// </summary>
        private async void OnFooterDashboardButtonClicked(object sender, EventArgs e)
        {
            try
            {
                Dictionary<string, object> params_in = new Dictionary<string, object>();
                param.action_name = "dashboard.main_dashboard";
                param.tokenid = App.token;
                param.access_key_id = main.access_key_id;
                param.timestamp = DateTime.Now.ToString();
                param.signature = Encode.GenerateHash(param.tokenid + param.action_name + param.timestamp + param.access_key_id, main.secretkey + App.token);
                param.input = params_in;
                if (Navigation.NavigationStack.Count == 0 || Navigation.NavigationStack.Last().GetType() != typeof(DashboardNotification))
                {
                    Dictionary<string, object> results = gtr.sendRequest(param);
                    object j = "";
                    if (results.TryGetValue("results", out j))
                    {
                        j = results["results"];
                    }
                    else
                    {
                        j = results["error_msg"];
                    }
                    HRHelper.printMsg(j.ToString());
                    List<CDashboard> lst = new List<CDashboard>();
                    results = JsonConvert.DeserializeObject<Dictionary<string, object>>(j.ToString());
                    // Each top-level entry is parsed as a CDashboard list and replaces lst, so
                    // with several entries only the last one parsed reaches the page; with none,
                    // an empty list does.
                    foreach (KeyValuePair<string, object> entry2 in results)
                    {                       
                        lst = JsonConvert.DeserializeObject<List<CDashboard>>(entry2.Value.ToString());                       
                    }                    
                    DashboardNotification dh = new DashboardNotification(lst);
                    await Navigation.PushAsync(dh);
                }
            }
            catch (Exception ex)
            {
                string AllMsg = "";
                ex.GetOriginalException(ref AllMsg);
                await Application.Current.MainPage.DisplayAlert("Error!", AllMsg + Environment.NewLine + "Please try again!", "OK");
            }
        }
        private async void OnFooterLeaveMenuButtonClicked(object sender, EventArgs e)
        {
            try
            {
                Dictionary<string, object> params_in = new Dictionary<string, object>();
                // The year stored at construction is sent as its decimal string.
                params_in.Add("zyear", zyear.ToString());
                param.action_name = "leave.list_leave_entitlement";
                param.tokenid = App.token;
                param.access_key_id = main.access_key_id;
                param.timestamp = DateTime.Now.ToString();
                param.signature = Encode.GenerateHash(param.tokenid + param.action_name + param.timestamp + param.access_key_id, main.secretkey + App.token);
                param.input = params_in;
                // The request is skipped when LeaveMenuDashboard is already on top, which keeps
                // repeated taps from stacking copies of the page.
                if (Navigation.NavigationStack.Count == 0 || Navigation.NavigationStack.Last().GetType() != typeof(LeaveMenuDashboard))
                {
                    Dictionary<string, object> results = gtr.sendRequest(param);
                    object j = "";
                    if (results.TryGetValue("results", out j))
                    {
                        j = results["results"];
                    }
                    else
                    {
                        j = results["error_msg"];
                    }
                    HRHelper.printMsg(j.ToString());
                    List<CLeave> lstleave = new List<CLeave>();
                    results = JsonConvert.DeserializeObject<Dictionary<string, object>>(j.ToString());
                    // Here each top-level value becomes one CLeave, so a results object with three
                    // keys yields three entries, in the dictionary's enumeration order.
                    foreach (KeyValuePair<string, object> entry2 in results)
                    {
                        CLeave cl = JsonConvert.DeserializeObject<CLeave>(entry2.Value.ToString());
                        lstleave.Add(cl);                        
                    }                    
                    LeaveMenuDashboard dh = new LeaveMenuDashboard(lstleave);
                    await Navigation.PushAsync(dh);
                }
            }
            catch (Exception ex)
            {
                string AllMsg = "";
                ex.GetOriginalException(ref AllMsg);
                await Application.Current.MainPage.DisplayAlert("Error!", AllMsg + Environment.NewLine + "Please try again!", "OK");
            }
        }
    }
}
