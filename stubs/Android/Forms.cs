// Stand-in for Xamarin.Forms.Platform.Android and Xamarin.Forms.Material.Android: Forms.Init
// gives Xamarin.Forms what a platform must give it, FormsAppCompatActivity shows the app.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Host;
using Android.OS;
using AndroidX.AppCompat.App;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        static readonly object subscriber = new object();

        public static bool IsInitialized { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            if (IsInitialized)
                return;
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new PhoneInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            DependencyService.Register<IDeserializer, PropertyStore>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });

            MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName, (page, args) =>
                UiThread.Post(() => DeviceScreen.Open(new DeviceAlert(args.Title, args.Message,
                    new[] { args.Cancel, args.Accept }, button => args.SetResult(button != null && button == args.Accept)))));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName, (page, args) =>
                UiThread.Post(() => DeviceScreen.Open(new DeviceAlert(args.Title, null,
                    args.Buttons.Concat(new[] { args.Destruction, args.Cancel }), args.SetResult))));
            IsInitialized = true;
        }
    }

    public static class FormsMaterial
    {
        // Material renderers are registered by their ExportRenderer attributes in Forms.Init.
        public static void Init(Context context, Bundle bundle)
        {
        }
    }

    class AndroidPlatformServices : IPlatformServices
    {
        static readonly HttpClient http = new HttpClient();

        public bool IsInvokeRequired => !UiThread.IsCurrent;
        public string RuntimePlatform => Device.Android;
        /// <summary>
        /// The theme is fixed at Light here, while on Android it follows the device's night-mode
        /// setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action)
        {
            UiThread.Post(action);
        }

        public Ticker CreateTicker()
        {
            return new UiTicker();
        }

        public Assembly[] GetAssemblies()
        {
            return AppDomain.CurrentDomain.GetAssemblies();
        }

        public string GetHash(string input)
        {
            return GetMD5Hash(input);
        }

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        }

        // Android's sizes in device-independent units.
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            // This stub ignores targetElementType and useOldSizes, which Android's platform uses
            // to pick some sizes, so a named size is the same for every element.
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Title: return 24;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name)
        {
            // Every name gives Color.Default here, where Android looks up its system colours by
            // name.
            return Color.Default;
        }

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await http.GetAsync(uri, cancellationToken).ConfigureAwait(false);
            return await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
        }

        public IIsolatedStorageFile GetUserStoreForApplication()
        {
            // Isolated storage is not available in this stub, while the Android platform returns a
            // store for the app.
            throw new NotSupportedException();
        }

        public void OpenUriAction(Uri uri)
        {
            // The URI is only recorded on the stub's screen, while Android would start an activity
            // to open it.
            DeviceScreen.OpenedUri = uri;
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => UiThread.Post(() =>
            {
                if (callback())
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                else
                    timer.Dispose();
            }), null, interval, Timeout.InfiniteTimeSpan);
        }

        public void QuitApplication()
        {
            DeviceScreen.Foreground?.Finish();
        }

        // Views have no native size here: one line of text, as wide as allowed up to 100 units.
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            return new SizeRequest(new Size(Math.Min(100, widthConstraint), 20));
        }
    }

    class UiTicker : Ticker
    {
        Timer timer;

        protected override void EnableTimer()
        {
            timer = new Timer(_ => UiThread.Post(() => SendSignals()), null, 16, 16);
        }

        protected override void DisableTimer()
        {
            timer?.Dispose();
            timer = null;
        }
    }

    class PhoneInfo : DeviceInfo
    {
        /// <summary>
        /// Pixel size and scaling factor are fixed phone values here, not read from a device's
        /// display.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => DeviceScreen.Bounds.Size;
        public override double ScalingFactor => 2.625;
    }

    class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            // The system resources are an empty dictionary here, where Android supplies the
            // built-in styles such as the title and body text styles.
            return new ResourceDictionary();
        }
    }

    // Application.Properties, kept in a file under LocalApplicationData.
    class PropertyStore : IDeserializer
    {
        static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "PropertyStore.forms");

        static DataContractSerializer Serializer => new DataContractSerializer(typeof(Dictionary<string, object>));

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            IDictionary<string, object> properties = new Dictionary<string, object>();
            if (File.Exists(FilePath))
                using (var stream = File.OpenRead(FilePath))
                    properties = (IDictionary<string, object>)Serializer.ReadObject(stream);
            return Task.FromResult(properties);
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            using (var stream = File.Create(FilePath))
                Serializer.WriteObject(stream, new Dictionary<string, object>(properties));
            return Task.CompletedTask;
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : AppCompatActivity
    {
        Application application;

        protected void LoadApplication(Application application)
        {
            this.application = application;
            DeviceScreen.Load(application);
            application.SendStart();
        }

        public override void OnBackPressed()
        {
            if (application?.MainPage?.SendBackButtonPressed() == true)
                return;
            base.OnBackPressed();
        }

        public override void Finish()
        {
            base.Finish();
            application?.SendSleep();
        }
    }
}
