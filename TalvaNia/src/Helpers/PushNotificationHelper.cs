/*
 * Links push notifications to app state: reads a token through the IPushNotification service from
 * DependencyService, saves a generated token id in SettingsKeys.NotificationId, and keeps the data
 * of the last clicked notification in the static Parametros.
 */
using TalvaNia.Adapter;
using TalvaNia.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Xamarin.Forms;

namespace TalvaNia.Helpers
{
    public class PushNotificationHelper
    {
        public static IDictionary<string, string> Parametros;

        public static string GetToken()
        {
            var Service = DependencyService.Get<IPushNotification>();
            return Service.GetToken();
        }

        public void OnTokenGeneration(string id)
        {
            SettingsKeys.NotificationId = id;
        }

        public static void OnNotificationClick(IDictionary<string, string> parametros)
        {
            // Keeps the passed dictionary itself, replacing any earlier one; its pairs are then
            // only written to debug output.
            Parametros = parametros;
            foreach (KeyValuePair<String, String> pair in parametros)
            {
                Debug.WriteLine(pair.Key + ": " + pair.Value);
            }
        }

        public void OnNotificationReceive(RemoteMessageAdapter message)
        {
            Debug.WriteLine(message);
        }

        public void OnNotificationExecute()
        {
        }
    }
}
