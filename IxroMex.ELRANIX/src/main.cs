/*
 * Holds app-wide settings: web service endpoints and signing keys, store and app-launch links,
 * image names, colours, sizes, and mutable values such as picker indexes and clinic names. Apart
 * from two instance lists, every member is static, so the whole app shares one copy, and each
 * value lasts until something overwrites it. Initializers run once, when the type is first used.
 * FooterStack reads headerBarColor for its background and access_key_id and secretkey to sign
 * requests.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace IxroMex.ELRANIX
{
    public class main
    {
        /// <summary>
        /// Static auto-properties with no initializer start at 0 (or false) until code assigns
        /// them.
        /// </summary>
        public static int loadCount { get; set; }

        public static bool isRooted = false;

        public static double screenWidth { get; set; }
        public static double screenHeight { get; set; }
        public static double menu_image_width { get; set; }
        public static double menu_image_height { get; set; }
        
        /// <summary>
        /// Endpoint addresses for the JSON web service, its attachment and photo variants, and the
        /// site root.
        /// </summary>
        public static String webserviceurl = "https://hrportal.example/hrms/webservice_json";
        public static String webserviceattachmenturl = "https://hrportal.example/hrms/webservice_json_attachment";
        public static String webservicephotourl = "https://hrportal.example/hrms/webservice_json_photo_attachment";
        public static String photourl = "https://hrportal.example/hrms/";
        /// <summary>
        /// access_key_id is the last part of each signed text, and secretkey is the first part of
        /// the HMAC key, ahead of the session token, as FooterStack builds them.
        /// </summary>
        public static String access_key_id = "YOUR_ACCESS_KEY_ID";
        public static String secretkey = "YOUR_SECRET_KEY";
        /// <summary>
        /// These start empty and stay empty unless other code assigns them.
        /// </summary>
        public static String versionCode = "";
        public static String versionName = "";
        public static String platform = "";  
        
        /// <summary>
        /// 300 minutes is 5 hours without activity.
        /// </summary>
        public static int maxIdleTimeMinutes = 300;
        public static string inactivityMsg = "You have been logged out due to inactivity";
        internal static string getLatestUpdateMsg = "A new version of ELRANIX IxroMex is now available! Please update to the latest via ";
        public static bool isLoggedIn = false;
        //update url
        public static String urlAndroid = "com.elranix.IxroMex";

        /// <summary>
        /// urlAndroid holds a package-style identifier rather than a web address, unlike urliOS.
        /// </summary>
        public static String urliOS = "https://hrportal.example/hrms/live/install.html";
       
        /// <summary>
        /// Each of the two other apps has three values: an Android package identifier, an iOS
        /// custom scheme ending in "://", and an itms-apps store link.
        /// </summary>
        public static String urlTHiJARIAndroid = "com.thijari.newsApp";
        public static String urlLaunchTHiJARIiOS = "thijari://";
        public static String urlTHiJARIiOS = "itms-apps://itunes.apple.com/app/thijari/id995195939?mt=8";

        public static String urlPMCareAndroid = "com.mosync.app_PMCare_Mobile";
        public static String urlLaunchPMCareiOS = "pmcare://";
        public static String urlPMCareiOS = "itms-apps://itunes.apple.com/app/pmcare/id981013309?mt=8";

        //rsa key
        public static string secretKey = "YOUR_RSA_KEY";

        //title    
        public static String pageTitle = "ELRANIX IXROMEX";  

        public static String androidIconImage = "pnbicon.png";

        public static String iOSIconImage = "smeicon.png";

        //Side Menu 
        public static Color selectSideMenuColor = Color.Blue;
        public static Color gridSideMenuColor = Color.Transparent;
        public static Color sideMenuHeaderBarColor = Color.FromHex("3BC6F4");
        public static Color sideMenuBgColor = Color.FromHex("0057B8");

        /*Background Image*/
        public static String menuBgImage = "menuBg.png";
        public static String menuImage = "menu.png";
        public static String backImage = "leftarrow.png";
        public static String backImage2 = "leftarrow2.png";
        public static String logoutImage = "logout.png";
        public static String loginBgImage = "loginpage_4.png";
        public static String contentBgImage = "pageBg.png";
        /// <summary>
        /// Bar heights are in layout units. FooterStack sets its own HeightRequest of 40 and does
        /// not read headerfooterBarHeight, so changing this value leaves the footer as it is.
        /// </summary>
        public static Color barBackgroundColor = Color.FromHex("2c3539");
        /// <summary>
        /// Also used as the footer background in FooterStack.
        /// </summary>
        public static Color headerBarColor = Color.FromHex("0057B8");      
        public static Color subMenuHeaderBarColor = Color.White;
        public static Color buttonGreenColor = Color.FromHex("39b54a");
        public static Color buttonOrangeColor = Color.FromHex("F5841F");
        public static int headerfooterBarHeight = 40;
        public static int TopBarHeight = 40;
        public static int FooterHeight = 70;


        public static double contentStackHeight = 0;

        /* Color */
        public static Color orangeColor = Color.FromHex("f5841f");
        public static Color greenColor = Color.Green;        
        public static Color redColor = Color.FromHex("F04D23");
        public static Color darkBlueColor = Color.FromHex("104673");
        public static Color turquoiseColor = Color.FromHex("0087B5");
        public static Color lightBlueColor = Color.FromHex("3BC6F4");
        public static Color cyanColor = Color.FromHex("87D3E2");
        public static Color greyColor = Color.FromHex("BCBEC0");
        public static Color platinumColor = Color.FromHex("E6E7E8");
        public static Color lightGreyColor = Color.FromHex("D1D3D4");
        public static Color silverColor = Color.FromHex("A7A9AC");
        public static Color ashyGreyColor = Color.FromHex("808285");
        public static Color darkGreyColor = Color.FromHex("585959");
        public static Color submenuSeparatorColor = Color.FromHex("143e90");
        /// <summary>
        /// Static fields initialise in textual order, so this copies lightGreyColor only because
        /// that field is assigned above it. Moved higher, it would take Color's default value.
        /// Color is a struct, so later changes to lightGreyColor do not reach it.
        /// </summary>
        public static Color separatorColor = lightGreyColor;
  
        //Progress Loading
        public static string loadingMsg = "Loading...";
        public static Acr.UserDialogs.MaskType maskType = Acr.UserDialogs.MaskType.Clear;
        public static Color activityIndicatorColor = Color.FromHex("143e90");
        public static Color outlineColor = Color.FromHex("143e90");
        public static Color textBoxColor = Color.White;
        public static Color gridBackgroundColor = Color.White;
        public static Color inputTextColor = Color.FromHex("0057B8");
        public static Color buttonBgColor = Color.FromHex("143e90");
        public static Color specialTextColor = Color.FromHex("143e90");

        /// <summary>
        /// Components run from 0 to 1: this is black at 50% opacity, and the next one is white at
        /// 75%.
        /// </summary>
        public static Color semiTransparentColor = new Color(0, 0, 0, 0.50);
        public static Color semiTransparentColorWhite = new Color(1, 1, 1, 0.75);
        public static string searchImage = "searchIcon.png";
        public static string attachmentImage = "attachmentIcon.png";
        public static string arrow_previous = "arrow_previous.png";
        public static string arrow_next = "arrow_next.png";

        public static Color leaveApprovedClr = Color.FromHex("067c01");
        public static Color leavePendingClr = Color.FromHex("93f191");
        public static Color trainingApprovedClr = Color.FromHex("3561cc");
        public static Color trainingPendingClr = Color.FromHex("f5ad00");
        public static Color publicHolidayClr = Color.FromHex("ff0000");
        
        public static String copyright = "All Right Reserved." + Environment.NewLine + "Copyright © 2019 Example Holdings Ltd";
        public static String poweredBy = "Powered by IxroMex";
        public static Color copyrightColor = Color.White;
        public static String ex_error_msg = "";
        public static String try_again = "Please try again.";
        public static String dateFormat = "dd/MM/yyyy";
        public static double buttonHeight = 40;
        public static int menu_font = 14;
        public static Thickness menu_margin = new Thickness(15, 15, 15, 15);
        /// <summary>
        /// 5242880 bytes is 5 × 1024 × 1024, i.e. 5 MB.
        /// </summary>
        public static int attachmentFileSize = 5242880;// 1024 = 1KB
        public static int checkboxWidth = 25;
        public static int checkboxHeight = 25;
        /// <summary>
        /// DateTime.Now is read once, when the type initialises, so both values hold that moment
        /// and do not follow the clock afterwards.
        /// </summary>
        public static DateTime startdatepicker = DateTime.Now;
        public static DateTime enddatepicker = DateTime.Now;
        /// <summary>
        /// These indexes start at -1, below any zero-based position.
        /// </summary>
        public static int typepicker = -1;
        public static int remarkpicker = -1;
        public static string myeditor = "";
        public static string backupStaffNo = "";
        public static string backupStaffName = "";
        public static string outstandingWorkTxt = "";                
        /// <summary>
        /// Starts null rather than as an empty list, so any reader that runs before a list is
        /// assigned gets null.
        /// </summary>
        public static List<System.Net.Http.StreamContent> streamcontentlist = null;
        public static string media1 = "";
        public static int clinictype = -1;
        public static string panelclinicid = "";
        public static string panelclinicname = "";
        public static string panelcliniccode = "";
        public static string nonpanelclinicname = "";

        /// <summary>
        /// Unlike the other members, cliniclst and illnesslst are instance fields, so each main
        /// instance has its own pair, and both are null until set.
        /// </summary>
        public List<CClinic> cliniclst;

        public static int illnesstype = -1;

        public List<CIllness> illnesslst;

        public static bool showAppraisalScore = true;
                
        /// <summary>
        /// A single shared Style for labels, giving white text with no line wrapping; every label
        /// given it takes both setters.
        /// </summary>
        public static Style menuStyle = new Style(typeof(Label)) {
            Setters = { new Setter {
                Property = Label.TextColorProperty,
                Value = Color.White
            },
            new Setter {
                Property = Label.LineBreakModeProperty,
                Value = LineBreakMode.NoWrap
            } }
        };

    }
}
