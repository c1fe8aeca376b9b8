/*
 * Firebase starts this Android service when the instance ID token changes. It reads the new token
 * and hands it to a PushNotificationHelper, which the service creates once in its constructor.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;

using Firebase.Iid;
using TalvaNia.Helpers;

namespace TalvaNia.Droid
{
    [Service]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    [Preserve(AllMembers = true)]
    public class FcmInstanceService : FirebaseInstanceIdService
    {
        public PushNotificationHelper _notification;

        public FcmInstanceService()
        {
            _notification = new PushNotificationHelper();
        }

        public override void OnTokenRefresh()
        {
            // Read here instead of cached, so each refresh passes on the current token.
            var refreshedToken = FirebaseInstanceId.Instance.Token;
            _notification.OnTokenGeneration(refreshedToken);
        }
    }
}
