/*
 * Keeps the unread-notification count and maps it to an icon file name. The class is registered
 * with DependencyService, so callers that use DependencyService.Get share one instance and the
 * count stored by UpdateQtdNotificacoes.
 */
using System;
using Plugin.DeviceInfo;
using System.Threading.Tasks;
using TalvaNia.Models;
using TalvaNia.Helpers;
using TalvaNia.View;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

[assembly: Dependency(typeof(TalvaNia.Services.NotificationServices))]
namespace TalvaNia.Services
{
    public class NotificationServices
    {
        public int QtdNotificacoes { get; set; }
        public NotificationServices()
        {
            
        }

        public async Task UpdateQtdNotificacoes()
        {
            this.QtdNotificacoes = await HttpClientHelper.GetDataAsync<int>("notificacao", "GetQtdNotification");
        }

        /// <summary>
        /// Examples: a count of 0 gives ic_notifications_none_white_24dp.png, a count of 5 gives
        /// ..._5.png, and 12 gives ..._10.png. A negative count is nonzero and outside 1 to 9, so
        /// it also gets _10.
        /// </summary>
        public string GetIcone()
        {
            string iconeNotification = "ic_notifications_none_white_24dp";
            if (this.QtdNotificacoes != 0)
            {
                if (this.QtdNotificacoes > 0 && this.QtdNotificacoes <= 9)
                {
                    iconeNotification += $"_{this.QtdNotificacoes}";
                }
                else
                {
                    iconeNotification += "_10";
                }
            }
            iconeNotification += ".png";
            return iconeNotification;
        }
    }
}
