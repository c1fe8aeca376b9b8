// Stand-in for Xamarin.Essentials' platform side on the stand-in phone: the browser shows the page
// it opens on the phone's screen, and the app's package is the one in its AndroidManifest.xml.
// Secure storage keeps its values encrypted (AES) in the app's folder, under a key that the phone
// keeps in the file "keystore" there, where Android keeps it in its keystore.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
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

    public static class SecureStorage
    {
        static string FilePath(string name) => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), name);

        static Aes Cipher()
        {
            var aes = Aes.Create();
            if (!File.Exists(FilePath("keystore")))
                File.WriteAllBytes(FilePath("keystore"), aes.Key);
            aes.Key = File.ReadAllBytes(FilePath("keystore"));
            return aes;
        }

        static XDocument Load()
        {
            return File.Exists(FilePath("SecureStorage.xml")) ? XDocument.Load(FilePath("SecureStorage.xml")) : new XDocument(new XElement("secure"));
        }

        public static Task<string> GetAsync(string key)
        {
            var entry = Load().Root.Elements("entry").FirstOrDefault(e => (string)e.Attribute("key") == key);
            if (entry == null)
                return Task.FromResult<string>(null);
            var data = Convert.FromBase64String(entry.Value);
            using (var aes = Cipher())
            {
                aes.IV = data.Take(16).ToArray();
                return Task.FromResult(Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(data, 16, data.Length - 16)));
            }
        }

        public static Task SetAsync(string key, string value)
        {
            var doc = Load();
            doc.Root.Elements("entry").Where(e => (string)e.Attribute("key") == key).Remove();
            using (var aes = Cipher())
            {
                var plain = Encoding.UTF8.GetBytes(value);
                var data = aes.IV.Concat(aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length));
                doc.Root.Add(new XElement("entry", new XAttribute("key", key), Convert.ToBase64String(data.ToArray())));
            }
            doc.Save(FilePath("SecureStorage.xml"));
            return Task.CompletedTask;
        }
    }
}
