/*
 * Mutable data holder for a remote message; PushNotificationHelper.OnNotificationReceive takes one
 * and only writes it to debug output.
 */
using System;

namespace TalvaNia.Adapter
{
    public class RemoteMessageAdapter
    {
        public string Body { get; set; }
        public string Color { get; set; }
        public string Icon { get; set; }
        public Uri Link { get; set; }
        public string Sound { get; set; }
        public string Tag { get; set; }
        public string Title { get; set; }
    }
}
