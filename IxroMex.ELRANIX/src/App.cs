/*
 * Sets up the application at launch. It restores a saved login from the local SQLite Token table,
 * or falls back to the login page. checkToken is the gate: the constructor and OnResume both call
 * it and pick LoginPage when it returns "" or "expired". The static token, gender and stafftype
 * hold the current session for other pages. IsUserLoggedIn feeds back into checkToken, since a
 * false flag makes it delete the stored row. OnSleep saves ResumeAtUserId into Properties and
 * OnStart reads it back.
 */
using System;
using Xamarin.Forms;
using PCLStorage;
using Plugin.Connectivity;
using System.Linq;
using SQLite;
using Acr.UserDialogs;

namespace IxroMex.ELRANIX
{
    public class App : Application
    {
        /// <summary>
        /// Backing field for Database; it stays null until the property is first read.
        /// </summary>
        static UserDatabase database;
        public static App Instance;

        public static string trainingType { get; set; }
        public static bool IsUserLoggedIn { get; set; }
        public static string token { get; set; }
        public static int gender { get; set; }
        public static int stafftype { get; set; }
        public static string json4 { get; set; }
        
        public App(string versionCode, string versionName, string platform, bool isRooted)
        {
            Instance = this;
            main.versionCode = versionCode;
            main.versionName = versionName;
            main.platform = platform;
            main.isRooted = isRooted;
            // A cold start restores a session whose stored token is still within the hour, so the
            // flag is raised for this check and kept only if the token is accepted.
            IsUserLoggedIn = true;
            var tokenchecked = checkToken();
            // An empty result means no row was stored, and "expired" means the row was too old and
            // has been deleted; either way the flag drops back to false.
            IsUserLoggedIn = !(tokenchecked.Equals("expired") || tokenchecked.Equals(""));
            main.loadCount = 0;
            if (Device.RuntimePlatform == "Android")
            {
                // Both platform branches choose the page the same way: LoginPage without a usable
                // token, otherwise MainPage once the token and profile are loaded.
                if (tokenchecked.Equals("expired") || tokenchecked.Equals(""))
                {
                    MainPage = new NavigationPage(new LoginPage()) { BarBackgroundColor = main.barBackgroundColor, BarTextColor = Color.White };
                }
                else
                {
                    // Other pages read App.token to sign their requests, so it must be set before
                    // MainPage is built.
                    token = tokenchecked;
                    // Copies gender and stafftype from the stored profile into the static fields;
                    // the returned string is not used here.
                    checkUserProfile();
                    MainPage = new NavigationPage(new MainPage()) { BarBackgroundColor = main.barBackgroundColor, BarTextColor = Color.White };
                }
            }
            else
            {
                if (tokenchecked.Equals("expired") || tokenchecked.Equals(""))
                {
                    MainPage = new NavigationPage(new LoginPage()) { BarBackgroundColor = main.barBackgroundColor, BarTextColor = Color.White };
                }
                else
                {
                    token = tokenchecked;
                    checkUserProfile();
                    MainPage = new NavigationPage(new MainPage()) { BarBackgroundColor = main.barBackgroundColor, BarTextColor = Color.White };
                }
            }
        }

        /// <summary>
        /// Replaces the whole navigation stack with page as the new root, so Back cannot return to
        /// earlier pages.
        /// </summary>
        public void clearNavigationAndGoToPage(ContentPage page)
        {
            // With the flag false, the next checkToken call deletes the stored token and reports
            // "expired".
            IsUserLoggedIn = false; 
            MainPage = new NavigationPage(page) { BarBackgroundColor = main.barBackgroundColor, BarTextColor = Color.White };
        }

