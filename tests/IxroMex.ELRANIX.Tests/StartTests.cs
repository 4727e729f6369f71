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

    [Fact]
    public void On_a_rooted_phone_the_login_button_is_disabled_with_a_warning()
    {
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
