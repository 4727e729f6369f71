/*
 * Exercises the employee directory: filtering by unit, paging results, and opening one employee to
 * check the photo and the dial and mail links that the phone records in Opened.
 */
using Xunit;

namespace IxroMex.ELRANIX.Tests;

/// <summary>E1 and E2: the employee directory and one employee's details.</summary>
public class DirectoryTests
{

    [Fact]
    public void The_directory_filters_by_unit_and_pages_the_results()
    {
        using var app = AppOnPhone.LoggedIn("alice", "imgEmployeeDirectory.png");
        Assert.IsType<SearchEmployee>(app.Page);

        app.Phone.Pick("All", "FINANCE DIVISION");
        app.Phone.Tap("SEARCH");
        Assert.Contains("Page 1 of 1", app.Screen);
        Assert.Contains("*NADIA BINTI AZMAN*", app.Screen);
        Assert.DoesNotContain("ALICE TAN MEI LING", app.Screen);

        app.Phone.Pick("FINANCE DIVISION", "INFORMATION TECHNOLOGY DIVISION");
        app.Phone.Tap("SEARCH");
        Assert.Contains("Page 1 of 2", app.Screen);
        // Each result row has an empty select button shown as <>, so ten of them means a full
        // first page before the second is reached.
        Assert.Equal(10, app.Phone.Items.Count(i => i.Text == "<>"));
        app.Phone.Tap("arrow_next.png");
        Assert.Contains("Page 2 of 2", app.Screen);
        Assert.Contains("*NURUL AIN BINTI HASSAN*", app.Screen);
    }

    [Fact]
    public void An_employees_details_show_their_photo_and_dial_or_mail_them()
    {
        using var app = AppOnPhone.LoggedIn("alice", "imgEmployeeDirectory.png");
        app.Phone.Type("Staff No / Name", "nurul");
        app.Phone.Tap("SEARCH");
        app.Phone.Tap(app.Phone.Items.First(i => i.Text == "<>").Number.ToString());

        Assert.IsType<ViewEmployeeDirectory>(app.Page);
        Assert.Contains("NURUL AIN BINTI HASSAN", app.Screen);
        Assert.Matches(@"\[image \(\d+ bytes\)\]", app.Screen);
        app.Phone.Tap("03-2711 8000 / Ext No. 101");
        app.Phone.Tap("manager@ixromex.example");
        // The dialled link keeps only the digits of the shown number, dropping the separators and
        // the extension text.
        Assert.Equal(new[] { "tel:0327118000", "mailto:manager@ixromex.example" }, app.Phone.Opened);
    }
}
