/*
 * Covers the leave module from both sides: the applicant's balances, form checks, submission with
 * and without attachments and status filters, then the approver's bulk and single decisions,
 * checked afterwards by logging in as the applicant. Dates come from WorkingDay, which reads the
 * portal's holiday list from data.json and skips weekends and holidays, so a one-day application
 * lands on a working day whatever day the tests run. Helpers fill the form by label through
 * AppOnPhone.Field, which targets the element on the line after each label.
 */
using System.Globalization;
using Xunit;

namespace IxroMex.ELRANIX.Tests;

/// <summary>L1–L6: leave balances, applying, status, and the approver's side.</summary>
public class LeaveTests
{

    /// <summary>The portal's public holidays (dd/MM, every year).</summary>
    static readonly string[] holidays = System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")))!["holidays"]!
        .AsArray().Select(h => (string)h!["date"]!).ToArray();

    /// <summary>The first working day on or after today plus the given days, as the date picker takes it.</summary>
    static string WorkingDay(int days)
    {
        // Counting starts at today plus the offset and moves forward a day at a time; for example,
        // with days 1 on a Friday, Saturday and Sunday are skipped and Monday is returned unless
        // its dd/MM is in the holiday list.
        var d = DateTime.Today.AddDays(days);
        while (d.DayOfWeek == DayOfWeek.Saturday || d.DayOfWeek == DayOfWeek.Sunday || holidays.Contains(d.ToString("dd/MM", CultureInfo.InvariantCulture))) d = d.AddDays(1);
        // Invariant culture keeps the day-first, slash-separated format the picker takes, even
        // while the culture theory sets Arabic or German.
        return d.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
    }

    static void Dates(AppOnPhone app, string start, string end)
    {
        // Pickers are taken in screen order, so the first one is the start date and the second the
        // end date.
        var pickers = app.Phone.Items.Where(i => i.Element is Xamarin.Forms.DatePicker).ToList();
        app.Phone.Date(pickers[0].Number.ToString(), start);
        app.Phone.Date(pickers[1].Number.ToString(), end);
    }

    /// <summary>Applies for a day of unpaid leave, which takes no attachment.</summary>
    static void ApplyForUnpaidLeave(AppOnPhone app)
    {
        // Unpaid leave is picked because it takes no attachment, which keeps the submission to a
        // plain one with no upload.
        app.Phone.Pick(app.Field("Leave Type"), "Unpaid Leave");
        Dates(app, WorkingDay(1), WorkingDay(1));
        app.Phone.Type(app.Field("Reason"), "Family matters");
        app.Phone.Type(app.Field("My Outstanding Work"), "None");
        app.Phone.Tap("APPLY");
    }

    /// <summary>Taps the row's own (empty) select button on a search results page.</summary>
    static void TapResult(AppOnPhone app) => app.Phone.Tap(app.Phone.Items.First(i => i.Text == "<>").Number.ToString());

    [Fact]
    public void The_leave_page_shows_the_annual_and_sick_balances_and_the_balance_list_every_type()
    {
        using var app = AppOnPhone.LoggedIn("alice", "imgLeave.png");
        Assert.IsType<LeaveMenuDashboard>(app.Page);
        Assert.Contains("(tap) Annual Leave Balance 14 Days Sick Leave Balance 14 Days", app.Screen);

        app.Phone.Tap("Annual Leave Balance");
        Assert.IsType<ViewLeaveBalance>(app.Page);
        // After reads the line following each type's label, which holds its balance; unpaid leave
        // shows 0.0, while the other types show whole numbers.
        Assert.Equal("14", app.After("ANNUAL LEAVE").Text);
        Assert.Equal("98", app.After("MATERNITY LEAVE").Text);
        Assert.Equal("0.0", app.After("UNPAID LEAVE").Text);
    }

