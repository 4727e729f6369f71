/*
 * Drives the next-of-kin screens end to end through an AppOnPhone, which logs a user in, taps
 * through the named entries to reach the page, and exposes the phone's items, alerts and rendered
 * screen text for assertions. Each test builds its own app in a using block, so its state is
 * disposed when the test ends. A submission always runs as tap SUBMIT or UPDATE, answer Yes to the
 * confirm, then read the alert. FillInFather supplies the five fields of the add form and is
 * shared by three tests.
 */
using Xunit;

namespace IxroMex.ELRANIX.Tests;

/// <summary>K1–K3: the next-of-kin list, adding one with a picture, managing one.</summary>
public class NextOfKinTests
{

    [Fact]
    public void The_list_shows_each_next_of_kin_with_its_action()
    {
        // The trailing arguments are taps made after login, first the personnel tile and then the
        // Next Of Kin entry, so the StaffNextOfKin page is showing before any assertion.
        using var app = AppOnPhone.LoggedIn("alice", "imgPersonnel.png", "Next Of Kin");

        Assert.IsType<StaffNextOfKin>(app.Page);
        Assert.Contains("Name: DANIEL TAN WEI MING / Relationship: SPOUSE", app.Screen);
        Assert.Contains("Name: EMILY TAN XIN YI / Relationship: CHILD", app.Screen);
        // Exactly two "<MANAGE>" items, one for each of the two entries asserted above.
        Assert.Equal(2, app.Phone.Items.Count(i => i.Text == "<MANAGE>"));
    }

    /// <summary>Fills in the add form for a married father born on 1 January 1955.</summary>
    static void FillInFather(AppOnPhone app, string name)
    {
        // Field finds the control labelled with that text; Type writes into it and Pick chooses
        // one of its list options.
        app.Phone.Type(app.Field("Name"), name);
        app.Phone.Pick(app.Field("Gender"), "Male");
        // No Date of Birth is set here; the father test then finds 01/01/1955 on screen, so the
        // form takes the date from this IC.
        app.Phone.Type(app.Field("IC No."), "550101-10-5511");
        app.Phone.Pick(app.Field("Relationship"), "FATHER");
        app.Phone.Pick(app.Field("Marital Status"), "MARRIED");
    }

    [Fact]
    public void A_new_next_of_kin_with_a_picture_is_sent_and_listed_as_pending()
    {
        using var app = AppOnPhone.LoggedIn("alice", "imgPersonnel.png", "Next Of Kin");
        // The picture is copied into the app's home folder so the file picker can be handed a path
        // there; the source is a photo shipped with the tests.
        string picture = Path.Combine(app.Home, "father.png");
        File.Copy(Path.Combine(AppContext.BaseDirectory, "files", "PHOTO", "S1000.png"), picture);
        app.Phone.Tap("ADD NEW");

        FillInFather(app, "LIM AH KOW");
        // The date appears without any Date of Birth input, which shows the form filled it from
        // the IC No. that FillInFather typed.
        Assert.Contains("[date 01/01/1955]", app.Screen);
        app.Phone.Tap("attachmentIcon.png");
        // File answers the picker opened by the attachment icon with this path; the file name then
        // showing on screen proves it was attached.
        app.Phone.File(picture);
        Assert.Contains("father.png", app.Screen);
        app.Phone.Tap("SUBMIT");
        app.Phone.Answer("Yes");

        Assert.Equal("Submitted!", app.Phone.Alert.Title);
        // The message names the attachment, so the picture went with the submission and not just
        // the form fields.
        Assert.Contains("with attachment", app.Phone.Alert.Message);
        app.Phone.Answer("OK");
        Assert.IsType<StaffNextOfKin>(app.Page);
        // After returns the item that follows the entry's label, which holds its status; a new
        // entry waits for HR approval.
        Assert.Equal("Pending with HR Admin", app.After("Name: LIM AH KOW / Relationship: FATHER").Text);
    }

