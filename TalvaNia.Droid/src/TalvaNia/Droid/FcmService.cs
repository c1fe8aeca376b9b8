/*
 * Receives Firebase messages and turns each one into a system notification. Tapping the
 * notification opens MainActivity with the message's data as intent extras, which MainActivity
 * passes to PushNotificationHelper.
 */
using System;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Util;

using Firebase.Messaging;
using TalvaNia.Helpers;

namespace TalvaNia.Droid
{
    [Service]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class FcmService : FirebaseMessagingService
    {
        private PushNotificationHelper _push;

        public FcmService()
        {
            _push = new PushNotificationHelper();
        }

        public override void OnMessageReceived(RemoteMessage message)
        {
            SendNotification(message);
        }

        /// <summary>
        /// handle notity data from firebase
        /// </summary>
        /// <param name="message"></param>
        void SendNotification(RemoteMessage message)
        {
            String title, body;
            var notification = message.GetNotification();
            // A data-only message has no notification payload, so title and body come from its
            // data keys instead.
            if (notification == null)
            {
                title = message.Data["title"];
                body = message.Data["body"];
            }
            else
            {
                title = notification.Title;
                body = notification.Body;
            }

            var intent = new Intent(this, typeof(MainActivity));
            // If MainActivity is already in the task, the activities above it are cleared instead
            // of a new copy being stacked.
            intent.AddFlags(ActivityFlags.ClearTop);
            // The message's data goes with the tap, for MainActivity to hand on.
            foreach (var dado in message.Data)
            {
                intent.PutExtra(dado.Key, dado.Value);
            }
            // OneShot lets the pending intent fire only once.
            var pendingIntent = PendingIntent.GetActivity(this, 0, intent, PendingIntentFlags.OneShot);

            var notificationBuilder = new Android.Support.V4.App.NotificationCompat.Builder(this)
                .SetSmallIcon(Resource.Drawable.icon2)
                .SetContentTitle(title)
                .SetContentText(body)
                .SetAutoCancel(true)
                .SetContentIntent(pendingIntent);
            // The LED is green and blinks on and off for 1000 ms each.
            notificationBuilder.SetLights((int)Color.Green, 1000, 1000);

            var notificationManager = GetSystemService(Context.NotificationService) as NotificationManager;

            Android.Net.Uri soundUri = RingtoneManager.GetDefaultUri(RingtoneType.Notification);
            notificationBuilder.SetSound(soundUri);

            // Every notification uses id 0, so a new message replaces the one still shown instead
            // of adding another.
            notificationManager.Notify(0, notificationBuilder.Build());
        }
    }
}
