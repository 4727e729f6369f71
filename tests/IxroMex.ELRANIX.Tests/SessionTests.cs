/*
 * Covers the session life cycle: login, the token held both in App.token and in a Token row of the
 * phone's SQLite database, restoring it on a cold start or resume, and ending it on logout.
 * Database opens a new connection on each call, so a test can age the stored row and then restart
 * or resume the app. StartPhone and Pause/Resume replay the app's start-up and lifecycle on the
 * same phone.
 */
using System.Net.Http;
using IxroMex.ELRANIX.Droid;
using Xunit;

namespace IxroMex.ELRANIX.Tests;

/// <summary>S1–S3, S5, S6 and N1: start-up, login, resume, logout, the version check and navigation.</summary>
public class SessionTests
{
    static SQLite.SQLiteConnection Database() => new SQLite_Android().GetConnection();

    [Fact]
    public void A_cold_start_restores_a_session_within_the_hour_and_discards_an_older_one()
    {
        using var app = new AppOnPhone();
        app.LogIn("alice");
        string token = App.token;

        // Restarting without a new login shows that the stored token is reused while it is under
        // an hour old.
        app.StartPhone();
        Assert.IsType<MainPage>(app.Page);
        Assert.True(App.IsUserLoggedIn);
        Assert.Equal(token, App.token);

        var db = Database();
        var row = db.Table<Token>().Single();
        // Making the row 61 minutes old puts it just past the hour, so the next start must drop
        // both the row and the logged-in state.
        row.timeCreated = DateTime.Now.AddMinutes(-61);
        db.Update(row);
        app.StartPhone();
        Assert.IsType<LoginPage>(app.Page);
        Assert.False(App.IsUserLoggedIn);
        Assert.Empty(Database().Table<Token>());
    }

    [Fact]
    public void The_right_password_opens_the_main_page_with_its_six_tiles_and_stores_the_session()
    {
        using var app = new AppOnPhone();
        app.LogIn("bob");

        Assert.IsType<MainPage>(app.Page);
        Assert.Null(app.Phone.Alert);
        foreach (var tile in new[] { "Dashboard", "Announcement", "Profile", "Leave", "Medical", "Employee Directory" })
            Assert.Contains(app.Phone.Items, i => i.Text == tile);
        Assert.True(App.IsUserLoggedIn);
        Assert.Equal(App.token, Database().Table<Token>().Single().token);
        // bob's gender and staff type codes from the login reply are kept in App fields.
        Assert.Equal(1, App.gender);
        Assert.Equal(2, App.stafftype);
    }

    [Fact]
    public void A_wrong_password_shows_the_servers_message_and_clears_the_password()
    {
        using var app = new AppOnPhone();
        app.LogIn("alice", "nope");

        Assert.Equal("Login Failed", app.Phone.Alert.Title);
        Assert.Contains("Invalid username or password", app.Phone.Alert.Message);
        app.Phone.Answer("OK");
        Assert.IsType<LoginPage>(app.Page);
        // The username stays in place and only the password is cleared.
        Assert.Contains("[Username: alice]", app.Screen);
        Assert.Contains("[Password: ]", app.Screen);
    }

    [Fact]
    public void When_the_portal_cannot_be_reached_login_and_the_tiles_report_the_error()
    {
        using var app = new AppOnPhone();
        app.LogIn("alice");
        // With the portal stopped every later request fails, so each tile and each logout must
        // show an error and stay on the main page.
        app.StopPortal();

        app.Phone.Tap("imgLeave.png");
        Assert.Equal("Error!", app.Phone.Alert.Title);
        Assert.EndsWith("Please try again!", app.Phone.Alert.Message);
        app.Phone.Answer("OK");
        Assert.IsType<MainPage>(app.Page);

        app.Phone.Tap("menu.png");
        app.Phone.Tap("LOGOUT");
        Assert.Equal("Error!", app.Phone.Alert.Title);
        app.Phone.Answer("OK");
        // A second logout attempt also reports the error rather than crashing.
        app.Phone.Tap("LOGOUT");
        Assert.Equal("Error!", app.Phone.Alert.Title);
        app.Phone.Answer("OK");
        Assert.Empty(app.Phone.Crashes);
        Assert.IsType<MainPage>(app.Page);

        app.StartPhone();
        app.LogIn("alice");
        Assert.Equal("Login Failed", app.Phone.Alert.Title);
        // The login alert must carry the actual error text rather than this fixed string.
        Assert.NotEqual("Login failed!", app.Phone.Alert.Message);
    }

    [Fact]
    public void Resuming_after_the_token_is_an_hour_old_goes_back_to_the_login_page()
    {
        using var app = new AppOnPhone();
        app.LogIn("alice");
        // A pause and resume with a fresh token keeps the main page.
        app.Phone.Pause();
        app.Phone.Resume();
        Assert.IsType<MainPage>(app.Page);

        app.Phone.Pause();
        var db = Database();
        var token = db.Table<Token>().Single();
        token.timeCreated = DateTime.Now.AddMinutes(-61);
        db.Update(token);
        app.Phone.Resume();

        Assert.IsType<LoginPage>(app.Page);
    }

    [Fact]
    public void Logout_from_the_side_menu_ends_the_session_here_and_on_the_server()
    {
        using var app = new AppOnPhone();
        app.LogIn("alice");
        string token = App.token;

        app.Phone.Tap("menu.png");
        app.Phone.Tap("LOGOUT");

        Assert.IsType<LoginPage>(app.Page);
        Assert.Empty(Database().Table<Token>());
        Assert.Null(App.token);
        // Calling the portal with the old token shows that the server no longer accepts it.
        Assert.Equal("Invalid signature/session", AppOnPhone.Send("personnel.view_profile", token)["error_msg"].ToString());
    }

    [Fact]
    public void An_older_app_version_is_offered_the_update_which_opens_the_store_page()
    {
        // The argument sets the latest Android version reported to the app above the app's own, so
        // login brings up the update prompt.
        using var app = new AppOnPhone("--LatestVersion:android=9.9.9");
        app.LogIn("alice");

        Assert.Equal("Latest Version!", app.Phone.Alert.Title);
        app.Phone.Answer("Update Now");

        // Opened records what the app launched; the market URI points at the app's store listing.
        Assert.Contains(app.Phone.Opened, o => o.Contains("market://details?id=com.elranix.IxroMex"));
    }

    [Fact]
    public void The_back_arrow_the_side_menu_and_the_footer_take_the_user_around()
    {
        using var app = new AppOnPhone();
        app.LogIn("alice");

        app.Phone.Tap("imgLeave.png");
        Assert.IsType<LeaveMenuDashboard>(app.Page);
        app.Phone.Tap("leftarrow.png");
        Assert.IsType<MainPage>(app.Page);

        app.Phone.Tap("footer_medical.png");
        Assert.IsType<ViewMedicalBalance>(app.Page);
        app.Phone.Tap("menu.png");
        // The side menu marks the current page, HOME, with a leading "> ".
        Assert.Contains("> HOME", app.Screen);
        app.Phone.Tap("HOME");
        Assert.IsType<MainPage>(app.Page);

        app.Phone.Tap("footer_leave.png");
        // The phone's back button on the leave page returns to the main page.
        app.Phone.Back();
        Assert.IsType<MainPage>(app.Page);
    }
}
