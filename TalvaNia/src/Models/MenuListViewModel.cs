/*
 * A titled group of MenuModel items that raises change notifications for grouped lists.
 */
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace TalvaNia.Models
{
    public class MenuListViewModel : ObservableCollection<MenuModel>
    {
        public string NomeGroup;
    }
}
