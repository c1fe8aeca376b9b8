// Stand-in for Rg.Plugins.Popup's PopupPage (no registry here serves the package): a page shown
// over the others while it is on PopupNavigation's stack.
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public bool CloseWhenBackgroundIsClicked { get; set; } = true;
    }
}
