// The stand-in phone: installs the Android head's app, starts it through the Android stand-in and
// runs it on one main thread, prints its screen whenever it changes and takes the user's taps as
// typed commands, one a line (see README).
using System;
using System.IO;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.OS;
using Xamarin.Forms.Platform.Android;

namespace Phone
{
    static class Program
    {
        static int Main(string[] args)
        {
            var data = Path.GetFullPath(args.Length == 2 && args[0] == "--data" ? args[1] : "phone-data");
            Directory.CreateDirectory(data);
            // The app finds its files as SpecialFolder.Personal.
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", data);

            XNamespace android = "http://schemas.android.com/apk/res/android";
            var manifest = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml")).Root;
            Console.WriteLine($"Phone: installed {manifest.Attribute("package").Value} (versionCode {manifest.Attribute(android + "versionCode").Value}), data in {data}");

            Looper.Prepare();
            var screen = new Screen();
            FormsAppCompatActivity.ApplicationLoaded += screen.Show;
            Looper.MainLooper.Post(() => ActivityThread.Main(typeof(TalvaNia.Droid.MainActivity).Assembly));

            // The screen is looked at again five times a second, for what other threads changed.
            using var refresh = new Timer(_ => Looper.MainLooper.Post(() => { }), null, 200, 200);
            new Thread(() => ReadCommands(screen)) { IsBackground = true }.Start();
            Looper.Loop(screen.Refresh);
            return 0;
        }

        static void ReadCommands(Screen screen)
        {
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                line = line.Trim();
                if (line.StartsWith("wait ") && double.TryParse(line.Substring(5), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var seconds))
                {
                    Thread.Sleep(TimeSpan.FromSeconds(seconds));
                    continue;
                }
                var done = new ManualResetEventSlim();
                Looper.MainLooper.Post(() =>
                {
                    screen.Run(line);
                    done.Set();
                });
                done.Wait();
            }
            Looper.MainLooper.Quit();
        }
    }
}
