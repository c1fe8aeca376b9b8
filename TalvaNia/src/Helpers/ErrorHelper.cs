/*
 * Shows an ErrorModel's Texto in an alert on the main page, posted to the UI thread so background
 * code can call it.
 */
using TalvaNia.Models;
using Xamarin.Forms;

namespace TalvaNia.Helpers
{
    public static class ErrorHelper
    {
        public static void ErrorDg(ErrorModel error)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                Application.Current.MainPage.DisplayAlert("Erro", error.Texto, "Ok");
            });
        }
    }
}
