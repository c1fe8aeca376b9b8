/*
 * Row data for a text cell: display strings, its MenuModel, and a command that takes a MenuModel.
 */
using Xamarin.Forms;

namespace TalvaNia.Models
{
    public class TextCellModel
    {
        public string Text { get; set; }
        public string Details { get; set; }

        public MenuModel Menu { get; set; }

        public Command<MenuModel> Cmd { get; set; }
    }
}
