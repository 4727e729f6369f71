// The start: the Android host's part. It points the app at the HR portal named by the setting
// HRPORTAL_URL and hands the app's assembly to the text-mode phone, which starts its launcher.
using System;
using IxroMex.ELRANIX;
using IxroMex.ELRANIX.Droid;

string portal = Environment.GetEnvironmentVariable("HRPORTAL_URL") ?? "http://127.0.0.1:5080/hrms/";
if (!portal.EndsWith("/")) portal += "/";
main.webserviceurl = portal + "webservice_json";
main.webserviceattachmenturl = portal + "webservice_json_attachment";
main.webservicephotourl = portal + "webservice_json_photo_attachment";
main.photourl = portal;

new Phone.Phone(Console.Out).RunConsole(typeof(MainActivity).Assembly, Console.In);
