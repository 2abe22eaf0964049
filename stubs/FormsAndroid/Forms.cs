// Stand-in for Xamarin.Forms' Android platform: Forms.Init and the platform services it sets up (Xamarin.Forms.Platform.Android, not available here).
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Android;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using AView = Android.Views.View;

[assembly: Xamarin.Forms.Dependency(typeof(ResourcesProvider))]
namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }

    public static class Forms
    {
        public static Context Context { get; private set; }

        // Renderers, effects and [Dependency] types are looked up in the activity's assembly and the assemblies it references.
        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            var app = activity.GetType().Assembly;
            Device.PlatformServices = new PlatformServices(new[] { app }.Concat(app.GetReferencedAssemblies().Select(Assembly.Load)).Distinct().ToArray());
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    // Timers and the main thread run on the stand-in device's main loop and virtual clock.
    class PlatformServices : IPlatformServices
    {
        readonly Assembly[] assemblies;

        public PlatformServices(Assembly[] assemblies) { this.assemblies = assemblies; }

        /// <summary>
        /// Forms on Android compares the current looper with the main one. Here it is fixed at
        /// false, so callers run their action inline.
        /// </summary>
        public bool IsInvokeRequired => false;
        /// <summary>
        /// This is fixed at Light, whereas Forms on Android reads the night mode from the
        /// configuration.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => StandInDevice.Post(action);

        public Ticker CreateTicker() => new StandInTicker();

        public Assembly[] GetAssemblies() => assemblies;

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) =>
            string.Concat(MD5.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));

        // Android's sizes in sp.
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Caption: return 12;
                case NamedSize.Body:
                case NamedSize.Subtitle: return 16;
                case NamedSize.Title: return 24;
                case NamedSize.Header: return 96;
                default: return typeof(Entry).IsAssignableFrom(targetElementType) || typeof(Editor).IsAssignableFrom(targetElementType) ? 18 : 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        /// <summary>
        /// The cancellation token is ignored here.
        /// </summary>
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new System.Net.WebClient().OpenReadTaskAsync(uri);

        /// <summary>
        /// Forms on Android returns an isolated store under the app's files. This stub throws.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("The stand-in platform has no isolated storage.");

        /// <summary>
        /// Forms on Android starts a view intent for the URI. This stub throws.
        /// </summary>
        public void OpenUriAction(Uri uri) => throw new NotSupportedException("The stand-in device has no browser.");

        public void StartTimer(TimeSpan interval, Func<bool> callback) =>
            StandInDevice.PostDelayed(() => { if (callback()) StartTimer(interval, callback); }, (long)interval.TotalMilliseconds);

        // Android apps are not quit by the platform.
        public void QuitApplication() { }

        // The element's renderer measured by Android's rules, in Forms units.
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            var renderer = Platform.GetRenderer(view);
            if (renderer == null) return new SizeRequest(Size.Zero);
            float density = renderer.Resources.DisplayMetrics.Density;
            renderer.Measure(Spec(widthConstraint, density), Spec(heightConstraint, density));
            return new SizeRequest(new Size(renderer.MeasuredWidth / density, renderer.MeasuredHeight / density));
        }

        static int Spec(double constraint, float density) => double.IsInfinity(constraint)
            ? AView.MeasureSpec.MakeMeasureSpec(0, global::Android.Views.MeasureSpecMode.Unspecified)
            : AView.MeasureSpec.MakeMeasureSpec((int)(constraint * density), global::Android.Views.MeasureSpecMode.AtMost);
    }

    // Animation frames every 16 ms of the device's clock.
    class StandInTicker : Ticker
    {
        int run;

        protected override void EnableTimer() => Tick(++run);

        protected override void DisableTimer() => run++;

        void Tick(int r) => StandInDevice.PostDelayed(() =>
        {
            if (r != run) return;
            SendSignals(16);
            Tick(r);
        }, 16);
    }

    class ResourcesProvider : ISystemResourcesProvider
    {
        /// <summary>
        /// Forms on Android fills this with its built-in styles such as the title and body styles.
        /// Here it is empty, so those style keys are not found.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