    [Fact]
    public void The_add_form_checks_required_fields_and_the_IC_before_sending()
    {
        using var app = AppOnPhone.LoggedIn("alice", "imgPersonnel.png", "Next Of Kin");
        app.Phone.Tap("ADD NEW");

        // An empty form must report every missing field in one alert, and the checks run only
        // after the Yes confirm.
        app.Phone.Tap("SUBMIT");
        app.Phone.Answer("Yes");
        Assert.Equal("Invalid input(s).", app.Phone.Alert.Title);
        // The last two expected lines have no leading dash, so they match whatever precedes them
        // in the message.
        foreach (var error in new[] { " - No Relationship selected.", " - No Name specified.", " - No IC No. specified.", "No Gender selected.", "No Marital Status selected." })
            Assert.Contains(error, app.Phone.Alert.Message);
        app.Phone.Answer("OK");

        // A five-digit IC is still reported as not specified, so the check covers the IC's form
        // and not only whether it is present.
        app.Phone.Type(app.Field("IC No."), "12345");
        app.Phone.Tap("SUBMIT");
        app.Phone.Answer("Yes");
        Assert.Contains(" - No IC No. specified.", app.Phone.Alert.Message);
        app.Phone.Answer("OK");

        // This is the father's IC typed without dashes; picking 02/01/1955 puts the date one day
        // after the 01/01/1955 this IC gives, which raises the mismatch message.
        app.Phone.Type(app.Field("IC No."), "550101105511");
        app.Phone.Date(app.Field("Date of Birth"), "02/01/1955");
        app.Phone.Tap("SUBMIT");
        app.Phone.Answer("Yes");
        Assert.Contains(" - The Date of Birth specified is not same with IC No. specified.", app.Phone.Alert.Message);
        app.Phone.Answer("OK");

        // This IC matches an entry already on alice's list, so the duplicate check is reported.
        app.Phone.Type(app.Field("IC No."), "850312145567");
        app.Phone.Tap("SUBMIT");
        app.Phone.Answer("Yes");
        Assert.Contains(" - Same IC No. found in your Next of Kin list.", app.Phone.Alert.Message);
    }

    [Fact]
    public void A_childs_disability_answer_left_as_it_is_is_sent_when_adding_and_when_updating()
    {
        using var app = AppOnPhone.LoggedIn("alice", "imgPersonnel.png", "Next Of Kin");
        app.Phone.Tap("ADD NEW");
        app.Phone.Type(app.Field("Name"), "TAN JUN HAO");
        app.Phone.Pick(app.Field("Gender"), "Male");
        app.Phone.Type(app.Field("IC No."), "200101-14-1235");
        app.Phone.Pick(app.Field("Relationship"), "CHILD");
        app.Phone.Pick(app.Field("Marital Status"), "SINGLE");
        // The child's disability question is never answered on the add form, and the submission
        // must still succeed.
        app.Phone.Tap("SUBMIT");
        app.Phone.Answer("Yes");
        Assert.Equal("Submitted!", app.Phone.Alert.Title);
        app.Phone.Answer("OK");

        // The existing child opens with the disability pick already at Yes; UPDATE is tapped
        // without touching it, and the empty Crashes list shows that the untouched value was sent
        // without an exception.
        app.Phone.Tap(app.Field("Name: EMILY TAN XIN YI / Relationship: CHILD"));
        Assert.Contains("[pick: Yes v]", app.Screen);
        app.Phone.Tap("UPDATE");
        app.Phone.Answer("Yes");
        Assert.Equal("Submitted!", app.Phone.Alert.Title);
        Assert.Empty(app.Phone.Crashes);
    }

    [Fact]
    public void A_childs_tertiary_education_fields_follow_the_relationship_picked()
    {
        // manager's list holds a child entry, used here to watch the Tertiary Education field come
        // and go.
        using var app = AppOnPhone.LoggedIn("manager", "imgPersonnel.png", "Next Of Kin");
        app.Phone.Tap(app.Field("Name: AISYAH BINTI ROSLAN / Relationship: CHILD"));
        // Single asserts exactly one Tertiary Education item while the relationship is CHILD;
        // picking SIBLING removes it and picking CHILD restores it, so the form follows each pick.
        Assert.Single(app.Phone.Items, i => i.Text == "Tertiary Education");

        app.Phone.Pick(app.Field("Relationship"), "SIBLING");
        Assert.DoesNotContain(app.Phone.Items, i => i.Text == "Tertiary Education");
        app.Phone.Pick(app.Field("Relationship"), "CHILD");
        Assert.Single(app.Phone.Items, i => i.Text == "Tertiary Education");
    }

