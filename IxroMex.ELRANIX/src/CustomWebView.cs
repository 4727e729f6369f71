using Xamarin.Forms;

namespace IxroMex.ELRANIX
{
    /// <summary>
    /// Shows a downloaded PDF. Uri is the document's local path, which the view loads as its
    /// source; FileName is the document's name.
    /// </summary>
    public class CustomWebView : WebView
    {
        public static readonly BindableProperty UriProperty = BindableProperty.Create(nameof(Uri), typeof(string), typeof(CustomWebView), default(string),
            propertyChanged: (bindable, oldValue, newValue) => ((CustomWebView)bindable).Source = (string)newValue);

        public string Uri
        {
            get { return (string)GetValue(UriProperty); }
            set { SetValue(UriProperty, value); }
        }

        public string FileName { get; set; }
    }
}
