/*
 * Handles the login flow. Logar sends the stored credentials and the push token to the server. It
 * saves the returned user, or every profile of a multi-profile user, into the local database, and
 * then swaps Application.Current.MainPage to the menu page or to the user picker. AutoLogin, Sair
 * and TrocarDeUsuario are the other entry points, and all of them end with a page switch posted to
 * the main thread.
 */
using System; 
using System.Collections.Generic;
using TalvaNia.Helpers;
using TalvaNia.Models;
using TalvaNia.Renders; 
using TalvaNia.View;
using Xamarin.Forms;
using XFComponents.Ext;

namespace TalvaNia.Services
{
    public class LoginServices
    {
        public string matuser;
        private readonly PopupManager _popupManager;
        public LoginServices()
        {
            _popupManager = DependencyService.Get<PopupManager>();
        }

        public void LoginSucess(UsuarioLoginModel usuarioLogado)
        {
            AdicionarUsuarioNoBanco(usuarioLogado);
        }

        /// <summary>
        /// Acts as an upsert keyed on Codigo, Tipo and mat together. Two rows that share Codigo and
        /// Tipo but differ in mat are kept as separate profiles.
        /// </summary>
        private void AdicionarUsuarioNoBanco(UsuarioLoginModel usuarioLogado)
        {
            var usuarioBanco = DatabaseHelper.GetConnection().Find<UsuarioLoginModel>(u => u.Codigo == usuarioLogado.Codigo
             && u.Tipo == usuarioLogado.Tipo && u.mat == usuarioLogado.mat);
            if (usuarioBanco != null)
            { 
                // Copying the stored Id onto the incoming model makes Update overwrite the
                // existing row instead of missing it.
                usuarioLogado.Id = usuarioBanco.Id;
                DatabaseHelper.GetConnection().Update(usuarioLogado);
            }else
            {
                DatabaseHelper.GetConnection().Insert(usuarioLogado);
            }
        }

        /// <summary>
        /// Walks from MainPage through the MasterPageView detail and its NavigationPage to the
        /// current WebView page. There it points the control named WebViewUi at the portal's
        /// notifications route. The casts only hold once the menu page is shown, so this is called
        /// after MainPage has been set.
        /// </summary>
        private void LoadNotification()
        {
            ((TalvaNia.View.WebView)((NavigationPage)((MasterPageView)(Application.Current.MainPage)).Detail).CurrentPage).FindByName<Xamarin.Forms.WebView>("WebViewUi").Source = 
                GlobalSettings.PortalUrl + "?app=1#/notificacoes";
            // Clearing the pending push parameters makes the notification jump happen once per
            // push.
            PushNotificationHelper.Parametros = null;
        }

        /// <summary>
        /// The login argument is not used; every call simply shows a fresh Login page.
        /// </summary>
        public void LoginFail(LoginModel login = null)
        {
            var page = new TalvaNia.View.Login();
            Device.BeginInvokeOnMainThread(() =>
            {
                Application.Current.MainPage = page;
            });
        }

        public void Sair()
        {
            HttpClientHelper.GetData<int>("login", "SairApp");
            // Blanking the saved credentials makes a later AutoLogin fall through to LoginFail
            // instead of logging in again.
            SettingsKeys.Usuario = "";
            SettingsKeys.Senha = "";
            LoginFail();
        }

        public void TrocarDeUsuario()
        {
            var page = new TalvaNia.View.SelecionarUsuario();
            Device.BeginInvokeOnMainThread(() =>
            {
                Application.Current.MainPage = page;
            });
        }

        public void AutoLogin()
        {
            // Credentials come from persisted settings. Both must be non-blank to try a login;
            // otherwise the login screen is shown.
            var login = new LoginModel { Usuario = SettingsKeys.Usuario, Senha = SettingsKeys.Senha };
            if (!String.IsNullOrWhiteSpace(login.Usuario) && !String.IsNullOrWhiteSpace(login.Senha))
            {
                Logar(login);
            }
            else
            {
                LoginFail(login);
            }
        }

        /// <summary>
        /// The method contains no await, so it runs synchronously to the end on the calling thread,
        /// and the callers' background tasks do the blocking HTTP work. Only the MainPage swaps are
        /// posted to the main thread.
        /// </summary>
        public async void Logar(LoginModel login)
        {
            try
            {
                login.Token = PushNotificationHelper.GetToken();
                var usuarioLogado = HttpClientHelper.GetData<UsuarioLoginModel>("login", "logarApp", login);
                // A user with no Nome counts as a rejected login, and then no page change happens
                // at all.
                if (!String.IsNullOrWhiteSpace(usuarioLogado.Nome))
                {
                    // Takes the multi-profile branch only when the account has a CpfMulti, at
                    // least one profile, and the request did not already name a profile (Mat 0).
                    // Picking a stored profile sends its nonzero mat, so that login goes straight
                    // to the single-user branch.
                    if (usuarioLogado.CpfMulti != "" && usuarioLogado.QtdePerfis > 0 && login.Mat == 0)
                    {
                        var responseData = HttpClientHelper.GetData<List<UsuarioLoginModel>>("login", "retornaPerfisMulti", usuarioLogado.CpfMulti);
                        for (var x = 0; x < responseData.Count; x++)
                        {
                            // The server profiles come without credentials, so each one gets the
                            // typed user and password before it is saved. This lets the picker log
                            // any of them in later.
                            responseData[x].Usuario = login.Usuario;
                            responseData[x].Senha = login.Senha;
                            LoginSucess(responseData[x]);
                        }
                        var page = new TalvaNia.View.SelecionarUsuario();
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            Application.Current.MainPage = page;
                        });
                    }
                    else
                    {
                        usuarioLogado.Usuario = login.Usuario;
                        usuarioLogado.Senha = login.Senha;
                        LoginSucess(usuarioLogado);
                        var page = new TalvaNia.View.MasterPageView();
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            Application.Current.MainPage = page;
                            // This check runs inside the posted action, after MainPage has become
                            // the MasterPageView, which is what LoadNotification casts to.
                            if (PushNotificationHelper.Parametros != null)
                            {
                                LoadNotification();
                            }
                        });
                    }
                }
            }
            catch (Exception)
            {
                // Any exception, including a null response from GetData, ends in this single
                // generic error dialog.
                ErrorHelper.ErrorDg(new ErrorModel() { Texto = "Não foi possível fazer o login. Tente novamente." });
            }
        }
    }
}
