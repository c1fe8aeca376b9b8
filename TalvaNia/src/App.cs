/*
 * Creates the local login table, opens on account selection and, whenever the app resumes on the
 * master page, revalidates the stored session behind a modal loading page and a loading popup. A
 * zero result from the server check replaces the main page with account selection.
 */
using TalvaNia.Helpers;
using TalvaNia.Models;
using TalvaNia.View;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using XFComponents.Ext;

namespace TalvaNia
{
	public partial class App : Xamarin.Forms.Application
	{
		private readonly PopupManager _popupManager;
		public App ()
		{
			InitializeComponent();

			/* BANCOS DE DADOS*/
			StartDatabases();

			/*TELA INICIAL*/
			MainPage = new SelecionarUsuario();

			// POPUP DE CARREGAMENTO
			_popupManager = DependencyService.Get<PopupManager>();
		}

        void StartDatabases()
        {
            DatabaseHelper.GetConnection().CreateTable<UsuarioLoginModel>();
        }

        protected override void OnStart ()
		{
            // A new GUID is stored only while the saved id still equals its default, so later
            // starts keep the same id.
            if (SettingsKeys.UuidApp == "")
                SettingsKeys.UuidApp = Guid.NewGuid().ToString();

        }

        protected override void OnSleep()
		{
		}

		protected override async void OnResume()
		{
            if (MainPage.GetType() == typeof(MasterPageView))
            {
                await MainPage.Navigation.PushModalAsync(new LoadAuthUser("Carregando..."));
                await CheckLogin();

                // A session that is gone has already put the account list in place of this page.
                if (MainPage.GetType() == typeof(MasterPageView))
                    await MainPage.Navigation.PopModalAsync();
            }

		}

        private async Task CheckLogin()
        {
            await _popupManager.LoadingPopup("Validando login...");
            var retorno = await HttpClientHelper.ValidarSessionCheckLogin();
            // A zero result replaces the master page with account selection; any other result
            // leaves it in place, and the popup closes either way.
            if (retorno.Equals(0))
            {
                MainPage = new SelecionarUsuario();
            }

            _popupManager.ClosePopup();

            
        }

    }
}
