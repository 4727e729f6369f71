// Stand-in for Xamarin.Forms.Maps: the app creates a Geocoder but calls nothing on it.
// (Xamarin.FormsMaps.Init is in Xamarin.Forms.Platform.Android/Platform.cs.)
namespace Xamarin.Forms.Maps
{
    public class Geocoder { }
}
