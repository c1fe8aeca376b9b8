// Stand-in for XFComponents.Ext's PopupManager (no registry here serves the package): a loading
// popup with a message and a running activity indicator.
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

[assembly: Dependency(typeof(XFComponents.Ext.PopupManager))]
namespace XFComponents.Ext
{
    public class PopupManager
    {
        PopupPage _loading;

        public async Task LoadingPopup(string message)
        {
            _loading = new PopupPage
            {
                Content = new StackLayout
                {
                    Children = { new Label { Text = message }, new ActivityIndicator { IsRunning = true } }
                }
            };
            await PopupNavigation.PushAsync(_loading);
        }

        public void ClosePopup()
        {
            if (_loading != null && PopupNavigation.PopupStack.LastOrDefault() == _loading)
                PopupNavigation.PopAsync();
            _loading = null;
        }
    }
}
