// The text-mode phone's side of Xamarin.Forms: the platform services Forms.Init installs (main
// thread, timers, sizes, opening addresses), the device info, system resources and app properties.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    sealed class PhonePlatformServices : IPlatformServices
    {
        readonly Phone phone;
        public PhonePlatformServices(Phone phone) { this.phone = phone; }

        public bool IsInvokeRequired => !phone.IsMainThread;
        public string RuntimePlatform => Device.Android;
        /// <summary>
        /// The theme is fixed at Light here, whereas the Android platform reports the device's own
        /// light or dark setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => phone.Post(action);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => phone.Post(() =>
            {
                if (callback()) timer.Change(interval, Timeout.InfiniteTimeSpan);
                else timer.Dispose();
            }), null, interval, Timeout.InfiniteTimeSpan);
        }

        public Ticker CreateTicker() => new PhoneTicker(phone);
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public void OpenUriAction(Uri uri) => phone.Open(uri.OriginalString);
        public void QuitApplication() => phone.Quit();
        /// <summary>
        /// Every name gives Color.Default in this stub, whereas Android looks up its system colors
        /// by name.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;

        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input) => string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Title: return 24;
                case NamedSize.Header: return 19;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Caption: return 12;
                default: return 14;
            }
        }

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            using var client = new HttpClient();
            return new MemoryStream(await client.GetByteArrayAsync(uri, cancellationToken));
        }

        /// <summary>
        /// This stub throws, unlike Android, which gives the app its isolated storage.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("The phone has no isolated storage.");

        /// <summary>A rough size from the text and font size; the phone draws nothing, so layout only needs plausible numbers.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            double fontSize = view is IFontElement font && font.FontSize > 0 ? font.FontSize : 14;
            string text = (view as Label)?.Text ?? (view as Button)?.Text ?? (view as Entry)?.Text ?? "";
            double width = view.WidthRequest > 0 ? view.WidthRequest : Math.Max(40, text.Length * fontSize * 0.55);
            if (!double.IsInfinity(widthConstraint)) width = Math.Min(width, widthConstraint);
            double lines = Math.Max(1, Math.Ceiling(text.Length * fontSize * 0.55 / Math.Max(width, 1)));
            double height = view.HeightRequest > 0 ? view.HeightRequest : lines * fontSize * 1.4 + 8;
            return new SizeRequest(new Size(width, height));
        }
    }

    /// <summary>Nothing animates on the phone: an animation jumps to its end on the main thread.</summary>
    sealed class PhoneTicker : Ticker
    {
        readonly Phone phone;
        public PhoneTicker(Phone phone) { this.phone = phone; }
        protected override void EnableTimer() => phone.Post(SendFinish);
        protected override void DisableTimer() { }
    }

    sealed class PhoneDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(Phone.ScreenWidth * 3, Phone.ScreenHeight * 3);
        public override Size ScaledScreenSize => new Size(Phone.ScreenWidth, Phone.ScreenHeight);
        public override double ScalingFactor => 3;
    }

    sealed class PhoneSystemResources : ISystemResourcesProvider
    {
        /// <summary>
        /// This stub gives an empty dictionary, whereas Android's provider fills in the entries
        /// behind Device.Styles.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>Application.Properties, kept while the phone runs.</summary>
    sealed class PhoneProperties : IDeserializer
    {
        static IDictionary<string, object> saved = new Dictionary<string, object>();
        public Task<IDictionary<string, object>> DeserializePropertiesAsync() => Task.FromResult<IDictionary<string, object>>(new Dictionary<string, object>(saved));
        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            saved = new Dictionary<string, object>(properties);
            return Task.CompletedTask;
        }
    }
}
