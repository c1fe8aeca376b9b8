/*
 * Contract resolved through DependencyService in PushNotificationHelper to read a notification
 * token.
 */
using TalvaNia.Adapter;

namespace TalvaNia.Interfaces
{
    public interface IPushNotification
    {
        string GetToken();
    }
}
