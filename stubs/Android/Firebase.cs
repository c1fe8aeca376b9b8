// Stand-in for Firebase (Xamarin.Firebase.Iid and Xamarin.Firebase.Messaging): the device's push
// token, issued once and kept in the app's data folder, and push messages handed to the app's
// messaging service.
using System;
using System.Collections.Generic;
using System.IO;

namespace Firebase.Iid
{
    public class FirebaseInstanceId
    {
        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();

        static string TokenFile => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "firebase-token");

        public string Token => File.Exists(TokenFile) ? File.ReadAllText(TokenFile) : null;

        internal void Issue()
        {
            File.WriteAllText(TokenFile, Guid.NewGuid().ToString("N"));
        }
    }

    public class FirebaseInstanceIdService : Android.App.Service
    {
        public virtual void OnTokenRefresh()
        {
        }
    }
}

namespace Firebase.Messaging
{
    public class RemoteMessage
    {
        readonly Notification _notification;

        public IDictionary<string, string> Data { get; }

        public RemoteMessage(Notification notification, IDictionary<string, string> data)
        {
            _notification = notification;
            Data = data;
        }

        public Notification GetNotification() => _notification;

        public class Notification
        {
            public string Title { get; }
            public string Body { get; }

            public Notification(string title, string body)
            {
                Title = title;
                Body = body;
            }
        }
    }

    public class FirebaseMessagingService : Android.App.Service
    {
        public virtual void OnMessageReceived(RemoteMessage message)
        {
        }

        /// <summary>
        /// A push message arrives: each service that takes MESSAGING_EVENT gets it.
        /// </summary>
        public static void Deliver(RemoteMessage message)
        {
            Android.App.ActivityThread.StartServices("com.google.firebase.MESSAGING_EVENT", s => ((FirebaseMessagingService)s).OnMessageReceived(message));
        }
    }
}
