using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using TalvaNia.Helpers;
using TalvaNia.Models;
using TalvaNia.Services;
using TalvaNia.View;
using Xamarin.Forms;
using Xunit;

namespace TalvaNia.Tests
{
    /// <summary>
    /// The app started in this process from its launcher activity, as the phone starts it, on the
    /// portal stand-in; for what no screen reaches.
    /// </summary>
    public sealed class InProcessApp : IDisposable
    {
        readonly Process _portal;
        readonly string _folder = Directory.CreateTempSubdirectory("talvania-app").FullName;

        public InProcessApp()
        {
            var url = $"http://127.0.0.1:{PhoneRun.FreePort()}/";
            // The portal works on a copy of its data file here, so what it keeps beside it goes with the folder.
            var portalData = Path.Combine(_folder, "portal-data.json");
            File.Copy(Path.Combine(PhoneRun.Root, "stubs", "Portal", "portal-data.json"), portalData);
            _portal = Process.Start(new ProcessStartInfo("dotnet", $"\"{Path.Combine(PhoneRun.Root, "stubs", "Portal", "bin", "Debug", "net10.0", "Portal.dll")}\" --urls {url} --data \"{portalData}\" --Logging:LogLevel:Default=Warning"));
            // A GET that cannot connect gives a faulted task, so the loop sleeps 100 ms and tries
            // again. The portal answers OK to a GET on any path, so the bare URL is enough. If the
            // process exits first, the loop throws rather than waiting forever.
            while (!new HttpClient().GetAsync(url).ContinueWith(t => t.IsCompletedSuccessfully).Result)
            {
                if (_portal.HasExited)
                    throw new InvalidOperationException("The portal stand-in did not start.");
                Thread.Sleep(100);
            }
            Environment.SetEnvironmentVariable("TALVANIA_WEBSERVER_URL", url + "zaltetix/");
            Environment.SetEnvironmentVariable("TALVANIA_PORTAL_URL", url + "app/");
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", _folder);
            // The thread is a background thread, so it does not keep the test process alive once
            // the tests end.
            new Thread(() =>
            {
                Looper.Prepare();
                Looper.MainLooper.Post(() => ActivityThread.Main(typeof(TalvaNia.Droid.MainActivity).Assembly));
                Looper.Loop(() => { });
            }) { IsBackground = true }.Start();
            Until(() => Application.Current?.MainPage != null);
        }

        public T OnMainThread<T>(Func<T> work)
        {
            var done = new TaskCompletionSource<T>();
            // The calling thread blocks on Result until the looper has run the work.
            Looper.MainLooper.Post(() => done.SetResult(work()));
            return done.Task.Result;
        }

        public void Until(Func<bool> condition)
        {
            var deadline = DateTime.UtcNow.AddSeconds(30);
            // MainLooper is checked first because the looper thread may not have prepared it yet.
            // The condition runs on the main thread and is polled every 50 ms for up to 30
            // seconds.
            while (!(Looper.MainLooper != null && OnMainThread(condition)))
            {
                if (DateTime.UtcNow > deadline)
                    throw new TimeoutException();
                Thread.Sleep(50);
            }
        }

        public void Dispose()
        {
            // The looper stops before the portal is killed and before the folder the app writes to
            // is deleted.
            Looper.MainLooper.Quit();
            _portal.Kill(true);
            Directory.Delete(_folder, true);
        }
    }

    /// <summary>
    /// IClassFixture makes xUnit share one InProcessApp, and so one app and one portal, among every
    /// test in this class.
    /// </summary>
    public class InProcessAppTests : IClassFixture<InProcessApp>
    {
        readonly InProcessApp _app;

        public InProcessAppTests(InProcessApp app)
        {
            _app = app;
        }

        [Fact]
        public async Task SairForgetsTheUserAndAutoLoginSignsInTheSavedOne()
        {
            SettingsKeys.Usuario = "ana@escola.example";
            SettingsKeys.Senha = "ana123";
            // The password is kept out of the plain settings file.
            Assert.DoesNotContain("ana123", File.ReadAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Settings.xml")));
            _app.OnMainThread(() => { new LoginServices().AutoLogin(); return 0; });
            _app.Until(() => Application.Current.MainPage is MasterPageView);
            Assert.Equal(1, await HttpClientHelper.ValidarSession());
            // The check waits for the portal without holding the main thread.
            Assert.False(_app.OnMainThread(() => HttpClientHelper.ValidarSession().IsCompleted));
            Assert.False(_app.OnMainThread(() => HttpClientHelper.GetSimpleData<WsMessage>(new Uri(GlobalSettings.PortalUrl + "controleVersao.wso/ValidarVersao/JSON")).IsCompleted));

            _app.OnMainThread(() => { new LoginServices().Sair(); return 0; });
            _app.Until(() => Application.Current.MainPage is Login);
            Assert.Equal("", SettingsKeys.Usuario);
            Assert.Equal("", SettingsKeys.Senha);
            Assert.Equal(0, await HttpClientHelper.ValidarSession());

            // Nothing saved: AutoLogin goes to a new Login page.
            var login = _app.OnMainThread(() => Application.Current.MainPage);
            // The earlier Login page is kept so that Until waits for a different Login instance,
            // not the one already shown.
            _app.OnMainThread(() => { new LoginServices().AutoLogin(); return 0; });
            _app.Until(() => Application.Current.MainPage is Login && Application.Current.MainPage != login);
        }

        [Fact]
        public void PdfViewerPicksTheViewerByExtension()
        {
            // Returns null when the web view's Source is not a UrlWebViewSource, which is what the
            // .pdf case expects.
            string Shown(string url) => _app.OnMainThread(() => (new PdfViewer(url).FindByName<Xamarin.Forms.WebView>("PdfwebView").Source as UrlWebViewSource)?.Url);
            Assert.Equal("https://view.officeapps.live.com/op/view.aspx?src=https%3A%2F%2Fx.flexnuvem.com%2Fa.xlsx", Shown("https://x.flexnuvem.com/a.xlsx"));
            Assert.Equal("https://docs.google.com/a/company.example/viewer?url=https%3A%2F%2Fx.flexnuvem.com%2Fa.txt", Shown("https://x.flexnuvem.com/a.txt"));
            Assert.Null(Shown("https://x.flexnuvem.com/a.pdf"));
        }
    }
}
