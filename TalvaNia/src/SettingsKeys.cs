using Plugin.Settings.Abstractions;
using Plugin.Settings;
using Xamarin.Essentials;

namespace TalvaNia
{
    /// <summary>
    /// This is the Settings static class that can be used in your Core solution or in any
    /// of your client applications. All settings are laid out the same exact way with getters
    /// and setters. 
    /// </summary>
    public static class SettingsKeys
    {

        #region Setting Constants

        /// <summary>
        /// These strings are the stored key names. Renaming one leaves values saved under the old
        /// name unreachable.
        /// </summary>
        private const string UsuarioKey = "usuario";
        private const string SenhaKey = "senha";
        private const string NotificationIdKey = "NotificationId";
        private const string UuidAppKey = "UuidApp";

        private static readonly string UsuarioDefault = "";
        private static readonly string SenhaDefault = "";
        private static readonly string NotificationIdDefault = "";
        private static readonly string UuidAppDefault = "";

        #endregion

        /// <summary>
        /// Resolved on every access rather than cached.
        /// </summary>
        private static ISettings AppSettings
        {
            get
            {
                return CrossSettings.Current;
            }

        }

        #region Setting Properties

        public static string Usuario
        {
            get { return AppSettings.GetValueOrDefault(UsuarioKey, UsuarioDefault); }
            set { AppSettings.AddOrUpdateValue(UsuarioKey, value); }
        }

        /// <summary>
        /// The password is kept in the device's secure storage, not with the plain settings.
        /// </summary>
        public static string Senha
        {
            // Blocks until secure storage answers. A missing key comes back null and is replaced
            // by the empty default.
            get { return SecureStorage.GetAsync(SenhaKey).Result ?? SenhaDefault; }
            // Waits for the write so a following read sees the new value. Storage failures surface
            // from Wait here.
            set { SecureStorage.SetAsync(SenhaKey, value).Wait(); }
        }

        public static string NotificationId
        {
            get { return AppSettings.GetValueOrDefault(NotificationIdKey, NotificationIdDefault); }
            set { AppSettings.AddOrUpdateValue(NotificationIdKey, value); }
        }

        public static string UuidApp
        {
            get { return AppSettings.GetValueOrDefault(UuidAppKey, UuidAppDefault); }
            set { AppSettings.AddOrUpdateValue(UuidAppKey, value); }
        }

        #endregion

    }
}
