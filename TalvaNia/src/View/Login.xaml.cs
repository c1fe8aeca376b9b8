/*
 * Login screen page that builds its XAML layout, then binds a new LoginViewModel as its data
 * context.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalvaNia.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Login : ContentPage
    {
        public Login()
        {
            InitializeComponent();
            BindingContext = new ViewModel.LoginViewModel();
        }      
    }
}
