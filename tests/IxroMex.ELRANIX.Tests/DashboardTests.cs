/*
 * Walks the dashboard as a manager: only the section headers show at first, tapping a header
 * toggles its counts open and shut, and the leave shortcuts under each section lead to the status
 * page and the approval page.
 */
using Xunit;

namespace IxroMex.ELRANIX.Tests;

/// <summary>D1: the dashboard's sections, their counts and shortcuts.</summary>
public class DashboardTests
{
    [Fact]
    public void The_dashboard_expands_its_sections_and_its_leave_shortcuts_open_status_and_approvals()
    {
        using var app = AppOnPhone.LoggedIn("manager", "imgDashboard.png");

        Assert.IsType<DashboardNotification>(app.Page);
        Assert.Contains("(tap) Workforce", app.Screen);
        Assert.DoesNotContain("Communications", app.Screen);
        Assert.DoesNotContain("Leave Applications", app.Screen);

        app.Phone.Tap("Applications Pending My Approval / Verification");
        Assert.Contains("Leave Applications  : 2", app.Screen);
        // A second tap on the same header collapses it again, so its count line leaves the screen.
        app.Phone.Tap("Applications Pending My Approval / Verification");
        Assert.DoesNotContain("Leave Applications  : 2", app.Screen);

        app.Phone.Tap("My Pending Application");
        app.Phone.Tap("Leave Applications : 1");
        Assert.IsType<ViewLeaveStatus>(app.Page);

        app.Phone.Back();
        app.Phone.Tap("Applications Pending My Approval / Verification");
        app.Phone.Tap("Leave Applications  : 2");
        Assert.IsType<Approval>(app.Page);
        Assert.Empty(app.Phone.Crashes);
    }
}
