using SQLite;

namespace TalvaNia
{
    public static class GlobalSettings
    {
        public const string WebServerUrl = "https://www.cloudhost.example/zaltetix/";

        /// <summary>
        /// Sent as versao in every web service call.
        /// </summary>
        public const int versao = 19;
        public const string AppName = "Zaltetix";
        public const string DbName = "Zaltetix";
    }
}
