/*
 * Drives the app on a simulated phone through AppOnPhone to check behaviour owned by the Android
 * head: how shown entries and buttons are restyled, that a long stay in the background ends the
 * session, and that a rooted-device flag blocks login. Each test builds its own app and disposes
 * it with using, which stops the portal and deletes the phone's home folder.
 */
using IxroMex.ELRANIX.Droid;
using Xunit;

namespace IxroMex.ELRANIX.Tests;

/// <summary>The Android head's own jobs: its renderers on the native controls, S4 the inactivity logout, and the root check.</summary>
public class AndroidHeadTests
{
    [Fact]
    public void The_apps_renderers_restyle_the_native_controls_of_a_shown_entry_and_button()
    {
        using var app = new AppOnPhone();

        string entry = app.Phone.Show("Username");
        Assert.StartsWith("BetterEntryRenderer -> Android.Widget.EditText", entry);
        Assert.Contains("background GradientDrawable #00000000", entry);
        Assert.Contains("typeface HelveticaNeueLight.ttf, size 12 Dip", entry);

        string button = app.Phone.Show("LOGIN");
        Assert.StartsWith("BetterButtonRenderer -> Android.Widget.Button", button);
        Assert.Contains("typeface HelveticaNeueLight.ttf", button);
        Assert.Contains("all caps", button);
    }

    [Fact]
    public void Five_minutes_in_the_background_log_the_user_out_and_coming_back_sooner_does_not()
    {
        using var app = AppOnPhone.LoggedIn("alice");
        app.Phone.Pause();
        app.Phone.Resume();
        Assert.IsType<MainPage>(app.Page);

        app.Phone.Pause();
        // The wait is five minutes plus a five-second margin, so the inactivity limit has passed
        // before RunUntilIdle lets the phone's queued work run.
        Thread.Sleep(TimeSpan.FromMinutes(5) + TimeSpan.FromSeconds(5));
        app.Phone.RunUntilIdle();

        Assert.IsType<LoginPage>(app.Page);
        Assert.False(App.IsUserLoggedIn);
        // A fresh SQLite connection reads the stored tokens, showing that the logout also cleared
        // the saved session and not just the static flag.
        Assert.Empty(new SQLite_Android().GetConnection().Table<Token>());
        app.Phone.Resume();
        Assert.IsType<LoginPage>(app.Page);
    }

    [Fact]
    public void On_a_rooted_phone_the_login_button_is_disabled_with_a_warning()
    {
        // The variable is set before the app starts so the root check sees it at startup; the
        // finally clears it so later tests run on an unrooted phone.
        Environment.SetEnvironmentVariable("PHONE_ROOTED", "1");
        try
        {
            using var app = new AppOnPhone();
            Assert.Contains("Rooted Device, Access Denied", app.Screen);
            Assert.Contains("<LOGIN> (disabled)", app.Screen);
            app.LogIn("alice");
            Assert.IsType<LoginPage>(app.Page);
        }
        finally
        {
            Environment.SetEnvironmentVariable("PHONE_ROOTED", null);
        }
    }
}
