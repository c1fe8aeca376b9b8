// Stand-in for the Plugin.DeviceInfo package (no registry here serves it): this machine's details,
// and the app's build, the versionCode of the AndroidManifest.xml beside the app.
using System;
using System.IO;
using System.Xml.Linq;
using Plugin.DeviceInfo.Abstractions;

namespace Plugin.DeviceInfo.Abstractions
{
    public enum Platform
    {
        Android
    }
}

namespace Plugin.DeviceInfo
{
    public static class CrossDeviceInfo
    {
        public static DeviceInfoImplementation Current { get; } = new DeviceInfoImplementation();
    }

    public class DeviceInfoImplementation
    {
        public string Model => "TalvaNia Phone";
        public string Version => Environment.OSVersion.Version.ToString();
        public Platform Platform => Platform.Android;
        public string Id => Environment.MachineName;

        public string AppBuild
        {
            get
            {
                XNamespace android = "http://schemas.android.com/apk/res/android";
                var manifest = Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml");
                return File.Exists(manifest) ? (string)XDocument.Load(manifest).Root.Attribute(android + "versionCode") : "";
            }
        }
    }
}
