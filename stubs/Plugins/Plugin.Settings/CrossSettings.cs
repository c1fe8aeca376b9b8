// Stand-in for the Plugin.Settings package (no registry here serves it): the app's settings, kept
// in an XML file in the app's Personal folder, so values survive a restart.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    /// <summary>
    /// Only the string get and set are here; the package's ISettings also has typed overloads and
    /// members such as Remove, Clear and Contains.
    /// </summary>
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue);
        bool AddOrUpdateValue(string key, string value);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new FileSettings();
    }

    class FileSettings : ISettings
    {
        readonly object _lock = new object();

        string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Settings.xml");

        XDocument Load()
        {
            return File.Exists(FilePath) ? XDocument.Load(FilePath) : new XDocument(new XElement("settings"));
        }

        public string GetValueOrDefault(string key, string defaultValue)
        {
            lock (_lock)
            {
                var entry = Load().Root.Elements("entry").FirstOrDefault(e => (string)e.Attribute("key") == key);
                return entry == null ? defaultValue : entry.Value;
            }
        }

        public bool AddOrUpdateValue(string key, string value)
        {
            lock (_lock)
            {
                var doc = Load();
                doc.Root.Elements("entry").Where(e => (string)e.Attribute("key") == key).Remove();
                doc.Root.Add(new XElement("entry", new XAttribute("key", key), value));
                doc.Save(FilePath);
                return true;
            }
        }
    }
}
