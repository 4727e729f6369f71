/*
 * Checks the first screen after the phone starts: MainActivity hosts the login page, and tapping
 * LOGIN with both fields empty gives one alert naming each missing field, with no crash.
 */
using IxroMex.ELRANIX.Droid;
using Xunit;

namespace IxroMex.ELRANIX.Tests;

public class StartTests
{
    [Fact]
    public void The_phone_starts_the_launcher_then_MainActivity_shows_the_login_page_which_names_both_empty_fields()
    {
        using var app = new AppOnPhone();

        Assert.IsType<MainActivity>(app.Phone.Activity);
        Assert.IsType<LoginPage>(app.Page);
        Assert.Contains("[Username: ]", app.Screen);
        Assert.Contains("[Password: ]", app.Screen);

        app.Phone.Tap("LOGIN");

        Assert.Equal("Invalid Input(s)!", app.Phone.Alert.Title);
        Assert.Contains(" - No Username provided.", app.Phone.Alert.Message);
        Assert.Contains(" - No Password provided.", app.Phone.Alert.Message);
        Assert.Empty(app.Phone.Crashes);
    }
}
