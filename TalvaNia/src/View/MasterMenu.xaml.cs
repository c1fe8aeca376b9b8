/*
 * Xamarin.Forms page that loads its compiled XAML layout and binds it to a new MenuViewModel.
 */
using TalvaNia.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalvaNia.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MasterMenu : ContentPage
    {
        public MasterMenu()
        {
            InitializeComponent();

            // Each page instance creates its own view model as the source for its XAML bindings.
            BindingContext = new MenuViewModel();
        }
    }
}
