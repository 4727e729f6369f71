using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SQLite;
using Xamarin.Forms;

namespace IxroMex.ELRANIX
{
    /// <summary>
    /// Logs a user in against the HR portal and keeps the session in the local database.
    /// </summary>
    public class UserDatabase
    {
        public User GetUser(int id)
        {
            SQLiteConnection conn = DependencyService.Get<SQLiteInterface>().GetConnection();
            conn.CreateTable<User>();
            return conn.Table<User>().FirstOrDefault(u => u.ID == id);
        }

        /// <summary>
        /// Sends the login with no token yet, so the signature is keyed with the secret key alone.
        /// On success the token and the user's gender and staff type replace any stored ones and
        /// are set on App. On failure the server's message, or the error, goes into
        /// main.ex_error_msg for the login page to show.
        /// </summary>
        public bool login(User user)
        {
            main.ex_error_msg = "";

            Parameter param = new Parameter();
            param.action_name = "login";
            param.tokenid = "";
            param.access_key_id = main.access_key_id;
            param.timestamp = DateTime.Now.ToString();
            param.signature = Encode.GenerateHash(param.tokenid + param.action_name + param.timestamp + param.access_key_id, main.secretkey + param.tokenid);
            param.input = new Dictionary<string, object> { { "username", user.username }, { "password", user.password } };

            try
            {
                Dictionary<string, object> res = new GETWebRequest().sendRequest(param);
                object status;
                if (!res.TryGetValue("status", out status) || !status.ToString().Contains("success"))
                {
                    object msg;
                    main.ex_error_msg = res.TryGetValue("error_msg", out msg) ? msg.ToString() : "";
                    return false;
                }

                Dictionary<string, object> results = JsonConvert.DeserializeObject<Dictionary<string, object>>(res["results"].ToString());
                string token = results["token"].ToString();
                int gender = Convert.ToInt32(results["gender"]);
                int stafftype = Convert.ToInt32(results["stafftype"]);

                SQLiteConnection conn = DependencyService.Get<SQLiteInterface>().GetConnection();
                conn.CreateTable<Token>();
                conn.DeleteAll<Token>();
                conn.Insert(new Token { token = token, timeCreated = DateTime.Now });
                conn.CreateTable<UserProfile>();
                conn.DeleteAll<UserProfile>();
                conn.Insert(new UserProfile { gender = gender, stafftype = stafftype });

                App.token = token;
                App.gender = gender;
                App.stafftype = stafftype;
                return true;
            }
            catch (Exception ex)
            {
                string msg = "";
                ex.GetOriginalException(ref msg);
                main.ex_error_msg = msg.Trim();
                return false;
            }
        }
    }
}
