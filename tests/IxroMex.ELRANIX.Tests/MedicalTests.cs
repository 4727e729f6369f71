/*
 * Checks the medical screens: each benefit type with its remaining balance, and the clinic search
 * with its empty-input and no-match alerts, its paging, and the tel and geo links opened from a
 * clinic's entry.
 */
using Xunit;

namespace IxroMex.ELRANIX.Tests;

/// <summary>M1 and M2: the medical balance and the clinic search.</summary>
public class MedicalTests
{

    [Fact]
    public void The_medical_balance_shows_each_type_with_its_balance_after_claims()
    {
        using var app = AppOnPhone.LoggedIn("alice", "imgMedical.png");

        Assert.IsType<ViewMedicalBalance>(app.Page);
        // These are the amounts left after claims, printed with two decimals.
        Assert.Equal("1294.50", app.After("OUTPATIENT").Text);
        Assert.Equal("350.00", app.After("DENTAL").Text);
        Assert.Contains(app.Phone.Items, i => i.Text == "EXECUTIVE PROFILE/SCREENING");
    }

    [Fact]
    public void The_clinic_search_pages_its_results_and_opens_phone_numbers_and_addresses()
    {
        using var app = AppOnPhone.LoggedIn("alice", "imgMedical.png");
        app.Phone.Tap("CLINIC/HOSPITAL LIST");
        Assert.IsType<SearchPanelClinics>(app.Page);

        app.Phone.Tap("SEARCH");
        Assert.Contains("Please key in either the Location or  Clinic Name / Keyword.", app.Phone.Alert.Message);
        app.Phone.Answer("OK");

        app.Phone.Type(app.Field("Location"), "Kuala Lumpur");
        app.Phone.Tap("SEARCH");
        Assert.Contains("Page 1 of 2", app.Screen);
        // Ten clinic names on the first of two pages shows a full page before paging on.
        Assert.Equal(10, app.Phone.Items.Count(i => i.Text.StartsWith("KLINIK ")));
        app.Phone.Tap("arrow_next.png");
        Assert.Contains("Page 2 of 2", app.Screen);
        Assert.Contains("KLINIK WANGSA MAJU", app.Screen);

        app.Phone.Tap(app.Field("KLINIK WANGSA MAJU"));
        // Field taps the line right after the clinic name, its phone number; the line two after
        // holds the address, whose tap opens a geo link that contains the street once unescaped.
        app.Phone.Tap(app.After("KLINIK WANGSA MAJU", 2).Number.ToString());
        Assert.Contains("tel:0341429999", app.Phone.Opened);
        Assert.Contains(app.Phone.Opened, o => o.StartsWith("geo:0,0?q=") && Uri.UnescapeDataString(o).Contains("Jalan 1/27A"));

        app.Phone.Tap("arrow_previous.png");
        Assert.Contains("Page 1 of 2", app.Screen);

        // A name that matches no clinic brings up the not-found alert instead of an empty list.
        app.Phone.Type(app.Field("Clinic Code/Name"), "NO SUCH CLINIC");
        app.Phone.Tap("SEARCH");
        Assert.Equal("Can't find any clinics based on your criteria. Please try again!", app.Phone.Alert.Message);
    }
}
