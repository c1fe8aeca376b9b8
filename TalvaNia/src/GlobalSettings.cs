using System;
using SQLite;

namespace TalvaNia
{
    public static class GlobalSettings
    {
        public static readonly string WebServerUrl = Environment.GetEnvironmentVariable("TALVANIA_WEBSERVER_URL") ?? "https://www.cloudhost.example/zaltetix/";

        /// <summary>
        /// Endereço do portal: páginas do web view e controle de versão.
        /// </summary>
        public static readonly string PortalUrl = Environment.GetEnvironmentVariable("TALVANIA_PORTAL_URL") ?? "https://www.portal.example/app/";

        /// <summary>
        /// Sent as versao in every web service call.
        /// </summary>
        public const int versao = 19;
        public const string AppName = "Zaltetix";
        public const string DbName = "Zaltetix";
    }
}
