/*
 * Backs the user picker. The constructor syncs the stored users with the server and lists only the
 * active ones. Its commands delete a user, open a modal login for a new account, or log in with a
 * stored user's saved credentials on a background task. OnAppearing also starts a check for a
 * version message.
 */
using TalvaNia.Abstracts;
using TalvaNia.Helpers;
using TalvaNia.Models;
using TalvaNia.Popup;
using TalvaNia.Services;
using TalvaNia.View;
using Newtonsoft.Json.Linq;
using Plugin.DeviceInfo;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace TalvaNia.ViewModel
{
    public class SelecionarUsuarioViewModel : ViewModelAbstract
    {
        public Command ApagarUsuarioCommand { get;}
        public Command NovoLoginCommand { get;}
        public Command FazerLoginCommand { get; }
        private bool _isLogando;

        public bool IsLogando
        {
            get { return _isLogando; }
            set { SetProperty(ref _isLogando, value); }
        }

        public ObservableCollection<UsuarioLoginModel> ListaUsuariosCadastrados { get; set; }

        public SelecionarUsuarioViewModel()
        {
            ApagarUsuarioCommand = new Command(ApagarUsuarioAsync);
            NovoLoginCommand = new Command(NovoLoginAsync);
            FazerLoginCommand = new Command(FazerLogin);

            // Only users whose Inativo is 0 after the sync are listed.
            ListaUsuariosCadastrados = new ObservableCollection<UsuarioLoginModel>(
                new SyncUsersService().SyncUsers().Where(s => s.Inativo == 0));
        }

        private async Task CheckVersionMessage()
        {
            // Sends the app build and the OS name. Any platform that is not Android is reported as
            // IOS.
            var body = new JObject{
                {"versao",CrossDeviceInfo.Current.AppBuild},
                {"os",CrossDeviceInfo.Current.Platform == Plugin.DeviceInfo.Abstractions.Platform.Android ? "Android" : "IOS"}
            };
            var result = await HttpClientHelper.GetSimpleData<WsMessage>(new Uri(GlobalSettings.PortalUrl + "controleVersao.wso/ValidarVersao/JSON"), body);

            // The popup appears only when the server returns a non-empty message.
            if (!string.IsNullOrEmpty(result.Mensagem))
            { 
                await PopupNavigation.PushAsync(new WsMessagePopup(result), true);
            }
        }

        public async void OnAppearing()
        {
            // The check is started without waiting for it, so the page appears while the request
            // is still running.
            CheckVersionMessage();
        }

        public async void ApagarUsuarioAsync(object usuario)
        {
            var resultado = await Application.Current.MainPage.DisplayAlert("Alerta", "Você tem certeza que deseja apagar esse usuário?", "Sim", "Não");

            if (resultado)
            {
                // Removing the user from the bound collection updates the list at once. The local
                // row is then deleted by its Id, and the server is told to deactivate push for
                // that user.
                ListaUsuariosCadastrados.Remove((UsuarioLoginModel)usuario);
                ApagarUsuarioDoBanco((UsuarioLoginModel)usuario);
            }
        }

        private void ApagarUsuarioDoBanco(UsuarioLoginModel usuario)
        {
            DatabaseHelper.GetConnection().Delete<UsuarioLoginModel>(usuario.Id);
            HttpClientHelper.GetData<int>("login", "InativarPushUser", usuario);
        }

        public async void NovoLoginAsync()
        {
            await NavigationHelper.Navigation().PushModalAsync(new View.Login());
        }

        /// <summary>
        /// Sends the stored mat along with the credentials. A nonzero Mat makes Logar skip the
        /// profile lookup and log that profile in directly. IsLogando is cleared only after Logar's
        /// synchronous work ends.
        /// </summary>
        public void FazerLogin(object usuario)
        {
            IsLogando = true;
            new Task(() => {
                var service = new LoginServices();
                service.Logar(new LoginModel(){
                    Usuario = ((UsuarioLoginModel)usuario).Usuario,
                    Senha = ((UsuarioLoginModel)usuario).Senha,
                    Mat = ((UsuarioLoginModel)usuario).mat
                });
                IsLogando = false;
            }).Start();
        }
    }
}
