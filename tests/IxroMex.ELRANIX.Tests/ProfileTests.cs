/*
 * Checks the profile page and its update form through the simulated phone, for alice and bob. The
 * update test edits two fields, submits, then goes back and reopens the profile from the main page
 * to prove the server stored the change.
 */
using Xunit;

namespace IxroMex.ELRANIX.Tests;

/// <summary>P1 and P2: viewing and updating my profile.</summary>
public class ProfileTests
{
    [Fact]
    public void My_profile_shows_my_details_organisation_and_the_photo_from_the_photo_endpoint()
    {
        using var app = AppOnPhone.LoggedIn("alice", "imgPersonnel.png");

        Assert.IsType<Profile>(app.Page);
        foreach (var text in new[] { "S1002", "ALICE TAN MEI LING", "alice@ixromex.example", "INFORMATION TECHNOLOGY DIVISION", "APPLICATION DEVELOPMENT DEPARTMENT" })
            Assert.Contains(app.Phone.Items, i => i.Text == text);
        // The photo renders as an image with a byte count, meaning it arrived as data rather than
        // as a bundled file.
        Assert.Matches(@"\[image \(\d+ bytes\)\]", app.Screen);
    }

    [Fact]
    public void A_profile_without_a_photo_shows_the_gender_placeholder_from_the_side_menu()
    {
        using var app = AppOnPhone.LoggedIn("bob", "menu.png", "PROFILE");

        Assert.IsType<Profile>(app.Page);
        // bob has no photo, so a placeholder image file is shown; reaching the page through
        // menu.png then PROFILE covers the side-menu route.
        Assert.Contains("[image profilepic.png]", app.Screen);
    }


    [Fact]
    public void An_update_is_stored_by_the_server_and_shows_when_the_profile_is_viewed_again()
    {
        using var app = AppOnPhone.LoggedIn("alice", "imgPersonnel.png", "UPDATE MY PROFILE");
        Assert.IsType<UpdateMyProfile>(app.Page);
        // The State picker opens on the stored value.
        Assert.Contains("[pick: SELANGOR v]", app.Screen);

        app.Phone.Type(app.Field("City"), "SHAH ALAM");
        app.Phone.Pick(app.Field("State"), "JOHOR");
        app.Phone.Tap("UPDATE MY PROFILE");
        Assert.Equal("Submitted!", app.Phone.Alert.Title);
        app.Phone.Answer("OK");

        Assert.IsType<Profile>(app.Page);
        // Back returns to the main page, and tapping the tile again reloads the profile, so the
        // new values must come from the server.
        app.Phone.Back();
        app.Phone.Tap("imgPersonnel.png");
        Assert.Contains("SHAH ALAM", app.Screen);
        Assert.Contains("JOHOR", app.Screen);
    }

    [Fact]
    public void A_refused_update_shows_the_servers_message_and_stays()
    {
        using var app = AppOnPhone.LoggedIn("alice", "imgPersonnel.png", "UPDATE MY PROFILE");
        // A four-digit post code is refused by the server; its message is shown and the form stays
        // open.
        app.Phone.Type(app.Field("Post Code"), "4730");
        app.Phone.Tap("UPDATE MY PROFILE");

        Assert.Equal("Error", app.Phone.Alert.Title);
        Assert.Contains("Postcode must be 5 digits.", app.Phone.Alert.Message);
        app.Phone.Answer("OK");
        Assert.IsType<UpdateMyProfile>(app.Page);
    }
}