    [Fact]
    public void Applying_with_a_backup_person_and_a_picture_creates_a_pending_application()
    {
        using var app = AppOnPhone.LoggedIn("alice", "imgLeave.png");
        string picture = Path.Combine(app.Home, "ticket.png");
        // A known PNG from the test output folder is copied into the phone's home so the file
        // picker can hand it to the app.
        File.Copy(Path.Combine(AppContext.BaseDirectory, "files", "PHOTO", "S1000.png"), picture);
        app.Phone.Tap("APPLY LEAVE");
        Assert.Contains("[pick: Annual Leave v]", app.Screen);

        Dates(app, WorkingDay(1), WorkingDay(1));
        app.Phone.Pick(app.Field("Remark"), "FAMILY MATTERS");
        app.Phone.Type(app.Field("Reason"), "Family trip");
        // Tapping the backup person field opens the employee search, and choosing a result returns
        // to the form with that name filled in.
        app.Phone.Tap(app.Field("My Backup Person"));
        Assert.IsType<SearchEmployee>(app.Page);
        app.Phone.Type("Staff No / Name", "chong");
        app.Phone.Tap("SEARCH");
        TapResult(app);
        Assert.Contains("CHONG WEI JIE", app.Screen);
        app.Phone.Tap("attachmentIcon.png");
        app.Phone.File(picture);
        app.Phone.Tap("APPLY");

        // The wording of this message names the attachment, which shows the picture was uploaded
        // along with the application.
        Assert.Equal("Leave application with attachment successfully submitted!", app.Phone.Alert.Message);
        app.Phone.Answer("OK");
        Assert.IsType<LeaveMenuDashboard>(app.Page);
        app.Phone.Tap("LEAVE STATUS");
        // The status list shows the day chosen earlier, worked out again here with the same
        // helper.
        Assert.Contains(WorkingDay(1), app.Screen);
        Assert.Contains("Reason: Family trip", app.Screen);
    }

    [Fact]
    public void Sick_leave_takes_a_panel_clinic_picked_from_the_clinic_search()
    {
        using var app = AppOnPhone.LoggedIn("bob", "imgLeave.png");
        app.Phone.Tap("APPLY LEAVE");
        app.Phone.Pick(app.Field("Leave Type"), "Sick Leave");
        Dates(app, WorkingDay(1), WorkingDay(1));
        // With Panel chosen, tapping the clinic name field opens the panel clinic search, and
        // choosing a result returns to the form with that clinic filled in.
        app.Phone.Pick(app.Field("Clinic / Hospital Type"), "Panel");
        app.Phone.Tap(app.Field("Clinic / Hospital Name"));
        Assert.IsType<SearchPanelClinics>(app.Page);
        app.Phone.Type(app.Field("Location"), "Petaling");
        app.Phone.Tap("SEARCH");
        TapResult(app);

        Assert.IsType<ApplyLeave>(app.Page);
        Assert.Contains("KLINIK SS2 PETALING JAYA", app.Screen);
        app.Phone.Tap("APPLY");
        Assert.Equal("Submitted!", app.Phone.Alert.Title);
    }

    [Fact]
    public void The_form_checks_dates_and_each_types_mandatory_fields_before_sending()
    {
        using var app = AppOnPhone.LoggedIn("alice", "imgLeave.png");
        app.Phone.Tap("APPLY LEAVE");

        app.Phone.Pick(app.Field("Leave Type"), "Maternity Leave");
        // The end date falls before the start date on purpose, so the date-order error appears in
        // the same alert as the missing-field errors.
        Dates(app, WorkingDay(10), WorkingDay(3));
        app.Phone.Tap("APPLY");
        Assert.Equal("Invalid input(s).", app.Phone.Alert.Title);
        foreach (var error in new[] { " - Please provide backup staff.", " - Please provide outstanding work.", " - No attachment provided.", " - Selected End Date must be same or more than selected Start Date" })
            Assert.Contains(error, app.Phone.Alert.Message);
        // Maternity leave does not ask for a reason, so that message must be absent here.
        Assert.DoesNotContain("No reason provided", app.Phone.Alert.Message);
        app.Phone.Answer("OK");

        // Switching the type and tapping APPLY again shows that each type brings its own mandatory
        // field into the message.
        app.Phone.Pick(app.Field("Leave Type"), "Unpaid Leave");
        app.Phone.Tap("APPLY");
        Assert.Contains(" - No reason provided.", app.Phone.Alert.Message);
        app.Phone.Answer("OK");

        app.Phone.Pick(app.Field("Leave Type"), "Sick Leave");
        app.Phone.Tap("APPLY");
        Assert.Contains(" - No Clinic type selected.", app.Phone.Alert.Message);
        app.Phone.Answer("OK");

        string big = Path.Combine(app.Home, "big.jpg");
        // One byte over main.attachmentFileSize is the smallest file that goes past the limit, and
        // it is refused as soon as it is picked, before APPLY.
        File.WriteAllBytes(big, new byte[main.attachmentFileSize + 1]);
        app.Phone.Tap("attachmentIcon.png");
        app.Phone.File(big);
        Assert.StartsWith("Unable to attach the selected image file as the file size is more than the allowed size.", app.Phone.Alert.Message);
    }

