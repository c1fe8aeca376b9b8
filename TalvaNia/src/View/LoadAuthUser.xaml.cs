/*
 * Displays the constructor's message in its label; opened modally as the loading screen while
 * resume rechecks the login.
 */
using TalvaNia.Renders;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalvaNia.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoadAuthUser : ContentPage
    {
        public LoadAuthUser(string msg)
        {
            InitializeComponent();
            txtMsg.Text = msg;
        }
    }
}
