/*
 * Builds the side menu. The constructor loads the current user and the server menu, falling back
 * to an empty collection. It adds fixed entries around the server items and then flattens submenus
 * into Menu. Selecting an item runs its ActionCommand, or opens its Url in the web page when it
 * has none. For a student whose server menu is [A, B], the final order is Inicio, Minhas
 * informações, A, B, Fale Conosco, Emissão de Boletos e Recibos, Contratos, Comunicados, Trocar de
 * usuário, Sair.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using TalvaNia.Abstracts;
using TalvaNia.Helpers;
using TalvaNia.Models;
using TalvaNia.Services;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Plugin.DeviceInfo;
using TalvaNia.Popup;
using Url = System.Uri;
using Xamarin.Essentials;
using Xamarin.Forms;


namespace TalvaNia.ViewModel
{
    public class MenuViewModel : ViewModelAbstract
    {
        public ObservableCollection<MenuModel> Menu { get; set; }
        private Usuario _usuario;
        public Usuario Usuario
        {
            get => _usuario;
            set => SetProperty(ref _usuario, value);
        }
        public Command CmdOpenPage { get; }

        public MenuViewModel()
        {
            ObservableCollection<MenuModel> menus = new ObservableCollection<MenuModel>();
            Usuario = HttpClientHelper.GetData<Usuario>("UsuarioInformacoes", "GetUsuario", null);
            // Server items usually carry only a Url and local items carry an ActionCommand, which
            // is why the command checks which one is present.
            CmdOpenPage = new Command(item => {
                var m = (MenuModel)item; 
                if (m.ActionCommand == null)
                {
                    NavigationHelper.NavigationWebPage(m.Url);
                }
                else
                {
                    m.ActionCommand();
                }
            });
            menus = HttpClientHelper.GetData<ObservableCollection<MenuModel>>("menu", "Menu", null) ?? menus;
            // The fixed indices 0 and 1 put these two entries ahead of every server item.
            menus.Insert(0, new MenuModel()
            {
                Nome = "Inicio",
                ActionCommand = () => NavigationHelper.NavigationWebPage("inicio")
            });
            menus.Insert(1, new MenuModel()
            {
                Nome = "Minhas informações",
                ActionCommand = () => NavigationHelper.NavigationWebPage("perfil")
            });

            // The null-conditional means that if the user lookup returned null, the student-only
            // entries are left out instead of throwing an exception.
            if (this.Usuario?.tipoUser == "aluno")
            {              
                menus.Add(new MenuModel()
                {
                    Nome = "Fale Conosco",
                    ActionCommand = () => NavigationHelper.NavigationWebPage("atendimento")
                });
                menus.Add(new MenuModel()
                {
                    Nome = "Emissão de Boletos e Recibos",
                    ActionCommand = () => NavigationHelper.NavigationWebPage("financeiro")
                });
                menus.Add(new MenuModel()
                {
                    Nome = "Contratos",
                    ActionCommand = () => NavigationHelper.NavigationWebPage("listaContratos")
                });
            }

            menus.Add(new MenuModel()
            {
                Nome = "Comunicados",
                ActionCommand = () => NavigationHelper.NavigationWebPage("notificacoes")
            });
            menus.Add(new MenuModel()
            {
                Nome = "Trocar de usuário",
                ActionCommand = TrocarDeUsuarioAsync
            });
            menus.Add(new MenuModel()
            {
                Nome = "Sair",
                ActionCommand = SairAsync
            });
            ConvertMenuModel(menus);
        }
        /// <summary>
        /// Reuses the existing collection through Clear, so bindings that already hold Menu see the
        /// change through collection events. An item with a non-empty Submenu is replaced by its
        /// children, and the parent itself is dropped. For example, a parent P with [P1, P2]
        /// becomes P1 followed by P2, while an empty or null Submenu keeps the item as it is.
        /// </summary>
        public void ConvertMenuModel(ICollection<MenuModel> model)
        {
            if (Menu == null) 
            {
                Menu = new ObservableCollection<MenuModel>();               
            }  
            else
            {
                Menu.Clear();
            }
            foreach (var m in model)
            {
                if (m.Submenu != null)
                {
                    if (m.Submenu.Count > 0)
                    {
                        foreach (var u in m.Submenu)
                        {
                            Menu.Add(u);
                        }
                        continue;
                    }else
                    {
                        Menu.Add(m);
                    }
                }else
                {
                    Menu.Add(m);
                }
            }
        }

        private void AbrirConfiguracoes()
        {
            
        }

        /// <summary>
        /// The user must confirm first; only then does Sair end the server session, clear the saved
        /// credentials and show the login page.
        /// </summary>
        private async void SairAsync()
        {
            var resultado = await Application.Current.MainPage.DisplayAlert("Alerta", "Você tem certeza que deseja sair?", "Sim", "Não");

            if (resultado)
            {
                var service = new LoginServices();
                service.Sair();
            }
        }

        private async void TrocarDeUsuarioAsync()
        {

            var resultado = await Application.Current.MainPage.DisplayAlert("Alerta", "Você tem certeza que deseja trocar de usuário?", "Sim", "Não");
            
            if (resultado)
            {
                var service = new LoginServices();
                service.TrocarDeUsuario();
            }
        }
        /// <summary>
        /// Same switch as TrocarDeUsuarioAsync, but without the confirmation dialog.
        /// </summary>
        public async void TrocarDeUsuarioAsyncApp()
        {
            var service = new LoginServices();
            service.TrocarDeUsuario();
        }
    }
}