    [Fact]
    public void Under_another_language_setting_the_list_and_the_add_form_open_and_a_new_one_is_sent() => AppOnPhone.InCulture("ar-SA", () =>
    {
        // The body runs with the current culture set to ar-SA, whose default calendar and number
        // formats differ from English, so loading the list, deriving the date from the IC and
        // submitting are all exercised under it.
        using var app = AppOnPhone.LoggedIn("alice", "imgPersonnel.png", "Next Of Kin");
        Assert.Contains("Name: EMILY TAN XIN YI / Relationship: CHILD", app.Screen);
        app.Phone.Tap("ADD NEW");
        FillInFather(app, "LIM AH KOW");
        app.Phone.Tap("SUBMIT");
        app.Phone.Answer("Yes");

        Assert.Equal("Submitted!", app.Phone.Alert.Title);
    });

    [Fact]
    public void When_the_session_has_ended_on_the_portal_its_message_is_shown_when_updating_and_when_adding()
    {
        // MANAGE is one of the start-up taps, so the app opens on bob's update page.
        using var app = AppOnPhone.LoggedIn("bob", "imgPersonnel.png", "Next Of Kin", "MANAGE");
        // Send calls the portal directly to end the current token on the server while the app
        // still holds it, so the next UPDATE is refused with the portal's session message.
        AppOnPhone.Send("logout", App.token);
        app.Phone.Tap("UPDATE");
        app.Phone.Answer("Yes");
        Assert.Contains("Invalid signature/session", app.Phone.Alert.Message);
        app.Phone.Answer("OK");

        // Logging out and back in gives a new token, which is ended the same way after the add
        // form is filled so the add path is checked too.
        app.Phone.Tap("menu.png");
        app.Phone.Tap("LOGOUT");
        app.LogIn("bob");
        app.Phone.Tap("imgPersonnel.png");
        app.Phone.Tap("Next Of Kin");
        app.Phone.Tap("ADD NEW");
        FillInFather(app, "RAJAN A/L KUMAR");
        AppOnPhone.Send("logout", App.token);
        app.Phone.Tap("SUBMIT");
        app.Phone.Answer("Yes");
        Assert.Contains("Invalid signature/session", app.Phone.Alert.Message);
    }

    [Fact]
    public void Managing_a_next_of_kin_sends_a_pending_change_which_then_opens_view_only()
    {
        using var app = AppOnPhone.LoggedIn("bob", "imgPersonnel.png", "Next Of Kin");
        app.Phone.Tap("MANAGE");
        Assert.IsType<UpdateStaffNextOfKin>(app.Page);
        // The bracketed text is the Name entry's rendered value, so the form opens filled with the
        // stored name.
        Assert.Contains("[: LAKSHMI A/P MUTHU]", app.Screen);

        app.Phone.Type(app.Field("Name"), "LAKSHMI MUTHU");
        app.Phone.Tap("UPDATE");
        app.Phone.Answer("Yes");
        Assert.Equal("Submitted!", app.Phone.Alert.Title);
        app.Phone.Answer("OK");

        // The list shows the changed name at once, with the change waiting for HR approval.
        Assert.Contains("Name: LAKSHMI MUTHU / Relationship: MOTHER", app.Screen);
        Assert.Contains("Pending with HR Admin", app.Screen);
        // While the change is pending, the entry's action is VIEW, and it opens the same page
        // without UPDATE or the attachment icon, so the entry cannot be changed again.
        app.Phone.Tap("VIEW");
        Assert.IsType<UpdateStaffNextOfKin>(app.Page);
        Assert.DoesNotContain("<UPDATE>", app.Screen);
        Assert.DoesNotContain("attachmentIcon.png", app.Screen);
    }
}
