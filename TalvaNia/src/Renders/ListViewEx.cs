/*
 * ListView that passes taps to a bindable ICommand: the constructor subscribes to ItemTapped, and
 * each tap clears the selection and then runs ItemTappedCommand with the tapped item.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace TalvaNia.Renders
{
    public class ListViewEx: ListView
    {
        /// <summary>
        /// The default is null, so taps do nothing until a command is bound.
        /// </summary>
        public static readonly BindableProperty ItemTappedCommandProperty = BindableProperty.Create(
           propertyName: "ItemTappedCommand",
           returnType: typeof(ICommand),
           declaringType: typeof(ListView),
           defaultValue: default(ICommand));
        public ICommand ItemTappedCommand
        {
            get { return (ICommand)GetValue(ItemTappedCommandProperty); }
        }

        public ListViewEx()
        {
            Initialize();
        }


        void Initialize()
        {
            ItemTapped += ListView_ItemTapped;
        }

        void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null;
            // The tapped item, not the selection, is what goes to CanExecute and Execute, so
            // clearing the selection above does not change the argument.
            if (ItemTappedCommand != null && ItemTappedCommand.CanExecute(e.Item))
            {
                ItemTappedCommand.Execute(e.Item);
            }
        }
    }
}
