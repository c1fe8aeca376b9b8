/*
 * Routes in-app web navigation: document and media links, and addresses that are not flexnuvem or
 * that are instructure, are cancelled and opened in the system browser, a named web page or
 * PdfViewer. Other pages load normally and are watched for logout and profile-loading markers.
 */
using TalvaNia.Helpers;
using TalvaNia.ViewModel;
using System;
using System.IO;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;


namespace TalvaNia.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebView : ContentPage
    {
        public WebView()
        {
            InitializeComponent();
            BindingContext = new WebViewModel();
        }

        private void WebViewUi_Navigating(object sender, WebNavigatingEventArgs e)
        {
            var extensao = Path.GetExtension(e.Url);
            // A listed extension or a foreign host starts the redirect path, so a flexnuvem page
            // ending in ".html" skips it.
            if (extensao == ".pdf" || extensao == ".doc" || extensao == ".docx" || extensao == ".ppt" || extensao == ".pptx"
                || extensao == ".xls" || extensao == ".xlsx" || extensao == ".mp3" || extensao == ".mp4" || extensao == ".ogg"
                || extensao == ".avi" || extensao == ".mov" || !e.Url.Contains("flexnuvem") || e.Url.Contains("instructure"))
            {
                // Vimeo player, visualizadorVimeo and navigation.to URLs still load in place even
                // when matched above.
                if (!e.Url.Contains("player.vimeo") && !e.Url.Contains("visualizadorVimeo") && !e.Url.Contains("navigation.to"))
                {
                    e.Cancel = true;

                    // Foreign hosts and media or PDF files go to the external browser, so an
                    // instructure URL without "flexnuvem" ends up here rather than in the next
                    // branch.
                    if (!e.Url.Contains("flexnuvem") || extensao == ".mp3" || extensao == ".mp4" || extensao == ".ogg" || extensao == ".avi" || extensao == ".mov" || extensao == ".pdf")
                    {
                        AbrirPaginaNoNavegador(e.Url);
                    }
                    else if(e.Url.Contains("instructure"))
                    {
                        NavigationHelper.NavigationWebPage("cursosonlineapp");
                    }
                    else
                    {
                        // The remaining case is an Office document on a flexnuvem URL, such as
                        // ".../a.docx", which is shown in PdfViewer.
                        Navigation.PushAsync(new PdfViewer(e.Url));
                    }
                }
            }
            else
            {
                if (e.Url.Contains("logout?"))
                {
                    new MenuViewModel().TrocarDeUsuarioAsyncApp();
                }
                else if (e.Url.Contains("carregandoPerfilInicio"))
                {
                    var page = new MasterPageView();
                    // The main page is replaced on the UI thread.
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                    {
                        Xamarin.Forms.Application.Current.MainPage = page;
                    });
                }
            }
        }

        private async void AbrirPaginaNoNavegador(string url)
        {
            await Browser.OpenAsync(url);
        }
    }
  
}
