/*
 * Backs the web page shown inside the menu. The constructor builds the portal start URL from the
 * webSession and matuser cookies. It shows the notification icon for the current count, refreshes
 * the count from the server at once, and then polls it every 30 seconds through the shared
 * NotificationServices.
 */
using System;
using TalvaNia.Abstracts;
using TalvaNia.Helpers;
using TalvaNia.Models;
using TalvaNia.Services;
using TalvaNia.View;
using Xamarin.Forms;

namespace TalvaNia.ViewModel
{
    public class WebViewModel : ViewModelAbstract
    {
        public Command CmdOpenNotifications { get; }
        string _title;
        string _url;
        string _iconeNotification;
        private readonly NotificationServices _notificationServices;
        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }
        public string Url
        {
            get => _url;
            set => SetProperty(ref _url, value);
        }
        public string IconeNotification
        {
            get { return _iconeNotification; }
            set { SetProperty(ref _iconeNotification, value); }
        }

        /// <summary>
        /// The icon is recomputed only after the awaited count update, so it always reflects the
        /// value just fetched.
        /// </summary>
        private async void GetNotificationQtd()
        {
            await _notificationServices.UpdateQtdNotificacoes();
            IconeNotification = _notificationServices.GetIcone();
        }

        public void OpenNotifications()
        {
            NavigationHelper.NavigationWebPage("notificacoes");
        }
    

        public WebViewModel()
        {
            CmdOpenNotifications = new Command(OpenNotifications);
            _notificationServices = DependencyService.Get<NotificationServices>();
            Url = GlobalSettings.PortalUrl + "carregando.asp?app=1&token="+ 
                                HttpClientHelper.GetCookies().Find(m => m.Name == "webSession").Value + 
                                "&matuser="+HttpClientHelper.GetCookies().Find(m => m.Name == "matuser").Value;
            Title = "Zaltetix";
            // The first icon uses whatever count the shared service already holds, before the
            // refresh below completes.
            IconeNotification = _notificationServices.GetIcone();
            GetNotificationQtd();
            // Returning true keeps the timer repeating every 30 seconds for as long as the app
            // runs.
            Device.StartTimer(new TimeSpan(0,0,30), () => {
                GetNotificationQtd();
                return true;
            });
        }
    }
}