    [Fact]
    public void A_picture_the_server_refuses_still_submits_the_leave_and_says_why()
    {
        using var app = AppOnPhone.LoggedIn("alice", "imgLeave.png", "APPLY LEAVE");
        string notes = Path.Combine(app.Home, "notes.txt");
        File.WriteAllText(notes, "not a picture");
        Dates(app, WorkingDay(1), WorkingDay(1));
        app.Phone.Tap("attachmentIcon.png");
        app.Phone.File(notes);
        app.Phone.Tap("APPLY");

        // Two alerts come in turn: first the server's refusal of the attachment, then the note
        // that the leave itself was submitted.
        Assert.Equal("Attachment Submission File type not allowed", app.Phone.Alert.Message);
        app.Phone.Answer("OK");
        Assert.Equal("Leave application successfully submitted! However, unable to submit the attachment.", app.Phone.Alert.Message);
        app.Phone.Answer("OK");
        Assert.IsType<LeaveMenuDashboard>(app.Page);
    }

    [Fact]
    public void A_picture_picked_before_the_type_changes_to_one_without_attachments_is_not_sent()
    {
        using var app = AppOnPhone.LoggedIn("alice", "imgLeave.png", "APPLY LEAVE");
        string picture = Path.Combine(app.Home, "ticket.png");
        File.Copy(Path.Combine(AppContext.BaseDirectory, "files", "PHOTO", "S1000.png"), picture);
        app.Phone.Tap("attachmentIcon.png");
        app.Phone.File(picture);
        // The picture was attached while the preselected type allowed attachments; after the
        // switch to unpaid leave, the plain success message shows that it was not uploaded.
        ApplyForUnpaidLeave(app);

        Assert.Equal("Leave application successfully submitted!", app.Phone.Alert.Message);
    }

    /// <summary>
    /// Running under Arabic and German settings checks that the dates the app builds and sends are
    /// still read correctly by the portal.
    /// </summary>
    [Theory]
    [InlineData("ar-SA")]
    [InlineData("de-DE")]
    public void Under_another_language_setting_the_form_opens_and_sends_dates_the_portal_reads(string culture) => AppOnPhone.InCulture(culture, () =>
    {
        using var app = AppOnPhone.LoggedIn("bob", "imgLeave.png", "APPLY LEAVE");
        ApplyForUnpaidLeave(app);

        Assert.Equal("Leave application successfully submitted!", app.Phone.Alert.Message);
    });

    [Fact]
    public void The_server_refuses_a_leave_that_overlaps_one_already_applied_for()
    {
        using var app = AppOnPhone.LoggedIn("alice", "imgLeave.png");
        // The same single day is applied for twice; the first success alert is dismissed, and the
        // second attempt is refused by the server because it overlaps.
        for (int attempt = 0; attempt < 2; attempt++)
        {
            app.Phone.Tap("APPLY LEAVE");
            Dates(app, WorkingDay(1), WorkingDay(1));
            app.Phone.Tap("APPLY");
            if (attempt == 0) app.Phone.Answer("OK");
        }

        Assert.Equal("Remark", app.Phone.Alert.Title);
        Assert.Contains("overlap", app.Phone.Alert.Message, StringComparison.OrdinalIgnoreCase);
        app.Phone.Answer("OK");
        // After the refusal the form stays open for correction instead of returning to the leave
        // menu.
        Assert.IsType<ApplyLeave>(app.Page);
    }

