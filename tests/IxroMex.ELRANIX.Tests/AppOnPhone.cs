using IxroMex.ELRANIX;
using IxroMex.ELRANIX.Droid;
using Microsoft.AspNetCore.Builder;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace IxroMex.ELRANIX.Tests;

/// <summary>
/// The HR portal stand-in on a free loopback port, and the app started on a new phone pointed at
/// it, as example/Program.cs does; the phone keeps its files in a home folder of its own.
/// </summary>
public sealed class AppOnPhone : IDisposable
{
    readonly SynchronizationContext outer = SynchronizationContext.Current;
    public WebApplication Portal { get; }
    public Phone.Phone Phone { get; private set; }
    public string Home { get; } = Directory.CreateTempSubdirectory("phone").FullName;
    readonly string portalUrl;

    public AppOnPhone(params string[] portalSettings)
    {
        Environment.SetEnvironmentVariable("HOME", Home);
        Portal = HrPortalServer.Create(new[] { "--urls", "http://127.0.0.1:0" }.Concat(portalSettings).ToArray());
        Portal.StartAsync().GetAwaiter().GetResult();
        portalUrl = Portal.Urls.First().TrimEnd('/') + "/hrms/";
        StartPhone();
    }

    /// <summary>A cold start: a new process, so the app's statics start over; the phone's files stay.</summary>
    public void StartPhone()
    {
        typeof(main).TypeInitializer.Invoke(null, null);
        App.IsUserLoggedIn = false;
        App.token = null;
        main.webserviceurl = portalUrl + "webservice_json";
        main.webserviceattachmenturl = portalUrl + "webservice_json_attachment";
        main.webservicephotourl = portalUrl + "webservice_json_photo_attachment";
        main.photourl = portalUrl;
        Phone = new Phone.Phone();
        Phone.Start(typeof(MainActivity).Assembly);
    }

    /// <summary>A new app with the user logged in and the given elements tapped in turn.</summary>
    public static AppOnPhone LoggedIn(string user, params string[] taps)
    {
        var app = new AppOnPhone();
        app.LogIn(user);
        foreach (var tap in taps) app.Phone.Tap(tap);
        return app;
    }

    public string Screen => Phone.Screen();
    public Xamarin.Forms.Page Page => Phone.CurrentPage;

    /// <summary>The line the given number of lines after a label's.</summary>
    public Phone.Phone.Item After(string label, int lines = 1) => Phone.Items[Phone.Items.First(i => i.Text == label).Number - 1 + lines];

    /// <summary>The element on the line after a field's label, as its number.</summary>
    public string Field(string label) => After(label).Number.ToString();

    public void LogIn(string user, string password = null)
    {
        Phone.Type("Username", user);
        Phone.Type("Password", password ?? user + "123");
        Phone.Tap("LOGIN");
    }

    /// <summary>Runs the job with the phone set to the given language and region.</summary>
    public static void InCulture(string name, Action job)
    {
        var before = System.Globalization.CultureInfo.CurrentCulture;
        System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.DefaultThreadCurrentCulture = new System.Globalization.CultureInfo(name);
        try { job(); }
        finally { System.Globalization.CultureInfo.CurrentCulture = before; System.Globalization.CultureInfo.DefaultThreadCurrentCulture = null; }
    }

    /// <summary>Sends the portal an action under the given session, signed as the app signs it.</summary>
    public static Dictionary<string, object> Send(string action, string token)
    {
        var param = new Parameter { action_name = action, tokenid = token, access_key_id = main.access_key_id, timestamp = DateTime.Now.ToString(), input = new() };
        param.signature = Encode.GenerateHash(param.tokenid + param.action_name + param.timestamp + param.access_key_id, main.secretkey + token);
        return new GETWebRequest().sendRequest(param);
    }

    /// <summary>Stops the portal, off the phone's main thread so nothing waits for it.</summary>
    public void StopPortal() => Task.Run(() => Portal.StopAsync()).GetAwaiter().GetResult();

    public void Dispose()
    {
        SynchronizationContext.SetSynchronizationContext(outer);
        StopPortal();
        try { Directory.Delete(Home, true); } catch (IOException) { }
    }
}
