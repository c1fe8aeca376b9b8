/*
 * Popup that shows a WsMessage's text, with the update button visible only when Atualizar is set
 * and the close button only when Continua is set.
 */
using TalvaNia.Models;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalvaNia.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WsMessagePopup : PopupPage
    {
        /// <summary>
        /// Kept so the close handler can check Continua again.
        /// </summary>
        private WsMessage _wsMessage;
        public WsMessagePopup(WsMessage wsMessage)
        {
            InitializeComponent();
            lblMsg.Text = wsMessage.Mensagem;
            _wsMessage = wsMessage;
            btnAtualizar.IsVisible = wsMessage.Atualizar;
            btnFechar.IsVisible = wsMessage.Continua;
        }

        /// <summary>
        /// Builds the store listing address from this app's package name.
        /// </summary>
        private async void btnAtualizar_Clicked(object sender, EventArgs e)
        {
            // A página do aplicativo na loja, onde o usuário atualiza.
            await Browser.OpenAsync("https://play.google.com/store/apps/details?id=" + AppInfo.PackageName);
        }

        private void btnFechar_Clicked(object sender, EventArgs e)
        {
            // The popup closes only when the message allowed it to continue, so a click does
            // nothing when Continua is false.
            if (_wsMessage.Continua)
            {
                PopupNavigation.PopAsync();
            }
            
        }
    }
}
