// Stand-in for Xamarin.Essentials' platform side on the stand-in phone: the browser shows the page
// it opens on the phone's screen, and the app's package is the one in its AndroidManifest.xml.
using System;
using System.IO;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Xamarin.Essentials
{
    public enum BrowserLaunchMode
    {
        SystemPreferred = 0
    }

    public static class Browser
    {
        public static Task OpenAsync(string uri)
        {
            return OpenAsync(uri, BrowserLaunchMode.SystemPreferred);
        }

        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode)
        {
            Console.WriteLine("Browser: " + uri);
            return Task.CompletedTask;
        }
    }

    public static class AppInfo
    {
        public static string PackageName
        {
            get { return (string)XDocument.Load(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml")).Root.Attribute("package"); }
        }
    }
}