    [Fact]
    public void Leave_status_filters_by_status_and_type()
    {
        using var app = AppOnPhone.LoggedIn("alice", "imgLeave.png");
        app.Phone.Tap("LEAVE STATUS");
        Assert.IsType<ViewLeaveStatus>(app.Page);
        Assert.Contains("Pending with Approver NURUL AIN BINTI HASSAN", app.Screen);
        // The status page opens filtered to pending, so approved items stay hidden until the
        // filter changes.
        Assert.DoesNotContain("Approved", app.Screen);

        app.Phone.Pick("Pending", "Approved");
        app.Phone.Tap("SEARCH");
        Assert.Contains("Reason: School holiday", app.Screen);
        Assert.Contains("Comment: Enjoy your holiday", app.Screen);
        Assert.DoesNotContain("Pending with Approver", app.Screen);

        // Picking All clears the status filter, leaving the leave type as the only filter.
        app.Phone.Pick("Approved", "All");
        app.Phone.Pick(app.Field("Leave Type"), "Emergency Leave");
        app.Phone.Tap("SEARCH");
        Assert.Contains("Reason: Car breakdown", app.Screen);
        Assert.Contains("Rejected", app.Screen);
        Assert.DoesNotContain("School holiday", app.Screen);
    }

    [Fact]
    public void The_approver_approves_selected_applications_in_bulk_and_rejects_one_after_confirming()
    {
        using var app = AppOnPhone.LoggedIn("manager", "imgLeave.png");
        app.Phone.Tap("PENDING MY APPROVAL");
        Assert.IsType<Approval>(app.Page);

        app.Phone.Tap("APPROVE");
        Assert.Contains("Unable to approve due to no any selected leave application(s).", app.Phone.Alert.Message);
        app.Phone.Answer("OK");

        var alice = app.Phone.Items.First(i => i.Text.Contains("ALICE TAN MEI LING"));
        // The checkbox sits on the line before the applicant's name, hence Number - 1.
        app.Phone.Check((alice.Number - 1).ToString());
        app.Phone.Tap("APPROVE");
        Assert.Equal("Leave successfully approved!", app.Phone.Alert.Message);
        app.Phone.Answer("OK");
        Assert.DoesNotContain("ALICE TAN MEI LING", app.Screen);

        app.Phone.Tap("REJECT");
        Assert.Equal("Are you sure that you want to reject this application?", app.Phone.Alert.Message);
        app.Phone.Answer("Yes");
        Assert.Equal("Leave successfully rejected!", app.Phone.Alert.Message);
        app.Phone.Answer("OK");
        Assert.DoesNotContain("BOB KUMAR", app.Screen);

        app.Phone.Tap("menu.png");
        app.Phone.Tap("LOGOUT");
        app.LogIn("alice");
        app.Phone.Tap("imgLeave.png");
        // Logging back in as the applicant shows the annual balance down from the 14 days seen at
        // the start to 12 after the approval.
        Assert.Contains("Annual Leave Balance 12 Days", app.Screen);
    }

    [Fact]
    public void One_application_shows_its_attachment_and_is_approved_with_a_comment()
    {
        using var app = AppOnPhone.LoggedIn("manager", "imgLeave.png");
        app.Phone.Tap("PENDING MY APPROVAL");
        app.Phone.Tap("BOB KUMAR A/L RAJAN");
        Assert.IsType<Approval_MoreInfo>(app.Page);

        // The attachment opens in a view whose text gives the file name followed by its size in
        // brackets.
        app.Phone.Tap("S1003_letter.pdf");
        Assert.Contains("S1003_letter.pdf (", app.Screen);
        app.Phone.Back();
        // The comment box is found as the last text input on the page, by element type and not by
        // label.
        app.Phone.Type(app.Phone.Items.Last(i => i.Element is Xamarin.Forms.InputView).Number.ToString(), "Take care");
        app.Phone.Tap("APPROVE");
        Assert.Equal("Submitted!", app.Phone.Alert.Title);
        app.Phone.Answer("OK");
        Assert.IsType<Approval>(app.Page);

        app.Phone.Tap("menu.png");
        app.Phone.Tap("LOGOUT");
        app.LogIn("bob");
        app.Phone.Tap("imgLeave.png");
        app.Phone.Tap("LEAVE STATUS");
        app.Phone.Pick("Pending", "Approved");
        app.Phone.Tap("SEARCH");
        // The approver's comment shows in the applicant's approved list, which confirms it was
        // stored with the decision.
        Assert.Contains("Comment: Take care", app.Screen);
    }
}
