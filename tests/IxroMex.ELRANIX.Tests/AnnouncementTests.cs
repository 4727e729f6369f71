/*
 * Checks the announcement screens end to end: unread items are starred and lose the stars once
 * viewed, and an attachment opens either as a local PDF in the web view or as an image in the zoom
 * view. The View helper finds a row by its title text and taps the line after it.
 */
using Xunit;

namespace IxroMex.ELRANIX.Tests;

/// <summary>A1–A3: the announcement list, reading one, and its attachments.</summary>
public class AnnouncementTests
{

    /// <summary>Taps the VIEW button under the announcement with this title.</summary>
    static void View(AppOnPhone app, string title)
    {
        // Item numbers are one-based line numbers, and each row's VIEW button is on the next line,
        // so Number + 1 is tapped as text.
        var row = app.Phone.Items.First(i => i.Text.Contains("Title: " + title));
        app.Phone.Tap((row.Number + 1).ToString());
    }

    [Fact]
    public void Unread_announcements_are_bold_and_reading_one_marks_it_read()
    {
        using var app = AppOnPhone.LoggedIn("alice", "imgAnnouncement.png");
        Assert.IsType<AllAnnouncements>(app.Page);
        Assert.Contains("*Title: Staff Handbook 2.0 / Announcement Type: HR POLICY*", app.Screen);
        // The expected text includes the newline and the line number, which pins this announcement
        // to the sixth line of the screen.
        Assert.Contains("\n  6  Title: Town Hall Meeting", app.Screen);

        View(app, "Staff Handbook 2.0");
        Assert.IsType<AllAnnouncements_MoreInfo>(app.Page);
        Assert.Contains("The revised staff handbook is now in force", app.Screen);
        app.Phone.Back();

        Assert.Contains("Title: Staff Handbook 2.0 / Announcement Type: HR POLICY", app.Screen);
        Assert.DoesNotContain("*Title: Staff Handbook 2.0", app.Screen);
    }

    [Fact]
    public void A_PDF_attachment_is_downloaded_only_when_missing_and_shown_from_the_local_file()
    {
        using var app = AppOnPhone.LoggedIn("alice", "imgAnnouncement.png");
        View(app, "Staff Handbook 2.0");
        app.Phone.Tap("View Attachment");

        var web = Assert.IsType<CustomWebView>(app.Phone.Items.Single(i => i.Element is CustomWebView).Element);
        string path = Path.Combine(app.Home, "handbook.pdf");
        Assert.Equal(path, web.Uri);
        Assert.StartsWith("%PDF", File.ReadAllText(path));
        Assert.Contains("[web file " + path + " (" + new FileInfo(path).Length + " bytes)]", app.Screen);

        // The file is overwritten and the attachment reopened; if the app downloaded again, the
        // text would be replaced, so "kept" surviving shows the local copy is reused.
        File.WriteAllText(path, "kept");
        app.Phone.Back();
        app.Phone.Tap("View Attachment");
        Assert.Equal("kept", File.ReadAllText(path));
    }

    [Fact]
    public void An_image_attachment_is_fetched_and_shown_in_the_zoom_image()
    {
        using var app = AppOnPhone.LoggedIn("alice", "imgAnnouncement.png");
        View(app, "Town Hall Meeting");
        app.Phone.Tap("View Attachment");

        var image = app.Phone.Items.Single(i => i.Element is ZoomImage);
        Assert.Matches(@"\[image \(\d+ bytes\)\]", image.Text);
    }
}
