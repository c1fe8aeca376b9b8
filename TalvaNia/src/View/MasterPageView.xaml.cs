/*
 * Builds a master-detail shell with a menu page as Master and, as Detail, a navigation stack with
 * a green bar whose root page is a WebView.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;

namespace TalvaNia.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MasterPageView : MasterDetailPage
    {
        public MasterPageView()
        {
            var nav = new NavigationPage(new WebView())
            {
                BarBackgroundColor = Color.FromHex("#168A52"),
                BarTextColor = Color.White,
            };
            Master = new MasterMenu();
            Detail = nav;
            InitializeComponent();
        }
    }
}
