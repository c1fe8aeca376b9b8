/*
 * Points the web view on the current detail page at a route of WebServerUrl and hides the side
 * menu; the casts require a MasterPageView main page whose detail is a NavigationPage showing
 * View.WebView.
 */
using TalvaNia.Models;
using TalvaNia.View;
using Xamarin.Forms;

namespace TalvaNia.Helpers
{
    public class NavigationHelper
    {
        public static void NavigationWebPage(string page)
        {
            MasterPageView mainPage = (MasterPageView)Application.Current.MainPage;
            Xamarin.Forms.WebView wv = ((View.WebView)((NavigationPage)mainPage.Detail).CurrentPage).FindByName<Xamarin.Forms.WebView>("WebViewUi");
            // Page "home" gives WebServerUrl + "?app=1#/home".
            wv.Source = (GlobalSettings.WebServerUrl + "?app=1#/" + page);
            mainPage.IsPresented = false;
        }

        public static INavigation Navigation()
        {
            return Application.Current.MainPage.Navigation;
        }
    }
}