        /// <summary>
        /// Returns the stored token only if it was created no more than 60 minutes ago. For
        /// example, a token saved at 09:00 is still used at 10:00 and is deleted at 10:01. It is
        /// also discarded whenever IsUserLoggedIn is false. A cold start raises the flag before
        /// the check, so a saved row within the hour is kept there.
        /// </summary>
        public static string checkToken()
        {
            string fetchToken = "";
            // Creating the table first lets the query below run on a fresh database, where it
            // finds no row and the method returns "".
            SQLiteConnection conn = DependencyService.Get<SQLiteInterface>().GetConnection();
            conn.CreateTable<Token>();

            try
            {
                // Only the first stored row is checked.
                Token token = conn.Table<Token>().FirstOrDefault();
                if (token != null)
                {
                    DateTime saveDT = token.timeCreated;
                    if ((DateTime.Now - saveDT).TotalMinutes > 60 || IsUserLoggedIn == false)
                    {
                        fetchToken = "expired";
                        conn.Delete(token);
                    }
                    else
                    {
                        fetchToken = token.token;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are swallowed, so the caller gets whatever fetchToken held at that point:
                // "" if the read failed, "expired" if the delete failed.
                ex.ToString();
            }
            return fetchToken;
        }

        /// <summary>
        /// Removes the first stored token row, if there is one; errors are ignored.
        /// </summary>
        public static void clearToken()
        {
            SQLiteConnection conn = DependencyService.Get<SQLiteInterface>().GetConnection();
            conn.CreateTable<Token>();

            try
            {
                Token token = conn.Table<Token>().FirstOrDefault();
                if (token != null)
                {
                    conn.Delete(token);
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }

        /// <summary>
        /// Copies gender and stafftype from the first stored UserProfile row. It returns "" whether
        /// or not a row exists, and a missing row leaves both fields unchanged.
        /// </summary>
        public static string checkUserProfile()
        {
            string result = "";
            SQLiteConnection conn = DependencyService.Get<SQLiteInterface>().GetConnection();
            conn.CreateTable<UserProfile>();

            try
            {
                UserProfile userprofile = conn.Table<UserProfile>().FirstOrDefault();
                if (userprofile != null)
                {
                    gender = userprofile.gender;
                    stafftype = userprofile.stafftype;
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
            return result;
        }

        /// <summary>
        /// Creates the UserDatabase on first access and returns that same instance afterwards.
        /// </summary>
        public static UserDatabase Database
        {
            get
            {
                if (database == null)
                {
                    database = new UserDatabase();
                }
                return database;
            }
        }

        /// <summary>
        /// Saved to Properties by OnSleep and read back by OnStart; it stays 0 until assigned.
        /// </summary>
        public int ResumeAtUserId { get; set; }

        protected override void OnStart()
        {
            try
            {
                if (Properties.ContainsKey("ResumeAtUserId"))
                {
                    string id = Properties["ResumeAtUserId"].ToString();
                    if (!string.IsNullOrEmpty(id))
                    {
                        // A stored value that is not a number makes int.Parse throw, and the catch
                        // below then shows the login page.
                        ResumeAtUserId = int.Parse(id);
                        if (ResumeAtUserId >= 0)
                        {
                            var page = new LoginPage();
                            page.BindingContext = Database.GetUser(ResumeAtUserId);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.StackTrace.ToString();
                MainPage = new NavigationPage(new LoginPage()) { BarBackgroundColor = main.barBackgroundColor, BarTextColor = Color.White };
            }
        }

        protected override void OnSleep()
        {
            try
            {
                // Stored on every sleep so that OnStart can read it after a restart.
                Properties["ResumeAtUserId"] = ResumeAtUserId;
            }
            catch (Exception ex)
            {
                ex.StackTrace.ToString();
                MainPage = new NavigationPage(new LoginPage()) { BarBackgroundColor = main.barBackgroundColor, BarTextColor = Color.White };
            }
        }

        protected override void OnResume()
        {
            try
            {
                // The token is checked again on resume, because the hour may have passed while the
                // app was in the background.
                var tokenchecked = checkToken();
                if (tokenchecked.Equals("expired") || tokenchecked.Equals(""))
                {
                    MainPage = new NavigationPage(new LoginPage()) { BarBackgroundColor = main.barBackgroundColor, BarTextColor = Color.White };
                }
            }
            catch (Exception ex)
            {
                ex.StackTrace.ToString();
                MainPage = new NavigationPage(new LoginPage()) { BarBackgroundColor = main.barBackgroundColor, BarTextColor = Color.White };
            }
        }
    }
}
