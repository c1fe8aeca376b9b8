/*
 * Page code-behind that makes a new view model its binding context and passes the page's appearing
 * event on to it.
 */
using System;
using TalvaNia.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalvaNia.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelecionarUsuario : ContentPage
    {
        public SelecionarUsuario()
        {
            InitializeComponent();
            BindingContext = new SelecionarUsuarioViewModel();
        }

        /// <summary>
        /// The cast assumes BindingContext is still the view model set in the constructor; any
        /// other type there throws InvalidCastException.
        /// </summary>
        void ContentPage_Appearing(object sender, EventArgs e)
        {
            ((SelecionarUsuarioViewModel)BindingContext).OnAppearing();
        }
    }
}
