/*
 * Asks the server for a manpower headcount when a button is tapped, and opens a Dashboard page
 * with the results. The request is signed from the app token and account keys, and the reply's
 * "results" JSON is turned into a list of CDashboard items. Any failure along the way ends in an
 * error alert instead.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using SQLite;
using Plugin.Connectivity;

namespace IxroMex.ELRANIX
{
    public partial class SelectionButtonDashboard : ContentPage
    {
        public SelectionButtonDashboard()
        {
            InitializeComponent();

        }

        /// <summary>
        /// Every exception is caught inside, so none escapes this async void handler.
        /// </summary>
        async void OnManpowerClicked(object sender, EventArgs e)
        {

            Parameter param = new Parameter();
            Dictionary <string, object> insdic = new Dictionary<string, object>();
            insdic.Add("", "");

            param.action_name = "dashboard.manpower_headcount";
            param.tokenid = App.token;//id
            param.access_key_id = main.access_key_id;//id
            param.timestamp = DateTime.Now.ToString();
            // The timestamp must be set before this line because it is part of the hashed string,
            // which joins token, action, timestamp and key id.
            param.signature = Encode.GenerateHash(param.tokenid + param.action_name + param.timestamp + param.access_key_id, main.secretkey + App.token);//sig
            param.input = insdic;
            GETWebRequest gr = new GETWebRequest();
            try
            {
                Dictionary<string, object> ret = gr.sendRequest(param);

                object results = "";
                if (ret.TryGetValue("results", out results))
                {
                    results = ret["results"];
                }
                else
                {
                    // The server's message, or a missing key, sends control to the alert below.
                    throw new Exception(ret["error_msg"].ToString());
                }
                List<CDashboard> css = new List<CDashboard>();
                // "results" holds a JSON object, and each of its values is one CDashboard in JSON.
                // The keys are dropped.
                ret = JsonConvert.DeserializeObject<Dictionary<string, object>>(results.ToString());
                foreach (KeyValuePair<string, object> ss in ret)
                {
                    CDashboard cs = JsonConvert.DeserializeObject<CDashboard>(ss.Value.ToString());
                    css.Add(cs);
                }

                Dashboard rs = new Dashboard(css);
                // The list goes to the new page, which is pushed onto the stack above this one.
                await Navigation.PushAsync(rs);

            }

            catch (Exception ex)
            {
                string error = "";
                ExceptionExtensions.GetOriginalException(ex, ref error);
                // The alert shows whatever text error holds after the call, with a retry prompt on
                // the next line.
                await DisplayAlert("Error!", error + Environment.NewLine + "Please try again!", "OK");
                return;
            }

        }

    }

}
