using Firebase.Iid;
using TalvaNia.Droid;
using TalvaNia.Interfaces;
using Xamarin.Forms;

[assembly: Dependency(typeof(PushNotification))]
namespace TalvaNia.Droid
{
    public class PushNotification : IPushNotification
    {
        /// <summary>
        /// The token Firebase issued to this device, the same one FcmInstanceService hands on.
        /// </summary>
        public string GetToken()
        {
            return FirebaseInstanceId.Instance.Token;
        }
    }
}
